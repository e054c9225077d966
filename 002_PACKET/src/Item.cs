/// <summary>
/// Item, gacha, inventory, shop and package enums shared by the inventory and shop code. Most start
/// at 0; INVENTORY_TYPE starts at -1 for NONE so its real types begin at 0.
/// </summary>
public enum GachaType
{
	All = 0,
	Weapon = 1,
	Armor = 2,
	PandoraChest = 3,
	/// <summary>
	/// Count (4) is not the highest value: GemTicket follows it at 5.
	/// </summary>
	Count = 4,
	GemTicket = 5
}

public enum INVENTORY_CATEGORY_TYPE
{
	NONE = 0
}

public enum INVENTORY_TYPE
{
	/// <summary>
	/// NONE is -1, so EQUIP is 0 and the four real types run 0 to 3.
	/// </summary>
	NONE = -1,
	EQUIP = 0,
	AVATAR = 1,
	ETC = 2,
	FRIEND = 3
}

public enum IconDisplayType
{
	RARITY = 0,
	GRADE = 1,
	LEVEL = 2,
	SOCKET = 3,
	PROMOTION = 4,
	COUNT = 5
}

public enum ItemDataType
{
	None = 0,
	Equip = 1,
	Item = 2
}

public enum ItemMenuType
{
	NONE = 0,
	LEVELUP = 1,
	GRADEUP = 2,
	RARITYUP = 3,
	GRADEUP_TIERUP = 4,
	SOCKET = 5,
	EQUIP_SELL = 6,
	ETC = 7,
	ETC_SELL = 8,
	SELECT = 9,
	SELECT_LEVELUP = 10,
	SELECT_RARITYUP = 11,
	SELECT_SOCKET1 = 12,
	SELECT_SOCKET2 = 13,
	SELECT_SOCKET3 = 14,
	SELECT_SOCKET4 = 15,
	SELECT_ETC = 16,
	SELECT_BATTLEPOTION = 17,
	EQUIP = 18,
	EQUIP_MAKE = 19,
	EQUIP_BREAK = 20,
	AVATAR_EQUIP = 21,
	AVATAR_SELL = 22,
	PROMOTIONUP = 23,
	SELECT_PROMOTIONUP = 24
}

public enum ItemType
{
	Etc = 0,
	Avatar = 1,
	Equip = 2,
	CASH = 3,
	BONUSCASH = 4,
	LOGINCASH = 5,
	LEVELUPCASH = 6,
	/// <summary>
	/// All (7) follows every real item type.
	/// </summary>
	All = 7
}

public enum ItemValidType
{
	Disable = 0,
	Enable_TestData = 1,
	Enable_Sevice = 2
}

public enum MoneyType
{
	Jpy = 0,
	Usd = 1,
	Cash = 2
}

public enum PACKAGE_SALETYPE
{
	SALE = 0,
	SOLD_OUT = 1,
	SOLD_OUT_LAST = 2,
	LOCK = 3
}

public enum PACKAGE_TYPE
{
	None = 0,
	All = 1,
	Always = 2,
	Period = 3,
	LoginPackage = 4,
	LevelupPackage = 5
}
