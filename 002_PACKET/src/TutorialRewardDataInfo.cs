/// <summary>
/// A tutorial mission reward; rows share the achievement data format.
/// </summary>
public class TutorialRewardDataInfo : AchievementDataInfo
{
}
