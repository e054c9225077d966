
/// <summary>
/// Reward for clearing a number of daily missions.
/// </summary>
public class DailyFinalMissionInfo
{
    public int grade;
    public int termsValue;
    public DailyMissionRewardType rewardType;
    public int rewardId;
    public int rewardAmount;
}
