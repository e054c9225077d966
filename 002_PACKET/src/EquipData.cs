using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One owned piece of equipment: its table ID, level, experience, grade, rarity and tier, its
/// random, gem and legendary options, the character wearing it and its lock and new flags. The
/// server sends it under the field names below.
/// </summary>
public class EquipData
{
	public int _equipmentId;
	public EquipmentKeyType _guid = EquipmentKeyType.DefaultValue;
	public int _level = 1;
	public int _exp;
	public int _grade = 1;
	public int _rarity;
	public int _tier = 1;
	public List<JsonEquipOptions> _equipOptions;
	public List<JsonEquipOptions> _gemOptions;
	public JsonEquipOptions _legendaryOption;
	public CharacterKeyType _characterGUID = CharacterKeyType.DefaultValue;
	public int _count;
	public bool _isNewItem;
	public bool _lock;

	private EquipBaseTable _equipBaseTable;
	private bool[] _isEquipInSet = null;
	private ItemTableList _itemTableList;
	private CharacterClassType _characterClassType = CharacterClassType.NONE;

	private bool _isSelectBaseData;
	private bool _isSelectedData;

	#region properties

	/// <summary>
	/// Looked up on first use and cached; stays null while the ID has no table entry.
	/// </summary>
	[JsonIgnore]
	public EquipBaseTable equipBaseTable
	{
		get
		{
			if( _equipBaseTable == null && itemTableList != null )
			{
				_equipBaseTable = itemTableList.GetEquipBase( _equipmentId );
			}
			return _equipBaseTable;
		}
	}

	[JsonIgnore]
	public EquipmentKeyType guid
	{
		get { return _guid; }
		set { _guid = value; }
	}

	[JsonIgnore]
	public int equipmentId
	{
		get { return _equipmentId; }
		set
		{
			if( _equipmentId != value )
			{
				_equipBaseTable = null;
			}
			_equipmentId = value;
		}
	}

	[JsonIgnore]
	public int level
	{
		get { return _level; }
		set { _level = value; }
	}

	[JsonIgnore]
	public int exp
	{
		get { return _exp; }
		set { _exp = value; }
	}

	[JsonIgnore]
	public int grade
	{
		get { return _grade; }
		set { _grade = value; }
	}

	[JsonIgnore]
	public int rarity
	{
		get { return _rarity; }
		set { _rarity = value; }
	}

	[JsonIgnore]
	public int tier
	{
		get { return _tier; }
		set { _tier = value; }
	}

	[JsonIgnore]
	public int count
	{
		get { return _count; }
		set { _count = value; }
	}

	[JsonIgnore]
	public List<JsonEquipOptions> equipOptions
	{
		get { return _equipOptions; }
		set { _equipOptions = value; }
	}

	[JsonIgnore]
	public List<JsonEquipOptions> gemOptions
	{
		get { return _gemOptions; }
		set { _gemOptions = value; }
	}

	/// <summary>
	/// The option IDs of the random options, in slot order.
	/// </summary>
	[JsonIgnore]
	public List<int> options
	{
		get
		{
			List<int> ids = new List<int>();
			if( _equipOptions != null )
			{
				for( int i = 0; i < _equipOptions.Count; ++i )
				{
					ids.Add( _equipOptions[i].OptionId );
				}
			}
			return ids;
		}
	}

	[JsonIgnore]
	public CharacterKeyType characterGUID
	{
		get { return _characterGUID; }
		set { _characterGUID = value; }
	}

	[JsonIgnore]
	public CharacterClassType characterClassType
	{
		get { return _characterClassType; }
		set { _characterClassType = value; }
	}

	/// <summary>
	/// One flag per equipment set of the wearer, sized from the setup table on first read.
	/// </summary>
	[JsonIgnore]
	public bool[] isEquipInSet
	{
		get
		{
			if( _isEquipInSet == null )
			{
				_isEquipInSet = new bool[TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet];
			}
			return _isEquipInSet;
		}
		set { _isEquipInSet = value; }
	}

	[JsonIgnore]
	public bool isNewItem
	{
		get { return _isNewItem; }
		set { _isNewItem = value; }
	}

	[JsonIgnore]
	public bool IsLock
	{
		get { return _lock; }
		set { _lock = value; }
	}

	/// <summary>
	/// Marks the piece chosen as the base of an upgrade in the inventory.
	/// </summary>
	[JsonIgnore]
	public bool isSelectBaseData
	{
		get { return _isSelectBaseData; }
		set { _isSelectBaseData = value; }
	}

	/// <summary>
	/// Marks the piece chosen as material or for sale in the inventory.
	/// </summary>
	[JsonIgnore]
	public bool isSelectedData
	{
		get { return _isSelectedData; }
		set { _isSelectedData = value; }
	}

	protected ItemTableList itemTableList
	{
		get
		{
			if( _itemTableList == null )
			{
				_itemTableList = TableManager.instance.GetTable<ItemTableList>();
			}
			return _itemTableList;
		}
	}

