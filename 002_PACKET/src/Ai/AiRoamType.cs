/*
 * Roaming modes for AI: Free is 0 and the default, Patrol is 1.
 */
namespace Ai
{
	public enum AiRoamType
	{
		Free,
		Patrol
	}
}
