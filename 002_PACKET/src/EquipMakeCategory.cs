/// <summary>
/// Equipment making groups, by quest chapter kind.
/// </summary>
public enum EquipMakeCategory
{
	Chapter = 0,
	HardChapter
}
