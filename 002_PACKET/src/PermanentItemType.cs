/// <summary>
/// Permanent item kinds; None is 0 and so the default.
/// </summary>
public enum PermanentItemType
{
	None,
	EmoticonItem,
	InventoryItem,
	CustomizeItem
}
