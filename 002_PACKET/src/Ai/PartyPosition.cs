/*
 * Four party slots numbered 0 to 3; Position1 is 0.
 */
namespace Ai
{
	public enum PartyPosition
	{
		Position1,
		Position2,
		Position3,
		Position4
	}
}
