/// <summary>
/// Groups of animation kinds; COMBAT is the attack/skill group. LAST closes the list.
/// </summary>
public enum ActionType
{
	IDLE = 0,
	MOVE,
	DASH,
	EVASION,
	JUMP,
	ATTACK,
	SKILL,
	COMBAT,
	GUARD,
	SUMMON,
	APPEAR,
	HIT,
	DIE,
	LAST
}
