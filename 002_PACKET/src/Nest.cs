/// <summary>
/// Nest invite answers, ways to join a room, nest kinds, board sort orders and nest progress
/// states.
/// </summary>
public enum NEST_CALL
{
	ACCEPT = 0,
	REJECT = 1,
	NOUSER = 2
}

public enum NEST_JOIN_TYPE
{
	FROM_LIST = 0,
	ROOM_NUMBER = 1,
	INVITE = 2
}

public enum NEST_TYPE
{
	NONE = 0,
	NEST = 1,
	CHAPTER_NEST = 2,
	EVENT_NEST = 3
}

public enum NestBoardSortType
{
	time = 0,
	thumb = 1,
	my = 2
}

public enum NestProcess
{
	None = 0,
	Wait = 1,
	LoadEnd = 2,
	SpawnMonster = 4
}
