/// <summary>
/// The player's progress on one achievement tier. The group fields are filled by the achievement
/// window for the row that shows the whole group.
/// </summary>
public class AchievementCountingData
{
	public int achievementId;
	public AchievementGroupType achievementGroupType;
	public int groupId;

	public int currentValue;
	public int completeValue;
	public bool complated;
	public bool rewarded;

	public int currentValueInGroup;
	public int complateValueInGroup;
	public float sliderValue;
}
