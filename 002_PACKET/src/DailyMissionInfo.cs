
/// <summary>
/// A daily mission: text, counter and reward.
/// </summary>
public class DailyMissionInfo
{
    public int dailyMissionId;
    public ContentsTraceType contentsType;
    public string dailyMissionNameId;
    public string dailyMissionDescId;
    public string iconName;
    public DailyMissionType missionType;
    public int completeValue;
    public DailyMissionRewardType rewardType;
    public int rewardId;
    public int rewardCount;
}
