/// <summary>
/// Character classes. The six main classes are 1..6 (the *_ALL names; their names without the "_ALL" suffix name the class resources);
/// each job of main class m is m*100 + 1..3. MAX closes the main classes, so every job compares above it.
/// </summary>
public enum CharacterClassType
{
	NONE = 0,
	None = NONE,
	CHARACTER_CLASS_TYPE_NONE = NONE,
	WARRIOR_ALL = 1,
	ARCHER_ALL = 2,
	CLERIC_ALL = 3,
	SORCERESS_ALL = 4,
	ACADEMIC_ALL = 5,
	ASSASSIN_ALL = 6,
	MAX = 7,
	MAX_CHARACTER = MAX,
	ACCESSORY = 97,
	BURNING_OPTION_ITEM = 98,
	ALL_CLASS = 99,
	All = ALL_CLASS,
	WARRIOR = 101,
	BERSERKER = 102,
	MERCENARY = 103,
	ARCHER = 201,
	HUNTER = 202,
	SCOUT = 203,
	CLERIC = 301,
	PRIEST = 302,
	INQUISITOR = 303,
	SORCERESS = 401,
	ELEMENTALIST = 402,
	CYPHER = 403,
	ACADEMIC = 501,
	TEMP_502 = 502,
	TEMP_503 = 503,
	ASSASSIN = 601,
	TEMP_602 = 602,
	TEMP_603 = 603
}
