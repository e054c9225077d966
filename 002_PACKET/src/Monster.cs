/// <summary>
/// Monster combat roles, grades and species as numbered values.
/// </summary>
public enum MonsterBattleType
{
	NONE = 0,
	WARRIOR = 1,
	TANKER = 2,
	MAGIC = 3,
	AGILE = 4,
	SUPPORT = 5,
	RANGED = 6,
	GOBLINTREASURE01 = 7,
	TREASUREBOX = 8,
	CREATURE = 9
}

public enum MonsterGrade
{
	NONE = 0,
	WEAK = 1,
	NORMAL = 2,
	ELITE = 3,
	ELITE_NORMAL = 4,
	LEADER = 5,
	BOSS_PC = 6,
	BOSS = 7,
	CHEST = 8,
	GCHEST = 9,
	GIMMICK = 10,
	GIMMICK_NOHIT = 11,
	Treasure01 = 12,
	Treasure02 = 13,
	Treasure03 = 14,
	Treasure_NoReward = 15,
	Defence_Object = 16,
	BREAKABLE_OBJECT = 17,
	/// <summary>
	/// END (18) follows every grade, so it counts the values from NONE up.
	/// </summary>
	END = 18
}

public enum MonsterSpecies
{
	NONE = 0,
	BEAST = 1,
	GOLEM = 2,
	DEVIL = 3,
	UNDEAD = 4,
	DRAGON = 5,
	HUMAN = 6,
	SPIRIT = 7,
	MACHINE = 8
}
