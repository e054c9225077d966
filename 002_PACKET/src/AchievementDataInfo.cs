using System.Collections.Generic;

/// <summary>
/// One achievement (or event mission) step and its reward.
/// </summary>
public class AchievementDataInfo
{
    public AchievementGroupType achievementGroupType;
    public int groupId;
    public int grade;
    public string termsStringId;
    public DailyMissionType termsType;
    public int termsValue;
    public DailyMissionRewardType rewardType;
    public int rewardId;
    public int rewardCount;
    public string rewardStatus;
}
