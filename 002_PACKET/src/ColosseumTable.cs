/*
 * Reads the colosseum sheet into ColosseumData rows stored by ColosseumID, and returns them by id.
 * The sync and async loaders both fetch the manifest's column indices before parsing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Colosseum settings of the ColosseumData sheet, keyed by colosseum id.
/// </summary>
public class ColosseumTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/ColosseumTable";

    private Dictionary<int, ColosseumData> _colosseumDataList = new Dictionary<int, ColosseumData>();

    public override void LoadTable()
    {
        // Must come before parsing; each GetCell below reads its column through the manifest's
        // fields.
        TableManager.instance.GetDataColumnIndices<ColosseumDataManifest>(ColosseumDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseColosseumData);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<ColosseumDataManifest>(ColosseumDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseColosseumData);
    }

    private void ParseColosseumData(string[] data)
    {
        ColosseumData item = new ColosseumData();
        // Every numeric cell falls back to 0, so a row without an id is stored under key 0.
        item.ColosseumID = GetCell(data, ColosseumDataManifest.ColosseumID, 0);
        item.PartyMemberLimit = GetCell(data, ColosseumDataManifest.PartyMemberLimit, 0);
        item.MissionID = GetCell(data, ColosseumDataManifest.MissionID, 0);
        item.PvpListUpdateCoolTime = GetCell(data, ColosseumDataManifest.PvpListUpdateCoolTime, 0);
        item.PvpListUpdateCostCount = GetCell(data, ColosseumDataManifest.PvpListUpdateCostCount, 0);
        item.MatchPvpListCount = GetCell(data, ColosseumDataManifest.MatchPvpListCount, 0);
        item.BattleTimeLimit = GetCell(data, ColosseumDataManifest.BattleTimeLimit, 0);
        item.PvpListResetCount = GetCell(data, ColosseumDataManifest.PvpListResetCount, 0);
        // A later row with the same id replaces the earlier one.
        _colosseumDataList[item.ColosseumID] = item;
    }

    public ColosseumData GetColosseumData(int colosseumId)
    {
        ColosseumData item;
        // Returns null for an unknown colosseum id.
        _colosseumDataList.TryGetValue(colosseumId, out item);
        return item;
    }
}
