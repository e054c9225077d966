/// <summary>
/// Bit-flag filters for avatar parts, equipment slots and elements. Each ALL is the sum of its
/// flags: 31, 255 and 63.
/// </summary>
public enum FilterCharacterAvatarParts
{
	Hat = 1,
	Dress = 2,
	DecoWeapon = 4,
	Wing = 8,
	Tail = 16,
	ALL = 31
}

public enum FilterCharacterEquipParts
{
	Helmet = 1,
	Armor = 2,
	Pants = 4,
	Glove = 8,
	Boots = 16,
	MainWeapon = 32,
	SubWeapon = 64,
	Accessory = 128,
	ALL = 255
}

public enum FilterElementalType
{
	FIRE = 1,
	ICE = 2,
	WIND = 4,
	LIGHT = 8,
	DARK = 16,
	VOID = 32,
	ALL = 63
}
