/// <summary>
/// Plain data holder pairing a daily mission reward type with an id and a count.
/// </summary>
public class SumRewardType
{
    public DailyMissionRewardType rewardType;
    public int rewardId;
    public int rewardCount;    
}
