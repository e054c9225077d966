using UnityEngine;

/// <summary>
/// A shop slot: icon, name, price and "bought / limit" count; tapping it calls the shop with the
/// slot itself.
/// </summary>
public abstract class ShopItemBase : MonoBehaviour
{
    public UILabel buyCountLabel;

    protected void Show(string nameStringID, string iconName, string iconFrame, int rewardCount, int price, int buyCount, int buyLimit)
    {
        Transform name = transform.Find("LabelName");
        // The offers name items: their names are item strings.
        if (name != null) name.GetComponent<UILabel>().text = TableManager.instance.GetItemStringData(nameStringID);

        Transform icon = transform.Find("Icon");
        if (icon != null) icon.GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_EtcItem/" + iconName);

        Transform frame = transform.Find("Frame");
        if (frame != null) frame.GetComponent<UISprite>().spriteName = iconFrame;

        Transform count = transform.Find("LabelCount");
        if (count != null) count.GetComponent<UILabel>().text = rewardCount.ToString("N0");

        Transform priceLabel = transform.Find("LabelPrice");
        if (priceLabel != null) priceLabel.GetComponent<UILabel>().text = price.ToString("N0");

        if (buyCountLabel != null)
        {
            buyCountLabel.text = buyLimit > 0 ? string.Format("{0}/{1}", buyCount, buyLimit) : string.Empty;
        }
    }

    /// <summary>Tapping the slot runs the delegate with the given parameter (the slot).</summary>
    public void AddClickEvent(EventDelegate del, object param)
    {
        if (GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }

        UIButton button = GetComponent<UIButton>();
        if (button == null)
        {
            button = gameObject.AddComponent<UIButton>();
        }

        if (del.parameters != null && del.parameters.Length > 0)
        {
            del.parameters[0] = new EventDelegate.Parameter(param);
        }

        EventDelegate.Add(button.onClick, del);
    }
}
