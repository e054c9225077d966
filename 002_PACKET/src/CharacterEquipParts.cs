/// <summary>
/// Equipment slots, in the bit order of FilterCharacterEquipParts (slot n is bit 1 << (n - 1)).
/// The item set part lists are indexed by slot - 1; Max is the slot count + 1.
/// </summary>
public enum CharacterEquipParts
{
	None = 0,
	Helmet = 1,
	Armor = 2,
	Pants = 3,
	Glove = 4,
	Boots = 5,
	MainWeapon = 6,
	SubWeapon = 7,
	Accessory = 8,
	Accessory2 = 9,
	Max = 10,
	MAX = Max
}
