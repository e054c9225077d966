/// <summary>
/// Quest categories, from NONE at 0 through HARD at 8.
/// </summary>
public enum QuestCategory
{
	NONE,
	MAIN,
	SUB,
	EVENT,
	WEEK,
	NEST,
	WORLD,
	PROMOTION,
	HARD
}
