/*
 * Whose range a condition uses: Target, Player or Summoner, after None.
 */
namespace Ai
{
	public enum ConditionRangeTargetType
	{
		None,
		Target,
		Player,
		Summoner
	}
}
