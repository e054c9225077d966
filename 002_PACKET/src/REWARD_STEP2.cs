/// <summary>
/// Second set of reward steps, from GET_EXP at 0 through END at 4.
/// </summary>
public enum REWARD_STEP2
{
	GET_EXP,
	LEVEL_UP_EFF,
	SKILL_OPEN,
	EQUIP_ITEM_EXP,
	END
}
