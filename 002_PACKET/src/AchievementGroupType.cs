/// <summary>
/// Achievement categories; tables name them by these names.
/// </summary>
public enum AchievementGroupType
{
	Adventure = 0,
	Combat,
	Item
}
