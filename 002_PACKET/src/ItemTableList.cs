/*
 * Loads the item-related data tables from tab-separated text assets into dictionaries and answers
 * lookups against them. LoadTable and LoadTableAsync load the same twelve tables in the same fixed
 * order, one after another: each Load method fetches a TextAsset and hands it to its Parse method,
 * which fills one dictionary. The order matters because ParseEquipBaseTable reads the rank and
 * rarity dictionaries, so those two are loaded first. The parsers also build two derived indexes
 * that group equipment and avatar IDs by class. The Get methods are read-only lookups that return
 * null, zero, -1 or a shared placeholder object when a key is absent; GetItemOption is the
 * exception and also writes to its dictionary.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each dictionary below is filled only by its Parse method and is never cleared. Dictionary.Add
/// throws on a key that is already present, so parsing the same table twice into one instance fails
/// partway through.
/// </summary>
public class ItemTableList : Table
{
    // 장비용 테이블
    const string EQUIPBASE_TABLE_FILE_NAME = "Xmls/Tables/EquipBaseTable";

	const string ITEMOPTION_TABLE_FILE_NAME = "Xmls/Tables/ItemOptionTable";
	const string ITEMOPTIONTYPE_TABLE_FILE_NAME = "Xmls/Tables/ItemOptionTypeTable";
	const string EQUIPEXP_TABLE_FILE_NAME = "Xmls/Tables/EquipExpTable";
	const string ETCITEM_TABLE_FILE_NAME = "Xmls/Tables/EtcItemTable";
	const string LVXP_TABLE_FILE_NAME = "Xmls/Tables/LVXPTable";
    const string EQUIP_RANK_INFO_TABLE_FILE_NAME = "Xmls/Tables/EquipRankInfo";
    const string EQUIP_RARITY_INFO_TABLE_FILE_NAME = "Xmls/Tables/EquipRarityInfo";
    const string RARITY_INGREDIENT_TABLE_FILE_NAME = "Xmls/Tables/RarityIngredient";
    const string EQUIP_PROMPTION_TABLE_FILE_NAME = "Xmls/Tables/EquipPromotionTable";
    const string AVATAR_TABLE_FILE_NAME = "Xmls/Tables/AvatarTable";
    const string COMPOSE_TABLE_FILE_NAME = "Xmls/Tables/ComposeTable";

    /// <summary>
    /// Maps an equipment class (CharacterClassType cast to int) to the IDs of every equipment row
    /// of that class, in file order. It is built inside ParseEquipBaseTable alongside
    /// equipBaseTableList. Burning-option items are filed under the int value of NONE.
    /// </summary>
    private Dictionary<int, List<int>> _gachaEquipBaseTable = new Dictionary<int, List<int>>();
    public Dictionary<int, List<int>> gachaEquipBaseTable {
        get { return _gachaEquipBaseTable; }
    }

    /// <summary>
    /// Maps an equipment class (cast to int) to every avatar ID of that class, in file order, and
    /// is built by ParseAvatarTable.
    /// </summary>
    private Dictionary<int, List<int>> _gachaAvatarBaseTable = new Dictionary<int, List<int>>();
    public Dictionary<int, List<int>> gachaAvatarBaseTable {
        get { return _gachaAvatarBaseTable; }
    }

	private Dictionary<int, EquipBaseTable> _equipBaseTableList = new Dictionary<int, EquipBaseTable>();
    public Dictionary<int, EquipBaseTable> equipBaseTableList
    {
        get { return _equipBaseTableList; }
    }

    private Dictionary<string, EquipPromotionTable> _equipPromotionTableList = new Dictionary<string, EquipPromotionTable>();
    public Dictionary<string, EquipPromotionTable> equipPromotionTableList {
        get { return _equipPromotionTableList; }
    }

	private Dictionary<int, ItemOptionTable> _itemOptionTableList = new Dictionary<int, ItemOptionTable> ();
    public Dictionary<int, ItemOptionTable> itemOptionTableList
    {
        get { return _itemOptionTableList; }
    }

	private Dictionary<string, ItemOptionTypeTable> _itemOptionTypeTableList = new Dictionary<string, ItemOptionTypeTable> ();
    public Dictionary<string, ItemOptionTypeTable> itemOptionTypeTableList
    {
        get { return _itemOptionTypeTableList; }
    }

	private Dictionary<int, EquipExpTable> _equipExpTableList = new Dictionary<int, EquipExpTable> ();
	public Dictionary<int, EquipExpTable> equipExpTableList
    {
        get { return _equipExpTableList; }
    }

	private Dictionary<int, EtcItemTable> _etcItemTable = new Dictionary<int, EtcItemTable> ();
    public Dictionary<int, EtcItemTable> etcItemTable
	{
		get { return _etcItemTable; }
	}

	private Dictionary<int, LvXpTable> _lvXpTableList = new Dictionary<int, LvXpTable>();
	public Dictionary<int, LvXpTable> lvXpTableList
    {
        get { return _lvXpTableList; }
    }

    private Dictionary<int, RankInfoTable> _rankInfoList = new Dictionary<int, RankInfoTable>();
    public Dictionary<int, RankInfoTable> rankInfoList
    {
        get { return _rankInfoList; }
    }

    private Dictionary<int, RarityInfoTable> _rarityInfoList = new Dictionary<int, RarityInfoTable>();
    public Dictionary<int, RarityInfoTable> rarityInfoList
    {
        get { return _rarityInfoList; }
    }

    private Dictionary<int, RarityIngredientTable> _rarityIngredientTableList = new Dictionary<int, RarityIngredientTable>();
    public Dictionary<int, RarityIngredientTable> rarityIngredientTableList {
        get { return _rarityIngredientTableList; }
    }

    private Dictionary<int, AvatarTable> _avatarTableList = new Dictionary<int, AvatarTable>();
    public Dictionary<int, AvatarTable> avatarTableList {
        get { return _avatarTableList; }
    }

    private Dictionary<int, ComposeTable> _composetableList = new Dictionary<int, ComposeTable>();
    public Dictionary<int, ComposeTable> composetableList {
        get { return _composetableList; }
    }

    /// <summary>
    /// Per inventory type, the list is read as ordered by grade, with grade 1 at index 0. The three
    /// methods below depend on that ordering.
    /// </summary>
    private Dictionary<INVENTORY_TYPE, List<InventoryShopInfo>> _inventoryShopInfoTable = new Dictionary<INVENTORY_TYPE, List<InventoryShopInfo>>();
    public Dictionary<INVENTORY_TYPE, List<InventoryShopInfo>> inventoryShopInfoTable
    {
        get { return _inventoryShopInfoTable; }
    }

    /// <summary>
    /// Grades are 1-based, so grade g lives at index g-1. With 3 entries, grade 3 returns index 2
    /// and grade 4 returns null. A grade of 0 passes the Count check but indexes -1, which throws,
    /// so callers must pass 1 or more.
    /// </summary>
    public InventoryShopInfo GetInventoryShopInfo(INVENTORY_TYPE type, int currentGrade)
    {
        if(inventoryShopInfoTable.ContainsKey(type) && inventoryShopInfoTable[type].Count >= currentGrade)
        {
            return inventoryShopInfoTable[type][currentGrade - 1];
        }

        return null;
    }

    /// <summary>
    /// Returns the entry one grade above currentGrade, which sits at index currentGrade because the
    /// list is 1-based by grade. With 3 entries, grade 2 returns index 2 and grade 3 returns null,
    /// since no higher grade exists.
    /// </summary>
    public InventoryShopInfo GetInventoryNextShopInfo(INVENTORY_TYPE type, int currentGrade)
    {
        if (inventoryShopInfoTable.ContainsKey(type) && inventoryShopInfoTable[type].Count > currentGrade)
        {
            return inventoryShopInfoTable[type][currentGrade];
        }

        return null;
    }

    /// <summary>
    /// Uses the same index rule as GetInventoryNextShopInfo but returns only the ShopId. It returns
    /// -1 instead of null when there is no next grade or the type is absent.
    /// </summary>
    public int GetInventoryNextShopID(INVENTORY_TYPE type, int currentGrade)
    {
        if(inventoryShopInfoTable.ContainsKey(type) && inventoryShopInfoTable[type].Count > currentGrade)
        {
            return inventoryShopInfoTable[type][currentGrade].ShopId;
        }

        return -1;
    }

	public string inventoryShopInfoType;

	/// <summary>
	/// These are shared placeholder instances returned for unknown IDs. Every miss gets the same
	/// object, so any change made to it through one lookup is visible to every other caller that
	/// missed.
	/// </summary>
	ItemOptionTable m_errorItemOptionTable = new ItemOptionTable();
	ItemOptionTypeTable m_errorItemOptionTypeTable = new ItemOptionTypeTable();
    EtcItemTable m_errorEtcItemTable = new EtcItemTable();

	/// <summary>
	/// Loads the tables as coroutines on the GameManager instance. Each step is awaited before the
	/// next one starts, so the tables load sequentially in the same order as LoadTable. The rank
	/// and rarity tables must come before the equip base table because ParseEquipBaseTable reads
	/// them.
	/// </summary>
	override public IEnumerator LoadTableAsync()
	{
		// With no GameManager instance, nothing is started and the coroutine ends at once, leaving
		// every dictionary empty.
		if (GameManager.instance != null)
		{
            yield return GameManager.instance.StartCoroutine(LoadRankInfoTableAsync());
            yield return GameManager.instance.StartCoroutine(LoadRarityInfoTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadEquipBaseTableAsync());
            yield return GameManager.instance.StartCoroutine(LoadEquipPromotionTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadItemOptionTableListAsync());
			yield return GameManager.instance.StartCoroutine(LoadItemOptionTypeTableListAsync());
			yield return GameManager.instance.StartCoroutine(LoadEquipExpTableListAsync());
			yield return GameManager.instance.StartCoroutine(LoadEtcItemTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadLvXpTableAsync());
            yield return GameManager.instance.StartCoroutine (LoadRarityIngredientTableAsync ());
            yield return GameManager.instance.StartCoroutine (LoadAvatarTableAsync ());
            yield return GameManager.instance.StartCoroutine (LoadComposeTableAsync ());
		}
	}

	/// <summary>
	/// This is the synchronous counterpart of LoadTableAsync. Its order must also keep the rank and
	/// rarity tables ahead of the equip base table. It always reads from Resources and never checks
	/// useBundleData.
	/// </summary>
	override public void LoadTable()
	{
        LoadRankInfoTable();
        LoadRarityInfoTable();
        LoadEquipBaseTable();
        LoadEquipPromotionTable();
        LoadItemOptionTableList();
        LoadItemOptionTypeTableList();
        LoadEquipExpTableList();
        LoadEtcItemTable();
        LoadLvXpTable();
        LoadRarityIngredientTable();
        LoadAvatarTable();
        LoadComposeTable();
	}

	public EquipBaseTable GetEquipBase(int id)
	{
		if (_equipBaseTableList.ContainsKey(id))
		{
			return _equipBaseTableList[id];
		}

		return null;
	}

	/// <summary>
	/// Unlike the other lookups, a miss is recorded in the dictionary itself. The shared error
	/// placeholder is stored under the missing ID, so later calls with that ID take the ContainsKey
	/// path and itemOptionTableList grows by one entry per distinct unknown ID.
	/// </summary>
	public ItemOptionTable GetItemOption(int id)
	{
		if (_itemOptionTableList.ContainsKey(id))
		{
			return _itemOptionTableList[id];
		}
		else
		{
			_itemOptionTableList.Add(id, m_errorItemOptionTable);
			return m_errorItemOptionTable;
		}
	}

	public EquipExpTable GetEquipExp(int level)
	{
		if (_equipExpTableList.ContainsKey(level))
		{
			return _equipExpTableList[level];
		}

		return null;
	}

    /// <summary>
    /// Returns 0 both when the level row is absent and when that row has no column pair for the
    /// rarity. Callers therefore cannot tell a missing entry from a real bonus of 0.
    /// </summary>
    public int GetSupplyExpBonus(int level, int rarity)
    {
        if (_equipExpTableList.ContainsKey(level))
        {
            if (_equipExpTableList[level].supplyExpBonusList.ContainsKey(rarity))
            {
                return _equipExpTableList[level].supplyExpBonusList[rarity];
            }
            
            return 0;
        }

        return 0;
    }

	public ItemOptionTypeTable GetItemOptionType(string type)
	{
		if (_itemOptionTypeTableList.ContainsKey(type))
		{
			return _itemOptionTypeTableList[type];
		}

		return null;
    }

	/// <summary>
	/// A miss returns the shared m_errorEtcItemTable placeholder instead of null, and unlike
	/// GetItemOption it stores nothing in the dictionary.
	/// </summary>
	public EtcItemTable GetEtcItem(int id)
	{
		if (etcItemTable.ContainsKey (id)) {
			return _etcItemTable [id];
		} else {
            return m_errorEtcItemTable;
		}
	}
    
    /// <summary>
    /// Finds an item by use type and rarity instead of by ID. It is a linear scan over every etc
    /// item, and it returns null when nothing matches.
    /// </summary>
    public EtcItemTable GetEtcItem(EtcItemUseType useType, int rarity)
    {
        // For Mether and Dranium, the requested rarity is capped at 5 before the search. For
        // example, a request for Dranium at rarity 7 searches for rarity 5. Other use types are
        // searched with the rarity exactly as given.
        switch (useType)
        {
            case EtcItemUseType.Mether:
                rarity = Mathf.Min(rarity, 5);
                break;
          
            case EtcItemUseType.Dranium:
                rarity = Mathf.Min(rarity, 5);
                break;
        }
          


        // The scan returns the first row the enumeration reaches that matches. If several rows
        // share the same use type and rarity, only one of them can ever be returned.
        var etcItemEnum = _etcItemTable.GetEnumerator();

        while (etcItemEnum.MoveNext())
        {
            if (etcItemEnum.Current.Value.useType == useType &&
                etcItemEnum.Current.Value.rarity == rarity)
            {
                return etcItemEnum.Current.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Works like GetEtcItem(useType, rarity) with the use type fixed to Mether, and additionally
    /// requires the elemental type to match.
    /// </summary>
    public EtcItemTable GetMetherItem(ElementalType type, int rarity)
    {
        // Rarity is capped at 5 here just as in GetEtcItem, so rarity 6 looks up the rarity-5 item
        // of the given element.
        rarity = Mathf.Min(rarity, 5);

        var etcItemEnum = _etcItemTable.GetEnumerator();

        while (etcItemEnum.MoveNext())
        {
            if (etcItemEnum.Current.Value.useType == EtcItemUseType.Mether &&
                etcItemEnum.Current.Value.elementalType == type &&
                etcItemEnum.Current.Value.rarity == rarity)
            {
                return etcItemEnum.Current.Value;
            }
        }

        return null;
    }

	public RankInfoTable GetRankInfo(int rank)
    {
        if (_rankInfoList.ContainsKey(rank))
        {
            return _rankInfoList[rank];
        }

        return null;
    }

    public RarityInfoTable GetRarityInfo(int rarity)
    {
        if (_rarityInfoList.ContainsKey(rarity))
        {
            return _rarityInfoList[rarity];
        }

        return null;
    }

    /// <summary>
    /// Rank keys are 1 to 6, as built by ParseRarityIngredientTable. Only the rarity is checked, so
    /// a known rarity with any other rank makes the dictionary indexer throw KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    public RarityIngredientInfo GetRarityIngredientCount(int rarity, int rank) {
        if (_rarityIngredientTableList.ContainsKey (rarity)) {
            return _rarityIngredientTableList [rarity].dicReinforceStoneCountRank [rank];
        }

        return null;
    }

    public AvatarTable GetAvatar(int id) {
        if (_avatarTableList.ContainsKey (id)) {
            return _avatarTableList [id];
        }

        return null;
    }

    public ComposeTable GetComposeTable(int id) {
        if(_composetableList.ContainsKey(id)) {
            return _composetableList[id];
        }
        return null;
    }


	/// <summary>
	/// The synchronous path, which always reads through Resources.Load. A missing asset gives a
	/// null TextAsset, and the parser then fails on ta.text.
	/// </summary>
	public void LoadEquipBaseTable()
	{
		TextAsset ta = Resources.Load(EQUIPBASE_TABLE_FILE_NAME) as TextAsset;
		ParseEquipBaseTable(ta);
	}

    /// <summary>
    /// This loader and each one like it below picks the source by useBundleData: the asset bundle
    /// downloader or Resources.LoadAsync. It waits for that load, then feeds the resulting
    /// TextAsset to the same parser the synchronous path uses.
    /// </summary>
    public IEnumerator LoadEquipBaseTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIPBASE_TABLE_FILE_NAME);
            yield return operation;
            ParseEquipBaseTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(EQUIPBASE_TABLE_FILE_NAME);
            yield return load;
            ParseEquipBaseTable(load.asset as TextAsset);
        }
        
    }

    /// <summary>
    /// Parses the equipment base table into equipBaseTableList and gachaEquipBaseTable. Each row
    /// needs a matching rank already in _rankInfoList, so ParseRankInfoTable has to run first.
    /// </summary>
    public void ParseEquipBaseTable(TextAsset ta)
	{
		int headerLine = 0;
		// Rows are separated by CRLF only. A file saved with bare LF line endings becomes a single
		// row.
		string[] stringList = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

		// The first line names the table, and parsing stops at the first row whose first
		// tab-separated field equals that name plus " END". For example, a table beginning with a
		// line X stops at a row whose first field is "X END". Without such a row, parsing runs to
		// the end of the file.
		string tableStart = stringList[headerLine++];
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

        string readString = string.Empty;
        
        // Column positions in this loop come from EquipBaseDataManifest's static members rather
        // than from fixed offsets, and this call is made once before any row is read.
        TableManager.instance.GetDataColumnIndices<EquipBaseDataManifest>("EquipBaseData");
        while (headerLine < stringList.Length) 
		{
			readString = stringList[headerLine++].Trim();

            string[] tokens = readString.Split(new char[] { '\t'});
			// Every line before the terminator is parsed as a full row. An empty line yields a
			// single empty field, which int.Parse rejects.
			if (string.Compare(tokens[0], sb.ToString()) == 0)
			{
				break;
			}

			EquipBaseTable data = new EquipBaseTable();
            data.equipmentId = int.Parse(tokens[EquipBaseDataManifest.EquipmentID]);
            data.equipClass = (CharacterClassType)int.Parse(tokens[EquipBaseDataManifest.EquipClass]);
            // Rows whose class column holds BURNING_OPTION_ITEM are stored with class NONE and the
            // isBurningOptionItem flag set. They are therefore grouped under NONE in
            // gachaEquipBaseTable below.
            if (data.equipClass == CharacterClassType.BURNING_OPTION_ITEM)
            {
                data.equipClass = CharacterClassType.NONE;
                data.isBurningOptionItem = true;
            }
			data.equipSlotType = (CharacterEquipParts)int.Parse(tokens[EquipBaseDataManifest.EquipSlotType]);
            // The element name is upper-cased and parsed with ignoreCase set, so any casing of a
            // valid ElementalType name is accepted. An unknown name throws.
            data.elementalType = (ElementalType)System.Enum.Parse(typeof(ElementalType), tokens[EquipBaseDataManifest.ElementalType].ToUpper(), true);
            data.equipRank = int.Parse(tokens[EquipBaseDataManifest.EquipRank]);
            // Every equipment row takes its maxLevel from the rarity-0 row of the rarity table,
            // whatever rarity it has. If that row is absent, maxLevel keeps its default.
            RarityInfoTable rarityInfo = GetRarityInfo(0);
            if (rarityInfo != null)
            {
                data.maxLevel = rarityInfo.maxLevel;
            }
            
            // The rank row is dereferenced without a null check, so every equipRank used here must
            // exist in the rank table.
            RankInfoTable rankInfo = GetRankInfo(data.equipRank);
            data.maxGrade = rankInfo.maxGrade;
			data.isEquip = bool.Parse(tokens[EquipBaseDataManifest.IsEquip]);
            data.isMaked = bool.Parse(tokens[EquipBaseDataManifest.IsMake]);
            data.nameStringId = tokens[EquipBaseDataManifest.NameStringID];
            data.growType = tokens[EquipBaseDataManifest.GrowType];
            data.optionType = tokens[EquipBaseDataManifest.OptionType];
            data.optionCount = int.Parse(tokens[EquipBaseDataManifest.OptionCount]);
            data.promotionTargetID = int.Parse(tokens[EquipBaseDataManifest.PromotionTargetID]);
            data.equipPromotionID = tokens[EquipBaseDataManifest.EquipPromotionID];
            data.breakRewardGroup = tokens[EquipBaseDataManifest.BreakRewardGroup];
            // A non-empty model name becomes a path under "Units/Army/". For example, "Sword01"
            // gives "Units/Army/Sword01". An empty name gives an empty path.
            string _3ddata = tokens[EquipBaseDataManifest._3Ddata];
            if (!string.IsNullOrEmpty(_3ddata))
                data.item3dPrefabPath = "Units/Army/" + _3ddata;
            else
                data.item3dPrefabPath = string.Empty;
            // The UI and icon paths are always derived from the 3D path. For an empty 3D path they
            // become just "_UI" and "_Icon".
            data.itemUiPrefabPath = data.item3dPrefabPath + "_UI";
            data.itemIconPath = data.item3dPrefabPath + "_Icon";
            data.hideOtherParts = tokens[EquipBaseDataManifest.HideOtherParts];
			data.fixedOptionID = int.Parse(tokens[EquipBaseDataManifest.FixedOptionID]);
			data.sellingPrice = int.Parse(tokens[EquipBaseDataManifest.SellingPrice]);
            // The crystal price column is a "min~max" range. For example, "10~20" gives a minimum
            // of 10 and a maximum of 20. A non-empty value without '~' has no second part and
            // throws. An empty value sets both bounds to 0.
            string sellingCrystalRange = tokens[EquipBaseDataManifest.SellingCrystalPrice];
            if (!string.IsNullOrEmpty(sellingCrystalRange))
            {
                string[] sellingCrystalTokens = tokens[EquipBaseDataManifest.SellingCrystalPrice].Split('~');
                data.sellingCrystalPriceMin = int.Parse(sellingCrystalTokens[0]);
                data.sellingCrystalPriceMax = int.Parse(sellingCrystalTokens[1]);
            }
            else
            {
                data.sellingCrystalPriceMin = 0;
                data.sellingCrystalPriceMax = 0;
            }
            data.supplyExp = int.Parse(tokens[EquipBaseDataManifest.SupplyExp]);
            data.legendaryOptionId = int.Parse(tokens[EquipBaseDataManifest.LegendaryOptionID]);
            string setOptionString = tokens[EquipBaseDataManifest.SetOptionType];
            // "none" in any casing becomes an empty string, so callers can test for no set option
            // with IsNullOrEmpty.
            data.setOptionType = setOptionString.ToLower() == "none" ? string.Empty : setOptionString;

            // The status column is optional: it is read only when the row has enough fields to
            // reach it, and rows that stop short get no stat entries.
            if (EquipBaseDataManifest.Status < tokens.Length)
            {
                // The status field holds entries separated by newlines, each of the form
                // "name:value". Every entry needs a ':' or statusMember[1] is out of range.
                string[] statusElements = tokens[EquipBaseDataManifest.Status].Split(new char[] { '\n' });
                foreach (string status in statusElements)
                {
                    string[] statusMember = status.Split(new char[] { ':' });
                    data.statType.AddStatType(statusMember[0], ref statusMember[1]);
                }
            }

            // A duplicate equipmentId throws here, before the ID is added to the gacha grouping.
            equipBaseTableList.Add(data.equipmentId, data);
            // The class used here is the value after the burning-option remap above. The first ID
            // of a class creates its list, and later IDs append to it, which keeps file order.
            int equipClassInt = (int)data.equipClass;
            if (_gachaEquipBaseTable.ContainsKey(equipClassInt) == true)
            {
                _gachaEquipBaseTable[equipClassInt].Add(data.equipmentId);
            }
            else
            {
                List<int> equipBaseIdList = new List<int>();
                equipBaseIdList.Add(data.equipmentId);
                _gachaEquipBaseTable.Add(equipClassInt, equipBaseIdList);
            }
        }
	}

	public void LoadItemOptionTableList()
	{
		TextAsset ta = Resources.Load(ITEMOPTION_TABLE_FILE_NAME) as TextAsset;
		ParseItemOptionTableList(ta);
	}

    public IEnumerator LoadItemOptionTableListAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(ITEMOPTION_TABLE_FILE_NAME);
            yield return operation;
            ParseItemOptionTableList(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(ITEMOPTION_TABLE_FILE_NAME);
            yield return load;
            ParseItemOptionTableList(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Reads fixed positional columns, with no manifest lookup. Rows use the same CRLF split and
    /// the same "&lt;first line&gt; END" terminator as the equip base table.
    /// </summary>
    public void ParseItemOptionTableList(TextAsset ta)
	{
		int headerLine = 0;
		string[] stringList = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

		string tableStart = stringList[headerLine++];
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

        string readString = string.Empty;
        
        int tokenIndex = 0;
		while (headerLine < stringList.Length) 
		{
			readString = stringList[headerLine++].Trim();

            string[] tokens = readString.Split(new char[] { '\t'});
            tokenIndex = 0;

            if (string.Compare(tokens[tokenIndex], sb.ToString()) == 0)
			{
				break;
			}

			ItemOptionTable data = new ItemOptionTable();

			// The column order is id, option, name string id, min, max and burning max, then one
			// column that is skipped, then grow step.
			data.optionId = int.Parse(tokens[tokenIndex++]);
			data.option = tokens[tokenIndex++];
            data.optionNameId = tokens[tokenIndex++];
            // Derives the int and float stat-type forms from the option string. Both are written
            // through out parameters into the row.
            StatTypeHelper.ConvertStatType(data.option, out data.optionAsIntStatType, out data.optionAsFloatStatType);
            data.minValue = tokens[tokenIndex++];
			data.maxValue = tokens[tokenIndex++];
			data.burningMaxValue = tokens[tokenIndex++];
			// This advances past one column without reading it, so growStep comes from the column
			// after it.
			tokenIndex++;
			data.growStep = tokens[tokenIndex++];

			itemOptionTableList.Add(data.optionId, data);
		}
	}

	public void LoadItemOptionTypeTableList()
	{
		TextAsset ta = Resources.Load(ITEMOPTIONTYPE_TABLE_FILE_NAME) as TextAsset;
		ParseItemOptionTypeTableList(ta);
	}

    public IEnumerator LoadItemOptionTypeTableListAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(ITEMOPTIONTYPE_TABLE_FILE_NAME);
            yield return operation;
            ParseItemOptionTypeTableList(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(ITEMOPTIONTYPE_TABLE_FILE_NAME);
            yield return load;
            ParseItemOptionTypeTableList(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each row is an option type ID followed by 20 pairs of columns.
    /// </summary>
    public void ParseItemOptionTypeTableList(TextAsset ta)
	{
		int headerLine = 0;
		string[] stringList = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

		string tableStart = stringList[headerLine++];
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

        string readString = string.Empty;
        
        int tokenIndex = 0;
		while (headerLine < stringList.Length) 
		{
			readString = stringList[headerLine++].Trim();

            string[] tokens = readString.Split(new char[] { '\t'});
            tokenIndex = 0;

            if (string.Compare(tokens[tokenIndex], sb.ToString()) == 0)
			{
				break;
			}

			ItemOptionTypeTable data = new ItemOptionTypeTable();

			// The type ID is kept as a string key, so matching is exact and case-sensitive.
			data.optionTypeId = tokens[tokenIndex++];

			// Reads the option ID from each of the 20 pairs, in order, and steps over the second
			// column of each pair. A row with fewer than 41 fields throws.
			for(int i = 0; i < 20; i++)
			{
				data.optionIdList.Add(int.Parse(tokens[tokenIndex++]));

				// 수치반영 안함
				tokenIndex++;
			}

			// A repeated option type ID keeps the first row seen and silently drops the later
			// ones, unlike the other tables, which throw on duplicates.
			ItemOptionTypeTable exist;
            if (!itemOptionTypeTableList.TryGetValue(data.optionTypeId, out exist))
            {
                itemOptionTypeTableList.Add(data.optionTypeId, data);
            }
        }
	}

	public void LoadEquipExpTableList()
	{
		TextAsset ta = Resources.Load(EQUIPEXP_TABLE_FILE_NAME) as TextAsset;
		ParseEquipExpTableList(ta);
	}

    public IEnumerator LoadEquipExpTableListAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIPEXP_TABLE_FILE_NAME);
            yield return operation;
            ParseEquipExpTableList(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(EQUIPEXP_TABLE_FILE_NAME);
            yield return load;
            ParseEquipExpTableList(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each row is a level followed by repeating pairs of columns (exp, supply bonus). The pair's
    /// position gives the rarity: 0 for the first pair, 1 for the next, and so on.
    /// </summary>
    public void ParseEquipExpTableList(TextAsset ta)
	{
		int headerLine = 0;
		string[] stringList = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

		string tableStart = stringList[headerLine++];
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

        string readString = string.Empty;

        int tokenIndex = 0;
        // Holds a running exp total per rarity column across rows, in file order. It therefore
        // assumes rows are sorted by level.
        List<int> sumExpList = new List<int>();
        while (headerLine < stringList.Length) 
		{
			readString = stringList[headerLine++].Trim();

            string[] tokens = readString.Split(new char[] { '\t'});
            tokenIndex = 0;

            if (string.Compare(tokens[tokenIndex], sb.ToString()) == 0)
			{
				break;
			}

			EquipExpTable data = new EquipExpTable();

			data.equipLevel = int.Parse(tokens[tokenIndex++]);

            int rarity = 0;
            // Consumes two fields per pass. A row with an odd number of fields after the level
            // leaves a lone exp value, and reading its missing bonus throws.
            while (tokens.Length > tokenIndex)
            {
                // The list grows one slot per new rarity the first time a row has that many pairs,
                // starting at 0.
                if (sumExpList.Count < rarity + 1)
                {
                    sumExpList.Add(0);
                }
                data.equipExpList.Add(rarity, int.Parse(tokens[tokenIndex++]));
                // The stored sum includes the current row. For example, rarity-0 exp of 100 on
                // level 1 and 150 on level 2 gives sums of 100 and 250.
                sumExpList[rarity] += data.equipExpList[rarity];                
                data.equipSumExpList.Add(rarity, sumExpList[rarity]);
                // These are the per-rarity bonuses that GetSupplyExpBonus returns.
                data.supplyExpBonusList.Add(rarity, int.Parse(tokens[tokenIndex++]));
                ++rarity;
            }

			equipExpTableList.Add(data.equipLevel, data);
		}
	}

	public void LoadEtcItemTable()
	{
		TextAsset ta = Resources.Load(ETCITEM_TABLE_FILE_NAME) as TextAsset;
		ParseEtcItemTable(ta);
	}

    public IEnumerator LoadEtcItemTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(ETCITEM_TABLE_FILE_NAME);
            yield return operation;
            ParseEtcItemTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(ETCITEM_TABLE_FILE_NAME);
            yield return load;
            ParseEtcItemTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Parses etc items by manifest column positions, using the same CRLF split and END terminator
    /// as the equip base table.
    /// </summary>
    public void ParseEtcItemTable(TextAsset ta)
	{
		int headerLine = 0;
		string[] stringList = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

		string tableStart = stringList[headerLine++];
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

		string readString = string.Empty;
        // Column indices for the rows below come from EtcItemDataManifest's static members, and
        // this call is made before the loop.
        TableManager.instance.GetDataColumnIndices<EtcItemDataManifest>("EtcItemData");
        while (headerLine < stringList.Length) 
		{
			readString = stringList[headerLine++].Trim();

            string[] tokens = readString.Split(new char[] { '\t'});
			if (string.Compare(tokens[0], sb.ToString()) == 0)
			{
				break;
			}

			EtcItemTable data = new EtcItemTable();

			data.itemId = int.Parse(tokens[EtcItemDataManifest.ItemID]);
			data.cashId = int.Parse(tokens[EtcItemDataManifest.CashID]);
            data.itemCategory = int.Parse(tokens[EtcItemDataManifest.ItemCategory]);
            // Case-insensitive enum parse. An element name that is not a member of ElementalType
            // throws.
            data.elementalType = (ElementalType)System.Enum.Parse(typeof(ElementalType), tokens[EtcItemDataManifest.ElementalType].ToUpper(), true);
            data.rarity = int.Parse(tokens[EtcItemDataManifest.Rarity]);
            data.nameStringID = tokens[EtcItemDataManifest.NameStringID];
            data._2DIcon = tokens[EtcItemDataManifest._2DIcon];
            data._2DIconFrame = tokens [EtcItemDataManifest._2DIconFrame];
            data.itemClass = int.Parse(tokens[EtcItemDataManifest.ItemClass]);
            data.maxStackNumber = int.Parse(tokens[EtcItemDataManifest.MaxStackNumber]);
            data.possessMaxLimit = int.Parse(tokens[EtcItemDataManifest.PossessMaxLimit]);
            // The use type is parsed with ignoreCase but not upper-cased first. Any casing of a
            // valid EtcItemUseType name is accepted.
            data.useType = (EtcItemUseType)System.Enum.Parse(typeof(EtcItemUseType), tokens[EtcItemDataManifest.UseType], true);
            data.gachaTable = tokens[EtcItemDataManifest.GachaTable];
            data.useTypeTargetClass = (CharacterClassType)int.Parse(tokens[EtcItemDataManifest.UseTypeTargetClass]);
            data.useTypeValue = int.Parse(tokens[EtcItemDataManifest.UseTypeValue]);
            data.potionStatusEffectId = tokens[EtcItemDataManifest.PotionStatusEffectID];
            // Invariant culture makes '.' the decimal separator regardless of device locale, so
            // "1.5" reads as 1.5 everywhere.
            data.itemCoolTime = float.Parse(tokens[EtcItemDataManifest.ItemCoolTime], System.Globalization.CultureInfo.InvariantCulture);            
            data.socketGoldCost = int.Parse(tokens[EtcItemDataManifest.SocketGoldCost]);
            data.priceType = tokens[EtcItemDataManifest.PriceType];
            data.buyPrice = int.Parse(tokens[EtcItemDataManifest.BuyPrice]);
            // Only "TRUE" in any casing counts as sellable. Every other value, including an empty
            // one, gives false instead of throwing.
            data.isSellable = string.Compare(tokens[EtcItemDataManifest.IsSellable], "TRUE", true) == 0;
            data.sellPrice_Gold = int.Parse(tokens[EtcItemDataManifest.SellPrice_Gold]);
            // A duplicate itemId throws here.
            _etcItemTable.Add(data.itemId, data);
		}
	}

	public void LoadLvXpTable()
	{
		TextAsset ta = Resources.Load(LVXP_TABLE_FILE_NAME) as TextAsset;
		ParseLvXpTable(ta);
	}

    public IEnumerator LoadLvXpTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(LVXP_TABLE_FILE_NAME);
            yield return operation;
            ParseLvXpTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(LVXP_TABLE_FILE_NAME);
            yield return load;
            ParseLvXpTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Reads lines through ByteReader instead of a CRLF split. Each row's account and character exp
    /// sums are the totals of all rows before it.
    /// </summary>
    public void ParseLvXpTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);
		string tableStart = reader.ReadLine();
		StringBuilder sb = new StringBuilder(tableStart);
		sb.Append(" END");

		string readString = string.Empty;
        int tokenIndex = 0;

		int sumAccountExp = 0;
		int sumCharacterExp = 0;

		// A do-while runs the body at least once after the header. canRead is checked only after a
		// row is stored, so an asset holding just a header line still has ReadLine called once.
		do
		{
			readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            tokenIndex = 0;

            // The first field is compared with the terminator first, and then the index is moved
            // back one step so the same field is parsed as lvId.
            if (string.Compare(tokens[tokenIndex++], sb.ToString()) == 0)
			{
				break;
			}

            --tokenIndex;
			LvXpTable data = new LvXpTable();

			// These three columns are parsed as byte, so any value outside 0 to 255 throws
			// OverflowException.
			data.lvId = byte.Parse(tokens[tokenIndex++]);
			data.accountLv = byte.Parse(tokens[tokenIndex++]);
			data.accountExp = int.Parse(tokens[tokenIndex++]);
			// The stored sum excludes the current row. For example, account exp of 100 then 200
			// gives sums of 0 and 100, and the running total becomes 300.
			data.sumAccountExp = sumAccountExp;
			sumAccountExp = data.sumAccountExp + data.accountExp;
			data.characterLv = byte.Parse(tokens[tokenIndex++]);
			data.characterExp = int.Parse(tokens[tokenIndex++]);
			data.sumCharacterExp = sumCharacterExp;
			sumCharacterExp = data.sumCharacterExp + data.characterExp;

			_lvXpTableList.Add((int)data.lvId, data);
		} while (reader.canRead);
	}

	public LvXpTable GetLvXp(int id)
    {
        if (_lvXpTableList.ContainsKey(id))
        {
            return _lvXpTableList[id];
        }

        return null;
    }

    public void LoadRankInfoTable() {
        TextAsset ta = Resources.Load(EQUIP_RANK_INFO_TABLE_FILE_NAME) as TextAsset;
        ParseRankInfoTable(ta);
    }

    public IEnumerator LoadRankInfoTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIP_RANK_INFO_TABLE_FILE_NAME);
            yield return operation;
            ParseRankInfoTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(EQUIP_RANK_INFO_TABLE_FILE_NAME);
            yield return load;
            ParseRankInfoTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Must run before ParseEquipBaseTable, which reads maxGrade from here for every equipment row.
    /// The rows use the same name-plus-" END" terminator.
    /// </summary>
    public void ParseRankInfoTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string tableStart = reader.ReadLine();
        StringBuilder sb = new StringBuilder(tableStart);
        sb.Append(" END");

        string readString = string.Empty;

        // Column indices come from EquipRankInfoDataManifest's static members, and this call is
        // made before any row is parsed.
        TableManager.instance.GetDataColumnIndices<EquipRankInfoDataManifest>("EquipRankInfoData");
        do
        {
            readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            if (string.Compare(tokens[0], sb.ToString()) == 0)
            {
                break;
            }

            RankInfoTable data = new RankInfoTable();
            data.rank = int.Parse(tokens[EquipRankInfoDataManifest.Rank]);
            data.maxGrade = int.Parse(tokens[EquipRankInfoDataManifest.MaxGrade]);
            data.maxRarity = int.Parse(tokens[EquipRankInfoDataManifest.MaxRarity]);            
            data.socketCount = int.Parse(tokens[EquipRankInfoDataManifest.SocketCount]);

            // A duplicate rank throws here.
            _rankInfoList.Add(data.rank, data);
        } while (reader.canRead);
    }

    public void LoadRarityInfoTable()
    {
        TextAsset ta = Resources.Load(EQUIP_RARITY_INFO_TABLE_FILE_NAME) as TextAsset;
        ParseRarityInfoTable(ta);
    }

    public IEnumerator LoadRarityInfoTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIP_RARITY_INFO_TABLE_FILE_NAME);
            yield return operation;
            ParseRarityInfoTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(EQUIP_RARITY_INFO_TABLE_FILE_NAME);
            yield return load;
            ParseRarityInfoTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each row is just rarity then max level, read positionally. ParseEquipBaseTable later reads
    /// the rarity-0 row from this table.
    /// </summary>
    public void ParseRarityInfoTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string tableStart = reader.ReadLine();
        StringBuilder sb = new StringBuilder(tableStart);
        sb.Append(" END");

        string readString = string.Empty;
        int tokenIndex = 0;

        do
        {
            readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            tokenIndex = 0;

            if (string.Compare(tokens[tokenIndex++], sb.ToString()) == 0)
            {
                break;
            }

            // Steps back so the field just compared with the terminator is parsed as the rarity.
            --tokenIndex;
            RarityInfoTable data = new RarityInfoTable();
            data.rarity = int.Parse(tokens[tokenIndex++]);
            data.maxLevel = int.Parse(tokens[tokenIndex++]);
            _rarityInfoList.Add(data.rarity, data);
        } while (reader.canRead);
    }

    public void LoadRarityIngredientTable() {

        TextAsset ta = Resources.Load (RARITY_INGREDIENT_TABLE_FILE_NAME) as TextAsset;
        ParseRarityIngredientTable (ta);
    }

    public IEnumerator LoadRarityIngredientTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(RARITY_INGREDIENT_TABLE_FILE_NAME);
            yield return operation;
            ParseRarityIngredientTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(RARITY_INGREDIENT_TABLE_FILE_NAME);
            yield return load;
            ParseRarityIngredientTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each row is a rarity followed by six (dranium, mether) pairs, one pair per rank. A row needs
    /// 13 fields or it throws.
    /// </summary>
    public void ParseRarityIngredientTable(TextAsset ta) {
        ByteReader reader = new ByteReader (ta);
        string tableStart = reader.ReadLine ();
        StringBuilder sb = new StringBuilder (tableStart);
        sb.Append (" END");

        string readString = string.Empty;
        int tokenIndex = 0;

        do {

            readString = reader.ReadLine ();
            string[] tokens = readString.Split (new char[] {'\t'});
            tokenIndex = 0;

            if (string.Compare (tokens [tokenIndex++], sb.ToString ()) == 0) {
                break;
            }

            --tokenIndex;

            RarityIngredientTable data = new RarityIngredientTable ();
            data.rarity = int.Parse (tokens [tokenIndex++]);

            // Pairs are stored under rank keys 1 to 6. For example, the first pair after the
            // rarity belongs to rank 1, so GetRarityIngredientCount(r, 1) returns it.
            for (int i = 0; i < 6; ++i) {
                RarityIngredientInfo info = new RarityIngredientInfo ();
                info.draniumCount = int.Parse (tokens [tokenIndex++]);
                info.metherCount = int.Parse (tokens [tokenIndex++]);
                data.dicReinforceStoneCountRank.Add (i + 1, info);
            }
            _rarityIngredientTableList.Add (data.rarity, data);

        } while (reader.canRead);
    }

    public void LoadEquipPromotionTable()
    {
        TextAsset ta = Resources.Load(EQUIP_PROMPTION_TABLE_FILE_NAME) as TextAsset;
        ParseEquipPromotionTable(ta);
    }

    public IEnumerator LoadEquipPromotionTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIP_PROMPTION_TABLE_FILE_NAME);
            yield return operation;
            ParseEquipPromotionTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(EQUIP_PROMPTION_TABLE_FILE_NAME);
            yield return load;
            ParseEquipPromotionTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Parses promotion rows keyed by their string promotion ID, with column positions from
    /// EquipPromotionDataManifest.
    /// </summary>
    public void ParseEquipPromotionTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string tableStart = reader.ReadLine();
        StringBuilder sb = new StringBuilder(tableStart);
        sb.Append(" END");

        string readString = string.Empty;

        // Fills the manifest column positions used below, and is made before the first row is
        // read.
        TableManager.instance.GetDataColumnIndices<EquipPromotionDataManifest>("EquipPromotionData");
        do
        {
            readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            if (string.Compare(tokens[0], sb.ToString()) == 0)
            {
                break;
            }

            EquipPromotionTable data = new EquipPromotionTable();

            data.equipPromotionID = tokens[EquipPromotionDataManifest.EquipPromotionID];
            data.promotionGoldCost = int.Parse(tokens[EquipPromotionDataManifest.PromotionGoldCost]);
            data.materialID_1 = int.Parse(tokens[EquipPromotionDataManifest.MaterialID_1]);
            data.materialCount_1 = int.Parse(tokens[EquipPromotionDataManifest.MaterialCount_1]);
            data.materialID_2 = int.Parse(tokens[EquipPromotionDataManifest.MaterialID_2]);
            data.materialCount_2 = int.Parse(tokens[EquipPromotionDataManifest.MaterialCount_2]);
            data.materialID_3 = int.Parse(tokens[EquipPromotionDataManifest.MaterialID_3]);
            data.materialCount_3 = int.Parse(tokens[EquipPromotionDataManifest.MaterialCount_3]);
            data.materialID_4 = int.Parse(tokens[EquipPromotionDataManifest.MaterialID_4]);
            data.materialCount_4 = int.Parse(tokens[EquipPromotionDataManifest.MaterialCount_4]);


            // A duplicate promotion ID throws, because the key is the raw string.
            equipPromotionTableList.Add(data.equipPromotionID, data);
        } while (reader.canRead);
    }

    /// <summary>
    /// The lookup is exact and case-sensitive on the promotion ID string, and returns null when the
    /// ID is absent.
    /// </summary>
    public EquipPromotionTable GetPromotionUpTableData(string _equipPromotionID) {

        if (_equipPromotionTableList.ContainsKey(_equipPromotionID)) {
            return _equipPromotionTableList[_equipPromotionID];
        }

        return null;

    }

    public void LoadAvatarTable()
    {
        TextAsset ta = Resources.Load(AVATAR_TABLE_FILE_NAME) as TextAsset;
        ParseAvatarTable(ta);
    }

    public IEnumerator LoadAvatarTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(AVATAR_TABLE_FILE_NAME);
            yield return operation;
            ParseAvatarTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(AVATAR_TABLE_FILE_NAME);
            yield return load;
            ParseAvatarTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Mirrors ParseEquipBaseTable for avatars, but without the burning-option remap, rank lookup
    /// or max-level fill. It fills avatarTableList and gachaAvatarBaseTable.
    /// </summary>
    public void ParseAvatarTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string tableStart = reader.ReadLine();
        StringBuilder sb = new StringBuilder(tableStart);
        sb.Append(" END");

        string readString = string.Empty;
        // Column indices come from AvatarDataManifest's static members, and this call is made
        // before the loop.
        TableManager.instance.GetDataColumnIndices<AvatarDataManifest>("AvatarData");
        do
        {
            readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            if (string.Compare(tokens[0], sb.ToString()) == 0)
            {
                break;
            }

            AvatarTable data = new AvatarTable();

            data.avatarID = int.Parse(tokens[AvatarDataManifest.AvatarID]);
            data.equipClass = (CharacterClassType)int.Parse(tokens[AvatarDataManifest.EquipClass]);
            data.equipSlotType = (CharacterAvatarParts)int.Parse(tokens[AvatarDataManifest.EquipSlotType]);
            data.equipRank = int.Parse(tokens[AvatarDataManifest.EquipRank]);
            // bool.Parse accepts "true" or "false" in any casing and throws on anything else.
            data.isRandomDrop = bool.Parse(tokens[AvatarDataManifest.IsRandomDrop]);
            data.GachaRatio = int.Parse(tokens[AvatarDataManifest.GachaRatio]);
            data.nameStringId = tokens[AvatarDataManifest.NameStringID];
            data.setOptionType = tokens[AvatarDataManifest.SetOptionType];
            string _3ddata = tokens[AvatarDataManifest._3Ddata];

            // The same path rule as for equipment: a non-empty name goes under "Units/Army/", and
            // an empty one leaves an empty path.
            if (!string.IsNullOrEmpty(_3ddata))
                data.item3dPrefabPath = "Units/Army/" + _3ddata;
            else
            {
                data.item3dPrefabPath = string.Empty;
            }

            data.itemUiPrefabPath = data.item3dPrefabPath + "_UI";
            data.itemIconPath = data.item3dPrefabPath + "_Icon";
            data.hideOtherParts = tokens[AvatarDataManifest.HideOtherParts];
            data.fixedOptionID1 = int.Parse(tokens[AvatarDataManifest.FixedOptionID1]);
            data.fixedOptionID2 = int.Parse(tokens[AvatarDataManifest.FixedOptionID2]);
            data.fixedOptionID3 = int.Parse(tokens[AvatarDataManifest.FixedOptionID3]);
            data.sellingPrice = int.Parse(tokens[AvatarDataManifest.SellingPrice]);
            // The same "min~max" rule as for equipment. An empty value gives 0 for both bounds,
            // and a value without '~' throws.
            string sellingCrystalRange = tokens[AvatarDataManifest.SellingCrystalPrice];
            if (!string.IsNullOrEmpty(sellingCrystalRange))
            {
                string[] sellingCrystalTokens = tokens[AvatarDataManifest.SellingCrystalPrice].Split('~');
                data.sellingCrystalPriceMin = int.Parse(sellingCrystalTokens[0]);
                data.sellingCrystalPriceMax = int.Parse(sellingCrystalTokens[1]);
            }
            else
            {
                data.sellingCrystalPriceMin = 0;
                data.sellingCrystalPriceMax = 0;
            }
            _avatarTableList.Add(data.avatarID, data);
            int equipClassInt = (int)data.equipClass;
           

            // Groups avatar IDs by class, in file order, with the first ID of a class creating its
            // list.
            if (_gachaAvatarBaseTable.ContainsKey(equipClassInt) == true)
            {
                _gachaAvatarBaseTable[equipClassInt].Add(data.avatarID);
            }
            else
            {
                List<int> AvatarIdList = new List<int>();
                AvatarIdList.Add(data.avatarID);
                _gachaAvatarBaseTable.Add(equipClassInt, AvatarIdList);
            }
        } while (reader.canRead);
    }
    
    /// <summary>
    /// The synchronous compose loader, which always reads from Resources.
    /// </summary>
    public void LoadComposeTable()
    {
        TextAsset ta = Resources.Load(COMPOSE_TABLE_FILE_NAME) as TextAsset;
        ParseComposeTable(ta);
    }

    public IEnumerator LoadComposeTableAsync()
    {
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(COMPOSE_TABLE_FILE_NAME);
            yield return operation;
            ParseComposeTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest load = Resources.LoadAsync(COMPOSE_TABLE_FILE_NAME);
            yield return load;
            ParseComposeTable(load.asset as TextAsset);
        }
    }

    /// <summary>
    /// Each row holds use type, gold cost, material ID and count, then result ID and count, all
    /// read positionally.
    /// </summary>
    public void ParseComposeTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string tableStart = reader.ReadLine();
        StringBuilder sb = new StringBuilder(tableStart);
        sb.Append(" END");

        string readString = string.Empty;
        int tokenIndex = 0;

        do
        {
            readString = reader.ReadLine();

            string[] tokens = readString.Split(new char[] { '\t' });
            tokenIndex = 0;

            if (string.Compare(tokens[tokenIndex++], sb.ToString()) == 0)
            {
                break;
            }

            --tokenIndex;
            ComposeTable data = new ComposeTable();
            // Case-insensitive parse of the EtcItemUseType name in the first column. An unknown
            // name throws.
            data.useType = (EtcItemUseType)System.Enum.Parse(typeof(EtcItemUseType), tokens[tokenIndex++], true);
            data.goldCost = int.Parse(tokens[tokenIndex++]);
            data.materialItemID = int.Parse(tokens[tokenIndex++]);
            data.materialItemCount = int.Parse(tokens[tokenIndex++]);
            data.resultItemID = int.Parse(tokens[tokenIndex++]);
            data.resultItemCount = int.Parse(tokens[tokenIndex++]);
            // Rows are keyed by material item ID rather than by any row ID, so GetComposeTable
            // expects a material ID. Two rows with the same material throw on Add.
            _composetableList.Add(data.materialItemID, data);
        } while (reader.canRead);
    }
}
