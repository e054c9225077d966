
/// <summary>
/// One inventory expansion step, as the server sends it.
/// </summary>
public class InventoryShopInfo
{
    public int ShopId;
    public string InventoryType;
    public int CostID;
    public int CostAmount;
    public int ExpandCount;
}
