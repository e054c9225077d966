/// <summary>
/// Skill option kinds; SkillOptionTypeAmount is 8, the count before it, and AttackScale is 9.
/// </summary>
public enum SkillOptionType
{
	DamageRatio,
	StaminaSpendRatio,
	SkillLevelUp,
	StunDamageRatio,
	AniReduceDamageRatio,
	AniSpeedRatio,
	BuffTimeRatio,
	DebuffTimeRatio,
	SkillOptionTypeAmount,
	// Outside the counted options.
	AttackScale
}
