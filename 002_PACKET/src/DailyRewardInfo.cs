
/// <summary>
/// Attendance reward of one day of a reward set.
/// </summary>
public class DailyRewardInfo
{
    public int _rewardSet;
    public int _day;
    public PandoraChestRewardType _rewardType;
    public int _rewardTypeId;
    public int _rewardCount;
}
