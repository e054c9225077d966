using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crystal (dia) packs sold for real money. The offer list comes from the server; a pack is
/// bought through the store (PaymentKitManager), and the server's answer to the receipt credits
/// the crystals.
/// </summary>
public class DiaShop : MonoBehaviour
{
    private const string ITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/DiaShopItem";

    private static readonly Dictionary<int, DiaShopTable> _dictDiaShopData = new Dictionary<int, DiaShopTable>();
    private static DiaShop _instance;

    private UIGrid _grid;

    void Awake()
    {
        _instance = this;
        _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void Init()
    {
        if (_grid == null)
        {
            _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        }

        _grid.DeleteAllChild();
    }

    /// <summary>The store product ids of the packs on offer, for the store to look up prices.</summary>
    public static List<string> GetProductIDList()
    {
        List<string> list = new List<string>();
        foreach (DiaShopTable table in _dictDiaShopData.Values)
        {
            list.Add(table.ProductId);
        }

        return list;
    }

    public static DiaShopTable GetDiaShopTableByProductId(string productId)
    {
        foreach (DiaShopTable table in _dictDiaShopData.Values)
        {
            if (table.ProductId == productId)
            {
                return table;
            }
        }

        return null;
    }

    public static void RecvDiaShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktDiaShopInfo packet = (PktDiaShopInfo)req;
        if (packet.IsError() || packet.response == null)
        {
            return;
        }

        _dictDiaShopData.Clear();
        for (int i = 0; i < packet.response.DiaShopList.Count; ++i)
        {
            DiaShopTable table = packet.response.DiaShopList[i];
            _dictDiaShopData[table.ShopId] = table;
        }

        if (_instance != null)
        {
            _instance.ShowList();
        }
    }

    private void ShowList()
    {
        Init();
        // The list shows as the other shops' lists do, once it has arrived.
        WindowManager.instance.GetWindow<WindowCashShop>().ShowShopObj(ShopTableType.DiaShopTable);
        GameObject prefab = jRes.LoadData_UI<GameObject>(ITEM_PREFAB_PATH);
        if (prefab == null)
        {
            return;
        }

        foreach (DiaShopTable table in _dictDiaShopData.Values)
        {
            GameObject item = NGUITools.AddChild(_grid.gameObject, prefab);
            item.name = "DiaShop" + table.ShopId;
            item.transform.Find("LabelCount").GetComponent<UILabel>().text = (table.CashCount + table.BonusCashCount).ToString("N0");
            item.transform.Find("LabelPrice").GetComponent<UILabel>().text = table.ViewPrice.ToString("#,0.##");
            if (item.GetComponent<BoxCollider>() == null)
            {
                item.AddComponent<BoxCollider>();
            }

            UIButton button = item.GetComponent<UIButton>();
            if (button == null)
            {
                button = item.AddComponent<UIButton>();
            }

            string productId = table.ProductId;
            EventDelegate.Set(button.onClick, () => OnClickBuy(productId));
        }

        _grid.Reposition();
    }

    /// <summary>
    /// Starts the purchase through the age and monthly limit checks, then the store; the crystals come only with the
    /// server's receipt check.
    /// </summary>
    void OnClickBuy(string productId)
    {
        if (PaymentKitManager.instance != null)
        {
            PaymentKitManager.instance.StartBuyDia(RecvBuyDiaShop, GetDiaShopTableByProductId(productId));
        }
    }

    /// <summary>The server accepted a receipt: credit the crystals and close the store transaction.</summary>
    public static void RecvBuyDiaShop(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktBuyDiaShop packet = (PktBuyDiaShop)req;
        if (packet.IsError() || packet.response == null)
        {
            return;
        }

        GameManager.instance.playerData.UpdatePayCash(packet.response._cash);
        GameManager.instance.playerData.UpdateFreeCash(packet.response._free_cash);
        if (PaymentKitManager.instance != null)
        {
            PaymentKitManager.instance.FinishPaymentTransaction(packet.response.transaction_id);
        }

        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_WindowShop_BuyComplete", "GameUI_Common_Ok");
    }
}
