/// <summary>
/// Skill categories, from NONE at 0 through SPECIAL at 7.
/// </summary>
public enum SkillCategory
{
	NONE,
	ACTIVE,
	UTILITY,
	MAINWEAPON,
	SUBWEAPON,
	DASH,
	PASSIVE,
	SPECIAL
}
