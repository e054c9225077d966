using UnityEngine;

/// <summary>
/// A material reward slot of a story quest's info: the item icon and how many.
/// </summary>
public class Item_Material : MonoBehaviour
{
    public void SetItem(int itemId, int count)
    {
        gameObject.SetActive(true);
        UIEtcItemIcon icon = GetComponent<UIEtcItemIcon>();
        if (icon == null)
        {
            icon = gameObject.AddComponent<UIEtcItemIcon>();
        }

        icon.UpdateItemData(itemId, count);
    }
}
