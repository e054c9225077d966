/// <summary>
/// Promotion reward kinds: ETC at 0, BASESKILL at 1, DIA at 2.
/// </summary>
public enum PromoteRewardType
{
	ETC,
	BASESKILL,
	DIA,
}
