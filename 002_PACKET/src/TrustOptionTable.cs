/*
 * Loads the trust option sheet from a Resources text asset, either at once or through a coroutine,
 * and turns each row into a TrustOptionData stored by its option id. Both loaders first ask
 * TableManager for the manifest's column indices and only then parse. This matters because
 * ParseTrustOptionData finds every cell through the TrustOptionListManifest fields.
 * GetTrustOptionData is the lookup for the rows stored by ParseTrustOptionData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Trust options of the TrustOptionList sheet, keyed by option id (the ClassId column). Status
/// effect lists stay comma separated text, as CharacterData splits them.
/// </summary>
public class TrustOptionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/TrustOptionTable";

    /// <summary>
    /// Option id to row. Filled only by ParseTrustOptionData.
    /// </summary>
    private Dictionary<int, TrustOptionData> _trustOptionDataList = new Dictionary<int, TrustOptionData>();

    public override void LoadTable()
    {
        TableManager.instance.GetDataColumnIndices<TrustOptionListManifest>(TrustOptionListManifest.DATA_NAME);
        // The callback runs once per data row of the asset.
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseTrustOptionData);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<TrustOptionListManifest>(TrustOptionListManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseTrustOptionData);
    }

    private void ParseTrustOptionData(string[] data)
    {
        TrustOptionData item = new TrustOptionData();
        // The ids are read with 0 passed as the default. Rows that give the same id end up under
        // one key.
        item.optionId = GetCell(data, TrustOptionListManifest.ClassId, 0);
        item.conditionId = GetCell(data, TrustOptionListManifest.ConditionId, 0);
        // The six status effect lists stay raw text, split later by whoever reads them.
        item.perHitStatusEffectList = GetCell(data, TrustOptionListManifest.PerHitStatusEffectList);
        item.perKillStatusEffectList = GetCell(data, TrustOptionListManifest.PerKillStatusEffectList);
        item.perDamageStatusEffectList = GetCell(data, TrustOptionListManifest.PerDamageStatusEffectList);
        item.stunBreakStatusEffectList = GetCell(data, TrustOptionListManifest.StunBreakStatusEffectList);
        item.partsBreakStatusEffectList = GetCell(data, TrustOptionListManifest.PartsBreakStatusEffectList);
        item.permanentStatusEffectList = GetCell(data, TrustOptionListManifest.PermanentStatusEffectList);
        // Both rates are read as floats with 0f passed as the default.
        item.criticalRate = GetCell(data, TrustOptionListManifest.CriticalRate, 0f);
        item.addDamageRate = GetCell(data, TrustOptionListManifest.AddDamageRate, 0f);
        item.trustCondition = GetCell(data, TrustOptionListManifest.TrustCondition);
        item.trustDescriptionId = GetCell(data, TrustOptionListManifest.TrustDescriptionStringId);
        // The indexer overwrites, so for a repeated option id the last row in the sheet wins.
        _trustOptionDataList[item.optionId] = item;
    }

    public TrustOptionData GetTrustOptionData(int optionId)
    {
        TrustOptionData item;
        // For an unknown id, TryGetValue leaves item at its default value, and that is returned.
        _trustOptionDataList.TryGetValue(optionId, out item);
        return item;
    }
}
