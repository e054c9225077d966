/// <summary>
/// Quest seasons: SEASON_1 at 0, SEASON_2 at 1, HARD at 2.
/// </summary>
public enum QuestSeason
{
	SEASON_1,
	SEASON_2,
	HARD
}
