/// <summary>
/// Condition kinds checked on the attacker or defender, plus Random; the values run from 0 to 13 in
/// declaration order.
/// </summary>
public enum eConditionType
{
	Random,
	AttackerHP,
	AttackerStamina,
	AttackerSP,
	AttackerStatusEffectId,
	DefenderHP,
	DefenderStunned,
	DefenderMonsterGrade,
	DefenderPartsBroken,
	DefenderStatusEffectId,
	DefenderStatusEffectGroupId,
	DefenderElemental,
	DefenderMonsterBattleType,
	DefenderMonsterSpecies
}
