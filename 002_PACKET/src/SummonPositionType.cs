/// <summary>
/// Summon position anchors: Summoner at 0, Target at 1, Trigger at 2.
/// </summary>
public enum SummonPositionType
{
	Summoner,
	Target,
	Trigger
}
