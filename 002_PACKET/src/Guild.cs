/// <summary>
/// The values are spaced apart and MASTER is lowest, so new ranks can fit in the gaps.
/// </summary>
public enum GUILD_MEMBER_RANK
{
	MASTER = 0,
	VICE_MASTER = 10,
	MEMBER = 99
}

public enum GUILD_USER
{
	JOIN = 1,
	LEAVE = 2
}

public enum GuildBoardSortType
{
	time = 0,
	thumb = 1,
	my = 2
}

public enum Guild_ActivityHour
{
	Normal = 1,
	AM = 2,
	PM = 3,
	Night = 4,
	WeekDay = 5,
	HoliDay = 6
}

public enum Guild_ApproveType
{
	Auto = 0,
	Consent = 1
}

public enum Guild_Policy
{
	Normal = 1,
	Novice = 2,
	Taciturnity = 3,
	MyPace = 4,
	Community = 5
}

public enum Guild_SearchType
{
	id = 0,
	name = 1,
	option = 2
}

public enum MEMBERLIST_TYPE
{
	MANAGE = 0,
	CONTRIBUTE = 1,
	APPROVE = 2
}
