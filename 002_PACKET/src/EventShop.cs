/*
 * Shows an event shop list in a scroll grid, runs the buy flow, and counts down to the next shop
 * renewal. Init looks up the child components and prefabs once, then rebuilds the grid from the
 * static cached table if this instance has not built it yet. OnRecvEventShopInfo caches the server
 * list, rebuilds the grid, stores the renewal time and starts a coroutine. Each second that
 * coroutine updates the countdown label and re-requests shop info once the renewal time is
 * reached. Clicking an item fills the buy popup, the popup's onBuy calls OnBuyItem, and
 * OnRecvBuyEventShop applies the rewards and refreshes that item.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EventShop : MonoBehaviour {
#region Member variables

    UIScrollView _scrollView;
    UIGrid _grid;

    PopupGuildItemBuyInfo _popupGuildItemBuyInfo;

    GameObject _equipIconPrefab;
    GameObject _avatarIconPrefab;

    /// <summary>
    /// Static, so the last server list outlives this component; it is written by
    /// OnRecvEventShopInfo and replayed by Init.
    /// </summary>
    static List<GuildShopData> s_lastEventShopTable;

    UILabel _remainTimeLabel;

    string _lastRenewDate;
    /// <summary>
    /// Parsed with DateTime.Parse on every tick of RefreshState, so it is assigned in
    /// OnRecvEventShopInfo before the coroutine starts.
    /// </summary>
    string _nextRenewDate;

    /// <summary>
    /// Guards against repeat refresh requests; it is set when the coroutine sends one and cleared
    /// by Init and by both response handlers.
    /// </summary>
    bool _sendRefreshShop = false;

    /// <summary>
    /// Set by UpdateBuyEtcItem and dereferenced in OnBuyItem and OnRecvBuyEventShop, so a buy is
    /// only valid after an item has been selected.
    /// </summary>
    GuildShopItem _selectItemInfo;

    /// <summary>
    /// Starts true and is cleared by the first UpdateEventShop, so Init replays the cached table
    /// only until this instance has built its grid.
    /// </summary>
    bool _needToUpdateEventShopTable = true;

    #endregion

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    void Awake()
    {
    }

    void OnEnable()
    {
    }
    void OnDisable()
    {
        if (_scrollView != null)
        {
            // Resets the scroll position, so the list opens at its start the next time it is
            // shown.
            _scrollView.SetDragAmount(0.0f, 0.0f, false);
        }
    }

    public void Init()
    {
        if (_scrollView == null)
        {
            _scrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();
        }

        if (_grid == null)
        {
            _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
            // Clears any children already under the grid the first time it is found, before items
            // are built.
            _grid.DeleteAllChild();
        }

        if (_equipIconPrefab == null)
        {
            _equipIconPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipIcon", "None");
        }

        if (_avatarIconPrefab == null)
        {
            _avatarIconPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarIcon", "None");
        }

        if (_popupGuildItemBuyInfo == null)
        {
            _popupGuildItemBuyInfo = transform.parent.Find("PopupBuyInfo").GetComponent<PopupGuildItemBuyInfo>();
            // The delegate is bound by method name, so renaming OnBuyItem would silently break the
            // buy button.
            _popupGuildItemBuyInfo.onBuy = new EventDelegate(this, "OnBuyItem");
        }

        if (_remainTimeLabel == null)
        {
            _remainTimeLabel = transform.Find("TimeRenewalBox/Time").GetComponent<UILabel>();
        }

        _selectItemInfo = null;
        _popupGuildItemBuyInfo.gameObject.SetActive(false);

        _sendRefreshShop = false;

        // Needs both a pending rebuild and a table that some earlier response has cached.
        if(_needToUpdateEventShopTable && s_lastEventShopTable != null)
        {
            UpdateEventShop(s_lastEventShopTable);
        }
    }

    public void UpdateBuyEtcItem(GuildShopItem shopItem)
    {
        _popupGuildItemBuyInfo.UpdateItem(shopItem.GetGuildShopData());

        _selectItemInfo = shopItem;
    }

    public void OnBuyItem()
    {
        GuildShopData shopData = _selectItemInfo.GetGuildShopData();

        // Any price type other than the three handled here hits the default case, which returns
        // without a toast or a request.
        UIHelper.DailyMissionEtcRewardType priceType = (UIHelper.DailyMissionEtcRewardType)shopData.PriceType;

        switch (priceType)
        {
            case UIHelper.DailyMissionEtcRewardType.GOLD:
                {
                    // For example, gold 900 against price 1000 shows the toast and stops; gold
                    // 1000 passes.
                    if (GameManager.instance.playerData.gold < shopData.BuyPrice)
                    {
                        Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotEnoughGold");
                        return;
                    }
                }
                break;
            case UIHelper.DailyMissionEtcRewardType.CASH:
                {
                    if (GameManager.instance.playerData.cash < shopData.BuyPrice)
                    {
                        Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotEnoughDia");
                        return;
                    }
                }
                break;
            case UIHelper.DailyMissionEtcRewardType.CRYSTAL:
                {
                    if (GameManager.instance.playerData.crystal < shopData.BuyPrice)
                    {
                        Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotEnoughCrystal");
                        return;
                    }
                }
                break;

            default:
                return;
        }

        // The server reply is handled by OnRecvBuyEventShop.
        MetaNetworkManager.SendBuyEventShop(OnRecvBuyEventShop, shopData.ShopId);
    }

    public void UpdateEventShop(List<GuildShopData> eventShopList)
    {
        _needToUpdateEventShopTable = false;

        if (_grid != null)
        {
            _grid.DeleteAllChild();

            // If _grid is still null, no items are built, but the shop tab is still shown and the
            // popup hidden.
            for (int i = 0; i < eventShopList.Count; i++)
            {
                GuildShopData guildShopData = eventShopList[i];

                GameObject itemObj = NGUITools.AddChild(_grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/EventShopItem", "None"));

                // Each row is named by its ShopId.
                itemObj.name = guildShopData.ShopId.ToString();

                // A Buylimit of 0 means unlimited: count 2 with limit 3 gives true, 3 with limit 3
                // gives false, and 5 with limit 0 gives true.
                guildShopData.CanBuy = (guildShopData.BuyCount < guildShopData.Buylimit || guildShopData.Buylimit == 0);

                GuildShopItem itemInfo = itemObj.GetComponent<GuildShopItem>();
                itemInfo.UpdateData(guildShopData);

                // The click passes this row's GuildShopItem to OnClickItem.
                itemInfo.AddClickEvent(new EventDelegate(this, "OnClickItem"), itemInfo);

                GameObject IconBought = itemObj.transform.Find("IconBought").gameObject;
                GameObject BuyLimitBox = itemObj.transform.Find("BuyLimitBox").gameObject;

                // Clicks on the IconBought child go to OnClickBlind on this object, which shows
                // the not-enough-count toast.
                UIButtonMessage uiButtonMessage = IconBought.AddComponent<UIButtonMessage>();
                uiButtonMessage.target = gameObject;
                uiButtonMessage.functionName = "OnClickBlind";
            }

            // Lays the new children out in the grid before the scroll is reset to the top.
            _grid.Reposition();
            if (_scrollView != null)
            {
                _scrollView.SetDragAmount(0.0f, 0.0f, false);
            }
        }

        WindowManager.instance.GetWindow<WindowCashShop>().ShowShopObj(ShopTableType.EventShopTable);
        _popupGuildItemBuyInfo.gameObject.SetActive(false);
    }

    public void OnClickItem(GuildShopItem data)
    {
        // Items that can no longer be bought show a one-button popup and never open the buy popup.
        if (!data.GetGuildShopData().CanBuy)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }

        bool canBuy = false;
        UIHelper.DailyMissionEtcRewardType priceType = (UIHelper.DailyMissionEtcRewardType)data.GetGuildShopData().PriceType;
        switch (priceType)
        {
            case UIHelper.DailyMissionEtcRewardType.GOLD:
                canBuy = (GameManager.instance.playerData.gold >= data.GetGuildShopData().BuyPrice);
                break;
            case UIHelper.DailyMissionEtcRewardType.CASH:
                canBuy = (GameManager.instance.playerData.cash >= data.GetGuildShopData().BuyPrice);
                break;
            case UIHelper.DailyMissionEtcRewardType.CRYSTAL:
                canBuy = (GameManager.instance.playerData.crystal >= data.GetGuildShopData().BuyPrice);
                break;
        }
        // The popup opens whatever the player's currency, because OnBuyItem checks the balance
        // again before sending.
        UpdateBuyEtcItem(data);
    }

    public void OnClickBlind()
    {
        Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_YesNo_GuildShop_NotEnoughCount");
    }

    public void OnRecvEventShopInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktEventShopInfo pkt = (PktEventShopInfo)req;
        {
            // Caching here lets a later Init rebuild the list without a new request.
            s_lastEventShopTable = pkt.response.EventShopData;
            UpdateEventShop(pkt.response.EventShopData);
        }

        // 갱신 시간 정보
        _nextRenewDate = pkt.response.NextRenewDate;

        // Starts the per-second countdown that drives renewal refreshes.
        StartCoroutine(CrtRefreshState());

        // Clears the guard, so the next renewal can send a request again.
        _sendRefreshShop = false;
    }

    public void OnRecvBuyEventShop(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);


        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // Update Player Info
        PktBuyEventShop pkt = (PktBuyEventShop)req;
        GameManager.instance.playerData.UpdateAchievementData(pkt.response);

        string itemName = string.Empty;
        // Update Equip Info
        List<EquipData> equipList = pkt.response.EquipmentData;

        // itemName ends up as the last name received, and avatar names are written after equipment
        // names.
        for (int i = 0; i < equipList.Count; i++)
        {
            GameManager.instance.playerData.AddEquipData(equipList[i]);
            NavigatorManager.Instance.AddNewEquipItem(equipList[i].guid);
            itemName = string.Format("{0}", equipList[i].GetNameString());
        }

        List<AvatarData> avatarList = pkt.response.AvatarData;
        for (int i = 0; i < avatarList.Count; ++i)
        {
            GameManager.instance.playerData.AddAvatarData(avatarList[i]);
            NavigatorManager.Instance.AddNewAvatarItem(avatarList[i].guid);
            itemName = string.Format("{0}", avatarList[i].GetNameString());
        }

        // Updates the buy count locally instead of refetching, and recomputes CanBuy with the same
        // unlimited-when-zero rule as UpdateEventShop.
        _selectItemInfo.GetGuildShopData().BuyCount++;
        _selectItemInfo.GetGuildShopData().CanBuy = (_selectItemInfo.GetGuildShopData().BuyCount < _selectItemInfo.GetGuildShopData().Buylimit || _selectItemInfo.GetGuildShopData().Buylimit == 0);
        _selectItemInfo.UpdateData(_selectItemInfo.GetGuildShopData());

        _popupGuildItemBuyInfo.gameObject.SetActive(false);

        _sendRefreshShop = false;

        // Tracking
        if (pkt.baseRecvData.success)
        {
            // When no equipment or avatar came back, the name falls back to the etc-item table
            // string, then to the RewardID as text.
            if (itemName.IsNoneOrEmpty())
            {
                EtcItemTable table = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(_selectItemInfo.GetGuildShopData().RewardID);

                if (table != null)
                {
                    itemName = TableManager.instance.GetItemStringData(table.nameStringID);
                }
                else
                {
                    itemName = _selectItemInfo.GetGuildShopData().RewardID.ToString();
                }
            }

            MetapsAnalyticsScript.TrackEvent("EventShop", itemName, _selectItemInfo.GetGuildShopData().RewardCount);
        }
    }

    IEnumerator CrtRefreshState()
    {
        // Loops until the coroutine stops, for example when the GameObject is deactivated.
        while (true)
        {
            bool canSend = RefreshState();

            if (canSend)
            {
                // Only one request goes out while a reply is pending, even though canSend stays
                // true every second until the reply arrives.
                if (!_sendRefreshShop)
                {
                    _sendRefreshShop = true;
                    MetaNetworkManager.SendEventShopInfo(OnRecvEventShopInfo);
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    bool RefreshState()
    {
        bool isRenewalShop = false;

        // 갱신 정보 업테이트
        System.DateTime timeNow = TimerManager.instance.GetServerTime();
        System.DateTime nextRenewDateTime = System.DateTime.Parse(_nextRenewDate);

        TimeSpan diff = nextRenewDateTime - timeNow;

        // Renewal is due once all three components are zero or below: 01:02:03 remaining gives
        // false, and 00:00:00 or any past time gives true.
        if (diff.Hours <= 0 && diff.Minutes <= 0 && diff.Seconds <= 0)
        {
            isRenewalShop = true;
        }

        // Each component is padded to two digits, so 1 h 2 m 3 s shows as 01:02:03.
        string timeText = string.Format("{0:00}:{1:00}:{2:00}", diff.Hours, diff.Minutes, diff.Seconds);

        _remainTimeLabel.SetTextByLocalizedString("GameUI_Common_Time", timeText);

        return isRenewalShop;
    }
}
