/*
 * Represents one owned avatar item: its table ID, GUID, rank, equip options, count, owning
 * character GUID and new and lock flags. Table lookups are lazy: itemTableList is fetched from
 * TableManager on first use, and avatarTable is looked up by _avatarID through it and cached once
 * found. GetIntStat and GetFloatStat sum the values of the equip options that map to the requested
 * stat type. The name helpers read the string ID from the avatar table row.
 */
using System.Collections.Generic;

public class AvatarData
{
	public int _avatarID;
	public AvatarKeyType _guid = AvatarKeyType.DefaultValue;
	public int _rank = 1;
	public List<JsonEquipOptions> _equipOptions;
	public int _count;
	public CharacterKeyType _characterGUID = CharacterKeyType.DefaultValue;
	public bool _isNewItem;

	private AvatarTable _avatarTable;
	private bool[] _isAvatarInSet = null;
	private ItemTableList _itemTableList;

	public bool _lock;

	#region properties

	public AvatarTable avatarTable
	{
		get
		{
			// A null lookup result is not cached, so each access retries. Changing _avatarID after
			// a row has been cached does not refresh it.
			if( _avatarTable == null && itemTableList != null )
			{
				_avatarTable = itemTableList.GetAvatar( _avatarID );
			}
			return _avatarTable;
		}
	}

	public AvatarKeyType guid
	{
		get { return _guid; }
		set { _guid = value; }
	}

	public int avatartId
	{
		get { return _avatarID; }
		set { _avatarID = value; }
	}

	public int rank
	{
		get { return _rank; }
		set { _rank = value; }
	}

 	public List<JsonEquipOptions> equipOptions
	{
		get { return _equipOptions; }
		set { _equipOptions = value; }
	}

	public CharacterKeyType characterGUID
	{
		get { return _characterGUID; }
		set { _characterGUID = value; }
	}

	public bool[] isAvatarInSet
	{
		get 
		{ 
			// Allocated on first read with one entry per avatar item set, sized by
			// GameSetupTable.MaxCharacterAvatarItemSet, and all entries start false.
			if( _isAvatarInSet == null )
			{
				_isAvatarInSet = new bool[TableManager.instance.GetTable<GameSetupTable>().MaxCharacterAvatarItemSet];
			}
			return _isAvatarInSet; 
		}
		set 
		{
			if( _isAvatarInSet == null )
			{
                _isAvatarInSet = new bool[TableManager.instance.GetTable<GameSetupTable>().MaxCharacterAvatarItemSet];
			}
			_isAvatarInSet = value; 
		}
	}

	public int count
	{
		get { return _count; }
		set { _count = value; }
	}

	public bool isNewItem
	{
		get { return _isNewItem; }
		set { _isNewItem = value; }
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
		set
		{
			_itemTableList = value;
		}
	}

	#endregion

	#region public method

	public AvatarData( int avatarId )
	{
		this._avatarID = avatarId;
		this._equipOptions = new List<JsonEquipOptions>();
	}

	public string GetEquipMarkSpriteName()
	{
        // Only the DecoWeapon slot type picks the first sprite name; every other slot type gets
        // the second.
        if (avatarTable.equipSlotType == CharacterAvatarParts.DecoWeapon) {
			return "a1_icon_atk";
		} else {
			return "a1_icon_def";
		}
	}

    public int GetIntStat(IntStatType statType)
    {
        int stat = 0;
        // Returns 0 when the avatar row cannot be found or no stat type is requested.
        if (avatarTable == null || statType == IntStatType.None)
        {
            return stat;
        }

        // An option counts only if its ID is nonzero, it is a stat option, its table row exists
        // and its int stat type matches. Each value is cast to int before adding, so fractions
        // drop per option: 2.7 and 3.5 give 2 + 3 = 5.
        for (int i = 0; i < _equipOptions.Count; ++i)
        {
            if (_equipOptions[i].OptionId == 0) continue;

            if (!ItemOptionTable.IsStatOption(_equipOptions[i].OptionId)) continue;

            ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_equipOptions[i].OptionId);    
            if (optionTable != null)
            {
                if (statType == optionTable.optionAsIntStatType)
                {
                    stat += (int)_equipOptions[i].OptionValue;
                }
            }
        }
        return stat;
    }

    public float GetFloatStat(FloatStatType statType)
    {
        float stat = 0f;
        // Uses the same filter as GetIntStat but matches the float stat type and sums without
        // truncation, so 2.7 and 3.5 give 6.2.
        if (avatarTable == null || statType == FloatStatType.None)
        {
            return stat;
        }

        for (int i = 0; i < _equipOptions.Count; ++i)
        {
            if (_equipOptions[i].OptionId == 0) continue;

            if (!ItemOptionTable.IsStatOption(_equipOptions[i].OptionId)) continue;

            ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_equipOptions[i].OptionId);
            if (optionTable != null)
            {
                if (statType == optionTable.optionAsFloatStatType)
                {
                    stat += _equipOptions[i].OptionValue;
                }
            }
        }
        return stat;
    }

	public string GetNameString()
	{
		return TableManager.instance.GetItemStringData( avatarTable.nameStringId );
	}

	public string GetNameStringID()
	{
		return avatarTable.nameStringId;
	}

	public bool IsLock
	{
		get{ return _lock; }
		set{ _lock = value; }
	}

	#endregion

}
