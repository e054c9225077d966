using UnityEngine;

/// <summary>
/// Buying more inventory slots, per bag (equipment, costume, items): each bag's row asks with the
/// bag's price and buys through StaticFunction.
/// </summary>
public class InventoryShop : MonoBehaviour
{
    private static readonly INVENTORY_TYPE[] BAGS = { INVENTORY_TYPE.EQUIP, INVENTORY_TYPE.AVATAR, INVENTORY_TYPE.ETC };

    public void Init()
    {
        for (int i = 0; i < BAGS.Length; ++i)
        {
            INVENTORY_TYPE bag = BAGS[i];
            Transform row = transform.Find("Bag_" + bag);
            if (row == null)
            {
                continue;
            }

            UIButton button = row.Find("BtnBuy").GetComponent<UIButton>();
            EventDelegate.Set(button.onClick, () => UIHelper.instance.ShowPopupBuyInventory(bag, Init));
        }
    }
}
