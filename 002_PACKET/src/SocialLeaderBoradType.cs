/// <summary>
/// Leaderboard kinds; NONE comes last at 4 rather than being the zero default.
/// </summary>
public enum SocialLeaderBoradType
{
	Blacksmith,
	DungeonMaster,
	MonsterHunter,
	GachaMaster,
	NONE
}
