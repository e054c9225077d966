/// <summary>
/// Where a request job sends the player; parsed by name (ignoring case) from the job's ContentsType.
/// </summary>
public enum ContentsTraceType
{
	NONE,
	MAIN,
	HARD,
	WEEK,
	EVENT,
	PROMOTION,
	DARKLAIR,
	NEST,
	ITEM_LEVELUP,
	ITEM_RARITYUP,
	ITEM_GRADEUP,
	ITEM_SOCKET,
	ITEM_COMPOSE,
	EQUIPMAKE,
	EQUIPINVENTORY,
	GACHA,
	FRIEND,
	GUILD,
}
