/// <summary>
/// Sort keys of equipment lists; NEVER keeps the list order.
/// </summary>
public enum EquipSortType
{
	NEVER = 0,
	RANK,
	RARITY,
	LEVEL,
	GRADE
}
