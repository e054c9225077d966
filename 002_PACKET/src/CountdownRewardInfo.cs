using System;
using System.Collections.Generic;

/// <summary>
/// A login-bonus event: period, images and the reward of each day.
/// </summary>
public class CountdownRewardInfo
{
    public int UniqueID;
    public DateTime StartTime;
    public DateTime EndTime;
    public string BackgroundImage;
    public string TitleImage;
    public List<DailyRewardInfo> RewardDataList = new List<DailyRewardInfo>();
}
