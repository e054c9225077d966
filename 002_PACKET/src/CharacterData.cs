/*
 * Holds one character's state for the client: identity, class, level and experience, skills,
 * customization, equipment and avatar sets, and derived combat stats. LoadCharacterData (server
 * JSON) or LoadCharacterDataFromXML fills the fields and builds the item-set lists, then calls
 * SetPlayerStat. SetPlayerStat picks a base stat row from ActorStatTable, and RefreshCachedStat
 * adds account stats, the selected equipment and avatar sets, set bonuses and element bonuses into
 * _cachedStat before rebuilding the option caches. A parallel simulation path fills the nest lists
 * through InsertNestEquip and uses SetPlayerStat_Simulation and the _Simulation refreshes instead
 * of PlayerData lookups. Static helpers turn class enum names into prefab paths; they need the
 * army folder map loaded first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Most lookups go through TableManager tables, and item keys are resolved through _playerData. One
/// of the load methods must set _playerData before any equipment, avatar or stat query runs.
/// </summary>
public class CharacterData : ITeamListData
{
	/// <summary>
	/// Stays DefaultValue until a load method assigns it. It is passed to each BaseSkillData and
	/// attribute slot created for this character.
	/// </summary>
	private CharacterKeyType _guid = CharacterKeyType.DefaultValue;
	/// <summary>
	/// Equipment and avatar sets hold only keys, and this object resolves them to EquipData and
	/// AvatarData. SetCharacterBasePartsInfo passes null instead of it when nestSimulated is set.
	/// </summary>
	private PlayerData _playerData;
	/// <summary>
	/// Base stat row for class, promotion level and level, chosen by SetPlayerStat. Every cached
	/// stat starts from its values.
	/// </summary>
	private PlayerStat _playerStat;
	/// <summary>
	/// Final totals returned by GetCachedIntStat and GetCachedFloatStat. SetPlayerStat creates it
	/// anew, and the refreshes overwrite it in place, one index at a time.
	/// </summary>
	private BaseStat _cachedStat;
	/// <summary>
	/// Account-wide bonus added to every stat. It may be null, as LoadCharacterDataFromXML passes,
	/// and the refreshes and GetNoEquip methods then skip it.
	/// </summary>
	private BaseStat _accountCachedStat;

	// 아바타 세팅 정보, 장비 세팅 정보
	private Dictionary<string, List<CharacterAvatarParts>> _avatarSetItemDictionary;
	/// <summary>
	/// Option ids granted by the selected avatar set's set bonuses, rebuilt by
	/// RefreshSetItemOptionList. Stat options are added to cached stats; the other options go
	/// through CachingSkillTrustOption.
	/// </summary>
	private List<int> _avatarSetItemOptionList;
	/// <summary>
	/// Maps a set option type name to the equip slots in the selected set that carry it. The length
	/// of each list is the piece count that unlocks that type's set bonuses.
	/// </summary>
	private Dictionary<string, List<CharacterEquipParts>> _equipSetItemDictionary;
	/// <summary>
	/// Equipment counterpart of _avatarSetItemOptionList, filled from the selected equipment set.
	/// </summary>
	private List<int> _equipSetItemOptionList;

	// 패시브 스킬 정보
	private PassiveSkillStat _passiveSkill;

	// Character Common Information
	private CharacterClassType _characterClass;
	/// <summary>
	/// Filled lazily by mainClassType; NONE marks it as not resolved yet. The classType setter does
	/// not reset it.
	/// </summary>
	private CharacterClassType _mainClassType;
	/// <summary>
	/// Cached on the first read of className. It keeps its value if classType changes later.
	/// </summary>
	private string _className;
	/// <summary>
	/// Cached on the first read of characterTable. Like _className, it is not cleared when the
	/// class changes.
	/// </summary>
	private CharacterCreateData _characterTable;
	private string _name = string.Empty;

	/// <summary>
	/// Together with class and level, it selects the stat row, the promotion data and the AI name.
	/// </summary>
	private int _promotionLevel = 1;
	private int _level = 1;
	/// <summary>
	/// Total experience across all levels, not the progress within the current level. The exp
	/// property subtracts the level's cumulative threshold from it.
	/// </summary>
	private int _exp = 0;
	private int _skillPoint = 0;

	/// <summary>
	/// LoadCharacterData derives it from the promotion row; LoadCharacterDataFromXML reads it from
	/// the AI_ID attribute.
	/// </summary>
	private string _aiId = string.Empty;

	/// <summary>
	/// Read from PartyPos or PartyPosition on load and written back by SaveCharacterDataToXML. It
	/// is separate from the UI position below.
	/// </summary>
	private int _partyPosition = 0;
	private int _uiPartyPosition = 0; // UI에서 보여지는 파티 위치 

	/// <summary>
	/// Maps a unit folder name to its art sub-folder and is shared by all characters.
	/// LoadArmyResInfo or EditorLoadArmyResInfo fills it, and GetArmyPrefabDir needs one of them to
	/// have run.
	/// </summary>
	public static Dictionary<string, string> s_ArmyPrefabDirDic = null;

	public PlayerData playerData { get { return _playerData; } }
	public PlayerStat playerStat { get { return _playerStat; } }
	public PassiveSkillStat passiveSkill { get { return _passiveSkill; } }

	/// <summary>
	/// Returns the owner's key. When no player data is attached yet, it logs a warning and returns
	/// PlayerKeyType.DefaultValue.
	/// </summary>
	public PlayerKeyType GetUserGUID() { 
		if (_playerData != null) {
			return _playerData.guid;
		} else {
			GLog.Debug.LogWarning("playerData is Null");
		}
		return PlayerKeyType.DefaultValue;
	}

	public CharacterKeyType guid { get { return _guid; } }
	/// <summary>
	/// Same value as guid; both read _guid.
	/// </summary>
	public CharacterKeyType GUID { get { return guid; } }
	public string name { 
		get { return _name; }
		set { _name = value; }
	}
	/// <summary>
	/// Default Class Type
	/// </summary>
	public CharacterClassType classType {
		// The setter writes only _characterClass. mainClassType, className and characterTable keep
		// any value cached for the previous class.
		get { return _characterClass; }
		set { _characterClass = value; }
	}

	public int promotionLevel { 
		get { return _promotionLevel; } 
		set { _promotionLevel = value; }
	}

	/// <summary>
	/// Default Main Type
	/// </summary>
	public CharacterClassType mainClassType 
	{
		// On the first read it resolves the main class through StaticFunction.GetMainClassType and
		// keeps it. If that returns NONE, the lookup repeats on every read.
		get { 
			if(_mainClassType == CharacterClassType.NONE)
			{
				_mainClassType = StaticFunction.GetMainClassType(_characterClass);
			}
			return _mainClassType;
		}
	}

	/// <summary>
	/// ALL_CLASS always matches. Otherwise the type must equal the exact class or the main class
	/// from mainClassType.
	/// </summary>
	public bool CheckClassType (CharacterClassType type)
	{
		if (type == CharacterClassType.ALL_CLASS) {
			return true;
		}

		if (classType == type) {
			return true;
		}

		if (mainClassType == type) {
			return true;
		}

		return false;
	} 

	public string className { //job name
		get {
			// Null or empty means not loaded yet. The name then comes from the CharacterTable row
			// for classType and is cached.
			if (string.IsNullOrEmpty(_className)) {
				_className = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(classType).className;
			}
			return _className;
		}
	}

	public CharacterCreateData characterTable {
		get {
			// Loaded once from CharacterTable. A null result is looked up again on each read.
			if (_characterTable == null) {
				_characterTable = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(classType);
			}
			return _characterTable;
		}
	}

	public string classNameByPromotionLevel { //job name
		get{
			// Unlike className, this reads the promotion row on every call, so it follows
			// promotionLevel changes. A missing row for the pair fails on the null result.
			return GetPromotionData().className;
		}
	}

	public int level {
		get { return _level; }
	}

	/// <summary>
	/// Sets level and total experience directly, with no level-up steps, quest updates or stat
	/// refresh. inexp is a total, on the same scale as _exp.
	/// </summary>
	public void SetCheatLevelExp(int inlevel, int inexp) {
		_level = inlevel;
		_exp = inexp;
	}

	public int exp {
		get
		{
			// Experience within the current level is the total minus the level's cumulative
			// threshold. Example: at level 2 with sumCharacterExp 100 and _exp 250, it returns
			// 150.
			LvXpTable lvTable = TableManager.instance.GetTable <ItemTableList>().GetLvXp(_level);
			int currentCharacterExp = _exp - lvTable.sumCharacterExp;

			return currentCharacterExp;
		}
	}

	public int maxExp
	{
		get
		{
			// Experience needed to finish the current level, from the same LvXp row that exp and
			// AddCharacterExp use. Continuing the example, a characterExp of 200 gives a bar of
			// 150 out of 200.
			LvXpTable lvTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_level);
			
			return lvTable.characterExp;
		}
	}

	public int realExp {
		// The raw cumulative total, as stored and saved.
		get { return _exp; }
	}

	public int skillPoint { 
		get { return _skillPoint; } 
		set { _skillPoint = value;} 
	}

	public Dictionary<string, List<CharacterAvatarParts>> avatarSetItemDictionary { get { return _avatarSetItemDictionary; } }
	public Dictionary<string, List<CharacterEquipParts>> equipSetItemDictionary { get { return _equipSetItemDictionary; } }

	public string aiId { get { return _aiId; } }

	//파티 위치 설정
	public int partyPosition {
		set { _partyPosition = value; }
		get { return _partyPosition; }
	}

	//UI 에서 보여지는 파티 위치 설정
	public int uiPartyPosition {
		set { _uiPartyPosition = value; }
		get { return _uiPartyPosition; }
	}

	/// <summary>
	/// Strips a trailing Normal suffix, or else a Pet suffix, then drops the first two characters
	/// and parses the rest case-insensitively as a class member. Example: pfAbcdNormal becomes
	/// pfAbcd, then Abcd. A suffix found at index 0 is left in place, and a name that is not a
	/// member makes Enum.Parse throw.
	/// </summary>
	public static CharacterClassType GetCharacterClassType ( string actorName )
	{
		int normalIndex = actorName.IndexOf("Normal") ;
		if(normalIndex>0)
			actorName = actorName.Substring(0 , normalIndex);
		else {
			int petIndex = actorName.IndexOf("Pet");
			if(petIndex > 0)
				actorName = actorName.Substring(0 , petIndex);
		}
		return (CharacterClassType) System.Enum.Parse(typeof(CharacterClassType), actorName.Substring(2), true);
	}

	/// <summary>
	/// Static form for any class and promotion level. It returns whatever PromotionTable gives,
	/// including null for a missing pair.
	/// </summary>
	public static PromotionData GetPromotionData(CharacterClassType classType, int promotionLevel)
	{
		return TableManager.instance.GetTable<PromotionTable>().GetPromotionData(classType , promotionLevel);
	}

	/// <summary>
	/// Instance form that uses this character's class and promotion level.
	/// </summary>
	public PromotionData GetPromotionData()
	{
		return TableManager.instance.GetTable<PromotionTable>().GetPromotionData(classType , promotionLevel);
	}

	/// <summary>
	/// orig needs at least one character, or Substring throws. Example: ABCD becomes Abcd.
	/// </summary>
	public static string ConvertName(string orig)
	{
		//첫글자로 대문자로 바꾸고 나머지는 모두 소문자로
		return string.Format("{0}{1}", orig.Substring(0, 1).ToUpper() , orig.Substring(1).ToLower());
	}

	/// <summary>
	/// Returns empty for MAX and above. Otherwise it drops the last four characters of the member
	/// name, capitalizes the rest and prefixes pf. Example: a member ABCD1234 gives pfAbcd.
	/// </summary>
	public static string GetCharacterJsonName(CharacterClassType classType)
	{
		if (classType >= CharacterClassType.MAX)
			return string.Empty;

		var convert = classType.ToString();
		// A member name shorter than four characters makes Substring throw.
		convert = convert.Substring(0, convert.Length - 4);

		return string.Format("pf{0}", ConvertName(convert)); 
	}

	/// <summary>
	/// Loads the map through jRes, releases that resource path, then parses the asset into the
	/// shared dictionary, replacing any earlier map.
	/// </summary>
	public static void LoadArmyResInfo()
	{	
		string infoFilePath = "Units/Army/ArmyFolderInfo";

		TextAsset data = jRes.LoadData<TextAsset>(infoFilePath, "None");
		jRes.FreeData(infoFilePath, "None");

		ByteReader reader = new ByteReader(data);
		s_ArmyPrefabDirDic = reader.ReadDictionary();
	}

	/// <summary>
	/// Same parse as LoadArmyResInfo, but the asset comes from Unity's Resources.Load and nothing
	/// is freed afterwards.
	/// </summary>
	public static void EditorLoadArmyResInfo()
	{
		string infoFilePath = "Units/Army/ArmyFolderInfo";
		TextAsset data = Resources.Load<TextAsset>(infoFilePath);

		ByteReader reader = new ByteReader(data);
		s_ArmyPrefabDirDic = reader.ReadDictionary();
	}

	/// <summary>
	/// Returns convertBasic alone, or convertBasic plus a slash and the sub-folder when the map has
	/// a non-empty entry. Example: an entry Abcd to Sub gives Abcd/Sub. The map must be loaded
	/// first, since it is used without a null check.
	/// </summary>
	public static string GetArmyPrefabDir(string convertBasic)
	{
		string artResFolder = string.Empty;
		if (s_ArmyPrefabDirDic.TryGetValue(convertBasic, out artResFolder) && false == string.IsNullOrEmpty(artResFolder))
		{
			return convertBasic +"/"+artResFolder;
		}

		return convertBasic;
	}

	/// <summary>
	/// Builds Units/Army/, then the folder from GetArmyPrefabDir, then pf and the unit name.
	/// Example: unit Abcd with sub-folder Sub gives Units/Army/Abcd/Sub/pfAbcd; with no entry it
	/// gives Units/Army/Abcd/pfAbcd.
	/// </summary>
	public static string GetCharacterPrefabName(CharacterClassType classType)
	{
		if (classType >= CharacterClassType.MAX)
			return string.Empty;

		var convert = classType.ToString();
		convert = convert.Substring(0, convert.Length - 4);
		var unitName = ConvertName(convert);
		
		return string.Format("Units/Army/{0}/pf{1}", GetArmyPrefabDir(unitName), unitName);
	}

	/// <summary>
	/// Same path scheme with a Pet suffix. It is bounded by MAX_CHARACTER instead of MAX, so
	/// members at or above MAX_CHARACTER get an empty string.
	/// </summary>
	public static string GetCharacterDeadPetPrefabName(CharacterClassType mainClass)
	{
		if (mainClass >= CharacterClassType.MAX_CHARACTER)
			return string.Empty;

		var convert = mainClass.ToString();
		convert = convert.Substring(0, convert.Length - 4);
		var unitName = ConvertName(convert);
		
		return string.Format("Units/Army/{0}/pf{1}Pet", GetArmyPrefabDir(unitName), unitName);
	}

	/// <summary>
	/// Same scheme with a Normal suffix. GetCharacterClassType strips the Normal and Pet suffixes
	/// back off when it maps an actor name to a class.
	/// </summary>
	public static string GetVillageCharacterPrefabName(CharacterClassType classType)
	{
		if (classType >= CharacterClassType.MAX)
			return string.Empty;

		var convert = classType.ToString();
		convert = convert.Substring(0, convert.Length - 4);
		var unitName = ConvertName(convert);
		
		return string.Format("Units/Army/{0}/pf{1}Normal", GetArmyPrefabDir(unitName), unitName);
	}

	/// <summary>
	/// Reads the AI name from the promotion row. A missing row is logged as an error and falls back
	/// to AI_Idle, so loading continues.
	/// </summary>
	public static string GetCharacterAiName(CharacterClassType classType, int promotionLevel)
	{
		var table = GetPromotionData(classType, promotionLevel);
		if (table != null)
			return table.aiName;
		
		GLog.Debug.LogError(string.Format("PromotionData is NULL : classType [{0}], promotionLevel [{1}]", classType, promotionLevel));
		return "AI_Idle";
	}

	///////////////////////////////////////////////////////////////////////////////

	private List<CharacterBasePartsInfo> _basePartsList = new List<CharacterBasePartsInfo>();

	/// <summary>
	/// Simulation-only equipment built by InsertNestEquip. The _Simulation refreshes read stats and
	/// options from these lists instead of from PlayerData.
	/// </summary>
	private List<EquipData> _nestEquipList = new List<EquipData>();
	/// <summary>
	/// Show flag per equip slot, 1 or 0. Only the first item inserted for a slot sets it.
	/// </summary>
	private Dictionary<CharacterEquipParts, int> _nestEquipShowFlag = new Dictionary<CharacterEquipParts, int>();
	private List<AvatarData> _nestAvatarList = new List<AvatarData>();
	/// <summary>
	/// Show flag per avatar slot, added when an avatar is inserted.
	/// </summary>
	private Dictionary<CharacterAvatarParts, int> _nestAvatarShowFlag = new Dictionary<CharacterAvatarParts, int>();

	/// <summary>
	/// When true, SetCharacterBasePartsInfo builds the body without player data.
	/// </summary>
	public bool nestSimulated { // Modify By Simulation
		get { return _nestSimulated; } 
		set { _nestSimulated = value; }
	}

	/// <summary>
	/// An EquipID of 0 means an empty slot and is ignored. Rarity, grade, level and the equip
	/// options are copied, socket options become gem options, and the legendary option is copied
	/// only when its id is non-zero.
	/// </summary>
	public void InsertNestEquip(NestEquipData inData) // Modify By Simulation
	{
		if (inData.EquipID == 0) {
			return;
		}

		EquipData data = new EquipData(inData.EquipID);
		data.rarity = inData.Rarity;
		data.grade = inData.Grade;
		data.level = inData.Level;

		for (int i = 0; i < inData.equipOptions.Count; i++)
		{
			JsonEquipOptions option = new JsonEquipOptions();
			option.OptionId = inData.equipOptions[i].optionID;
			option.OptionValue = inData.equipOptions[i].optionValue;

			data._equipOptions.Add(option);
		}

		for (int i = 0; i < inData.socketOptions.Count; i++) {
			JsonEquipOptions option = new JsonEquipOptions();
			option.OptionId = inData.socketOptions[i].optionID;
			option.OptionValue = inData.socketOptions[i].optionValue;

			data._gemOptions.Add(option);
		}

		if (inData.legendaryOption.optionID != 0) {
			data._legendaryOption.OptionId = inData.legendaryOption.optionID;
			data._legendaryOption.OptionValue = inData.legendaryOption.optionValue;
		}

		// Items are appended, so two items for one slot both stay in the list and both count in
		// the simulated totals.
		_nestEquipList.Add(data);

		// ContainsKey keeps the first item's flag for a slot; a later item in the same slot leaves
		// it unchanged.
		if (!_nestEquipShowFlag.ContainsKey(data.equipBaseTable.equipSlotType)) {
			_nestEquipShowFlag.Add(data.equipBaseTable.equipSlotType, inData.bShow == false ? 0 : 1);
		}
	}
	/// <summary>
	/// Returns the first simulated item with this equipment id, or null.
	/// </summary>
	public EquipData GetNestEquipItem(int id)
	{
		for (int i = 0; i < _nestEquipList.Count; i++)
		{
			if (_nestEquipList[i].equipmentId == id)
			{
				return _nestEquipList[i];
			}
		}

		return null;
	}
	/// <summary>
	/// Returns the equipment id of the first simulated item in that slot, or 0 when the slot has
	/// none.
	/// </summary>
	public int GetNestEquipItem(CharacterEquipParts parts)
	{
		for (int i = 0; i < _nestEquipList.Count; i++)
		{
			if (_nestEquipList[i].equipBaseTable.equipSlotType == parts)
			{
				return _nestEquipList[i]._equipmentId;
			}
		}

		return 0;
	}
	/// <summary>
	/// Same search, returning the item itself or null.
	/// </summary>
	public EquipData GetNestEquipItemByParts(CharacterEquipParts parts)
	{
		for (int i = 0; i < _nestEquipList.Count; i++)
		{
			if (_nestEquipList[i].equipBaseTable.equipSlotType == parts)
			{
				return _nestEquipList[i];
			}
		}

		return null;
	}
	/// <summary>
	/// A slot with no recorded flag reads as 0.
	/// </summary>
	public int GetNestEquipShowFlag(CharacterEquipParts parts)
	{
		if (_nestEquipShowFlag.ContainsKey(parts))
		{
			return _nestEquipShowFlag[parts];
		}

		return 0;
	}
	/// <summary>
	/// An AvatarID of 0 is ignored. The avatar options are copied and the item is appended; there
	/// are no rarity, grade or legendary fields to carry.
	/// </summary>
	public void InsertNestEquip(NestAvatarData inData) // Modify By Simulation
	{
		if (inData.AvatarID == 0) {
			return;
		}

		AvatarData data = new AvatarData(inData.AvatarID);

		for (int i = 0; i < inData.avatarOptions.Count; i++) {
			JsonEquipOptions option = new JsonEquipOptions();
			option.OptionId = inData.avatarOptions[i].optionID;
			option.OptionValue = inData.avatarOptions[i].optionValue;

			data._equipOptions.Add(option);
		}

		_nestAvatarList.Add(data);

		// Each avatar slot may be inserted only once: Add throws on a repeated slot, and by then
		// the item has already been appended to the list.
		_nestAvatarShowFlag.Add(data.avatarTable.equipSlotType, inData.bShow == false ? 0 : 1);
	}
	/// <summary>
	/// Returns the first simulated avatar with this id, or null.
	/// </summary>
	public AvatarData GetNestAvatar(int id)
	{
		for (int i = 0; i < _nestAvatarList.Count; i++)
		{
			if (_nestAvatarList[i].avatartId == id)
			{
				return _nestAvatarList[i];
			}
		}

		return null;
	}
	/// <summary>
	/// Returns the id of the first simulated avatar in that slot, or 0.
	/// </summary>
	public int GetNestAvatar(CharacterAvatarParts parts)
	{
		for (int i = 0; i < _nestAvatarList.Count; i++)
		{
			if (_nestAvatarList[i].avatarTable.equipSlotType == parts)
			{
				return _nestAvatarList[i].avatartId;
			}
		}

		return 0;
	}
	/// <summary>
	/// Same search, returning the avatar itself or null.
	/// </summary>
	public AvatarData GetNestAvatarByParts(CharacterAvatarParts parts)
	{
		for (int i = 0; i < _nestAvatarList.Count; i++)
		{
			if (_nestAvatarList[i].avatarTable.equipSlotType == parts)
			{
				return _nestAvatarList[i];
			}
		}

		return null;
	}
	/// <summary>
	/// A slot with no recorded flag reads as 0.
	/// </summary>
	public int GetNestAvatarShowFlag(CharacterAvatarParts parts)
	{
		if (_nestAvatarShowFlag.ContainsKey(parts))
		{
			return _nestAvatarShowFlag[parts];
		}

		return 0;
	}

	/// <summary>
	/// One entry per preset. Each partsList holds equipment keys indexed by equip part minus one,
	/// with DefaultValue for an empty slot.
	/// </summary>
	private List<EquipItemSet> _equipItemSetData = new List<EquipItemSet>();

	// equip item
	public List<EquipItemSet> equipItemSetData { get { return _equipItemSetData; } }

	/// <summary>
	/// The stat refreshes, option caches, show flags and GetEquipItemData read only this set.
	/// Changing it does not refresh anything by itself; OnChangedEquip does that.
	/// </summary>
	private int _selectEquipItemSetIndex = 0;

	public int selectEquipItemSetIndex {
		get { return _selectEquipItemSetIndex; }
		set { _selectEquipItemSetIndex = value; }
	}

	/// <summary>
	/// There is no bounds check, so an index outside the list throws.
	/// </summary>
	public EquipItemSet GetSelectEquipItemSet() {
		return equipItemSetData[selectEquipItemSetIndex];
	}
	
	/// <summary>
	/// Checks every set, not only the selected one, so an item counts as equipped if any preset
	/// holds it.
	/// </summary>
	public bool IsEquipItem(EquipmentKeyType guid)
	{
		for (int i = 0; i < equipItemSetData.Count; ++i) {
			if (equipItemSetData[i].partsList.Contains(guid))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 when the slot is empty, the key does not resolve or the slot type does not match.
	/// </summary>
	public int GetEquipItemID(CharacterEquipParts equipPartsType) {
		var table = GetEquipItemData(equipPartsType);
		if (table != null) {
			return table.equipmentId;
		}

		return 0;
	}

	/// <summary>
	/// Reads the key at index part minus one in the selected set and returns the item only if its
	/// base table slot matches. Example: a part whose enum value is 3 reads partsList[2].
	/// Accessory2 reads its own index but is checked against Accessory, so an item whose slot type
	/// is Accessory passes at either position.
	/// </summary>
	public EquipData GetEquipItemData(CharacterEquipParts equipPartsType) {
		if (_equipItemSetData.Count == 0)
			return null;

		int _parts = (int)equipPartsType - 1;

		CharacterEquipParts targetPart = equipPartsType;
		if( targetPart == CharacterEquipParts.Accessory2) {
			targetPart = CharacterEquipParts.Accessory;
		}
		
		// If the selected set is shorter than the index, the result is null instead of an
		// exception.
		if (_parts < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count) {
			if (_equipItemSetData[_selectEquipItemSetIndex].partsList[_parts].IsValid ()) {
				var table = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList[_parts]);
				if (table != null && table.equipBaseTable != null && table.equipBaseTable.equipSlotType == targetPart )
					return table;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null for an index past the end; negative indices are not checked.
	/// </summary>
	public EquipItemSet GetEquipItemSet(int index)
	{
		if (_equipItemSetData.Count <= index)
			return null;

		return _equipItemSetData[index];
	}
	/// <summary>
	/// Replaces a set only at an existing index. The list never grows here, and stats are not
	/// refreshed.
	/// </summary>
	public void SetEquipItemSet(int index, EquipItemSet data)
	{
		if (_equipItemSetData.Count > index)
		{
			_equipItemSetData[index] = data;
		}
	}

	// avatar item
	private List<AvatarItemSet> _avatarItemSetData = new List<AvatarItemSet>();

	/// <summary>
	/// Parallel to the equipment sets. ShouldHideEquipPartsByAvatarItem indexes partsList by avatar
	/// part minus one, while GetAvatarItemData scans it by slot type.
	/// </summary>
	public List<AvatarItemSet> avatarItemSetData { get { return _avatarItemSetData; } }

	private int _selectAvatarItemSetIndex = 0;

	/// <summary>
	/// This index also selects the show flag set used by GetAvatarShowFlag and
	/// GetSelectAvatarShowFlagSet.
	/// </summary>
	public int selectAvatarItemSetIndex {
		get { return _selectAvatarItemSetIndex; }
		set { _selectAvatarItemSetIndex = value; }
	}

	/// <summary>
	/// Returns null when the index is past the end, while GetSelectEquipItemSet indexes without a
	/// check.
	/// </summary>
	public AvatarItemSet GetSelectAvatarItemSet()
	{
		if (avatarItemSetData.Count <= selectAvatarItemSetIndex) {
			return null;
		}

		return avatarItemSetData[selectAvatarItemSetIndex];
	}

	/// <summary>
	/// Any set counts, as in IsEquipItem.
	/// </summary>
	public bool IsAvatarItem(AvatarKeyType guid)
	{
		for (int i = 0; i < avatarItemSetData.Count; ++i) {
			if (avatarItemSetData[i].partsList.Contains(guid))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the avatar's id, or 0 when nothing in the selected set matches.
	/// </summary>
	public int GetAvatarItemID(CharacterAvatarParts avatarPartsType) {
		var table = GetAvatarItemData(avatarPartsType);
		if (table != null) {
			return table.avatartId;
		}
		return 0;
	}

	/// <summary>
	/// Scans every key in the selected set, skips empty keys and unresolved items, and returns the
	/// first item whose table slot equals the requested part. Here the position in partsList does
	/// not matter.
	/// </summary>
	public AvatarData GetAvatarItemData(CharacterAvatarParts avatarPartsType) {
		if (_avatarItemSetData.Count == 0)
			return null;

		for (int i = 0; i < _avatarItemSetData[_selectAvatarItemSetIndex].partsList.Count; i++)
		{
			if (_avatarItemSetData[_selectAvatarItemSetIndex].partsList[i] == AvatarKeyType.DefaultValue)
				continue;

			var table = _playerData.GetAvatarData(_avatarItemSetData[_selectAvatarItemSetIndex].partsList[i]);
			if( table == null || table.avatarTable == null)
				continue;

			if (table.avatarTable.equipSlotType == avatarPartsType)
			{
				return table;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null for an index past the end.
	/// </summary>
	public AvatarItemSet GetAvatarItemSet(int index)
	{
		if (_avatarItemSetData.Count <= index)
			return null;

		return _avatarItemSetData[index];
	}
	/// <summary>
	/// Replaces only an existing index; the list is never grown.
	/// </summary>
	public void SetAvatarItemSet(int index, AvatarItemSet data)
	{
		if (_avatarItemSetData.Count > index)
		{
			_avatarItemSetData[index] = data;
		}
	}

	// avatar show flag
	private List<AvatarShowFlagSet> _avatarShowFlagSetData = new List<AvatarShowFlagSet>();

	/// <summary>
	/// One flag set per avatar set index. Each flagList is indexed by avatar part minus one.
	/// </summary>
	public List<AvatarShowFlagSet> avatarShowFlagSetData { get { return _avatarShowFlagSetData; } }

	/// <summary>
	/// Indexes with the selected avatar set index and no bounds check.
	/// </summary>
	public AvatarShowFlagSet GetSelectAvatarShowFlagSet()
	{
		return avatarShowFlagSetData[selectAvatarItemSetIndex];
	}
	/// <summary>
	/// Reads the flag at part minus one in the selected set with no range or count check. The flag
	/// sets must be loaded with full lists before this runs.
	/// </summary>
	public int GetAvatarShowFlag(CharacterAvatarParts avatarPartsType)
	{
		return _avatarShowFlagSetData[_selectAvatarItemSetIndex].flagList[(int)avatarPartsType - 1];
	}
	/// <summary>
	/// Returns null for an index past the end.
	/// </summary>
	public AvatarShowFlagSet GetAvatarShowFlagSet(int index)
	{
		if (_avatarShowFlagSetData.Count <= index)
			return null;

		return _avatarShowFlagSetData[index];
	}
	/// <summary>
	/// Replaces only an existing index.
	/// </summary>
	public void SetAvatarShowFlagSet(int index, AvatarShowFlagSet data)
	{
		if (_avatarShowFlagSetData.Count > index)
		{
			_avatarShowFlagSetData[index] = data;
		}
	}
	/// <summary>
	/// AvatarData : Avatar DressSlot Process
	/// </summary>
	public bool ShouldHideEquipPartsByAvatarItem(CharacterEquipParts equipParts)
	{		
		// Maps the equip part to the avatar slot that covers it: Helmet to Hat; Armor, Pants,
		// Glove and Boots to Dress; both weapons to DecoWeapon. Other parts stay None and are
		// never hidden. A part is hidden only when that avatar slot's show flag is 1 and the
		// selected avatar set holds a resolvable avatar with a non-zero id there.
		CharacterAvatarParts targetParts = CharacterAvatarParts.None;

		switch(equipParts)
		{
		case CharacterEquipParts.Helmet:
			targetParts = CharacterAvatarParts.Hat;
			break;
		case CharacterEquipParts.Armor:
		case CharacterEquipParts.Pants:
		case CharacterEquipParts.Glove:
		case CharacterEquipParts.Boots:
			targetParts = CharacterAvatarParts.Dress;
			break;
		case CharacterEquipParts.MainWeapon:
		case CharacterEquipParts.SubWeapon:
			targetParts = CharacterAvatarParts.DecoWeapon;
			break;
		}

		if(targetParts != CharacterAvatarParts.None)
		{
			if(GetAvatarShowFlag(targetParts) == 1)
			{
				var avatarItemSet = GetSelectAvatarItemSet();
				// Requires a selected avatar set to exist, since the result of
				// GetSelectAvatarItemSet is used without a null test. The avatar set is indexed by
				// slot minus one.
				var avatarItemTableId = avatarItemSet.partsList[(int)targetParts - 1];

				if(avatarItemTableId != AvatarKeyType.DefaultValue)
				{
					var avatar = _playerData.GetAvatarData(avatarItemSet.partsList[(int)targetParts - 1]);
					if(avatar != null && avatar.avatartId != 0)
						return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Equipment show flags reuse the AvatarShowFlagSet type. They are indexed by equipment set
	/// index, then by equip part minus one.
	/// </summary>
	private List<AvatarShowFlagSet> _equipShowFlagSetData = new List<AvatarShowFlagSet>();

	public List<AvatarShowFlagSet> equipShowFlagSetData { get { return _equipShowFlagSetData; } }

	/// <summary>
	/// Returns 0 when no flag sets exist or the selected set's list is empty. Otherwise it reads
	/// part minus one without a range check.
	/// </summary>
	public int GetEquipShowFlag(CharacterEquipParts equipPartsType)
	{		
		if (_equipShowFlagSetData.Count == 0)
		{
			return 0;
		}

		if (_equipShowFlagSetData[_selectEquipItemSetIndex].flagList.Count == 0)
		{
			return 0;
		}

		return _equipShowFlagSetData[_selectEquipItemSetIndex].flagList[(int)equipPartsType - 1];
	}
	/// <summary>
	/// Replaces only an existing index.
	/// </summary>
	public void SetEquipShowFlagSet(int index, AvatarShowFlagSet data)
	{
		if (_equipShowFlagSetData.Count > index)
		{
			_equipShowFlagSetData[index] = data;
		}
	}
	/// <summary>
	/// Indexes with the selected equipment set index and no bounds check.
	/// </summary>
	public AvatarShowFlagSet GetSelectEquipShowFlagSet()
	{
		return equipShowFlagSetData[selectEquipItemSetIndex];
	}

	// skill data
	private List<BaseSkillData> _skillDataList = new List<BaseSkillData>();

	/// <summary>
	/// Learned base skills, each with its attribute skill slots. The skill checks and
	/// RefreshCachedSkillEffectType walk this list.
	/// </summary>
	public List<BaseSkillData> skillDataList { get { return _skillDataList; } }

	// customize info
	private bool _nestSimulated = false;

	/// <summary>
	/// Parsed from HTML color strings on load and written back as # plus RRGGBBAA by
	/// SaveCharacterDataToXML.
	/// </summary>
	private Color _eyeColor;
	private Color _hairColor1;
	private Color _hairColor2;
	private Color _hairColor3;

	/// <summary>
	/// LoadCharacterData takes these from the JSON data; LoadCharacterDataFromXML sets fixed
	/// values.
	/// </summary>
	private float _hairShininess = 0.0f;
	private float _hairIntensity = 0.0f;

	/// <summary>
	/// Only the face and hair entries are written to XML; eyes and makeup come only from JSON.
	/// </summary>
	private string _hairPrefab;
	private string _facePrefab;
	private string _eyesFormPath;
	private string _makeupPath;

	/// <summary>
	/// Holds the same list object as the loaded JSON data; no copy is made.
	/// </summary>
	private List<int> _openCustomizeIDs;

	public Color eyeColor { get { return _eyeColor; } set { _eyeColor = value; } }
	public Color hairColor1 { get { return _hairColor1; } set { _hairColor1 = value; } }
	public Color hairColor2 { get { return _hairColor2; } set { _hairColor2 = value; } }
	public Color hairColor3 { get { return _hairColor3; } set { _hairColor3 = value; } }

	public float hairShininess { get { return _hairShininess; } set { _hairShininess = value; } }
	public float hairIntensity { get { return _hairIntensity; } set { _hairIntensity = value; } }

	public string hairPrefab { get { return _hairPrefab; } set { _hairPrefab = value; } }
	public string facePrefab { get { return _facePrefab; } set { _facePrefab = value; } }
	public string eyesFormPath { get { return _eyesFormPath; } set { _eyesFormPath = value; } }
	public string makeupPath { get { return _makeupPath; } set { _makeupPath = value; } }

	public List<int> openCustomizeIDs { get { return _openCustomizeIDs; } set { _openCustomizeIDs = value; } }

	/// <summary>
	/// Recomputed only when CheckPossbleToLearnNewSkill runs, not when level, skill points or
	/// skills change.
	/// </summary>
	private bool _isPossibleToLearnNewSkill = false;

	public bool isPossibleToLearnNewSkill { get { return _isPossibleToLearnNewSkill; } }

	/// <summary>
	/// Sets the flag when at least one attribute skill row for the class is new to the character
	/// and affordable. For each row it finds the owned base skill with the same baseSkillID; rows
	/// whose base skill is not owned are skipped. That base skill must have no promotion quest or a
	/// cleared one. The row counts as owned when an owned attribute id in the same group is at
	/// least the row id. Otherwise promotion level, level and skill points must all reach the row's
	/// requirements.
	/// </summary>
	public void CheckPossbleToLearnNewSkill()
	{
		_isPossibleToLearnNewSkill = false;

		// The indexer throws if the table has no entry for the class.
		var skillTableList = TableManager.instance.GetTable<SkillTable>().dictAttributeSkillDatalList[classType];

		bool equal = false;
		bool promotionQuestClear = false;

		AttributeSkillTableData skillData = null;

		for (int i = 0; i < skillTableList.Count; ++i) {

			skillData = skillTableList [i];

			equal = false;
			promotionQuestClear = false;

			for (int j = 0; j < _skillDataList.Count; ++j) {

				if (skillData.baseSkillID == _skillDataList [j].baseSkillId) {

					// && binds tighter than ||, so the test passes when the quest id is positive
					// and cleared, or when the id is 0.
					if (_skillDataList [j].promotionQuestID > 0 && _skillDataList [j].isPromotionQuestClear || _skillDataList[j].promotionQuestID == 0) {

						promotionQuestClear = true;

					}

					for (int k = 0; k < _skillDataList [j].attributeSkillData.Count; ++k) {

						if (_skillDataList [j].attributeSkillData [k].attributeSkillId == 0)
							continue;

						// Groups ids by integer division by 10. Example: owned 1202 and row 1203
						// are both in group 120; 1202 is below 1203, so the row is not yet
						// learned. An owned 1205 would mark it learned.
						int checkIndex = _skillDataList [j].attributeSkillData [k].attributeSkillId / 10;
						int targetIndex = skillData.skillId / 10;

						if (checkIndex != targetIndex)
							continue;

						if (_skillDataList [j].attributeSkillData [k].attributeSkillId >= skillData.skillId) {

							equal = true;

							break;
						}
					}

					if (equal)
						break;
				}
			}

			// Skips rows whose base skill is not owned, whose promotion quest blocks them, or that
			// are already reached.
			if (promotionQuestClear == false || equal == true) {
				continue;
			}

			if (skillData.promotionLevel <= promotionLevel) {

				if (skillData.requireLevel <= level) {

					if (skillData.consumeSp <= skillPoint) {

						_isPossibleToLearnNewSkill = true;
					}
				}
			}

			// One learnable row is enough, so the scan stops.
			if (_isPossibleToLearnNewSkill)
				break;
		}
	}
	/// <summary>
	/// 스킬을 구매 할 수 있는지 판단 방법이 판단하며 
	/// 생각보다 변수가 하나의 함수에 판단하기에 모호해서
	/// </summary>
	/// <returns><c>true</c>, if skill can be bought, <c>false</c> otherwise.</returns>
	/// <param name="skillId">Skill identifier.</param>
	public bool IsBuySkill(int skillId)
	{
		// Gold comes from GameManager.instance.playerData, not from this character's _playerData.
		// The row must exist, or the field access fails. Skill points are not checked here.
		var table = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, skillId);
		
		if (table.requireLevel > level || table.consumGold > GameManager.instance.playerData.gold)
			return false;

		return true;
	}

	/// <summary>
	/// Matches base skill ids only; attribute ids do not match here, unlike FindSkillData.
	/// </summary>
	public BaseSkillData GetSkillData(int skillId)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			if (_skillDataList[i].baseSkillId == skillId)
			{
				return _skillDataList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Searches every attribute slot of every base skill and returns the first slot with this
	/// attribute id, or null.
	/// </summary>
	public AttributeSkillData GetAttributeSkillData(int skillId)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			for( int j = 0; j < _skillDataList[i].attributeSkillData.Count; j++) {
				if (_skillDataList[i].attributeSkillData[j].attributeSkillId == skillId) {
					return _skillDataList[i].attributeSkillData[j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the SkillTable rows of all owned base skills for the given class and drops ids with
	/// no row. No filter by category is applied. The parameter hides the classType property.
	/// </summary>
	public List<BaseSkillTableData> GetPassiveSkillData(CharacterClassType classType)
	{
		List<BaseSkillTableData> tempObjectList = new List<BaseSkillTableData>();
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			var table = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, _skillDataList[i].baseSkillId);
			if( table != null) {
				tempObjectList.Add(table);
			}
		}

		return tempObjectList;
	}

	/// <summary>
	/// Offers the id to each base skill in turn. The first one that accepts it ends the loop, and
	/// the skill-driven effect caches are rebuilt.
	/// </summary>
	public bool ChangeSkill(int skillId)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			if (_skillDataList[i].ChangeSkill(_characterClass, skillId))
			{
				RefreshCachedSkillEffectType();
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first owned base skill whose table row lists the action in aniKindList. The
	/// match uses ActionKind.ToString(), so the table strings must equal the enum member names.
	/// </summary>
	public BaseSkillData GetBaseSkillData(CharacterClassType classType, ActionKind actionKind)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			BaseSkillTableData table = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, _skillDataList[i].baseSkillId);
			if (table == null)
			{
				continue;
			}

			for (int j = 0; j < table.aniKindList.Count; j++)
			{
				if (table.aniKindList[j] == actionKind.ToString())
				{
					return _skillDataList[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Same search over aniKindListForConditionalSkill.
	/// </summary>
	public BaseSkillData GetBaseSkillDataForConditionalSkill(CharacterClassType classType, ActionKind actionKind)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			BaseSkillTableData table = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, _skillDataList[i].baseSkillId);
			if (table == null)
			{
				continue;
			}

			for (int j = 0; j < table.aniKindListForConditionalSkill.Count; j++)
			{
				if (table.aniKindListForConditionalSkill[j] == actionKind.ToString())
				{
					return _skillDataList[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// True if the id matches a base skill id or any attribute skill id.
	/// </summary>
	public bool FindSkillData(int skillId)
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			if (_skillDataList[i].baseSkillId == skillId)
			{
				return true;
			}

			for (int j = 0; j < _skillDataList[i].attributeSkillData.Count; j++)
			{
				if (_skillDataList[i].attributeSkillData[j].attributeSkillId == skillId)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True as soon as any attribute slot reports SkillGruopType.LOW for the id.
	/// </summary>
	public bool FindSkillGroup(int skillId) 
	{
		for (int i = 0; i < _skillDataList.Count; i++)
		{
			for (int j = 0; j < _skillDataList[i].attributeSkillData.Count; j++)
			{
				if (_skillDataList [i].attributeSkillData [j].CheckSkillGroup (skillId) == SkillGruopType.LOW) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the base stat row with two fallbacks: first the given promotion and level, then one
	/// promotion lower at the same level, then promotion 1 at level 1. It returns false only if all
	/// three miss. It then stores the account stat, creates a fresh _cachedStat, and rebuilds
	/// stats, weapon elements, passive data and skill effect caches, in that order.
	/// </summary>
	public bool SetPlayerStat(BaseStat accountCachedStat)
	{
		//레벨에 따라서 스텟 테이블에서 기본 스텟을 가져옴.
		_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass , _promotionLevel, _level);
		if (playerStat == null)
		{
			GLog.Debug.LogWarning("not find player data. characterClass : " + _characterClass + " , level : " + _level + " , promotionlevel : " + _promotionLevel );
			_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass , _promotionLevel - 1, _level);
			if (playerStat == null)
			{
				_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass, 1, 1);
                if (playerStat == null)
                    return false;
			}
		}

		// Stored before RefreshCachedStat, which adds it to every stat; null means no account
		// bonus.
		_accountCachedStat = accountCachedStat;

		// RefreshCachedStat writes into this object by index, so it must exist first.
		_cachedStat = new BaseStat();
		RefreshCachedStat();

		// Runs after the stat refresh; both read the selected equipment set.
		CachingWeaponElementalType();

		//패시브 스킬
		_passiveSkill = SetPassiveStat();

		// Returns early when there are no skills. In that case the earlier caches stay until
		// ChangeSkill rebuilds them, as in the XML load, which calls this before reading skills.
		RefreshCachedSkillEffectType();

        return true;
	}

	/// <summary>
	/// Level and promotion come from info and overwrite the fields, then the same three-step stat
	/// lookup follows. The refresh reads nest items and the account values in info. Skill effect
	/// caches are not rebuilt here.
	/// </summary>
	public bool SetPlayerStat_Simulation(NestPartyInfo info)
	{
		//레벨에 따라서 스텟 테이블에서 기본 스텟을 가져옴.
		_level = info.level;
		_promotionLevel = info.promotionlevel;
		_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass , _promotionLevel, _level);
		if (playerStat == null)
		{
			GLog.Debug.LogError("not find player data. characterClass : " + _characterClass + " , level : " + _level );

			_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass , _promotionLevel - 1, _level);
			if (playerStat == null)
			{
				_playerStat = TableManager.instance.GetTable<ActorStatTable>().GetPlayerStat(_characterClass, 1, 1);
				if (playerStat == null)
					return false;
			}
		}

		_cachedStat = new BaseStat();
		RefreshCachedStat_Simulation(info);

		CachingWeaponElementalType();

		//패시브 스킬
		_passiveSkill = SetPassiveStat();

		return true;
	}

	/// <summary>
	/// Returns a new PassiveSkillStat with default field values; the GetPassiveStat methods read
	/// it.
	/// </summary>
	PassiveSkillStat SetPassiveStat()
	{
		PassiveSkillStat passive = new PassiveSkillStat();

		return passive;
	}

	private ActorBody _actorBody;

	/// <summary>
	/// Creates a new ActorBody on each call; in simulation it passes null instead of _playerData.
	/// OnChangedEquip and OnChangedAvatar use _actorBody, so this method or SetActorBody must run
	/// before them.
	/// </summary>
	public void SetCharacterBasePartsInfo(Transform trans) // Modify By Simulation
	{
		_actorBody = new ActorBody();

        if (nestSimulated)
        {
            _actorBody.CreateActorBody(null, this, trans);
        }
        else {
            _actorBody.CreateActorBody(_playerData, this, trans);
        }
	}

	/// <summary>
	/// An index at or past the list count logs an error and returns null.
	/// </summary>
	public CharacterBasePartsInfo GetBasePartsInfo(CharacterPrefabParts partsSlot)
	{
		if (partsSlot >= (CharacterPrefabParts)_basePartsList.Count)
		{
			GLog.Debug.LogError("[" + "GetBasePartsInfo" + "]" + " Parts is NULL " + "[" + partsSlot +"]");
			return null;
		}

		return _basePartsList[(int)partsSlot];
	}

	/// <summary>
	/// Adds to the cumulative total, then levels up while the total reaches the end of the current
	/// level. It stops at level 60 or when a level row is missing, and each level-up notifies
	/// QuestTable. Example: at level 1 with sum 0 and characterExp 100, a gain of 250 moves to
	/// level 2. If level 2 has sum 100 and characterExp 200, 250 is below 300 and the loop stops.
	/// Stats are not refreshed.
	/// </summary>
	public void AddCharacterExp(int exp)
	{
		_exp += exp;

		while (_level < 60)
		{
			LvXpTable lvXpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_level);
			if (lvXpTable == null)
			{
				GLog.Debug.LogError("[" + "AddCharacterExp" + "]" + " Table is None " + "[" + _level + "]");
				break;
			}

			if (_exp >= (lvXpTable.sumCharacterExp + lvXpTable.characterExp))
			{
				if (_level < 60)
				{
					++_level;
					TableManager.instance.GetTable<QuestTable>().UpdateQuestByCharacterLevelUp(_characterClass, _level);
				}
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Fills the character from server JSON. Base skills already in the list are skipped by id, so
	/// a repeated call does not duplicate skills. The set lists are rebuilt at their GameSetupTable
	/// sizes and overwritten from the data before SetPlayerStat, whose refresh reads the selected
	/// sets. CheckPossbleToLearnNewSkill runs last because it needs skills, level and skill points.
	/// </summary>
	public void LoadCharacterData(JsonCharacter data, PlayerData playerData)
	{
		_playerData = playerData;
		_guid = data.GUID;
		_name = data.CharacterName;
		_characterClass = (CharacterClassType)data.Class;
		_level = data.Level;
		_exp = data.EXP;
		_skillPoint = data.SkillPoint;
		_promotionLevel = data.PromotionLevel;

		for (int i = 0; i < data.BaseSkillData.Count; ++i)
		{
			bool find = false;
			for (int j = 0; j < _skillDataList.Count; ++j)
			{
				if (_skillDataList[j].baseSkillId == data.BaseSkillData[i].baseSkillId)
				{
					find = true;
					break;
				}
			}

			if (find)
			{
				continue;
			}

			BaseSkillData skillData = new BaseSkillData(_guid);
			// The list keeps the BaseSkillData object from the JSON data itself.
			skillData = data.BaseSkillData[i];

			// A table row must exist for each loaded base skill; category and property are copied
			// from it.
			var skillTable = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(_characterClass, skillData.baseSkillId);
			skillData.baseSkillCategory = skillTable.category;
			skillData.skillProperty = skillTable.skillProperty;

			// Stamps the base skill id onto every attribute slot of this skill.
			for (int j = 0; j < data.BaseSkillData[i].attributeSkillData.Count; j++) {
				data.BaseSkillData[i].attributeSkillData[j].baseSkillId = data.BaseSkillData[i].baseSkillId;
			}

			_skillDataList.Add(skillData);
		}

		// Uses Unity's HTML color parsing; the bool result is ignored.
		ColorUtility.TryParseHtmlString(data.EyeColor, out _eyeColor);
		ColorUtility.TryParseHtmlString(data.HairColor1, out _hairColor1);
		ColorUtility.TryParseHtmlString(data.HairColor2, out _hairColor2);
		ColorUtility.TryParseHtmlString(data.HairColor3, out _hairColor3);

		_hairShininess = data.HairShininess;
		_hairIntensity = data.HairIntensity;

		hairPrefab = data.HairType;
		facePrefab = data.FaceType;
		eyesFormPath = data.EyesForm;
		makeupPath = data.Makeup;

		_openCustomizeIDs = data.OpenCustomizeIDs;

		_partyPosition = data.PartyPos;

		// The AI name is derived from class and promotion, not read from the data.
		_aiId = GetCharacterAiName(_characterClass, _promotionLevel);

		equipItemSetData.Clear();

		// Empty sets are always created up to the configured count first, so every index exists
		// even when the data holds fewer sets.
		int maxCharacterEquipItemSet = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;
		for (int i = 0; i < maxCharacterEquipItemSet; ++i)
		{
			EquipItemSet setData = new EquipItemSet();
			equipItemSetData.Add(setData);
		}

		// The data must not hold more sets than the configured maximum, or the indexer throws.
		for (int i = 0; i < data.EquipItemData.Count; i++)
		{
			equipItemSetData[i].partsList = data.EquipItemData[i];
		}

		// Stored unchecked. The stat refreshes skip an out-of-range index, while
		// GetSelectEquipItemSet and GetEquipItemData index with it directly.
		_selectEquipItemSetIndex = data.EquipmentSetIndex;

		int maxCharacterAvatarItemSet = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterAvatarItemSet;

		avatarItemSetData.Clear();
		for (int i = 0; i < maxCharacterAvatarItemSet; ++i)
		{
			AvatarItemSet setData = new AvatarItemSet();
			avatarItemSetData.Add(setData);
		}

		// Avatar data and both flag lists may be null in the data; the empty sets then stay in
		// place.
		if (null != data.AvatarData)
		{
			for (int i = 0; i < data.AvatarData.Count; ++i)
			{
				avatarItemSetData[i].partsList = data.AvatarData[i];
			}
		}

		// Avatar show flag sets use the avatar set maximum.
		avatarShowFlagSetData.Clear();
		for (int i = 0; i < maxCharacterAvatarItemSet; ++i)
		{
			AvatarShowFlagSet setData = new AvatarShowFlagSet();
			avatarShowFlagSetData.Add(setData);
		}

		if (null != data.AvatarShowFlags)
		{
			for (int i = 0; i < data.AvatarShowFlags.Count; ++i)
			{
				avatarShowFlagSetData[i].flagList = data.AvatarShowFlags[i];
			}
		}

		_selectAvatarItemSetIndex = data.AvatarSetIndex;

		// Equipment show flag sets use the equipment set maximum.
		equipShowFlagSetData.Clear();
		for (int i = 0; i < maxCharacterEquipItemSet; ++i)
		{
			AvatarShowFlagSet setData = new AvatarShowFlagSet();
			equipShowFlagSetData.Add(setData);
		}

		if (null != data.EquipShowFlags)
		{
			for (int i = 0; i < data.EquipShowFlags.Count; ++i)
			{
				equipShowFlagSetData[i].flagList = data.EquipShowFlags[i];
			}
		}

		// Uses the account stat cached on the player data; the bool result is not checked.
		SetPlayerStat(playerData.accountCachedStat);

		CheckPossbleToLearnNewSkill();
	}

	/// <summary>
	/// Sets skillAble when something can be learned or raised; it never sets false, so the caller's
	/// value is kept when nothing qualifies. With no owned base skill, the row's required level
	/// decides. Otherwise each attribute slot is checked: an owned slot below its max level needs
	/// the next id's level and SP, and an empty slot needs the table's listed id's level and SP.
	/// </summary>
	void CheckSkill(ref bool skillAble, BaseSkillTableData baseSkillTable, BaseSkillData baseSkill)
	{
		if (baseSkill == null)
		{
			if (baseSkillTable.requireLevel <= level)
			{
				skillAble = true;
			}
		}
		else
		{
			for (int j = 0; j < baseSkillTable.attributeSkillList.Count; ++j)
			{
				// Reads the owned slot at the same index as the table's list, so the owned skill
				// needs at least as many slots as the row.
				int attrSkillId = baseSkill.attributeSkillData[j].attributeSkillId;

				if (0 < attrSkillId)
				{
					AttributeSkillData attrSkill = GetAttributeSkillData(attrSkillId);
					AttributeSkillTableData attrSkillTable = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, attrSkillId);
					if(attrSkill != null && attrSkillTable != null)
					{							
						int skillLevel = attrSkill.GetSkillLevel (false);
						if (attrSkillTable.maxAttribute > skillLevel)
						{							
							// The next level is the id plus one. Example: 2003 below its max looks
							// up 2004, and that row must exist.
							attrSkillTable = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, attrSkillId + 1);

							if (attrSkillTable.requireLevel <= level)
							{
								if (attrSkillTable.consumeSp <= skillPoint)
								{
									skillAble = true;
								}
							}
						}
					}
				}
				else
				{						
					attrSkillId = baseSkillTable.attributeSkillList[j];
					AttributeSkillTableData attrSkillTable = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, attrSkillId);
					
					if(attrSkillTable != null)
					{							
						if (attrSkillTable.requireLevel <= level)
						{
							if (attrSkillTable.consumeSp <= skillPoint)
							{
								skillAble = true;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills the character from a node in the layout SaveCharacterDataToXML writes. A missing
	/// required attribute fails on its null result; PromotionLevel and SelectedItemSet are
	/// optional. SetPlayerStat runs before skills are read, so skill effects are rebuilt only when
	/// ChangeSkill accepts an AttributeSkill id.
	/// </summary>
	public void LoadCharacterDataFromXML(XmlNode xmlNode, PlayerData playerData)
	{
		_playerData = playerData;

		_guid = CharacterKeyType.Parse(xmlNode.Attributes["GUID"].Value);
		_name = xmlNode.Attributes["Name"].Value;
		_characterClass = (CharacterClassType)int.Parse(xmlNode.Attributes["Class"].Value);
		_level = int.Parse(xmlNode.Attributes["Level"].Value);

		if(null != xmlNode.Attributes["PromotionLevel"])
			_promotionLevel = int.Parse(xmlNode.Attributes["PromotionLevel"].Value);

		_exp = int.Parse(xmlNode.Attributes["EXP"].Value);
		_aiId = xmlNode.Attributes["AI_ID"].Value;

		if (null != xmlNode.Attributes["SelectedItemSet"])
			_selectEquipItemSetIndex = int.Parse(xmlNode.Attributes["SelectedItemSet"].Value);

		_partyPosition = int.Parse(xmlNode.Attributes["PartyPosition"].Value);

		equipItemSetData.Clear();

		// A fixed count here, while LoadCharacterData reads it from GameSetupTable. More
		// EquipItemData nodes than this make the indexer throw.
		int maxCharacterEquipItemSet = 5;
		for(int i = 0; i < maxCharacterEquipItemSet; i++)
		{
			EquipItemSet setData = new EquipItemSet();
			equipItemSetData.Add(setData);
		}

		XmlNodeList equipItemSetXmlNodeList = xmlNode.SelectNodes("EquipItemSetList/EquipItemData");
		if(null != equipItemSetXmlNodeList) 
		{
			for (int i = 0; i < equipItemSetXmlNodeList.Count; i++)
			{
				XmlNode itemNode = equipItemSetXmlNodeList.Item(i);
				
				// Seven keys in the same order SaveCharacterDataToXML writes them, Helmet through
				// SubWeapon. Add appends to whatever partsList the new set already holds.
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["Helmet"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["Armor"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["Pants"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["Glove"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["Boots"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["MainWeapon"].Value));
				equipItemSetData[i].partsList.Add(EquipmentKeyType.Parse(itemNode.Attributes["SubWeapon"].Value));
			}
		}

		// This path has no account stat.
		SetPlayerStat(null);

		XmlNode customizeInfoNode = xmlNode.SelectSingleNode("CustomizeInfo");

		ColorUtility.TryParseHtmlString(customizeInfoNode.Attributes["EyeColor"].Value, out _eyeColor);
		ColorUtility.TryParseHtmlString(customizeInfoNode.Attributes["HairColor1"].Value, out _hairColor1);
		ColorUtility.TryParseHtmlString(customizeInfoNode.Attributes["HairColor2"].Value, out _hairColor2);
		ColorUtility.TryParseHtmlString(customizeInfoNode.Attributes["HairColor3"].Value, out _hairColor3);
		// Shininess and intensity are not stored in the XML, so fixed values are used.
		_hairShininess = 8.0f;
		_hairIntensity = 7.0f;

		_facePrefab = customizeInfoNode.Attributes["FacePrefab"].Value;
		_hairPrefab = customizeInfoNode.Attributes["HairPrefab"].Value;

		// Each BaseSkill element holds one base skill id as text; ids with no table row are
		// skipped.
		XmlNodeList baseSkillList = xmlNode.SelectNodes("BaseSkill");

		if(null != baseSkillList) 
		{
			for (int i = 0; i < baseSkillList.Count; i++)
			{
				XmlNode skillNode = baseSkillList.Item(i);
				string value = skillNode.InnerText;
				int skillId = int.Parse(value);

				var baseSkillTable = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, skillId);
				if (baseSkillTable == null)
				{
					continue;
				}

				BaseSkillData baseSkillData = new BaseSkillData(GUID);
				baseSkillData.baseSkillId = baseSkillTable.skillId;
				baseSkillData.baseSkillCategory = baseSkillTable.category;
				baseSkillData.skillProperty = baseSkillTable.skillProperty;
				baseSkillData.isPromotionQuestClear = true;

				skillDataList.Add(baseSkillData);
			}
		}

		// AttributeSkill ids go through ChangeSkill, so they take effect only for base skills
		// already added above.
		XmlNodeList attrSkillList = xmlNode.SelectNodes("AttributeSkill");

		if(null != attrSkillList) 
		{
			for (int i = 0; i < attrSkillList.Count; i++)
			{
				XmlNode skillNode = attrSkillList.Item(i);
				string value = skillNode.InnerText;
				int skillId = int.Parse(value);

				ChangeSkill(skillId); 
			}
		}

		// BaseSkillList is required, or SelectSingleNode returns null. Each child adds a base
		// skill whose first two attribute slots come from AttributeSkillID1 and AttributeSkillID2,
		// so a new BaseSkillData needs at least two slots. No check is made against skills already
		// added from BaseSkill nodes.
		XmlNode skillListNodeSet = xmlNode.SelectSingleNode("BaseSkillList");

		for (int i = 0; i < skillListNodeSet.ChildNodes.Count; i++)
		{
			BaseSkillData baseSkillData = new BaseSkillData(GUID);

			baseSkillData.baseSkillId = int.Parse(skillListNodeSet.ChildNodes[i].Attributes["BaseSkillID"].Value);

			var baseSkillTable = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, baseSkillData.baseSkillId);
			if (baseSkillTable == null)
			{
				continue;
			}

			baseSkillData.baseSkillCategory = baseSkillTable.category;
			baseSkillData.skillProperty = baseSkillTable.skillProperty;
			baseSkillData.isPromotionQuestClear = true;

			baseSkillData.attributeSkillData[0].baseSkillId = baseSkillData.baseSkillId;
			baseSkillData.attributeSkillData[0].attributeSkillId = int.Parse(skillListNodeSet.ChildNodes[i].Attributes["AttributeSkillID1"].Value);
			baseSkillData.attributeSkillData[0].characterGuid = GUID;
			baseSkillData.attributeSkillData[1].baseSkillId = baseSkillData.baseSkillId;
			baseSkillData.attributeSkillData[1].attributeSkillId = int.Parse(skillListNodeSet.ChildNodes[i].Attributes["AttributeSkillID2"].Value);
			baseSkillData.attributeSkillData[1].characterGuid = GUID;

			skillDataList.Add(baseSkillData);
		}
	}

	/// <summary>
	/// Writes attributes and child elements onto xmlNode: identity, levels, experience, AI id,
	/// selected set and party position, then every equipment set, then the customization, then one
	/// BaseSkillInfo per table base skill of the class.
	/// </summary>
	public void SaveCharacterDataToXML(XmlDocument xmlDoc, XmlNode xmlNode)
	{
		XmlAttribute nodeAttrGuid = xmlDoc.CreateAttribute("GUID");
		nodeAttrGuid.Value = _guid.ToString();
		xmlNode.Attributes.Append(nodeAttrGuid);

		XmlAttribute nodeAttrName = xmlDoc.CreateAttribute("Name");
		nodeAttrName.Value = _name;
		xmlNode.Attributes.Append(nodeAttrName);

		XmlAttribute nodeAttrCharacterClass = xmlDoc.CreateAttribute("Class");
		nodeAttrCharacterClass.Value = ((int)_characterClass).ToString();
		xmlNode.Attributes.Append(nodeAttrCharacterClass);

		XmlAttribute nodeAttrLevel = xmlDoc.CreateAttribute("Level");
		nodeAttrLevel.Value = _level.ToString();
		xmlNode.Attributes.Append(nodeAttrLevel);

		XmlAttribute nodeAttrPromotionLevel = xmlDoc.CreateAttribute("PromotionLevel");
		nodeAttrPromotionLevel.Value = _promotionLevel.ToString();
		xmlNode.Attributes.Append(nodeAttrPromotionLevel);

		XmlAttribute nodeAttrExp = xmlDoc.CreateAttribute("EXP");
		nodeAttrExp.Value = _exp.ToString();
		xmlNode.Attributes.Append(nodeAttrExp);

		XmlAttribute nodeAttrAiId = xmlDoc.CreateAttribute("AI_ID");
		nodeAttrAiId.Value = _aiId.ToString();
		xmlNode.Attributes.Append(nodeAttrAiId);

		XmlAttribute nodeAttrSelectedItemSetIndex = xmlDoc.CreateAttribute("SelectedItemSet");
		nodeAttrSelectedItemSetIndex.Value = _selectEquipItemSetIndex.ToString();
		xmlNode.Attributes.Append(nodeAttrSelectedItemSetIndex);

		XmlAttribute nodeAttrPartyPosition = xmlDoc.CreateAttribute("PartyPosition");
		nodeAttrPartyPosition.Value = _partyPosition.ToString();
		xmlNode.Attributes.Append(nodeAttrPartyPosition);

		XmlNode nodeEquipItemSetList = xmlDoc.CreateNode(XmlNodeType.Element, "EquipItemSetList", string.Empty);
		xmlNode.AppendChild(nodeEquipItemSetList);

		// The character's own sets (GameSetupTable MaxCharacterEquipItemSet of them), each with its parts.
		for (int i = 0; i < equipItemSetData.Count; i++)
		{
			XmlNode nodeEquipItemSetData = xmlDoc.CreateNode(XmlNodeType.Element, "EquipItemData", string.Empty);
			nodeEquipItemSetList.AppendChild(nodeEquipItemSetData);

			XmlAttribute nodeAttrHelmet = xmlDoc.CreateAttribute("Helmet");
			// Each set needs at least seven part keys, read by fixed index 0 to 6.
			nodeAttrHelmet.Value = equipItemSetData[i].partsList[0].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrHelmet);

			XmlAttribute nodeAttrArmor = xmlDoc.CreateAttribute("Armor");
			nodeAttrArmor.Value = equipItemSetData[i].partsList[1].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrArmor);

			XmlAttribute nodeAttrPants = xmlDoc.CreateAttribute("Pants");
			nodeAttrPants.Value = equipItemSetData[i].partsList[2].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrPants);

			XmlAttribute nodeAttrGlove = xmlDoc.CreateAttribute("Glove");
			nodeAttrGlove.Value = equipItemSetData[i].partsList[3].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrGlove);

			XmlAttribute nodeAttrBoots = xmlDoc.CreateAttribute("Boots");
			nodeAttrBoots.Value = equipItemSetData[i].partsList[4].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrBoots);

			XmlAttribute nodeAttrMainWeapon = xmlDoc.CreateAttribute("MainWeapon");
			nodeAttrMainWeapon.Value = equipItemSetData[i].partsList[5].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrMainWeapon);

			XmlAttribute nodeAttrSubWeapon = xmlDoc.CreateAttribute("SubWeapon");
			nodeAttrSubWeapon.Value = equipItemSetData[i].partsList[6].ToString();
			nodeEquipItemSetData.Attributes.Append(nodeAttrSubWeapon);
		}

		XmlNode nodeCustomizeInfo = xmlDoc.CreateNode(XmlNodeType.Element, "CustomizeInfo", string.Empty);
		xmlNode.AppendChild(nodeCustomizeInfo);

		XmlAttribute nodeAttrEyeColor = xmlDoc.CreateAttribute("EyeColor");
		// Written as # plus RRGGBBAA, which TryParseHtmlString reads back on load.
		nodeAttrEyeColor.Value = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(eyeColor));
		nodeCustomizeInfo.Attributes.Append(nodeAttrEyeColor);

		XmlAttribute nodeAttrHairColor1 = xmlDoc.CreateAttribute("HairColor1");
		nodeAttrHairColor1.Value = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(hairColor1));
		nodeCustomizeInfo.Attributes.Append(nodeAttrHairColor1);

		XmlAttribute nodeAttrHairColor2 = xmlDoc.CreateAttribute("HairColor2");
		nodeAttrHairColor2.Value = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(hairColor2));
		nodeCustomizeInfo.Attributes.Append(nodeAttrHairColor2);

		XmlAttribute nodeAttrHairColor3 = xmlDoc.CreateAttribute("HairColor3");
		nodeAttrHairColor3.Value = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(hairColor3));
		nodeCustomizeInfo.Attributes.Append(nodeAttrHairColor3);

		XmlAttribute nodeAttrFacePrefab = xmlDoc.CreateAttribute("FacePrefab");
		nodeAttrFacePrefab.Value = facePrefab;
		nodeCustomizeInfo.Attributes.Append(nodeAttrFacePrefab);

		XmlAttribute nodeAttrHairPrefab = xmlDoc.CreateAttribute("HairPrefab");
		nodeAttrHairPrefab.Value = hairPrefab;
		nodeCustomizeInfo.Attributes.Append(nodeAttrHairPrefab);

		XmlNode nodeSkillList = xmlDoc.CreateNode(XmlNodeType.Element, "BaseSkillList", string.Empty);
		xmlNode.AppendChild(nodeSkillList);

		// The skills come from the class's table entries, not from _skillDataList, so every base
		// skill of the class is written, learned or not.
		Dictionary<CharacterClassType, List<BaseSkillTableData>> baseSkillDataList = TableManager.instance.GetTable<SkillTable>().dictBaseSkillDataList;
		if (baseSkillDataList.ContainsKey(classType))
		{
			var baseSkillList = baseSkillDataList[classType];
			for (int i = 0; i < baseSkillList.Count; i++)
			{
				XmlNode tempXmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "BaseSkillInfo", string.Empty);

				nodeSkillList.AppendChild(tempXmlNode);

				XmlAttribute nodeBaseSkillName = xmlDoc.CreateAttribute("BaseSkillID");
				nodeBaseSkillName.Value = baseSkillList[i].skillId.ToString();

				tempXmlNode.Attributes.Append(nodeBaseSkillName);

				for (int j = 0; j < baseSkillList[i].attributeSkillList.Count; j++)
				{
					AttributeSkillTableData attrSkillTable = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, baseSkillList[i].attributeSkillList[j]);
					// An empty attribute slot (id 0) has no row; it is passed over, as UILoadingBase does.
					if (attrSkillTable == null)
						continue;

					XmlAttribute nodeAttrAttrSkill = xmlDoc.CreateAttribute(string.Format("AttributeSkillID{0}", j + 1));
					// Writes the highest id in the slot's range: the first id plus max level minus
					// one. Example: skillId 3001 with maxAttribute 5 writes 3005. The attribute
					// name uses j + 1, so a skipped slot leaves a gap in the numbering.
					nodeAttrAttrSkill.Value = (attrSkillTable.skillId + attrSkillTable.maxAttribute - 1).ToString();

					tempXmlNode.Attributes.Append(nodeAttrAttrSkill);
				}
			}
		}
	}

	public ActorBody GetActorBody() {
		return _actorBody;
	}

	/// <summary>
	/// Stores and returns the given body, replacing the one made by SetCharacterBasePartsInfo.
	/// </summary>
	public ActorBody SetActorBody(ActorBody actorBody) {
		return _actorBody = actorBody;
	}

	#region Cached Stat

	/// <summary>
	/// Trust option effects grouped by trigger and by buff or debuff. RefreshSkillTrustOption
	/// rebuilds them all, and the getters below return them by reference.
	/// </summary>
	private List<CachedTrustStatusEffect> _cachedPerHitStatusEffectList_Buff;
	private List<CachedTrustStatusEffect> _cachedPerHitStatusEffectList_Debuff;
	private List<CachedTrustStatusEffect> _cachedPerKillStatusEffectList;
	private List<CachedTrustStatusEffect> _cachedPerDamageStatusEffectList_Buff;
	private List<CachedTrustStatusEffect> _cachedPerDamageStatusEffectList_Debuff;
	private List<CachedTrustStatusEffect> _cachedStunBreakStatusEffectList_Buff;
	private List<CachedTrustStatusEffect> _cachedStunBreakStatusEffectList_Debuff;
	private List<CachedTrustStatusEffect> _cachedPartsBreakStatusEffectList_Buff;
	private List<CachedTrustStatusEffect> _cachedPartsBreakStatusEffectList_Debuff;
	/// <summary>
	/// Permanent effects keep only the status effect names.
	/// </summary>
	private List<string> _cachedPermanenStatusEffectList;
	private List<CachedTrustValue> _cachedTrustCriticalRateList;
	private List<CachedTrustValue> _cachedTrustAddDamageRateList;
	private List<CachedTrustCondition> _cachedTrustConditionList;
	private List<string> _cachedTrustDescriptionStringIdList;
	/// <summary>
	/// Summed skill option values, keyed by base skill id.
	/// </summary>
	private Dictionary<int, CachedSkillOptionData> _cachedSkillOptionList;

	/// <summary>
	/// Order after an equipment change: stats first, then the body's visible set, then the weapon
	/// elements. _actorBody must already exist.
	/// </summary>
	public void OnChangedEquip()
	{
		RefreshCachedStat();

		_actorBody.RefreshEquipItemSet(GetSelectEquipItemSet());

		CachingWeaponElementalType();
	}

	private ElementalType _cachedMainWeaponElementalType;
	private ElementalType _cachedSubWeaponElementalType;

	/// <summary>
	/// Reads both weapons of the selected set; a missing weapon or base table gives VOID.
	/// </summary>
	void CachingWeaponElementalType()
	{
		var equipInfo = GetEquipItemData(CharacterEquipParts.MainWeapon);
		if (equipInfo != null && equipInfo.equipBaseTable != null) {
			_cachedMainWeaponElementalType = equipInfo.equipBaseTable.elementalType;
		}
		else {
			_cachedMainWeaponElementalType = ElementalType.VOID;
		}

		equipInfo = GetEquipItemData(CharacterEquipParts.SubWeapon);
		if (equipInfo != null && equipInfo.equipBaseTable != null) {
			_cachedSubWeaponElementalType = equipInfo.equipBaseTable.elementalType;
		} else {
			_cachedSubWeaponElementalType = ElementalType.VOID;
		}
	}

	public ElementalType cachedMainWeaponElementalType{
		get { return _cachedMainWeaponElementalType; }
		set { _cachedMainWeaponElementalType = value; }
	}

	public ElementalType cachedSubWeaponElementalType{
		get { return _cachedSubWeaponElementalType; }
		set { _cachedSubWeaponElementalType = value; }
	}

	/// <summary>
	/// Refreshes stats and the body's avatar set; weapon elements are not affected.
	/// </summary>
	public void OnChangedAvatar()
	{
		RefreshCachedStat();
		_actorBody.RefreshAvatarItemSet(GetSelectAvatarItemSet());
	}
	
	/// <summary>
	/// Rebuilds _cachedStat for every int and float stat index. Each value is the base row plus the
	/// account stat plus each resolvable item in the selected equipment and avatar sets. Then come
	/// set bonuses, elemental bonuses and the Universal_Attack fold, and last the option caches.
	/// _playerStat and _cachedStat must already be set, as SetPlayerStat arranges.
	/// </summary>
	public void RefreshCachedStat()
	{
		// Runs first because the set option lists it builds are read later in this method and in
		// RefreshSkillTrustOption.
		RefreshSetItemOptionList();

		for (int i = 0; i < (int)IntStatType.Max; ++i)
		{
			int stat = _playerStat._intStatType[i];
			if (_accountCachedStat != null)
			{
				stat += _accountCachedStat._intStatType[i];
			}
			
			// An out-of-range selected index skips equipment instead of throwing.
			if (_selectEquipItemSetIndex < _equipItemSetData.Count)
			{
				EquipData temp = null;
				for (int j = 0; j < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count; j++)
				{
					if (_equipItemSetData[_selectEquipItemSetIndex].partsList[j] == EquipmentKeyType.DefaultValue)
						continue;

					temp = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList [j]);	
					if (temp == null)
						continue;

					// Equipment stats are read with false as the second argument, as in the float
					// pass below.
					stat += temp.GetIntStat((IntStatType)i, false);
				}
			}

			if (_selectAvatarItemSetIndex < _avatarItemSetData.Count)
			{
				AvatarData temp = null;
				for (int j = 0; j < _avatarItemSetData[_selectAvatarItemSetIndex].partsList.Count; j++)
				{				
					if (_avatarItemSetData[_selectAvatarItemSetIndex].partsList[j] == AvatarKeyType.DefaultValue)
						continue;

					temp = _playerData.GetAvatarData(_avatarItemSetData[_selectAvatarItemSetIndex].partsList [j]);	
					if (temp == null)
						continue;

					stat += temp.GetIntStat((IntStatType)i);
				}
			}

            _cachedStat._intStatType[i] = stat;
		}

		for (int i = 0; i < (int)FloatStatType.Max; ++i)
		{
			float stat = _playerStat._floatStatType[i];
			if (_accountCachedStat != null)
			{
				stat += _accountCachedStat._floatStatType[i];
			}
			
			if (_selectEquipItemSetIndex < _equipItemSetData.Count)
			{
				EquipData temp = null;
				for (int j = 0; j < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count; j++)
				{
					if (_equipItemSetData[_selectEquipItemSetIndex].partsList[j] == EquipmentKeyType.DefaultValue)
						continue;

					temp = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList [j]);	
					if (temp == null)
						continue;

					stat += temp.GetFloatStat((FloatStatType)i, false);
				}
			}

			if (_selectAvatarItemSetIndex < _avatarItemSetData.Count)
			{
				AvatarData temp = null;
				for (int j = 0; j < _avatarItemSetData[_selectAvatarItemSetIndex].partsList.Count; j++)
				{				
					if (_avatarItemSetData[_selectAvatarItemSetIndex].partsList[j] == AvatarKeyType.DefaultValue)
						continue;

					temp = _playerData.GetAvatarData(_avatarItemSetData[_selectAvatarItemSetIndex].partsList [j]);	
					if (temp == null)
						continue;

					stat += temp.GetFloatStat((FloatStatType)i);
				}
			}

            _cachedStat._floatStatType[i] = stat;
		}

		// Only stat-type set options apply here, using the table's minValue as a fixed amount. Int
		// values parse with the current culture, and float values with InvariantCulture.
		if (null != _avatarSetItemOptionList)
		{
			for (int i = 0; i < _avatarSetItemOptionList.Count; i++)
			{
				if (ItemOptionTable.IsStatOption(_avatarSetItemOptionList[i]) == false)
					continue;
				
				var table = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_avatarSetItemOptionList[i]);
				if (table != null)
				{
					if (table.IsIntStatType())
					{
                        _cachedStat._intStatType[(int)table.optionAsIntStatType] += int.Parse(table.minValue);
					}
					else if (table.IsFloatStatType())
					{
                        _cachedStat._floatStatType[(int)table.optionAsFloatStatType] += float.Parse(table.minValue, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}

		if (null != _equipSetItemOptionList)
		{
			for (int i = 0; i < _equipSetItemOptionList.Count; i++)
			{
				if (ItemOptionTable.IsStatOption(_equipSetItemOptionList[i]) == false)
					continue;
				
				var table = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_equipSetItemOptionList[i]);
				if (table != null)
				{
					if (table.IsIntStatType())
					{
                        _cachedStat._intStatType[(int)table.optionAsIntStatType] += int.Parse(table.minValue);
					}
					else if (table.IsFloatStatType())
					{
                        _cachedStat._floatStatType[(int)table.optionAsFloatStatType] += float.Parse(table.minValue, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}

		if (_selectEquipItemSetIndex < _equipItemSetData.Count)
		{
			EquipData temp = null;
			for (int j = 0; j < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count; j++)
			{
				if (_equipItemSetData[_selectEquipItemSetIndex].partsList[j] == EquipmentKeyType.DefaultValue)
					continue;

				temp = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList [j]);	
				if (temp == null)
					continue;

				if (temp.equipBaseTable == null)
					continue;
				
				// Items with a NONE or VOID element add nothing.
				if(temp.equipBaseTable.elementalType == ElementalType.NONE || temp.equipBaseTable.elementalType == ElementalType.VOID)
					continue;

				switch(temp.equipBaseTable.equipSlotType) {
				case CharacterEquipParts.MainWeapon:
				case CharacterEquipParts.SubWeapon:
                        // Each weapon adds 0.125 to the attack stat at Attack_ElementalFire plus
                        // element minus one. This needs element values to start at 1 and follow
                        // the order of those stats. Example: an element of value 2 adds to the
                        // stat one after Attack_ElementalFire, and two weapons of that element add
                        // 0.25.
                        _cachedStat._floatStatType[(int)FloatStatType.Attack_ElementalFire + (int)temp.equipBaseTable.elementalType - 1] += 0.125f;
					break;
				case CharacterEquipParts.Helmet:
				case CharacterEquipParts.Armor:
				case CharacterEquipParts.Pants:
				case CharacterEquipParts.Glove:
				case CharacterEquipParts.Boots:
                        // Each armour piece adds 0.05 to the defense stat of the element returned
                        // by BattleUtility.DefenseCounterElementalType, not of the item's own
                        // element. Five pieces give 0.25.
                        _cachedStat._floatStatType[(int)FloatStatType.Defense_ElementalFire + (int)BattleUtility.DefenseCounterElementalType(temp.equipBaseTable.elementalType) - 1] += 0.05f;
					break;
				}
			}
		}

		// Universal_Attack is moved into physical or magical attack by the class's attackAttrType,
		// then cleared. Example: Universal_Attack 10 and Attack_Physical 100 on a PHYSICAL class
		// become 0 and 110. Any other attack type only clears it.
		if (_cachedStat._intStatType[(int)IntStatType.Universal_Attack] != 0)
		{
			CharacterCreateData createTable = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(classType);

			switch (createTable.attackAttrType)
			{
			case AttackAttrType.PHYSICAL:
                        _cachedStat._intStatType[(int)IntStatType.Attack_Physical] += _cachedStat._intStatType[(int)IntStatType.Universal_Attack];
				break;
			case AttackAttrType.MAGICAL:
                        _cachedStat._intStatType[(int)IntStatType.Attack_Magical] += _cachedStat._intStatType[(int)IntStatType.Universal_Attack];
				break;
			}
			_cachedStat._intStatType[(int)IntStatType.Universal_Attack] = 0;
		}

		// Runs last so that it sees the current set option lists.
		RefreshSkillTrustOption();
	}

	/// <summary>
	/// Creates any missing cache, clears them all, then adds options in this order: selected
	/// equipment options and legendary options, avatar options, then non-stat set options with
	/// value 0. Because everything is cleared first, items no longer equipped leave nothing behind.
	/// </summary>
	void RefreshSkillTrustOption()
	{
		if (_cachedSkillOptionList == null) { _cachedSkillOptionList = new Dictionary<int, CachedSkillOptionData>(); }
		if (_cachedPerHitStatusEffectList_Buff == null) { _cachedPerHitStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerHitStatusEffectList_Debuff == null) { _cachedPerHitStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerKillStatusEffectList == null) { _cachedPerKillStatusEffectList = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerDamageStatusEffectList_Buff == null) { _cachedPerDamageStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerDamageStatusEffectList_Debuff == null) { _cachedPerDamageStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedStunBreakStatusEffectList_Buff == null) { _cachedStunBreakStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedStunBreakStatusEffectList_Debuff == null) { _cachedStunBreakStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPartsBreakStatusEffectList_Buff == null) { _cachedPartsBreakStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPartsBreakStatusEffectList_Debuff == null) { _cachedPartsBreakStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPermanenStatusEffectList == null) { _cachedPermanenStatusEffectList = new List<string>(); }
		if (_cachedTrustCriticalRateList == null) { _cachedTrustCriticalRateList = new List<CachedTrustValue>(); }
		if (_cachedTrustAddDamageRateList == null) { _cachedTrustAddDamageRateList = new List<CachedTrustValue>(); }
		if (_cachedTrustConditionList == null) { _cachedTrustConditionList = new List<CachedTrustCondition>(); }
		if (_cachedTrustDescriptionStringIdList == null) { _cachedTrustDescriptionStringIdList = new List<string>(); }

		_cachedSkillOptionList.Clear();
		_cachedPerHitStatusEffectList_Buff.Clear();
		_cachedPerHitStatusEffectList_Debuff.Clear();
		_cachedPerKillStatusEffectList.Clear();
		_cachedPerDamageStatusEffectList_Buff.Clear();
		_cachedPerDamageStatusEffectList_Debuff.Clear();
		_cachedStunBreakStatusEffectList_Buff.Clear();
		_cachedStunBreakStatusEffectList_Debuff.Clear();
		_cachedPartsBreakStatusEffectList_Buff.Clear();
		_cachedPartsBreakStatusEffectList_Debuff.Clear();
		_cachedPermanenStatusEffectList.Clear();
		_cachedTrustCriticalRateList.Clear();
		_cachedTrustAddDamageRateList.Clear();
		_cachedTrustConditionList.Clear();
		_cachedTrustDescriptionStringIdList.Clear();

		if (_selectEquipItemSetIndex < _equipItemSetData.Count) // Equip Option
		{
			EquipData equipData = null;
			for (int i = 0; i < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count; i++)
			{
				if (_equipItemSetData[_selectEquipItemSetIndex].partsList[i] == EquipmentKeyType.DefaultValue)
					continue;

				equipData = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList[i]);	
				if (equipData == null)
					continue;
                
				if (equipData.equipBaseTable == null)
                    continue;

				for (int j = 0; j < equipData._equipOptions.Count; ++j)
				{
					int optionId = equipData._equipOptions[j].OptionId;
                            
					if (optionId == 0)
					{
						continue;
					}

					// An option that fails CheckRarity for its position is skipped, except on
					// Accessory items, which keep every option.
					if (equipData.CheckRarity(j) == false && equipData.equipBaseTable.equipSlotType != CharacterEquipParts.Accessory)
						continue;

					// Only equipment options pass their Burning flag and BurningValue.
					CachingSkillTrustOption(optionId, equipData._equipOptions[j].OptionValue, equipData._equipOptions[j].Burning, equipData._equipOptions[j].BurningValue);
				}
                
				if (equipData._legendaryOption.OptionId != 0)
				{
					// The legendary id is turned into a trust option for this class, and its group
					// string id is passed along for the description list.
					int trustOptionId = StaticFunction.LegendaryOptionGroup2TrustOption(equipData._legendaryOption.OptionId, classType);
					string legendaryOptionGroupStringId = StaticFunction.GetLegendaryOptionGroupStringId(equipData._legendaryOption.OptionId);
					CachingSkillTrustOption(trustOptionId, equipData._legendaryOption.OptionValue, false, 0f, legendaryOptionGroupStringId);
				}
			}
		}

		if (_selectAvatarItemSetIndex < _avatarItemSetData.Count) // Avatar Option
		{
			AvatarData avatarData = null;
			for (int i = 0; i < _avatarItemSetData[_selectAvatarItemSetIndex].partsList.Count; i++)
			{
				if (_avatarItemSetData[_selectAvatarItemSetIndex].partsList[i] == AvatarKeyType.DefaultValue)
					continue;
				
				avatarData = _playerData.GetAvatarData(_avatarItemSetData[_selectAvatarItemSetIndex].partsList[i]);	
				if (avatarData == null)
					continue;

				for (int j = 0; j < avatarData._equipOptions.Count; ++j)
				{
					int optionId = avatarData._equipOptions[j].OptionId;
					
					if (optionId == 0)
					{
						continue;
					}

					CachingSkillTrustOption(optionId, avatarData._equipOptions[j].OptionValue);
				}
			}
		}

		// RefreshCachedStat calls RefreshSetItemOptionList before this, so both set lists exist
		// here.
		for (int i = 0; i < _avatarSetItemOptionList.Count; i++) // Set Option
		{
			if (ItemOptionTable.IsStatOption(_avatarSetItemOptionList[i]))
				continue;

			// Set options carry no value of their own, so 0 is passed.
			CachingSkillTrustOption(_avatarSetItemOptionList[i], 0f);
		}

		for (int i = 0; i < _equipSetItemOptionList.Count; i++) // Set Option
		{
			if (ItemOptionTable.IsStatOption(_equipSetItemOptionList[i]))
				continue;

			CachingSkillTrustOption(_equipSetItemOptionList[i], 0f);
		}
	}

	/// <summary>
	/// Skill options add their value, plus burningValue when burning is set and positive, into the
	/// optionType slot of the base skill's entry. Example: values 5 and 3 for one base skill and
	/// type give 8, and a burning 2 makes 10. Trust options append the row's condition, status
	/// effects and rates to the matching caches. Ids of neither kind, or with no table row, change
	/// nothing.
	/// </summary>
	private void CachingSkillTrustOption(int optionId, float optionValue, bool burning = false, float burningValue = 0f, string legendaryOptionGroupStringId = "")
	{
		if (ItemOptionTable.IsSkillOption(optionId))
		{
			SkillOptionData table = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData(optionId);
			if (table == null)
			{
				return;
			}

			if (_cachedSkillOptionList.ContainsKey(table.baseSkillId))
			{
				_cachedSkillOptionList[table.baseSkillId]._skillOptionValue[(int)table.optionType] += optionValue;

				if (burning && burningValue > 0f)
				{
					_cachedSkillOptionList[table.baseSkillId]._skillOptionValue[(int)table.optionType] += burningValue;
				}
			}
			else
			{
				CachedSkillOptionData skillData = new CachedSkillOptionData();
				skillData._skillOptionValue[(int)table.optionType] = optionValue;

				if (burning && burningValue > 0f)
				{
					skillData._skillOptionValue[(int)table.optionType] += burningValue;
				}
				_cachedSkillOptionList.Add(table.baseSkillId, skillData);
			}
		}
		else if (ItemOptionTable.IsTrustOption(optionId))
		{
			TrustOptionData table = TableManager.instance.GetTable<TrustOptionTable>().GetTrustOptionData(optionId);
			if (table == null)
			{
				return;
			}

			// The condition text is stored with the condition row for conditionId; each effect
			// below also stores that row.
			if (!string.IsNullOrEmpty(table.trustCondition))
			{
				CachedTrustCondition trustCondition = new CachedTrustCondition();

				trustCondition.trustCondition = table.trustCondition;
				trustCondition.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

				_cachedTrustConditionList.Add(trustCondition);
			}

			if (!string.IsNullOrEmpty(table.perHitStatusEffectList))
			{
				// Lists are comma separated. Empty entries are skipped, and so are names missing
				// from StatusEffectTable.
				string[] perHitStatusEffectStrings = table.perHitStatusEffectList.Split(',');

				for (int i = 0; i < perHitStatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(perHitStatusEffectStrings[i]))
						continue;

					StatusEffectDataInfo tempStatusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(perHitStatusEffectStrings[i]);
			
					if (tempStatusEffect != null)
					{
						CachedTrustStatusEffect CtrustStatusEffect = new CachedTrustStatusEffect();
				
						CtrustStatusEffect.statusEffectList = perHitStatusEffectStrings[i];
						CtrustStatusEffect.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);
				
						// Effects that are neither Buff nor Debuff are dropped.
						if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Buff)
						{
							_cachedPerHitStatusEffectList_Buff.Add(CtrustStatusEffect);
						}
						else if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Debuff)
						{
							_cachedPerHitStatusEffectList_Debuff.Add(CtrustStatusEffect);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(table.perKillStatusEffectList))
			{
				// Per-kill effects are neither checked against StatusEffectTable nor split by buff
				// type.
				string[] perKillStatusEffectStrings = table.perKillStatusEffectList.Split(',');

				for (int i = 0; i < perKillStatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(perKillStatusEffectStrings[i]))
						continue;

					CachedTrustStatusEffect CtrustStatusEffect = new CachedTrustStatusEffect();

					CtrustStatusEffect.statusEffectList = perKillStatusEffectStrings[i];
					CtrustStatusEffect.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

					_cachedPerKillStatusEffectList.Add(CtrustStatusEffect);
				}
			}

			if (!string.IsNullOrEmpty(table.perDamageStatusEffectList))
			{
				string[] perDamageStatusEffectStrings = table.perDamageStatusEffectList.Split(',');

				for (int i = 0; i < perDamageStatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(perDamageStatusEffectStrings[i]))
						continue;

					StatusEffectDataInfo tempStatusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(perDamageStatusEffectStrings[i]);
					
					if (tempStatusEffect != null)
					{
						CachedTrustStatusEffect CtrustStatusEffect = new CachedTrustStatusEffect();
						
						CtrustStatusEffect.statusEffectList = perDamageStatusEffectStrings[i];
						CtrustStatusEffect.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);
						
						if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Buff)
						{
							_cachedPerDamageStatusEffectList_Buff.Add(CtrustStatusEffect);
						}
						else if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Debuff)
						{
							_cachedPerDamageStatusEffectList_Debuff.Add(CtrustStatusEffect);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(table.stunBreakStatusEffectList))
			{
				string[] stunBreakStatusEffectStrings = table.stunBreakStatusEffectList.Split(',');

				for (int i = 0; i < stunBreakStatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(stunBreakStatusEffectStrings[i]))
						continue;

					StatusEffectDataInfo tempStatusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(stunBreakStatusEffectStrings[i]);

					if (tempStatusEffect != null)
					{
						CachedTrustStatusEffect CtrustStatusEffect = new CachedTrustStatusEffect();

						CtrustStatusEffect.statusEffectList = stunBreakStatusEffectStrings[i];
						CtrustStatusEffect.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

						if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Buff)
						{
							_cachedStunBreakStatusEffectList_Buff.Add(CtrustStatusEffect);
						}
						else if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Debuff)
						{
							_cachedStunBreakStatusEffectList_Debuff.Add(CtrustStatusEffect);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(table.partsBreakStatusEffectList))
			{
				string[] partsBreaktatusEffectStrings = table.partsBreakStatusEffectList.Split(',');

				for (int i = 0; i < partsBreaktatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(partsBreaktatusEffectStrings[i]))
						continue;

                    StatusEffectDataInfo tempStatusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(partsBreaktatusEffectStrings[i]);

					if (tempStatusEffect != null)
					{
						CachedTrustStatusEffect CtrustStatusEffect = new CachedTrustStatusEffect();

						CtrustStatusEffect.statusEffectList = partsBreaktatusEffectStrings[i];
						CtrustStatusEffect.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

						if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Buff)
						{
							_cachedPartsBreakStatusEffectList_Buff.Add(CtrustStatusEffect);
						}
						else if (tempStatusEffect.buffType == ActorStatusEffect.BuffType.Debuff)
						{
							_cachedPartsBreakStatusEffectList_Debuff.Add(CtrustStatusEffect);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(table.permanentStatusEffectList))
			{
				string[] permanentStatusEffectStrings = table.permanentStatusEffectList.Split(',');

				for (int i = 0; i < permanentStatusEffectStrings.Length; ++i)
				{
					if (string.IsNullOrEmpty(permanentStatusEffectStrings[i]))
						continue;

					StatusEffectDataInfo tempStatusEffect = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(permanentStatusEffectStrings[i]);

					if (tempStatusEffect != null)
					{
						_cachedPermanenStatusEffectList.Add(permanentStatusEffectStrings[i]);
					}
				}
			}

			// Only positive rates are cached. Each becomes its own entry, so two options at 0.1
			// give two entries, not one of 0.2.
			if (table.criticalRate > 0f)
			{
				CachedTrustValue tempTrustCriticalRate = new CachedTrustValue();

				tempTrustCriticalRate.value = table.criticalRate;
				tempTrustCriticalRate.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

				_cachedTrustCriticalRateList.Add(tempTrustCriticalRate);
			}

			if (table.addDamageRate > 0f)
			{
				CachedTrustValue tempTrustAddDamageRate = new CachedTrustValue();

				tempTrustAddDamageRate.value = table.addDamageRate;
				tempTrustAddDamageRate.contidionData = TableManager.instance.GetTable<ConditionTable>().GetConditionData(table.conditionId);

				_cachedTrustAddDamageRateList.Add(tempTrustAddDamageRate);
			}

			// A legendary group id is stored once, even when several items share it.
			if (!string.IsNullOrEmpty(legendaryOptionGroupStringId))
			{
				if (!_cachedTrustDescriptionStringIdList.Contains(legendaryOptionGroupStringId))
				{
					_cachedTrustDescriptionStringIdList.Add(legendaryOptionGroupStringId);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds both set option lists and slot dictionaries from the selected sets. Each item with
	/// a setOptionType adds its slot under that type. Each type's SetOptionData then grants option
	/// j when the type has at least j plus 2 pieces. Example: three pieces of one type with
	/// setOptionIdList [a, b, c] grant a and b; c needs four.
	/// </summary>
	private void RefreshSetItemOptionList()
	{
		if (null == _avatarSetItemOptionList)
			_avatarSetItemOptionList = new List<int>();

		if (null == _avatarSetItemDictionary)
			_avatarSetItemDictionary = new Dictionary<string, List<CharacterAvatarParts>>();

		_avatarSetItemOptionList.Clear();
		_avatarSetItemDictionary.Clear();

		if (null == _equipSetItemOptionList)
			_equipSetItemOptionList = new List<int>();

		if (null == _equipSetItemDictionary)
			_equipSetItemDictionary = new Dictionary<string, List<CharacterEquipParts>>();

		_equipSetItemOptionList.Clear();
		_equipSetItemDictionary.Clear();

		if (_selectAvatarItemSetIndex < _avatarItemSetData.Count)
		{
			AvatarData temp = null;
			for (int j = 0; j < _avatarItemSetData[_selectAvatarItemSetIndex].partsList.Count; j++)
			{
				if (_avatarItemSetData[_selectAvatarItemSetIndex].partsList[j] == AvatarKeyType.DefaultValue)
					continue;

				temp = _playerData.GetAvatarData(_avatarItemSetData[_selectAvatarItemSetIndex].partsList [j]);	
				if (temp == null || temp.avatarTable == null)
					continue;

				string setOptionType = temp.avatarTable.setOptionType;
				if (string.IsNullOrEmpty(setOptionType))
					continue;

				if (_avatarSetItemDictionary.ContainsKey(setOptionType))
				{
					_avatarSetItemDictionary[setOptionType].Add(temp.avatarTable.equipSlotType);
				}
				else
				{
					List<CharacterAvatarParts> slotList = new List<CharacterAvatarParts>();
					slotList.Add(temp.avatarTable.equipSlotType);

					_avatarSetItemDictionary.Add(setOptionType, slotList);
				}
			}
		}

		Dictionary<string, List<CharacterAvatarParts>>.Enumerator iter2 = _avatarSetItemDictionary.GetEnumerator();
		while (iter2.MoveNext())
		{
			SetOptionData data = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(iter2.Current.Key);
			if (data != null)
			{
				for (int j = 0; j < data.setOptionIdList.Count; j++)
				{
					// Zero option ids are skipped for avatar sets.
					if (iter2.Current.Value.Count >= j + 2 && data.setOptionIdList[j] != 0)
					{
						_avatarSetItemOptionList.Add(data.setOptionIdList[j]);
					}
				}
			}
		}

		if (_selectEquipItemSetIndex < _equipItemSetData.Count)
		{
			EquipData temp = null;
			for (int j = 0; j < _equipItemSetData[_selectEquipItemSetIndex].partsList.Count; j++)
			{
				if (_equipItemSetData[_selectEquipItemSetIndex].partsList[j] == EquipmentKeyType.DefaultValue)
					continue;

				temp = _playerData.GetEquipData(_equipItemSetData[_selectEquipItemSetIndex].partsList [j]);	
				if (temp == null)
					continue;

				string setOptionType = temp.equipBaseTable.setOptionType;
				if (string.IsNullOrEmpty(setOptionType))
					continue;

				if (_equipSetItemDictionary.ContainsKey(setOptionType))
				{
					_equipSetItemDictionary[setOptionType].Add(temp.equipBaseTable.equipSlotType);
				}
				else
				{
					List<CharacterEquipParts> slotList = new List<CharacterEquipParts>();
					slotList.Add(temp.equipBaseTable.equipSlotType);
					
					_equipSetItemDictionary.Add(setOptionType, slotList);
				}
			}
		}

		Dictionary<string, List<CharacterEquipParts>>.Enumerator iter = _equipSetItemDictionary.GetEnumerator();
		while (iter.MoveNext())
		{
			SetOptionData data = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(iter.Current.Key);
			if (data != null)
			{
				for (int j = 0; j < data.setOptionIdList.Count; j++)
				{
					// Same piece rule as for avatar sets; zero ids are not filtered here.
					if (iter.Current.Value.Count >= j + 2)
					{
						_equipSetItemOptionList.Add(data.setOptionIdList[j]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same steps as RefreshCachedStat, with these inputs: the base row, the account values from
	/// info matched by stat index, and every nest item regardless of slot. Example: two accints
	/// entries with ID 3 and values 5 and 7 add 12 to int stat 3.
	/// </summary>
	private void RefreshCachedStat_Simulation(NestPartyInfo info) // Modify By Simulation
	{
		RefreshSetItemOptionList_Simulation();

		for (int i = 0; i < (int)IntStatType.Max; ++i)
		{
			int stat = _playerStat._intStatType[i];

			// Every entry with a matching ID adds, so repeated IDs accumulate.
			for (int j = 0; j < info.accints.Count; j++)
			{
				if (info.accints[j].ID == i)
				{
					stat += info.accints[j].Value;
				}
			}

			for (int j = 0; j < _nestEquipList.Count; j++)
			{
				stat += _nestEquipList[j].GetIntStat((IntStatType)i, false);
			}

			for (int j = 0; j < _nestAvatarList.Count; j++)
			{
				stat += _nestAvatarList[j].GetIntStat((IntStatType)i);
			}

			_cachedStat._intStatType[i] = stat;
		}

		for (int i = 0; i < (int)FloatStatType.Max; ++i)
		{
			float stat = _playerStat._floatStatType[i];

			for (int j = 0; j < info.accfloats.Count; j++)
			{
				if (info.accfloats[j].ID == i)
				{
					stat += info.accfloats[j].Value;
				}
			}

			for (int j = 0; j < _nestEquipList.Count; j++)
			{
				stat += _nestEquipList[j].GetFloatStat((FloatStatType)i, false);
			}
			
			for (int j = 0; j < _nestAvatarList.Count; j++)
			{
				stat += _nestAvatarList[j].GetFloatStat((FloatStatType)i);
			}

			_cachedStat._floatStatType[i] = stat;
		}

		if (null != _avatarSetItemOptionList)
		{
			for (int i = 0; i < _avatarSetItemOptionList.Count; i++)
			{
				if (ItemOptionTable.IsStatOption(_avatarSetItemOptionList[i]) == false)
					continue;
				
				var table = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_avatarSetItemOptionList[i]);
				if (table != null)
				{
					if (table.IsIntStatType())
					{
						_cachedStat._intStatType[(int)table.optionAsIntStatType] += int.Parse(table.minValue);
					}
					else if (table.IsFloatStatType())
					{
						_cachedStat._floatStatType[(int)table.optionAsFloatStatType] += float.Parse(table.minValue, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}

		if (null != _equipSetItemOptionList)
		{
			for (int i = 0; i < _equipSetItemOptionList.Count; i++)
			{
				if (ItemOptionTable.IsStatOption(_equipSetItemOptionList[i]) == false)
					continue;
				
				var table = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_equipSetItemOptionList[i]);
				if (table != null)
				{
					if (table.IsIntStatType())
					{
						_cachedStat._intStatType[(int)table.optionAsIntStatType] += int.Parse(table.minValue);
					}
					else if (table.IsFloatStatType())
					{
						_cachedStat._floatStatType[(int)table.optionAsFloatStatType] += float.Parse(table.minValue, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}

		// Same element bonuses, taken from every nest item; each item must have an equipBaseTable.
		for (int i = 0; i < _nestEquipList.Count; i++)
		{
			if (_nestEquipList[i].equipBaseTable.elementalType == ElementalType.NONE || _nestEquipList[i].equipBaseTable.elementalType == ElementalType.VOID)
				continue;

			switch(_nestEquipList[i].equipBaseTable.equipSlotType) {
			case CharacterEquipParts.MainWeapon:
			case CharacterEquipParts.SubWeapon:
				_cachedStat._floatStatType[(int)FloatStatType.Attack_ElementalFire + (int)_nestEquipList[i].equipBaseTable.elementalType - 1] += 0.125f;
				break;
			case CharacterEquipParts.Helmet:
			case CharacterEquipParts.Armor:
			case CharacterEquipParts.Pants:
			case CharacterEquipParts.Glove:
			case CharacterEquipParts.Boots:
				_cachedStat._floatStatType[(int)FloatStatType.Defense_ElementalFire + (int)BattleUtility.DefenseCounterElementalType(_nestEquipList[i].equipBaseTable.elementalType) - 1] += 0.05f;
				break;
			}
		}

		if (_cachedStat._intStatType[(int)IntStatType.Universal_Attack] != 0)
		{
			CharacterCreateData createTable = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(classType);

			switch (createTable.attackAttrType)
			{
			case AttackAttrType.PHYSICAL:
				_cachedStat._intStatType[(int)IntStatType.Attack_Physical] += _cachedStat._intStatType[(int)IntStatType.Universal_Attack];
				break;
			case AttackAttrType.MAGICAL:
				_cachedStat._intStatType[(int)IntStatType.Attack_Magical] += _cachedStat._intStatType[(int)IntStatType.Universal_Attack];
				break;
			}
			_cachedStat._intStatType[(int)IntStatType.Universal_Attack] = 0;
		}

		RefreshSkillTrustOption_Simulation();
	}

    /// <summary>
    /// Same cache rebuild as RefreshSkillTrustOption, fed from the nest lists. Items without a
    /// table are skipped, and burning values are not passed.
    /// </summary>
    void RefreshSkillTrustOption_Simulation() 
    {
		if (_cachedSkillOptionList == null) {	_cachedSkillOptionList = new Dictionary<int, CachedSkillOptionData>(); }
		if (_cachedPerHitStatusEffectList_Buff == null) { _cachedPerHitStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerHitStatusEffectList_Debuff == null) { _cachedPerHitStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerKillStatusEffectList == null) { _cachedPerKillStatusEffectList = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerDamageStatusEffectList_Buff == null) { _cachedPerDamageStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPerDamageStatusEffectList_Debuff == null) { _cachedPerDamageStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedStunBreakStatusEffectList_Buff == null) { _cachedStunBreakStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedStunBreakStatusEffectList_Debuff == null) { _cachedStunBreakStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPartsBreakStatusEffectList_Buff == null) { _cachedPartsBreakStatusEffectList_Buff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPartsBreakStatusEffectList_Debuff == null) { _cachedPartsBreakStatusEffectList_Debuff = new List<CachedTrustStatusEffect>(); }
		if (_cachedPermanenStatusEffectList == null) { _cachedPermanenStatusEffectList = new List<string>(); }
		if (_cachedTrustCriticalRateList == null) { _cachedTrustCriticalRateList = new List<CachedTrustValue>(); }
		if (_cachedTrustAddDamageRateList == null) { _cachedTrustAddDamageRateList = new List<CachedTrustValue>(); }
		if (_cachedTrustConditionList == null) { _cachedTrustConditionList = new List<CachedTrustCondition>(); }
		if (_cachedTrustDescriptionStringIdList == null) { _cachedTrustDescriptionStringIdList = new List<string>(); }

		_cachedSkillOptionList.Clear();
		_cachedPerHitStatusEffectList_Buff.Clear();
		_cachedPerHitStatusEffectList_Debuff.Clear();
		_cachedPerKillStatusEffectList.Clear();
		_cachedPerDamageStatusEffectList_Buff.Clear();
		_cachedPerDamageStatusEffectList_Debuff.Clear();
		_cachedStunBreakStatusEffectList_Buff.Clear();
		_cachedStunBreakStatusEffectList_Debuff.Clear();
		_cachedPartsBreakStatusEffectList_Buff.Clear();
		_cachedPartsBreakStatusEffectList_Debuff.Clear();
		_cachedPermanenStatusEffectList.Clear();
		_cachedTrustCriticalRateList.Clear();
		_cachedTrustAddDamageRateList.Clear();
		_cachedTrustConditionList.Clear();
		_cachedTrustDescriptionStringIdList.Clear();

		for (int i = 0; i < _nestEquipList.Count; i++) // Equip Option
        {
			if (_nestEquipList[i].equipBaseTable == null)
				continue;

			for (int j = 0; j < _nestEquipList[i]._equipOptions.Count; ++j)
			{
				int optionId = _nestEquipList[i]._equipOptions[j].OptionId;
							
				if (optionId == 0)
				{
					continue;
				}

				if (_nestEquipList[i].CheckRarity(j) == false && _nestEquipList[i].equipBaseTable.equipSlotType != CharacterEquipParts.Accessory)
					continue;

				CachingSkillTrustOption(optionId, _nestEquipList[i]._equipOptions[j].OptionValue);
			}
					
			if (_nestEquipList[i]._legendaryOption.OptionId != 0)
			{
				int trustOptionId = StaticFunction.LegendaryOptionGroup2TrustOption(_nestEquipList[i]._legendaryOption.OptionId, classType);
				string legendaryOptionGroupStringId = StaticFunction.GetLegendaryOptionGroupStringId(_nestEquipList[i]._legendaryOption.OptionId);
				CachingSkillTrustOption(trustOptionId, _nestEquipList[i]._legendaryOption.OptionValue, false, 0f, legendaryOptionGroupStringId);
			}
        }

		for (int i = 0; i < _nestAvatarList.Count; i++) // Avatar Option
		{
			if (_nestAvatarList[i].avatarTable == null)
				continue;

			for (int j = 0; j < _nestAvatarList[i]._equipOptions.Count; ++j)
			{
				int optionId = _nestAvatarList[i]._equipOptions[j].OptionId;
				
				if (optionId == 0)
				{
					continue;
				}

				CachingSkillTrustOption(optionId, _nestAvatarList[i]._equipOptions[j].OptionValue);
			}
		}

		for (int i = 0; i < _avatarSetItemOptionList.Count; i++) // Set Option
		{
			if (ItemOptionTable.IsStatOption(_avatarSetItemOptionList[i]))
				continue;

			CachingSkillTrustOption(_avatarSetItemOptionList[i], 0f);
		}

		for (int i = 0; i < _equipSetItemOptionList.Count; i++) // Set Option
		{
			if (ItemOptionTable.IsStatOption(_equipSetItemOptionList[i]))
				continue;

			CachingSkillTrustOption(_equipSetItemOptionList[i], 0f);
		}
	}

	/// <summary>
	/// Same set counting as RefreshSetItemOptionList, over every nest item. Each item here needs
	/// its table, since there is no null check.
	/// </summary>
	private void RefreshSetItemOptionList_Simulation() // Modify By Simulation
	{
		if (null == _avatarSetItemOptionList)
			_avatarSetItemOptionList = new List<int>();

		if (null == _avatarSetItemDictionary)
			_avatarSetItemDictionary = new Dictionary<string, List<CharacterAvatarParts>>();

		_avatarSetItemOptionList.Clear();
		_avatarSetItemDictionary.Clear();

		if (null == _equipSetItemOptionList)
			_equipSetItemOptionList = new List<int>();

		if (null == _equipSetItemDictionary)
			_equipSetItemDictionary = new Dictionary<string, List<CharacterEquipParts>>();

		_equipSetItemOptionList.Clear();
		_equipSetItemDictionary.Clear();

		for (int j = 0; j < _nestAvatarList.Count; j++)
		{
			string setOptionType = _nestAvatarList[j].avatarTable.setOptionType;
			if (string.IsNullOrEmpty(setOptionType))
				continue;

			if (_avatarSetItemDictionary.ContainsKey(setOptionType))
			{
				_avatarSetItemDictionary[setOptionType].Add(_nestAvatarList[j].avatarTable.equipSlotType);
			}
			else
			{
				List<CharacterAvatarParts> slotList = new List<CharacterAvatarParts>();
				slotList.Add(_nestAvatarList[j].avatarTable.equipSlotType);

				_avatarSetItemDictionary.Add(setOptionType, slotList);
			}
		}

		Dictionary<string, List<CharacterAvatarParts>>.Enumerator iter2 = _avatarSetItemDictionary.GetEnumerator();
		while (iter2.MoveNext())
		{
			SetOptionData data = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(iter2.Current.Key);
			if (data != null)
			{
				for (int j = 0; j < data.setOptionIdList.Count; j++)
				{
					if (iter2.Current.Value.Count >= j + 2 && data.setOptionIdList[j] != 0)
					{
						_avatarSetItemOptionList.Add(data.setOptionIdList[j]);
					}
				}
			}
		}

		for (int j = 0; j < _nestEquipList.Count; j++)
		{
			string setOptionType = _nestEquipList[j].equipBaseTable.setOptionType;
			if (string.IsNullOrEmpty(setOptionType))
				continue;

			if (_equipSetItemDictionary.ContainsKey(setOptionType))
			{
				_equipSetItemDictionary[setOptionType].Add(_nestEquipList[j].equipBaseTable.equipSlotType);
			}
			else
			{
				List<CharacterEquipParts> slotList = new List<CharacterEquipParts>();
				slotList.Add(_nestEquipList[j].equipBaseTable.equipSlotType);
				
				_equipSetItemDictionary.Add(setOptionType, slotList);
			}
		}

		Dictionary<string, List<CharacterEquipParts>>.Enumerator iter = _equipSetItemDictionary.GetEnumerator();
		while (iter.MoveNext())
		{
			SetOptionData data = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(iter.Current.Key);
			if (data != null)
			{
				for (int j = 0; j < data.setOptionIdList.Count; j++)
				{
					if (iter.Current.Value.Count >= j + 2)
					{
						_equipSetItemOptionList.Add(data.setOptionIdList[j]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the value from the last refresh. _cachedStat exists only after SetPlayerStat or its
	/// simulation form has run.
	/// </summary>
	public int GetCachedIntStat(IntStatType statType)
	{
		return _cachedStat._intStatType[(int)statType];
	}

	/// <summary>
	/// Float counterpart, with the same requirement on _cachedStat.
	/// </summary>
	public float GetCachedFloatStat(FloatStatType statType)
	{
		return _cachedStat._floatStatType[(int)statType];
	}

	#region Option

	public List<CachedTrustStatusEffect> GetCachedPerHitStatusEffectList_Buff()
	{
		return _cachedPerHitStatusEffectList_Buff;
	}

	public List<CachedTrustStatusEffect> GetCachedPerHitStatusEffectList_Debuff()
	{
		return _cachedPerHitStatusEffectList_Debuff;
	}

	public List<CachedTrustStatusEffect> GetCachedPerKillStatusEffectList()
	{
		return _cachedPerKillStatusEffectList;
	}

	public List<CachedTrustStatusEffect> GetCachedPerDamageStatusEffectList_Buff()
	{
		return _cachedPerDamageStatusEffectList_Buff;
	}

	public List<CachedTrustStatusEffect> GetCachedPerDamageStatusEffectList_Debuff()
	{
		return _cachedPerDamageStatusEffectList_Debuff;
	}
	
	public List<CachedTrustStatusEffect> GetCachedStunBreakStatusEffectList_Buff()
	{
		return _cachedStunBreakStatusEffectList_Buff;
	}

	public List<CachedTrustStatusEffect> GetCachedStunBreakStatusEffectList_Debuff()
	{
		return _cachedStunBreakStatusEffectList_Debuff;
	}

	public List<CachedTrustStatusEffect> GetCachedPartsBreakStatusEffectList_Buff()
	{
		return _cachedPartsBreakStatusEffectList_Buff;
	}

	public List<CachedTrustStatusEffect> GetCachedPartsBreakStatusEffectList_Debuff()
	{
		return _cachedPartsBreakStatusEffectList_Debuff;
	}

	public List<string> GetCachedPermanenStatusEffectList()
	{
		return _cachedPermanenStatusEffectList;
	}

	public List<CachedTrustValue> GetCachedTrustCriticalRateList()
	{
		return _cachedTrustCriticalRateList;
	}

	public List<CachedTrustValue> GetCachedTrustAddDamageRateList()
	{
		return _cachedTrustAddDamageRateList;
	}

	public List<CachedTrustCondition> GetCachedTrustConditionList()
	{
		return _cachedTrustConditionList;
	}

	public List<string> GetCachedTrustDescriptionStringIdList()
	{
		return _cachedTrustDescriptionStringIdList;
	}
	#endregion

	/// <summary>
	/// Returns 0 before the first refresh, or when the base skill has no cached options.
	/// </summary>
	public float GetCachedSkillOptionData(int baseSkillId, SkillOptionType skillOptionType)
	{
		if (_cachedSkillOptionList == null)
		{
			return 0f;
		}

		if (_cachedSkillOptionList.ContainsKey(baseSkillId))
		{
			return _cachedSkillOptionList[baseSkillId]._skillOptionValue[(int)skillOptionType];
		}

		return 0f;
	}

	/// <summary>
	/// Returns the live dictionary; the next refresh clears and refills it.
	/// </summary>
	public Dictionary<int, CachedSkillOptionData> GetCachedSkillOptionList()
	{
		return _cachedSkillOptionList;
	}

    /// <summary>
    /// Base row plus account stat, ignoring items. For stat indices below 7 the result is
    /// multiplied by one plus the float stat at the same index and truncated, which needs the two
    /// enums to line up there. Example: 100 with a float stat of 0.2 gives 120.
    /// </summary>
    public int GetNoEquipIntStat(IntStatType statType)
    {
        int stat = _playerStat._intStatType[(int)statType];

        if (_accountCachedStat != null)
        {
            stat += _accountCachedStat._intStatType[(int)statType];
        }

		if ((int)statType < 7)
		{
			return (int)(stat * (GetNoEquipFloatStat((FloatStatType)statType) + 1.0f));
		}

		return stat;
    }

    /// <summary>
    /// Base row plus account stat, with no item contributions.
    /// </summary>
    public float GetNoEquipFloatStat(FloatStatType statType)
    {
        float stat = _playerStat._floatStatType[(int)statType];

        if (_accountCachedStat != null)
        {
            stat += _accountCachedStat._floatStatType[(int)statType];
        }

        return stat;
    }

    public int GetAttackSoft()
    {
		int damage = 0;

        return damage;
    }

    public int GetAttackHard()
    {
        int damage = 0;

        return damage;
    }

    /// <summary>
    /// Reads the data made by SetPassiveStat; _passiveSkill is null until SetPlayerStat runs.
    /// </summary>
    public int GetPassiveStatSpBonus()
	{
		return _passiveSkill.spBonus;
	}

	public float GetPassiveStatSpPerIncreasedATK()
	{
		return _passiveSkill.spPerIncreasedATK;
	}

	public float GetPassiveStatAddFeverTime()
	{
		return _passiveSkill.addFeverTime;
	}

	/// <summary>
	/// Returns the array by reference; index 0 holds the threshold and index 1 the value, as the
	/// overload below uses them.
	/// </summary>
	public float[] GetPassiveStatPerHpDamage()
	{
		return _passiveSkill.addPerHpDamage;
	}

	/// <summary>
	/// A positive threshold applies when the defender's HP percent is above it; a negative one
	/// applies when the percent is below its absolute value; 0 disables the check. Example: {50,
	/// 0.2} at 30 of 100 HP returns 0, while {-50, 0.2} returns 0.2.
	/// </summary>
	public float GetPassiveStatPerHpDamage(int defenderHp, int defenderMaxHp)
	{
		float[] perHpDamage = GetPassiveStatPerHpDamage();

		if (perHpDamage[0] != 0)
		{
			float defenderHpPercent = ((float)defenderHp / (float)defenderMaxHp) * 100;

			if (perHpDamage[0] > 0)
			{
				if (defenderHpPercent > perHpDamage[0])
				{
					return perHpDamage[1];
				}
			}
			else
			{
				if (defenderHpPercent < Mathf.Abs(perHpDamage[0]))
				{
					return perHpDamage[1];
				}
			}
		}

		return 0;
	}

    /// <summary>
    /// Longest extra lifetime per status effect name, from owned attribute skills.
    /// </summary>
    Dictionary<string, float> _dicAddStatusEffectLifeTimeBySkill;
	/// <summary>
	/// Status effect names made permanent by owned attribute skills, each listed once.
	/// </summary>
	List<string> _listPermanentStatusEffectListBySkill;

	public Dictionary<string, float> dicAddStatusEffectLifeTimeBySkill
	{
		get { return _dicAddStatusEffectLifeTimeBySkill; }
	}

	public List<string> listPermanentStatusEffectListBySkill
	{
		get { return _listPermanentStatusEffectListBySkill; }
	}

	/// <summary>
	/// Rebuilds both skill effect caches from the table rows of all owned attribute skills. With no
	/// skills it returns before clearing, so the caches keep their old contents, or stay null if
	/// never built.
	/// </summary>
	private void RefreshCachedSkillEffectType() 
	{
		if (_skillDataList.Count == 0)
		{
			return;
		}
		
		if (_dicAddStatusEffectLifeTimeBySkill == null) { _dicAddStatusEffectLifeTimeBySkill = new Dictionary<string, float>(); }
		if (_listPermanentStatusEffectListBySkill == null) { _listPermanentStatusEffectListBySkill = new List<string>(); }

		_dicAddStatusEffectLifeTimeBySkill.Clear();
		_listPermanentStatusEffectListBySkill.Clear();

		for (int i = 0; i < _skillDataList.Count; ++i)
		{
			for (int j = 0; j < _skillDataList[i].attributeSkillData.Count; ++j)
			{
				var table = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, _skillDataList[i].attributeSkillData[j].attributeSkillId);
				if (table == null)
				{
					continue;
				}

				switch (table.effectType)
				{
				case AniEffectType.STATUS_EFFECT_LIFETIME:
				{
					// Keeps the largest value per status effect name. Example: two skills giving
					// 2.0 and 3.5 for one name leave 3.5. effectValue[1] parses with
					// InvariantCulture.
					if (_dicAddStatusEffectLifeTimeBySkill.ContainsKey(table.effectValue[0]))
					{
						float newEffectValueForSkill = float.Parse(table.effectValue[1], System.Globalization.CultureInfo.InvariantCulture);
						if (_dicAddStatusEffectLifeTimeBySkill[table.effectValue[0]] < newEffectValueForSkill)
						{
							_dicAddStatusEffectLifeTimeBySkill[table.effectValue[0]] = newEffectValueForSkill;
						}
					}
					else
					{
						_dicAddStatusEffectLifeTimeBySkill.Add(table.effectValue[0], float.Parse(table.effectValue[1], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				break;
				case AniEffectType.PERMANENT_STATUS_EFFECT:
				{
					if (!_listPermanentStatusEffectListBySkill.Contains(table.effectValue[0]))
					{
						_listPermanentStatusEffectListBySkill.Add(table.effectValue[0]);
					}
				}
				break;
				}
			}
		}
	}

	#endregion
}
