/*
 * Reads the condition sheet into ConditionData rows stored by condition id, and returns them by
 * id. Column indices are fetched first in both the sync and async loaders. Each row keeps the
 * Parameter cell in two forms, as text and as a float.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Conditions of the ConditionList sheet, keyed by their id (the ClassId column). Parameter is kept
/// as text too, for conditions that name a status effect.
/// </summary>
public class ConditionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/ConditionTable";

    private Dictionary<int, ConditionData> _conditionDataList = new Dictionary<int, ConditionData>();

    public override void LoadTable()
    {
        // Runs before parsing so that GetCell reads the columns through the manifest's fields.
        TableManager.instance.GetDataColumnIndices<ConditionListManifest>(ConditionListManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseConditionData);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<ConditionListManifest>(ConditionListManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseConditionData);
    }

    private void ParseConditionData(string[] data)
    {
        ConditionData item = new ConditionData();
        item.conditionId = GetCell(data, ConditionListManifest.ClassId, 0);
        item.conditionType = GetCell(data, ConditionListManifest.ConditionType, eConditionType.Random);
        // The same Parameter cell is read twice: as raw text here and as a float on the next line,
        // where 0f is the fallback.
        item.parameterString = GetCell(data, ConditionListManifest.Parameter);
        item.parameter = GetCell(data, ConditionListManifest.Parameter, 0f);
        item.comparisonType = GetCell(data, ConditionListManifest.Comparison, eComparisonType.equal);
        // A later row with the same id replaces the earlier one.
        _conditionDataList[item.conditionId] = item;
    }

    public ConditionData GetConditionData(int conditionId)
    {
        ConditionData item;
        // Returns null for an unknown condition id.
        _conditionDataList.TryGetValue(conditionId, out item);
        return item;
    }
}
