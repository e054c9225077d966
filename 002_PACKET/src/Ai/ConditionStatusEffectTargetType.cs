/*
 * Whose status effects a condition checks, from None at 0 through Me at 7.
 */
namespace Ai
{
	public enum ConditionStatusEffectTargetType
	{
		None,
		Enemy,
		Ally,
		Target,
		Summoner,
		Summons,
		MonsterID,
		Me
	}
}
