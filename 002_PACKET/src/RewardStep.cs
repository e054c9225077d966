/// <summary>
/// Step orders for reward screens: nest rewards and stage results, each numbered upward from START
/// at 0.
/// </summary>
public enum M4_NEST_REWARD_STEP
{
	START = 0,
	CONTRIBUTION = 1,
	GET_ITEM = 2,
	WAIT_1 = 3,
	GET_EXP = 4,
	GET_GOLD = 5,
	GET_CASH = 6,
	WAIT_2 = 7,
	CHARACTER_EXP = 8,
	END = 9,
	PLAYER_OUT = 10
}

public enum M4_REWARD_STEP1
{
	START = 0,
	RANK = 1,
	FIRST_CLEAR_REWARD = 2,
	CLEAR_TIME = 3,
	GET_EXP = 4,
	GET_GOLD = 5,
	GET_CASH = 6,
	GET_ITEM = 7,
	RESULT_CHARACTER = 8,
	PROPOSAL_FRIEND = 9
}
