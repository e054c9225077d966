using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Login-bonus events: id, start and end ("yyyy-MM-dd HH:mm:ss"), background and title images and
/// the attendance reward set (DailyRewardTable) whose days it gives.
/// </summary>
public class CountdownRewardTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/CountdownRewardTable";

    private Dictionary<int, CountdownRewardInfo> _countdownRewardList = new Dictionary<int, CountdownRewardInfo>();
    private Dictionary<int, int> _rewardSets = new Dictionary<int, int>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseCountdownReward);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseCountdownReward);
    }

    private void ParseCountdownReward(string[] data)
    {
        CountdownRewardInfo info = new CountdownRewardInfo();
        if (ParseLine(data, info,
                        new DataFieldDesc("UniqueID"),
                        new DataFieldDesc("StartTime"),
                        new DataFieldDesc("EndTime"),
                        new DataFieldDesc("BackgroundImage"),
                        new DataFieldDesc("TitleImage")) == false)
        {
            return;
        }

        _countdownRewardList[info.UniqueID] = info;
        _rewardSets[info.UniqueID] = GetCell(data, 5, 0);
    }

    /// <summary>
    /// The event with its days filled from the attendance reward table; null when unknown.
    /// </summary>
    public CountdownRewardInfo GetCountdownRewardInfo(int uniqueId)
    {
        CountdownRewardInfo info;
        if (_countdownRewardList.TryGetValue(uniqueId, out info) == false)
            return null;

        DailyRewardTable rewardTable = TableManager.instance.GetTable<DailyRewardTable>();
        if (info.RewardDataList.Count == 0 && rewardTable != null)
            info.RewardDataList.AddRange(rewardTable.GetDailyRewardInfoList(_rewardSets[uniqueId]));
        return info;
    }
}
