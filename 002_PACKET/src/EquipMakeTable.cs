/*
 * Loads two crafting tables and serves them by EquipMakeCategory. EquipMakeInfo rows describe
 * recipe groups tied to quests, and EquipMake rows describe individual recipes with a result item,
 * gold cost and up to eight materials. LoadTable and LoadTableAsync parse the info table first and
 * the recipe table second. Each parser appends rows to a per-category list, creating that list on
 * the category's first row. Lookups then pick groups by quest and recipes by group id within a
 * category.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One row of the EquipMakeInfo table: a recipe group within a category, linked to a quest and
/// carrying the string ids and image names shown for it.
/// </summary>
public class EquipMakeBossInfoTable
{
    public EquipMakeCategory category;
    public int questId;
    public int groupId;
    public string groupNameId;              // 강화그룹 이름 id
    public string groupDescId;              // 강화그룹 설명 id
    public string groupImageName;
    public string makeTypeIcon;
}

/// <summary>
/// One material requirement of a recipe; for Equip materials the amount is always 1.
/// </summary>
public class MaterialItemInfo
{
    public ItemType itemType;
    public int itemId;
    public int itemAmount;
}

/// <summary>
/// One recipe row of the EquipMake table; materialItemInfo holds only the material slots whose type
/// is not "none".
/// </summary>
public class EquipMakeInfoTable
{
    public EquipMakeCategory category;
    public int groupId;
    public int makeId;
    public ItemType resultItemType;
    public int resultItemId;
    public int goldCost;
    public List<MaterialItemInfo> materialItemInfo = new List<MaterialItemInfo>();
}

public class EquipMakeTable : Table
{
    private const string EQUIPMAKEINFO_TABLE_FILE_NAME = "Xmls/Tables/EquipMakeInfo";
    private const string EQUIPMAKE_TABLE_FILE_NAME = "Xmls/Tables/EquipMake";

    private Dictionary<EquipMakeCategory, List<EquipMakeBossInfoTable>> _dicEquipMakeInfoData = new Dictionary<EquipMakeCategory, List<EquipMakeBossInfoTable>>();
    private Dictionary<EquipMakeCategory, List<EquipMakeInfoTable>> _dicEquipMakeData = new Dictionary<EquipMakeCategory, List<EquipMakeInfoTable>>();

    public Dictionary<EquipMakeCategory, List<EquipMakeBossInfoTable>> dicEquipMakeInfoData
    {
        get
        {
            return _dicEquipMakeInfoData;
        }
    }

    public Dictionary<EquipMakeCategory, List<EquipMakeInfoTable>> dicEquipMakeData
    {
        get
        {
            return _dicEquipMakeData;
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, or null if the category has no info rows.
    /// </summary>
    public List<EquipMakeBossInfoTable> GetEquipMakeInfoData(EquipMakeCategory category)
    {
        if(dicEquipMakeInfoData.ContainsKey(category))
        {
            return dicEquipMakeInfoData[category];
        }

        return null;
    }

    /// <summary>
    /// Returns the first info row in the category with the given questId; null when the category is
    /// absent or no row matches.
    /// </summary>
    public EquipMakeBossInfoTable GetEquipMakeInfoData(EquipMakeCategory category, int questId)
    {
        if(dicEquipMakeInfoData.ContainsKey(category))
        {
            return dicEquipMakeInfoData[category].Find(x => x.questId == questId);
        }

        return null;
    }

    /// <summary>
    /// Builds a new list of the category's recipes whose groupId matches, in table order. An
    /// unknown category yields null, while a known category with no matching group yields an empty
    /// list, so callers should handle both.
    /// </summary>
    public List<EquipMakeInfoTable> GetEquipMakeData(EquipMakeCategory category, int groupId)
    {
        if (dicEquipMakeData.ContainsKey(category))
        {
            List<EquipMakeInfoTable> list = new List<EquipMakeInfoTable>();
            List<EquipMakeInfoTable> equipMakeData =dicEquipMakeData[category];

            for(int i =0;i<equipMakeData.Count;i++)
            {
                if(equipMakeData[i].groupId == groupId)
                {
                    list.Add(equipMakeData[i]);
                }
            }

            return list;
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(EQUIPMAKEINFO_TABLE_FILE_NAME) as TextAsset;
        ParseEquipMakeInfoTable(ta);

        TextAsset ta2 = Resources.Load(EQUIPMAKE_TABLE_FILE_NAME) as TextAsset;
        ParseEquipMakeTable(ta2);
    }

    public override IEnumerator LoadTableAsync()
    {
        // Both branches load and parse the info asset before the recipe asset, waiting on each
        // load in turn.
        if (GameManager.instance.useBundleData == true)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIPMAKEINFO_TABLE_FILE_NAME, false);

            yield return operation;

            TextAsset ta = operation.GetAsset<TextAsset>();

            ParseEquipMakeInfoTable(ta);

            AssetBundleLoadAssetOperation operation2 = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIPMAKE_TABLE_FILE_NAME, false);

            yield return operation2;

            TextAsset ta2 = operation2.GetAsset<TextAsset>();

            ParseEquipMakeTable(ta2);
        }
        else
        {
            // EquipMakeInfo.txt
            ResourceRequest async = Resources.LoadAsync(EQUIPMAKEINFO_TABLE_FILE_NAME);
            yield return async;

            TextAsset ta = async.asset as TextAsset;

            ParseEquipMakeInfoTable(ta);

            // EquipMake.txt
            ResourceRequest async2 = Resources.LoadAsync(EQUIPMAKE_TABLE_FILE_NAME);
            yield return async2;

            TextAsset ta2 = async2.asset as TextAsset;

            ParseEquipMakeTable(ta2);
        }
    }

    /// <summary>
    /// Synchronous load of only the info table; rows are appended to whatever the dictionary
    /// already holds.
    /// </summary>
    public void LoadEquipMakeInfoTable()
    {
        TextAsset ta = Resources.Load(EQUIPMAKEINFO_TABLE_FILE_NAME) as TextAsset;
        ParseEquipMakeInfoTable(ta);
    }

    public void ParseEquipMakeInfoTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        // As in the other parsers, the whole header line plus " END" forms the terminator, matched
        // against each row's first field.
        string firstLineStr = reader.ReadLine();

        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;

        TableManager.instance.GetDataColumnIndices<EquipMakeInfoManifest>("EquipMakeInfo");

        do
        {
            line = reader.ReadLine();
            string[] lines = line.Split('\t');

            if (string.Compare(lines[0], endStr.ToString()) == 0)
                break;

            EquipMakeBossInfoTable data = new EquipMakeBossInfoTable();
            // Category is parsed ignoring case; a value that names no EquipMakeCategory member
            // makes Enum.Parse throw and ends the parse.
            data.category = (EquipMakeCategory)System.Enum.Parse(typeof(EquipMakeCategory), lines[EquipMakeInfoManifest.Category], true);
            data.questId = int.Parse(lines[EquipMakeInfoManifest.QuestID]);
            data.groupId = int.Parse(lines[EquipMakeInfoManifest.GroupID]);
            data.groupNameId = lines[EquipMakeInfoManifest.GroupNameID];
            data.groupDescId = lines[EquipMakeInfoManifest.GroupDescID];
            data.groupImageName = lines[EquipMakeInfoManifest.GroupImageName];
            data.makeTypeIcon = lines[EquipMakeInfoManifest.MakeTypeIcon];

            List<EquipMakeBossInfoTable> list;
            if (!_dicEquipMakeInfoData.TryGetValue(data.category, out list))
            {
                list = new List<EquipMakeBossInfoTable>();
                _dicEquipMakeInfoData.Add(data.category, list);
            }

            list.Add(data);
        }
        while (reader.canRead);
    }

    /// <summary>
    /// Synchronous load of only the recipe table, appended to the existing per-category lists.
    /// </summary>
    public void LoadEquipMakeTable()
    {
        TextAsset ta = Resources.Load(EQUIPMAKE_TABLE_FILE_NAME) as TextAsset;
        ParseEquipMakeTable(ta);
    }

    public void ParseEquipMakeTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string firstLineStr = reader.ReadLine();

        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;

        TableManager.instance.GetDataColumnIndices<EquipMakeManifest>("EquipMake");

        do
        {
            line = reader.ReadLine();
            string[] lines = line.Split('\t');

            if (string.Compare(lines[0], endStr.ToString()) == 0)
                break;

            EquipMakeInfoTable data = new EquipMakeInfoTable();
            data.category = (EquipMakeCategory)System.Enum.Parse(typeof(EquipMakeCategory), lines[EquipMakeManifest.Category], true);
            data.groupId = int.Parse(lines[EquipMakeManifest.GroupID]);
            data.makeId = int.Parse(lines[EquipMakeManifest.MakeID]);
            data.resultItemType = (ItemType)System.Enum.Parse(typeof(ItemType), lines[EquipMakeManifest.ResultItemType], true);
            data.resultItemId = int.Parse(lines[EquipMakeManifest.ResultItemID]);
            data.goldCost = int.Parse(lines[EquipMakeManifest.GoldCost]);

            List<MaterialItemInfo> itemList = new List<MaterialItemInfo>();

            // There are eight material slots, each three columns wide, counted from the
            // MaterialItemType_1, MaterialItemID_1 and MaterialItemAmount_1 positions. For
            // example, slot i = 2 reads each of those bases plus 6.
            for (int i = 0; i < 8; i++)
            {
                string type = lines[EquipMakeManifest.MaterialItemType_1 + i * 3];
                // The comparison is case-sensitive, so only the exact text "none" marks an empty
                // slot; that slot's ID and amount cells are not read.
                if (type.Equals("none"))
                    continue;

                MaterialItemInfo info = new MaterialItemInfo();
                info.itemType = (ItemType)System.Enum.Parse(typeof(ItemType), type, true);
                info.itemId = int.Parse(lines[EquipMakeManifest.MaterialItemID_1 + i * 3]);
                // Equip materials ignore the amount column and count as a single piece.
                if (info.itemType == ItemType.Equip)
                {
                    info.itemAmount = 1;
                }
                else
                {
                    info.itemAmount = int.Parse(lines[EquipMakeManifest.MaterialItemAmount_1 + i * 3]);
                }

                itemList.Add(info);
            }

            data.materialItemInfo = itemList;

            List<EquipMakeInfoTable> list;
            if (!_dicEquipMakeData.TryGetValue(data.category, out list))
            {
                list = new List<EquipMakeInfoTable>();
                _dicEquipMakeData.Add(data.category, list);
            }

            list.Add(data);
        }
        while (reader.canRead);
    }
}