	#endregion

	#region public method

	public EquipData( int equipmentId )
	{
		this._equipmentId = equipmentId;
		this._equipOptions = new List<JsonEquipOptions>();
		this._gemOptions = new List<JsonEquipOptions>();
		this._legendaryOption = new JsonEquipOptions();
	}

	public string GetNameString()
	{
		return TableManager.instance.GetItemStringData( equipBaseTable.nameStringId );
	}

	public string GetNameStringID()
	{
		return equipBaseTable.nameStringId;
	}

	/// <summary>
	/// The level cap of the current rarity; the base table's cap when the rarity has no entry.
	/// </summary>
	public int GetMaxLevel()
	{
		RarityInfoTable rarityInfo = itemTableList.GetRarityInfo( _rarity );
		if( rarityInfo != null && rarityInfo.maxLevel > 0 )
		{
			return rarityInfo.maxLevel;
		}
		return equipBaseTable != null ? equipBaseTable.maxLevel : _level;
	}

	public bool IsMaxLevel()
	{
		return _level >= GetMaxLevel();
	}

	/// <summary>
	/// 0 means the piece cannot be graded up.
	/// </summary>
	public int GetMaxGrade()
	{
		if( equipBaseTable == null )
		{
			return 0;
		}
		if( equipBaseTable.maxGrade > 0 )
		{
			return equipBaseTable.maxGrade;
		}
		RankInfoTable rankInfo = itemTableList.GetRankInfo( equipBaseTable.equipRank );
		return rankInfo != null ? rankInfo.maxGrade : 0;
	}

	public bool IsMaxGrade()
	{
		return _grade >= GetMaxGrade();
	}

	public int GetMaxRarity()
	{
		if( equipBaseTable == null )
		{
			return _rarity;
		}
		RankInfoTable rankInfo = itemTableList.GetRankInfo( equipBaseTable.equipRank );
		return rankInfo != null ? rankInfo.maxRarity : _rarity;
	}

	public bool IsMaxRarity()
	{
		return _rarity >= GetMaxRarity();
	}

	/// <summary>
	/// Experience needed to pass the given level at this rarity; 0 when the level has no entry.
	/// </summary>
	public int GetNextExp( int targetLevel )
	{
		EquipExpTable expTable = itemTableList.GetEquipExp( targetLevel );
		if( expTable == null || !expTable.equipExpList.ContainsKey( _rarity ) )
		{
			return 0;
		}
		return expTable.equipExpList[_rarity];
	}

	/// <summary>
	/// Total experience needed to pass the given level at this rarity; 0 below level 1.
	/// </summary>
	public int GetSumExp( int targetLevel )
	{
		EquipExpTable expTable = itemTableList.GetEquipExp( targetLevel );
		if( expTable == null || !expTable.equipSumExpList.ContainsKey( _rarity ) )
		{
			return 0;
		}
		return expTable.equipSumExpList[_rarity];
	}

	/// <summary>
	/// Option and base-stat slots open with rarity: rarity 0 opens the first slot, and each rarity
	/// above it one more.
	/// </summary>
	public bool CheckRarity( int index )
	{
		return index >= 0 && index <= _rarity;
	}

	public bool CheckRarity( IntStatType statType )
	{
		return CheckRarity( GetBaseStatIndex( statType, FloatStatType.None ) );
	}

	public bool CheckRarity( FloatStatType statType )
	{
		return CheckRarity( GetBaseStatIndex( IntStatType.None, statType ) );
	}

	public int GetGemSocketCount()
	{
		if( equipBaseTable == null )
		{
			return 0;
		}
		RankInfoTable rankInfo = itemTableList.GetRankInfo( equipBaseTable.equipRank );
		return rankInfo != null ? rankInfo.socketCount : 0;
	}

	/// <summary>
	/// The gem in socket index, or null when the socket is empty.
	/// </summary>
	public ItemOptionTable GetGemSocket( int index )
	{
		if( _gemOptions == null || index < 0 || index >= _gemOptions.Count || _gemOptions[index].OptionId == 0 )
		{
			return null;
		}
		return itemTableList.GetItemOption( _gemOptions[index].OptionId );
	}

