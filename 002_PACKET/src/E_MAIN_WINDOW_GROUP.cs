/// <summary>
/// Groups of main windows; the window stack keeps one run of each group.
/// </summary>
public enum E_MAIN_WINDOW_GROUP
{
	NONE,
	WG_NONE,
	WG_QUEST,
	WG_CHALLENGE,
	WG_CHARACTER,
	WG_ITEM,
	WG_GACHA,
	WG_SHOP,
	WG_COLOSSEUM,
	WG_RANKING,
	WG_FRIEND,
	WG_GUILD,
	WG_TRAINING,
}
