/*
 * Holds per-status growth curves grouped by grow type and computes a stat's value at a given
 * level. Each parsed row becomes a GrowData with a base weight and ten per-level ratios, stored in
 * a list under its growType key. Lookups take the first entry in that list with matching rarity
 * and statusType. Loading uses the same sync or async, bundle or Resources pattern as the other
 * tables and appends to the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One row of the grow table. dicRatio is a list, not a dictionary, holding the ten ratio columns
/// in order, one per level step.
/// </summary>
public class GrowData
{
    public string growType;
    public int rarity;
    public string statusType;
    public GrowDataType growDataType;
    public float baseWeight;

    public List<float> dicRatio = new List<float>();
}

public class EquipGrowTable : Table
{
    private const string EQUIP_GROW_TABLE_FILE_NAME = "Xmls/Tables/EquipGrowTable";

    public Dictionary<string, List<GrowData>> dicEquipGrowData
    {
        get
        {
            return _dicEquipGrowData;
        }
    }

    private Dictionary<string, List<GrowData>> _dicEquipGrowData = new Dictionary<string, List<GrowData>>();

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Starts from baseWeight and folds in the first level ratios. MULTIPLY multiplies them and
    /// scales baseValue, while SUM adds them and offsets baseValue. For MULTIPLY with baseWeight 1,
    /// ratios 1.1 and 1.2 and level 2: 1 × 1.1 × 1.2 = 1.32, so the result is baseValue × 1.32. For
    /// SUM with baseWeight 0, ratios 5 and 5 and level 2, the result is baseValue + 10. Level must
    /// not exceed the ten stored ratios.
    /// </summary>
    public float GetGrowValue(float baseValue, string growType, string statusType, int rarity, int level)
    {
        float value = 0f;

        if (_dicEquipGrowData.ContainsKey(growType))
        {
            List<GrowData> list = _dicEquipGrowData[growType];

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].rarity == rarity && list[i].statusType == statusType)
                {
                    value = list[i].baseWeight;

                    if(list[i].growDataType == GrowDataType.MULTIPLY)
                    {
                        for (int j = 0; j < level; j++)
                        {
                            value *= list[i].dicRatio[j];
                        }

                        return baseValue * value;
                    }
                    else if (list[i].growDataType == GrowDataType.SUM)
                    {
                        for (int j = 0; j < level; j++)
                        {
                            value += list[i].dicRatio[j];
                        }

                         return baseValue + value;
                    }
                }
            }
        }

        // Reached with 0 when nothing matched, not with baseValue. A matching row of another grow
        // data type leaves value at that row's baseWeight while the scan continues.
        return value;
    }

    /// <summary>
    /// Returns the grow data type of the first row matching rarity and statusType, or NONE when the
    /// growType key or such a row is absent.
    /// </summary>
    public GrowDataType GetGrowDataType(string growType, string statusType, int rarity, int level)
    {
        if (_dicEquipGrowData.ContainsKey(growType))
        {
            List<GrowData> list = _dicEquipGrowData[growType];

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].rarity == rarity && list[i].statusType == statusType)
                {
                    return list[i].growDataType;   
                }
            }
        }

        return GrowDataType.NONE;
    }
    
    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(EQUIP_GROW_TABLE_FILE_NAME) as TextAsset;
        ParseEquipGrowTable(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIP_GROW_TABLE_FILE_NAME, false);

            yield return operation;

            TextAsset ta = operation.GetAsset<TextAsset>();

            ParseEquipGrowTable(ta);
        }
        else
        {
            ResourceRequest async = Resources.LoadAsync(EQUIP_GROW_TABLE_FILE_NAME);
            yield return async;

            TextAsset ta = async.asset as TextAsset;

            ParseEquipGrowTable(ta);
        }
    }

    private void ParseEquipGrowTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);

        string firstLineStr = reader.ReadLine();

        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;
        int index = 0;

        do
        {
            line = reader.ReadLine();

            string[] lines = line.Split('\t');

            index = 0;

            if (string.Compare(lines[index++], endStr.ToString()) == 0)
                break;

            index--;

            // Columns are positional: growType, rarity, statusType, growDataType (parsed ignoring
            // case), baseWeight, then ten ratios, so each row needs at least fifteen tab fields.
            GrowData growTable = new GrowData();
            growTable.growType = lines[index++];
            growTable.rarity = int.Parse(lines[index++]);
            growTable.statusType = lines[index++];
            growTable.growDataType = (GrowDataType)System.Enum.Parse(typeof(GrowDataType), lines[index++], true);
            growTable.baseWeight = float.Parse(lines[index++], System.Globalization.CultureInfo.InvariantCulture);

            for(int i = 0; i<10;i++)
            {
                growTable.dicRatio.Add(float.Parse(lines[index++], System.Globalization.CultureInfo.InvariantCulture));
            }

            List<GrowData> list;
            if (!dicEquipGrowData.TryGetValue(growTable.growType, out list))
            {
                list = new List<GrowData>();
                dicEquipGrowData.Add(growTable.growType, list);
            }

            list.Add(growTable);
        }
        while (reader.canRead);
    }
}
