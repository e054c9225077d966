/// <summary>
/// count must stay last so its value, 8, equals the number of popup kinds.
/// </summary>
public enum RECOVER_POPUP_TYPE
{
	FOR_STAGE_ONE,
	FOR_STAGE_ALL,
	FOR_STAGE_CHAPTER_NEST,
	FOR_NEST_POSSIBLE,
	FOR_NEST_IMPOSSIBLE,
	FOR_DARKLAIR,
	FOR_PROMOTION,
	FOR_USER_PVP,
	count,
	// Names used by the battle code for the chapter-nest (extreme) and the main-stage cases.
	FOR_EXTREME = FOR_STAGE_CHAPTER_NEST,
	FOR_MAIN = FOR_STAGE_ALL,
}
