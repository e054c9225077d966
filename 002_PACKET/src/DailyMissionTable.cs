/*
 * Reads the daily mission sheet into DailyMissionInfo rows stored by mission id, available through
 * the id lookup or the exposed dictionary. Both loaders fetch the manifest's column indices and
 * then parse each row with ParseMissionInfo. Numeric cells fall back to 0 and enum cells to their
 * None value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Daily missions of the DailyMissionData sheet, keyed by mission id.
/// </summary>
public class DailyMissionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/DailyMissionTable";

    private Dictionary<int, DailyMissionInfo> _missionInfoList = new Dictionary<int, DailyMissionInfo>();

    /// <summary>
    /// Exposes the table's own dictionary, so changes made through it affect every later lookup.
    /// </summary>
    public Dictionary<int, DailyMissionInfo> missionInfoList
    {
        get { return _missionInfoList; }
    }

    public override void LoadTable()
    {
        // Runs before parsing so that GetCell reads the columns through the manifest's fields.
        TableManager.instance.GetDataColumnIndices<DailyMissionDataManifest>(DailyMissionDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseMissionInfo);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<DailyMissionDataManifest>(DailyMissionDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseMissionInfo);
    }

    private void ParseMissionInfo(string[] data)
    {
        DailyMissionInfo item = new DailyMissionInfo();
        // A missing id reads as 0, so rows without one share key 0.
        item.dailyMissionId = GetCell(data, DailyMissionDataManifest.DailyMissionID, 0);
        item.contentsType = GetCell(data, DailyMissionDataManifest.ContentsType, ContentsTraceType.NONE);
        // The name and description are kept as string ids, read as text with no fallback.
        item.dailyMissionNameId = GetCell(data, DailyMissionDataManifest.DailyMission_Name);
        item.dailyMissionDescId = GetCell(data, DailyMissionDataManifest.DailyMission_Desc);
        item.iconName = GetCell(data, DailyMissionDataManifest.IconName);
        item.missionType = GetCell(data, DailyMissionDataManifest.MissionType, DailyMissionType.None);
        item.completeValue = GetCell(data, DailyMissionDataManifest.CompleteValue, 0);
        item.rewardType = GetCell(data, DailyMissionDataManifest.RewardType, DailyMissionRewardType.None);
        item.rewardId = GetCell(data, DailyMissionDataManifest.RewardID, 0);
        item.rewardCount = GetCell(data, DailyMissionDataManifest.RewardCount, 0);
        // A later row with the same id replaces the earlier one.
        _missionInfoList[item.dailyMissionId] = item;
    }

    public DailyMissionInfo GetDailyMissionInfoByID(int dailyMissionId)
    {
        DailyMissionInfo item;
        // Returns null for an unknown mission id.
        _missionInfoList.TryGetValue(dailyMissionId, out item);
        return item;
    }
}
