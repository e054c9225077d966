/*
 * Transition range choice: Custom at 0, then the melee and ranged presets.
 */
namespace Ai
{
	public enum AiTransitionRange
	{
		Custom,
		MeleeRange,
		RangedRange
	}
}
