/// <summary>
/// Elements of equipment, quests and damage; data names them by these names.
/// </summary>
public enum ElementalType
{
	NONE = 0,
	None = NONE,
	ELEMENTAL_NONE = NONE,
	FIRE = 1,
	ICE = 2,
	WIND = 3,
	LIGHT = 4,
	DARK = 5,
	VOID = 6
}
