/*
 * Whose range a check measures: None, Enemy, Ally or Player, 0 to 3.
 */
namespace Ai
{
	public enum CheckRangeTargetType
	{
		None,
		Enemy,
		Ally,
		Player
	}
}
