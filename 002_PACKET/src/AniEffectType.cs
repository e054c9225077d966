/// <summary>
/// Skill effects on an animation.
/// </summary>
public enum AniEffectType
{
	None = 0,
	MOVE_SPEED,
	ANI_SPEED,
	STAMINA,
	SP_SPHERE,
	STATUS_EFFECT_LIFETIME,
	PERMANENT_STATUS_EFFECT
}
