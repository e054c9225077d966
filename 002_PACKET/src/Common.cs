/// <summary>
/// Shared enums for locale, minimap view, device OS, scene object actions and content unlock IDs.
/// </summary>
public enum LocaleType
{
	KOR = 0,
	INT = 1,
	JPN = 2,
	/// <summary>
	/// COUNT follows the last locale, so its value (3) is the number of locales.
	/// </summary>
	COUNT = 3
}

public enum MinimapState
{
	TileMap = 0,
	ZoomOutMap = 1,
	ZoomInMap = 2
}

public enum OSType
{
	None = 0,
	android = 1,
	ios = 2
}

public enum ObjectType
{
	Enable = 0,
	Disable = 1,
	TweenOn = 2,
	TweenOff = 3,
	Event = 4
}

public enum OpenContentID
{
	NONE = 0,
	EVENT_QUEST = 1,
	WEEKILY_QUEST = 2,
	NEST_QUEST = 3,
	DARKLAIR_QUEST = 4,
	OPEN_COLOSSEUM = 5,
	EQUIP_LEVELUP_QUEST = 11,
	EQUIP_GRADEUP_QUEST = 12,
	EQUIP_RARITYUP_QUEST = 13,
	EQUIP_SOCKETUP_QUEST = 14,
	ITEM_COMPOSE_QUEST = 15,
	EQUIP_MAKE_QUEST = 16,
	GUILD = 17,
	OPEN_CHARACTER_SLOT_1 = 18,
	OPEN_CHARACTER_SLOT_2 = 19,
	EQUIP_BREAK = 20,
	EQUIP_PROMOTIONUP_QUEST = 21
}
