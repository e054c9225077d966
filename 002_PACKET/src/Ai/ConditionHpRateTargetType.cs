/*
 * Whose HP rate a condition reads, from None at 0 through Summoner at 4.
 */
namespace Ai
{
	public enum ConditionHpRateTargetType
	{
		None,
		Target,
		Player,
		Me,
		Summoner
	}
}
