/*
 * Whose action a target-action condition covers: None, Enemy or Ally.
 */
namespace Ai
{
	public enum ConditionTargetActionTargetType
	{
		None,
		Enemy,
		Ally
	}
}
