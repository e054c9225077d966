/// <summary>
/// Kinds of tutorial/event triggers. EventManager keeps one saved list per value (20 lists), so values stay below 20.
/// </summary>
public enum E_EVENT_TYPE
{
	NONE = 0,
	WINDOW_ENTER,
	WINDOW_EXIT,
	UI_OPEN,
	UI_CLOSE,
	UI_CLICK,
	USE_SKILL,
	TIMER,
	ENTER_QUEST_STAGE,
	NPC_INTERACTION,
	CUSTOM,
}
