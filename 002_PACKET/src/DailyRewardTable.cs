/*
 * Reads attendance rows into one list per reward set, each list kept in day order. Callers get a
 * whole set or one day of it. Column indices are fetched before parsing in both loaders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attendance rewards of the DailyRewardData sheet: per reward set, the reward of each day
/// (days from 1).
/// </summary>
public class DailyRewardTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/DailyRewardTable";

    private Dictionary<int, List<DailyRewardInfo>> _dailyRewardInfoList = new Dictionary<int, List<DailyRewardInfo>>();

    public override void LoadTable()
    {
        // Runs before parsing so that GetCell reads the columns through the manifest's fields.
        TableManager.instance.GetDataColumnIndices<DailyRewardDataManifest>(DailyRewardDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseDailyRewardInfo);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<DailyRewardDataManifest>(DailyRewardDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseDailyRewardInfo);
    }

    private void ParseDailyRewardInfo(string[] data)
    {
        DailyRewardInfo item = new DailyRewardInfo();
        item._rewardSet = GetCell(data, DailyRewardDataManifest.RewardSet, 0);
        item._day = GetCell(data, DailyRewardDataManifest.Day, 0);
        item._rewardType = GetCell(data, DailyRewardDataManifest.RewardType, PandoraChestRewardType.Etc);
        item._rewardTypeId = GetCell(data, DailyRewardDataManifest.RewardID, 0);
        item._rewardCount = GetCell(data, DailyRewardDataManifest.RewardCount, 0);

        List<DailyRewardInfo> list;
        // The first row of a set creates its list, and later rows of that set join it.
        if (_dailyRewardInfoList.TryGetValue(item._rewardSet, out list) == false)
        {
            list = new List<DailyRewardInfo>();
            _dailyRewardInfoList.Add(item._rewardSet, list);
        }
        list.Add(item);
        // The list is re-sorted after every row, so it is in day order whatever the sheet order.
        // For days added as 3, 1, 2 the list ends as 1, 2, 3. Two rows with the same day stay in
        // no fixed order.
        list.Sort((a, b) => a._day.CompareTo(b._day));
    }

    /// <summary>
    /// The days of a reward set in day order; empty for an unknown set.
    /// </summary>
    public List<DailyRewardInfo> GetDailyRewardInfoList(int rewardSet)
    {
        List<DailyRewardInfo> list;
        // A known set returns the table's own list, so changes to it persist. An unknown set gets
        // a new empty list on each call, which the table does not keep.
        if (_dailyRewardInfoList.TryGetValue(rewardSet, out list))
            return list;
        return new List<DailyRewardInfo>();
    }

    public DailyRewardInfo GetDailyRewardInfo(int rewardSet, int day)
    {
        // Returns the first row of that day, or the type's default value when the set has no such
        // day.
        return GetDailyRewardInfoList(rewardSet).Find(x => x._day == day);
    }
}
