/// <summary>
/// Model parts of a character prefab.
/// </summary>
public enum CharacterPrefabParts
{
	Face = 0,
	Hair,
	Helmet,
	Armor,
	Pants,
	Gloves,
	Boots,
	MainWeapon,
	SubWeapon,
	Max
}
