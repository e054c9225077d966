/*
 * Shows a time-limited shop window whose items are bought with one currency item, and keeps it
 * closed once the sale period ends. Awake looks up the UI parts and creates two hidden popups;
 * OnEnable checks the period, then either hides the window and shows a popup that backs out, or
 * starts a one-second polling coroutine and builds the item list. Item clicks are routed by item
 * type to two handlers that check the buy limit, the currency balance and, for regular items,
 * inventory space. Purchase results arrive in OnRecvBuyPeriodShopItem, which applies rewards to
 * player data and uses the item stored in _selectItemInfo by the click handlers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowPeriodShop)]
public class WindowPeriodShop : BaseMainWindow
{
    /// <summary>
    /// Row prefab instantiated once per shop entry by UpdateShopList.
    /// </summary>
    private GameObject _shopItemPrefab;

    private UIGrid _grid;
    private UILabel _haveCountLabel;
    private UILabel _timeLabel;

    /// <summary>
    /// Row clicked last; the purchase response handler reads and updates its data, so a click
    /// handler must set it before any purchase completes.
    /// </summary>
    private GameShopItem _selectItemInfo;

    private PopupItemBuyInfo _popupItemBuyInfo;
    private GameObject _popupMultiBuyItem;
    private ComposeReward _composeReward;

    private TweenPosition _npcTweenPos;
    private GameObject _titleObj;
    private GameObject _windowObj;
    private UITexture _backGroundTexture;
    private UISprite _windowBackgroundSprite;

    /// <summary>
    /// Set once the period has ended so the polling coroutine shows the expiry popup only once;
    /// OnEnterWindow clears it.
    /// </summary>
    private bool isTimeOver = false;


    /// <summary>
    /// Identifies this window to the window manager as the shop menu in the shop group.
    /// </summary>
    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_SHOP_MENU;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_SHOP;
    }

    /// <summary>
    /// Each lookup runs only when the field is still null, so references assigned in the inspector
    /// are kept.
    /// </summary>
    private void Awake()
    {
        if (_grid == null)
            _grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
        if (_haveCountLabel == null)
            _haveCountLabel = transform.Find("Window/ItemCountBox/Count").GetComponent<UILabel>();

        if (_timeLabel == null)
            _timeLabel = transform.Find("Window/MsgBox/MsgLabel").GetComponent<UILabel>();

        if (_popupItemBuyInfo == null)
        {
            GameObject tempObject = jRes.LoadData_UI<GameObject>("UI/M4_UI/PopupUI/PopupBuyInfo");
            GameObject tempObj = NGUITools.AddChild(gameObject, tempObject);
            tempObj.SetActive(false);
            _popupItemBuyInfo = tempObj.GetComponent<PopupItemBuyInfo>();
            // Purchases confirmed in this popup report back through the same handler used for
            // emoticon purchases.
            _popupItemBuyInfo.onBuyOK = OnRecvBuyPeriodShopItem;

        }

        if (_shopItemPrefab == null)
            _shopItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PeriodShopItem", "None");
        if (_npcTweenPos == null)
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();

        if (_titleObj == null)
            _titleObj = transform.Find("TitleBox").gameObject;

        if (_windowObj == null)
            _windowObj = transform.Find("Window").gameObject;

        if (_backGroundTexture == null)
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

        if (_windowBackgroundSprite == null)
            _windowBackgroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();

        if (_popupMultiBuyItem == null)
        {
            // 전송할 프리팹을 로드한다.   
            GameObject popupPrefab = jRes.LoadData<GameObject>("UI/M4_UI/PopupUI/PopupBuyItem", "None");

            // 패널을 생성한다.      
            _popupMultiBuyItem = NGUITools.AddChild(gameObject, popupPrefab);

            _popupMultiBuyItem.SetActive(false);
            _composeReward = _popupMultiBuyItem.transform.Find("Window").GetComponent<ComposeReward>();

            UIButton btnBuy = _popupMultiBuyItem.transform.Find("Window/BtnBuy").GetComponent<UIButton>();

            // EventDelegate.Set replaces any existing click handlers on the button with
            // BuyEtcItem.
            EventDelegate.Set(btnBuy.onClick, BuyEtcItem);
        }

    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps one handler per enable; the direct
        // call lays out the window for the current orientation right away.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();

        // RefreshState returns true when the server time is outside the sale period.
        if (RefreshState())
        {
            isTimeOver = true;
            _windowObj.SetActive(false);

            //빌리지 Hud업데이트
            if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
                VillageHud.instance.GetVillageHudUI().UpdatePeriodShop();

            // Pressing OK backs out of the window, so an expired shop cannot stay open.
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotPeriodOfUse"), TableManager.instance.GetStringData("GameUI_Common_Ok"),
                () =>
                {
                    OnClickBackButton();
                });
        }
        else
        {
            // Started by name so the matching StopCoroutine(string) in OnDisable can stop it; the
            // string overload only stops coroutines started this way.
            StartCoroutine("CrtRefreshState");
            _windowObj.SetActive(true);
            UpdateShopList();
        }
    }

    private void OnDisable()
    {
        StopCoroutine("CrtRefreshState");
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        isTimeOver = false;


    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {

    }

    public override void Close()
    {
    }

    public override void OnClickBackButton()
    {
        // A true result means a window was popped and nothing more is done; otherwise the player
        // is sent home.
        if (TryToPopWindow() == true)
            return;
        WindowManager.instance.GotoHome();
    }

    /// <summary>
    /// Polls the period every second while the window is enabled; the loop keeps running after
    /// expiry, but isTimeOver stops repeated popups.
    /// </summary>
    IEnumerator CrtRefreshState()
    {
        while (true)
        {
            if (isTimeOver == false && RefreshState())
            {
                isTimeOver = true;

                //빌리지 Hud업데이트 
                if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
                    VillageHud.instance.GetVillageHudUI().UpdatePeriodShop();

                PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotPeriodOfUse"), TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    () =>
                    {
                        OnClickBackButton();
                    });
            }
            yield return new WaitForSeconds(1);
        }
    }


    // 목록 보기
    public void UpdateShopList()
    {
        // Without period shop data the list, the balance and the time label are all left
        // unchanged.
        if (GameManager.instance.playerData.periodShopInfo == null)
            return;

        List<PeriodShopData> shopDatas = GameManager.instance.playerData.periodShopInfo.PeriodShopList;

        // The grid is cleared first so rebuilding after a purchase does not duplicate rows.
        _grid.DeleteAllChild();

        for (int i = 0; i < shopDatas.Count; ++i)
        {
            GameObject itemObj = NGUITools.AddChild(_grid.gameObject, _shopItemPrefab);
            GameShopItem item = itemObj.GetComponent<GameShopItem>();

			// Rows whose prefab did not assign the buy-count label get it found by path before
			// UpdateData runs.
			if( item.buyCountLabel == null )
			{
				item.buyCountLabel = item.transform.Find("BuyLimitBox/Count").GetComponent<UILabel>();
			}

            item.UpdateData(shopDatas[i]);

            // Emoticon and customize items go through a confirmation popup that sends the request;
            // other items go through the buy-info popup.
            if (shopDatas[i].permanentItemType == PermanentItemType.EmoticonItem || shopDatas[i].permanentItemType == PermanentItemType.CustomizeItem)
            {
                item.AddClickEvent(new EventDelegate(this, "OnEmoticonItemClick"), item);
            }
            else
            {
                item.AddClickEvent(new EventDelegate(this, "OnPeriodShopItemClick"), item);
            }
        }

        // Reposition runs once, after every row has been added, to lay out the grid.
        _grid.Reposition();

        ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.playerData.periodShopInfo.PriceItemId);

        int itemCount = 0;
        // A player without the currency item sees a balance of 0.
        if (etcItemData != null)
            itemCount = etcItemData.itemCount;

        // N0 adds digit grouping with no decimals, for example 12345 becomes 12,345 in a culture
        // using commas.
        _haveCountLabel.SetText("{0:N0}", itemCount);

        System.DateTime endTime = System.DateTime.Parse(GameManager.instance.playerData.periodShopInfo.EndTime);

        // Only month, day, hour and minute of the end time are shown; the year and seconds are
        // dropped.
        _timeLabel.SetTextByLocalizedString("GameUI_WindowPeriodShop_Period", endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
    }

    /// <summary>
    /// Returns false only while server time is strictly between start and end; for a period from
    /// 10:00 to 12:00, a server time of exactly 12:00 or 10:00 counts as outside.
    /// </summary>
    private bool RefreshState()
    {
        System.DateTime time = TimerManager.instance.GetServerTime();
        System.DateTime startTime = System.DateTime.Parse(GameManager.instance.playerData.periodShopInfo.StartTime);
        System.DateTime endTime = System.DateTime.Parse(GameManager.instance.playerData.periodShopInfo.EndTime);

        if (time.Ticks > startTime.Ticks && time.Ticks < endTime.Ticks)
        {
            return false;
        }

        return true;
    }

    public void BuyKeyItem()
    {
        StaticFunction.BuyKeyItem(string.Empty);
    }

    /// <summary>
    /// Lays out the window for the current orientation; landscape stretches the background to the
    /// UI root size, portrait uses a fixed 1280x720 background with a portrait overlay stretched to
    /// the root width.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405.0f, 327.0f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184.0f, 0.0f);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);

            // In portrait the NPC is shrunk to 0.8 and slides in along a higher line.
            _npcTweenPos.transform.localScale = new Vector3(1f, 1f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000.0f, 0.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0.0f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            // The window frame is 594 high in landscape and 575 in portrait.
            _windowBackgroundSprite.height = 594;
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;


            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112.0f, 605.0f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -186.0f);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);

            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580.0f, 341.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182.0f, 341.0f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);

            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _windowBackgroundSprite.height = 575;
        }

        // tween Position reset
        _npcTweenPos.gameObject.SetActive(false);
        // Turning the tween and window off and on again makes them start over with the positions
        // set above.
        _npcTweenPos.gameObject.SetActive(true);
        _windowObj.gameObject.SetActive(false);
        _windowObj.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks a regular item before purchase: the sale period, the buy limit, the currency balance
    /// and inventory space, returning at the first failure.
    /// </summary>
    public void OnPeriodShopItemClick(GameShopItem data)
    {
        if (RefreshState())
        {
            return;
        }

        // A limit of 0 means unlimited; with a limit of 3 and 3 already bought, the limit popup is
        // shown.
        if (data.GetPeriodShopData().Buylimit > 0 && data.GetPeriodShopData().Buylimit <= data.GetPeriodShopData().BuyCount)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
            return;
        }

        ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.playerData.periodShopInfo.PriceItemId);

        // A missing currency item counts as a zero balance.
        if (etcItemData == null || etcItemData.itemCount < data.GetPeriodShopData().BuyPrice)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_PeriodShop_NotEnoughItem"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
            return;
        }
        // Enum.Parse throws if RewardType is not a name in DailyMissionRewardType.
        DailyMissionRewardType tempDalyMissionRewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), data.GetPeriodShopData().RewardType);
        // Reward types other than the three listed are checked against equipment space.
        ItemType itemType = ItemType.Equip;
        switch (tempDalyMissionRewardType)
        {
            case DailyMissionRewardType.EquipItem:
                itemType = ItemType.Equip;
                break;
            case DailyMissionRewardType.AvatarItem:
                itemType = ItemType.Avatar;
                break;
            case DailyMissionRewardType.EtcItem:
                itemType = ItemType.Etc;
                break;
        }
        if (StaticFunction.CheckInventoryRemain(itemType, 0, true) == false)
        {
            return;
        }

        if (etcItemData.itemCount >= data.GetPeriodShopData().BuyPrice)
        {
            // Stored so the response handler can update this row's buy count.
            _selectItemInfo = data;

            if (itemType == ItemType.Etc)
            {
                _popupItemBuyInfo.UpdateItem(data.GetPeriodShopData());
            }
            else
            {
                _popupItemBuyInfo.UpdateItem(data.GetPeriodShopData());

            }


        }
    }

    /// <summary>
    /// Purchase response handler for both item kinds; on failure it only logs and clears the
    /// loading indicator, leaving popups and data unchanged.
    /// </summary>
    public void OnRecvBuyPeriodShopItem(object req, ApiClient client)
    {

        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktBuyPeriodShopItem pktInfo = (PktBuyPeriodShopItem)req;

        if (!pktInfo.response.success)
            return;


        // Both purchase popups are closed because either path can lead here.
        _popupItemBuyInfo.gameObject.SetActive(false);
        _popupMultiBuyItem.gameObject.SetActive(false);


        AchievementData experienceData = pktInfo.response;

        // Holds the last reward found, for analytics; categories are checked in the order below,
        // so a purchase giving gold and one equipment piece records the equipment name.
        string strRewardID = "";
        // 재화 지급 갱신
        if (experienceData.AdventurePoint > 0)
        {
            GameManager.instance.playerData.UpdateAdventurePoint(experienceData.AdventurePoint);
            strRewardID = "AdventurePoint";
        }

        if (experienceData.Gold > 0)
        {
            GameManager.instance.playerData.UpdateGold(experienceData.Gold);
            strRewardID = "Gold";
        }

        if (experienceData.Cash > 0)
        {
            GameManager.instance.playerData.UpdatePayCash(experienceData.Cash);
            strRewardID = "Cash";
        }

        if (experienceData.Free_cash > 0)
        {
            GameManager.instance.playerData.UpdateFreeCash(experienceData.Free_cash);
            strRewardID = "Free_cash";
        }

        if (experienceData.ItemData.Count > 0)
        {
            for (int i = 0; i < experienceData.ItemData.Count; ++i)
            {
                ItemData temp = new ItemData(experienceData.ItemData[i]);
                GameManager.instance.playerData.AddEtcItemData(temp);
                NavigatorManager.Instance.AddNewEtcItem(experienceData.ItemData[i].ItemID);
                // Items with no name leave the previously found reward in place.
                if (temp.GetNameString() != null)
                    strRewardID = string.Format("{0}", temp.GetNameString());
            }
        }
        if (experienceData.EquipmentData.Count > 0)
        {
            for (int i = 0; i < experienceData.EquipmentData.Count; ++i)
            {
                GameManager.instance.playerData.AddEquipData(experienceData.EquipmentData[i]);
                NavigatorManager.Instance.AddNewEquipItem(experienceData.EquipmentData[i].guid);
                strRewardID = string.Format("{0}", experienceData.EquipmentData[i].GetNameString());
            }
        }
        if (experienceData.AvatarData.Count > 0)
        {
            for (int i = 0; i < experienceData.AvatarData.Count; ++i)
            {
                GameManager.instance.playerData.AddAvatarData(experienceData.AvatarData[i]);
                NavigatorManager.Instance.AddNewAvatarItem(experienceData.AvatarData[i].guid);
                strRewardID = string.Format("{0}", experienceData.AvatarData[i].GetNameString());
            }
        }



        if (pktInfo.response.PermanentData.Count > 0)
        {
            for (int i = 0; i < pktInfo.response.PermanentData.Count; ++i)
            {
                // Permanent items are appended straight to the player's list.
                GameManager.instance.playerData.permanentItemDataList.Add(pktInfo.response.PermanentData[i]);
                strRewardID = string.Format("{0}", TableManager.instance.GetTable<String2Table>().GetItemStringData(pktInfo.response.PermanentData[i].NameStringID));
            }
        }

        // The balance label is refreshed from the player data after the reward updates.
        ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.playerData.periodShopInfo.PriceItemId);

        int itemCount = 0;
        if (etcItemData != null)
            itemCount = etcItemData.itemCount;

        _haveCountLabel.SetText("{0:N0}", itemCount);

        PeriodShopData periodShopData = _selectItemInfo.GetPeriodShopData();

        if (periodShopData != null)
        {
            // The buy count is incremented locally by one rather than read from the response.
            periodShopData.BuyCount++;
            _selectItemInfo.UpdateData(periodShopData);

            if (pktInfo.baseRecvData.success)
            {
                // If no reward produced a name, the table RewardID is sent to analytics instead.
                if (strRewardID.IsNoneOrEmpty())
                    strRewardID = periodShopData.RewardID.ToString();
                MetapsAnalyticsScript.TrackEvent("PeriodShop", strRewardID, periodShopData.RewardCount);
            }
        }

        // Rebuilding the list recreates every row from the current shop data.
        UpdateShopList();

        for (int i = 0; i < pktInfo.response.CharacterData.Count; i++)
        {
            CharacterData characterData = GameManager.instance.playerData.GetCharacterData((pktInfo.response.CharacterData[i].GUID));
            // Characters not present in player data are skipped.
            if (characterData != null)
            {
                characterData.openCustomizeIDs = pktInfo.response.CharacterData[i].OpenCustomizeIDs;
            }
        }
        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_WindowShop_BuyComplete", "GameUI_Common_Ok");

    }

    public void BuyEtcItem()
    {

    }

    /// <summary>
    /// Checks an emoticon or customize item: same period, buy-limit and balance checks as regular
    /// items but no inventory check, then a confirmation popup.
    /// </summary>
    public void OnEmoticonItemClick(GameShopItem data)
    {
        if (RefreshState())
        {
            return;
        }

        if (data.GetPeriodShopData().Buylimit > 0 && data.GetPeriodShopData().Buylimit <= data.GetPeriodShopData().BuyCount)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
            return;
        }

        ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.playerData.periodShopInfo.PriceItemId);

        if (etcItemData == null || etcItemData.itemCount < data.GetPeriodShopData().BuyPrice)
        {
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_YesNo_PeriodShop_NotEnoughItem"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
            return;
        }


        if (etcItemData.itemCount >= data.GetPeriodShopData().BuyPrice)
        {
            _selectItemInfo = data;

            PopupManager.instance.ShowPopupBuyEmoticon(string.Empty, data.GetPeriodShopData(),
            () =>
            {
                // The request carries only the ShopId; its result comes back through
                // OnRecvBuyPeriodShopItem.
                MetaNetworkManager.SendBuyPeriodShopItem(OnRecvBuyPeriodShopItem, data.GetPeriodShopData().ShopId);
            }
            , null);
        }
    }

    /// <summary>
    /// Banner component that, on Awake, takes its button and texture from its own GameObject,
    /// replacing any values assigned before.
    /// </summary>
    public class ShopBanner : MonoBehaviour
    {
        public UIButton button;
        public UITexture BannerTexture;

        public ShopBannerData.ShowShopType showType;

        void Awake()
        {
            button = transform.GetComponent<UIButton>();
            BannerTexture = transform.GetComponent<UITexture>();
        }
    }
}
