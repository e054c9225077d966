/*
 * Two comparison operators plus None, which is the zero default.
 */
namespace Ai
{
	public enum ComparisonOperators
	{
		None,
		GreaterThan,
		LessThan
	}
}
