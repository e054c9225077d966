/// <summary>
/// Shop table kinds; Count is 5, the number of tables before it, and None is 6.
/// </summary>
public enum ShopTableType
{
	DiaShopTable,
	CrystalShopTable,
	EventShopTable,
	PackageConfig,
	InventoryTable,
	Count,
	None
}
