/// <summary>
/// Numbered values for battle rules: how growth values combine, hit effects, hit reactions, input
/// keys as bit values, aim line shapes and lock-on filters.
/// </summary>
public enum GrowDataType
{
	NONE = 0,
	MULTIPLY = 1,
	SUM = 2
}

public enum HitEffectType
{
	LastKill = 1,
	Stun = 2,
	BossPartsBreak = 3,
	Hit_Critical_Void = 4,
	Hit_Critical_Wind = 5,
	Hit_Critical_Fire = 6,
	Hit_Critical_Ice = 7,
	Hit_Critical_Light = 8,
	Hit_Critical_Dark = 9,
	Hit_Void = 10,
	Hit_Wind = 11,
	Hit_Fire = 12,
	Hit_Ice = 13,
	Hit_Light = 14,
	Hit_Dark = 15,
	Hit_END = 16,
	// Knock-back reactions, after the effect range that has prefabs.
	FlyingDown = 17,
	SmallBlowBack = 18,
	/// <summary>
	/// MAX equals Hit_END (16), so FlyingDown (17) and SmallBlowBack (18) fall outside the range up
	/// to MAX.
	/// </summary>
	MAX = Hit_END,
	None = 99
}

public enum HitId
{
	NOT_HIT_ACTION = 0,
	HIT_NORMAL = 1,
	HIT_HARD = 2,
	HIT_HARD_DOWN = 3,
	HIT_HARD_AIR = 4,
	HIT_SUPERARMOR_BREAK = 5,
	HIT_PARTS_BREAK = 6,
	HIT_STUN_DOWN = 7,
	HIT_LAST = 8,

	// No hit reaction (a bullet without one).
	None = NOT_HIT_ACTION
}

public enum KeyId
{
	NONE = 0,
	IDLE = 1,
	RUN = 2,
	SPECIAL = 4,
	EVASION = 8,
	ATTACK = 16,
	GUARD = 32
}

public enum LINE_DRAW_TYPE
{
	ARC = 0,
	LINE = 1
}

public enum LockOnType
{
	BOTH = 0,
	LOCKON_ONLY = 1,
	NO_LOCKON_ONLY = 2
}
