/// <summary>
/// Costume slots, in the bit order of FilterCharacterAvatarParts (slot n is bit 1 << (n - 1)),
/// indexed by slot - 1 in the avatar set lists; Wing and Tail come last.
/// </summary>
public enum CharacterAvatarParts
{
	None = 0,
	Hat = 1,
	Dress = 2,
	DecoWeapon = 3,
	Wing = 4,
	Tail = 5,
	All = 6,
	Max = All,
	MAX = All
}
