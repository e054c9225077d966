/*
 * Builds one button per entry of the server's crystal shop list and runs the purchase flow. On a
 * click the buy limit is checked, the entry is stored in _selectTable and a Yes/No question is
 * shown. Yes calls DoBuy, which sends the purchase. The reply then updates the crystal balance and
 * the stored entry's bought count. _selectTable is the shared state that links the click, the
 * purchase request and the reply.
 */
using UnityEngine;

/// <summary>
/// Items sold for crystals. The list comes from the server; buying asks first, then sends the
/// purchase and credits the answer.
/// </summary>
public class CrystalShop : MonoBehaviour
{
    private const string ITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/CrystalShopItem";

    private UIGrid _grid;
    private CrystalShopTable _selectTable;

    /// <summary>
    /// Looks up the grid only once; Init and the list reply both go through here.
    /// </summary>
    private void Bind()
    {
        if (_grid == null)
        {
            _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        }
    }

    public void Init()
    {
        Bind();
        // Removes the old rows and clears the selection, so a new list replaces the old one rather
        // than adding to it.
        _grid.DeleteAllChild();
        _selectTable = null;
    }

    public void RecvCrystalShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        // The loading indicator is removed before the error check, so it also closes on a failed
        // reply.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktCrystalShopInfo packet = (PktCrystalShopInfo)req;
        // A failed or empty reply leaves the current list and selection as they were.
        if (packet.IsError() || packet.response == null)
        {
            return;
        }

        Init();
        // The list shows as the other shops' lists do, once it has arrived.
        WindowManager.instance.GetWindow<WindowCashShop>().ShowShopObj(ShopTableType.CrystalShopTable);
        GameObject prefab = jRes.LoadData_UI<GameObject>(ITEM_PREFAB_PATH);
        // If the prefab fails to load, the loop stops at once and the grid stays empty.
        for (int i = 0; i < packet.response.CrystalShopList.Count && prefab != null; ++i)
        {
            CrystalShopTable table = packet.response.CrystalShopList[i];
            GameObject item = NGUITools.AddChild(_grid.gameObject, prefab);
            item.name = "CrystalShop" + table.ShopId;
            item.transform.Find("LabelName").GetComponent<UILabel>().SetTextByLocalizedString(table.NameString);
            // "N0" gives whole numbers with group separators, for example 12345 shown as "12,345"
            // in an English culture.
            item.transform.Find("LabelCount").GetComponent<UILabel>().text = table.ItemCount.ToString("N0");
            item.transform.Find("LabelPrice").GetComponent<UILabel>().text = table.buyPrice.ToString("N0");
            // NGUI widgets receive touches through a collider, so one is added when the prefab has
            // none.
            if (item.GetComponent<BoxCollider>() == null)
            {
                item.AddComponent<BoxCollider>();
            }

            UIButton button = item.GetComponent<UIButton>();
            if (button == null)
            {
                button = item.AddComponent<UIButton>();
            }

            CrystalShopTable captured = table;
            // EventDelegate.Set replaces any earlier handlers, and each button's delegate holds
            // its own entry.
            EventDelegate.Set(button.onClick, () => OnClickItem(captured));
        }

        _grid.Reposition();
    }

    void OnClickItem(CrystalShopTable table)
    {
        // A Buylimit of 0 or less means no limit. With a limit of 3 and 3 already bought, only the
        // toast is shown.
        if (table.Buylimit > 0 && table.BuyProductCnt >= table.Buylimit)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_YesNo_PeriodShop_NotEnoughItem");
            return;
        }

        // The entry is kept for DoBuy. Choosing No leaves it stored until the next click or Init.
        _selectTable = table;
        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_BuyItem", "GameUI_Common_Yes", DoBuy, "GameUI_Common_No", null);
    }

    void DoBuy()
    {
        if (_selectTable == null)
        {
            return;
        }

        int itemId;
        // An ItemId that is not a whole number leaves itemId at 0.
        int.TryParse(_selectTable.ItemId, out itemId);
        MetaNetworkManager.SendBuyCrystalShop(RecvBuyCrystalShop, _selectTable, itemId, _selectTable.ItemCount);
    }

    void RecvBuyCrystalShop(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktBuyCrystalShop packet = (PktBuyCrystalShop)req;
        // Any non-zero status counts as failure, and the server's message is shown, or an empty
        // one when there is no response.
        if (packet.response == null || packet.response._status != 0)
        {
            Overlay.instance.ActivateToastMessage(packet.response != null ? packet.response._msg : string.Empty);
            return;
        }

        // The balance is set to the server's value rather than reduced locally.
        GameManager.instance.playerData.UpdateCrystal(packet.response._crystal);
        if (_selectTable != null)
        {
            // The entry is the same object the button delegate holds, so the next limit check on
            // that button sees the new count.
            _selectTable.BuyProductCnt = packet.response.BuyProductCnt;
        }

        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_WindowShop_BuyComplete", "GameUI_Common_Ok");
    }

    /// <summary>Back closes an open purchase question first; true when it used the press.</summary>
    public bool OnClickBackButton()
    {
        if (PopupManager.instance.IsMsgPopupActive())
        {
            PopupManager.instance.ProcessBackButton();
            return true;
        }

        return false;
    }
}
