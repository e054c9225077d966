/// <summary>
/// What the confirm button of the skill popup does, or why it cannot.
/// </summary>
public enum ECONFIRM_BTN
{
	OK,
	CLOSE,
	LEARN,
	LEVELUP,
	MAX,
	NOT_ENOUGH_LEVEL,
	NOT_ENOUGH_SP,
	NOT_ENOUGH_GOLD,
	NOT_ENOUGH_BASESKILL,
	NOT_ENOUGH_SKILL_LEVEL,
	NOT_ENOUGH_PROMOTION_LEVEL,
	NOT_PROMOTION_QUEST_CLEAR,
}
