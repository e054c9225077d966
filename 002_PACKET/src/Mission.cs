/// <summary>
/// Mission options, drop triggers, objective types, progress states and mission kinds.
/// </summary>
public enum MISSION_OPTION
{
	TIME_LIMIT = 0,
	REVIVE_LIMIT = 1,
	ITEM_USE_LIMIT = 2
}

public enum MissionItemDropType
{
	KILLED = 0,
	HITTED = 1
}

public enum MissionObjectiveType
{
	NONE = 0,
	KILL_MONSTER = 1,
	GET_ITEM = 2,
	DEFENSE = 3,
	WAVE = 4,
	SURVIVE = 5
}

public enum MissionProcess
{
	NONE = 0,
	START = 1,
	LOADING = 2,
	PROCESS = 3,
	COMPLETED = 4,
	FAILED = 5
}

public enum MissionType
{
	NONE = -1,
	NORMAL = 0,
	/// <summary>
	/// KILL_MONSTER is an alias with the same value as NORMAL (0), so a switch cannot list both.
	/// </summary>
	KILL_MONSTER = NORMAL,
	NEST = 1,
	WAVE = 2,
	SURVIVE = 3,
	DEFENSE = 4
}
