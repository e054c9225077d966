/*
 * Which group a count-in-range condition counts: Enemy, Ally or Summons, after None.
 */
namespace Ai
{
	public enum ConditionCountInRangeTargetType
	{
		None,
		Enemy,
		Ally,
		Summons
	}
}