	public bool IsHaveBurningOption()
	{
		for( int i = 0; i < _equipOptions.Count; ++i )
		{
			if( _equipOptions[i].OptionId != 0 && _equipOptions[i].Burning )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the option's burning value has reached the option's burning maximum.
	/// </summary>
	public bool isMaxBurningOption( int index )
	{
		if( index < 0 || index >= _equipOptions.Count || _equipOptions[index].OptionId == 0 )
		{
			return false;
		}
		ItemOptionTable optionTable = itemTableList.GetItemOption( _equipOptions[index].OptionId );
		if( optionTable == null )
		{
			return false;
		}
		float maxValue;
		if( !float.TryParse( optionTable.burningMaxValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out maxValue ) )
		{
			return true;
		}
		return _equipOptions[index].BurningValue >= maxValue;
	}

	/// <summary>
	/// True when every burning option is at its maximum (and so when there is none).
	/// </summary>
	public bool IsMaxBurningOptionAll()
	{
		for( int i = 0; i < _equipOptions.Count; ++i )
		{
			if( _equipOptions[i].OptionId != 0 && _equipOptions[i].Burning && !isMaxBurningOption( i ) )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The stat of the given type: the base stat grown by level and rarity, plus the random
	/// options opened by the rarity (with their burning value) and the socketed gems. baseOnly
	/// gives the base stat alone, whether its slot is open or not (the item's stat list shows the
	/// closed ones greyed).
	/// </summary>
	public int GetIntStat( IntStatType statType, bool baseOnly = false )
	{
		if( equipBaseTable == null || statType == IntStatType.None )
		{
			return 0;
		}

		float stat = 0f;
		int baseIndex = GetBaseStatIndex( statType, FloatStatType.None );
		if( baseIndex >= 0 && ( baseOnly || CheckRarity( baseIndex ) ) )
		{
			stat += GetGrownBaseStat( equipBaseTable.statType.addTypeList[baseIndex], equipBaseTable.statType.GetIntStat( statType ) );
		}

		if( baseOnly == false )
		{
			for( int i = 0; i < _equipOptions.Count; ++i )
			{
				ItemOptionTable optionTable = GetStatOption( _equipOptions[i] );
				if( optionTable != null && CheckRarity( i ) && optionTable.optionAsIntStatType == statType )
				{
					stat += (int)( _equipOptions[i].OptionValue + _equipOptions[i].BurningValue );
				}
			}
			for( int i = 0; i < _gemOptions.Count; ++i )
			{
				ItemOptionTable optionTable = GetStatOption( _gemOptions[i] );
				if( optionTable != null && optionTable.optionAsIntStatType == statType )
				{
					stat += (int)_gemOptions[i].OptionValue;
				}
			}
		}
		return (int)stat;
	}

	public float GetFloatStat( FloatStatType statType, bool baseOnly = false )
	{
		if( equipBaseTable == null || statType == FloatStatType.None )
		{
			return 0f;
		}

		float stat = 0f;
		int baseIndex = GetBaseStatIndex( IntStatType.None, statType );
		if( baseIndex >= 0 && ( baseOnly || CheckRarity( baseIndex ) ) )
		{
			stat += GetGrownBaseStat( equipBaseTable.statType.addTypeList[baseIndex], equipBaseTable.statType.GetFloatStat( statType ) );
		}

		if( baseOnly == false )
		{
			for( int i = 0; i < _equipOptions.Count; ++i )
			{
				ItemOptionTable optionTable = GetStatOption( _equipOptions[i] );
				if( optionTable != null && CheckRarity( i ) && optionTable.optionAsFloatStatType == statType )
				{
					stat += _equipOptions[i].OptionValue + _equipOptions[i].BurningValue;
				}
			}
			for( int i = 0; i < _gemOptions.Count; ++i )
			{
				ItemOptionTable optionTable = GetStatOption( _gemOptions[i] );
				if( optionTable != null && optionTable.optionAsFloatStatType == statType )
				{
					stat += _gemOptions[i].OptionValue;
				}
			}
		}
		return stat;
	}

	#endregion

	#region private method

	/// <summary>
	/// Slot of the stat among the base table's stat types, or -1.
	/// </summary>
	private int GetBaseStatIndex( IntStatType intStatType, FloatStatType floatStatType )
	{
		if( equipBaseTable == null )
		{
			return -1;
		}
		List<string> typeList = equipBaseTable.statType.addTypeList;
		for( int i = 0; i < typeList.Count; ++i )
		{
			IntStatType intType;
			FloatStatType floatType;
			StatTypeHelper.ConvertStatType( typeList[i], out intType, out floatType );
			if( ( intStatType != IntStatType.None && intType == intStatType ) || ( floatStatType != FloatStatType.None && floatType == floatStatType ) )
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The base value grown by the grow table for this level and rarity; the plain base value when
	/// the grow table has no row for it.
	/// </summary>
	private float GetGrownBaseStat( string statName, float baseValue )
	{
		EquipGrowTable growTable = TableManager.instance.GetTable<EquipGrowTable>();
		if( growTable == null || growTable.GetGrowDataType( equipBaseTable.growType, statName, _rarity, _level ) == GrowDataType.NONE )
		{
			return baseValue;
		}
		return growTable.GetGrowValue( baseValue, equipBaseTable.growType, statName, _rarity, _level );
	}

	private ItemOptionTable GetStatOption( JsonEquipOptions option )
	{
		if( option == null || option.OptionId == 0 || !ItemOptionTable.IsStatOption( option.OptionId ) )
		{
			return null;
		}
		return itemTableList.GetItemOption( option.OptionId );
	}

	#endregion
}
