/// <summary>
/// Pairs an upgrade ingredient value with its quantity, both plain ints.
/// </summary>
public struct UpgradeIngredient
{
	public int upgradeIngrediant;
	public int upgradeIngrediantQuantity;
}
