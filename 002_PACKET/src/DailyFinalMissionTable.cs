/*
 * Reads the final mission reward sheet into DailyFinalMissionInfo rows stored by grade. Callers
 * use the grade lookup or the exposed dictionary. Column indices are fetched before parsing in
 * both the sync and async loaders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rewards for the number of daily missions cleared (FinalMissionData sheet), keyed by grade.
/// </summary>
public class DailyFinalMissionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/DailyFinalMissionTable";

    private Dictionary<int, DailyFinalMissionInfo> _finalMissionInfoList = new Dictionary<int, DailyFinalMissionInfo>();

    /// <summary>
    /// Exposes the table's own dictionary, so changes made through it affect every later lookup.
    /// </summary>
    public Dictionary<int, DailyFinalMissionInfo> finalMissionInfoList
    {
        get { return _finalMissionInfoList; }
    }

    public override void LoadTable()
    {
        // Runs before parsing so that GetCell reads the columns through the manifest's fields.
        TableManager.instance.GetDataColumnIndices<FinalMissionDataManifest>(FinalMissionDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseFinalMissionInfo);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<FinalMissionDataManifest>(FinalMissionDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseFinalMissionInfo);
    }

    private void ParseFinalMissionInfo(string[] data)
    {
        DailyFinalMissionInfo item = new DailyFinalMissionInfo();
        // Grade is the key, and a later row with the same grade replaces the earlier one; a
        // missing grade reads as 0.
        item.grade = GetCell(data, FinalMissionDataManifest.Grade, 0);
        item.termsValue = GetCell(data, FinalMissionDataManifest.TermsValue, 0);
        item.rewardType = GetCell(data, FinalMissionDataManifest.RewardType, DailyMissionRewardType.None);
        item.rewardId = GetCell(data, FinalMissionDataManifest.RewardID, 0);
        item.rewardAmount = GetCell(data, FinalMissionDataManifest.RewardCount, 0);
        _finalMissionInfoList[item.grade] = item;
    }

    public DailyFinalMissionInfo GetFinalMissionInfoByGrade(int grade)
    {
        DailyFinalMissionInfo item;
        // Returns null for an unknown grade.
        _finalMissionInfoList.TryGetValue(grade, out item);
        return item;
    }
}
