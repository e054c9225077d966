/*
 * Transition conditions, from None at 0 through TransitionCommand at 6.
 */
namespace Ai
{
	public enum TransitionCondition
	{
		None,
		BattleTime,
		StayRange,
		EventByHpRate,
		MyStaminaRate,
		TargetedCount,
		TransitionCommand
	}
}
