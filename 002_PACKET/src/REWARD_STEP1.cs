/// <summary>
/// First set of reward steps, from START at 0 through GET_ITEM at 9.
/// </summary>
public enum REWARD_STEP1
{
	START,
	CHAPTER_TITLE,
	MISSION_TITLE,
	GET_GOLD,
	GET_CASH,
	GET_EXP,
	RANK_UP_EFF,
	CHANGE_MAX_AP,
	CONTANTS_OPEN,
	GET_ITEM
}
