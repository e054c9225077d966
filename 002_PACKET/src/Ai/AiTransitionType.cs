/*
 * Transition kinds with fixed numbers; the values 1, 2, 5 and 6 have no name.
 */
namespace Ai
{
	public enum AiTransitionType
	{
		None,
		RangeGreaterThan = 3,
		RangeLessThan = 4,
		Time = 7,
		Target = 8,
		Hit = 9,
		FindTarget = 10
	}
}
