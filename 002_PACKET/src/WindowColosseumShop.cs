/*
 * Shows the colosseum shop: one row per entry in the player's colosseum shop data, with the
 * player's honor medal count beside them. Awake caches child widgets and creates two hidden
 * purchase popups as children of this window. OnEnable lays the window out for the current
 * orientation, checks whether the shop period is over, and starts a once-per-second poll;
 * OnDisable undoes both. A row click checks the buy limit and medal balance, stores the clicked
 * row in _selectItemInfo and opens a confirm popup. OnRecvBuyColosseumShopItem handles the server
 * reply and reads that stored row, so it must follow a click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowColosseumShop)]
public class WindowColosseumShop : BaseMainWindow
{
    /// <summary>
    /// Nested row component for a banner; it only gathers its own button and texture.
    /// </summary>
    public class ShopBanner : MonoBehaviour
    {
        public UIButton button;
        public UITexture BannerTexture;
        public ShopBannerData.ShowShopType showType;

        /// <summary>
        /// Both fields are taken from this same GameObject, replacing whatever was assigned in the
        /// inspector; showType is not set here.
        /// </summary>
        void Awake()
        {
            button = transform.GetComponent<UIButton>();
            BannerTexture = transform.GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// These references are filled once in Awake, and the other methods use them without null
    /// checks.
    /// </summary>
    private GameObject _shopItemPrefab = null;
    private UIGrid _grid = null;
    private UILabel _haveCountLabel = null;
    /// <summary>
    /// Set by either click handler and read by OnRecvBuyColosseumShopItem to bump that row's buy
    /// count.
    /// </summary>
    private GameShopItem _selectItemInfo = null;
    private PopupItemBuyInfo _popupItemBuyInfo = null;
    private GameObject _popupMultiBuyItem = null;
    private ComposeReward _composeReward = null;
    TweenPosition _npcTweenPos = null;
    private GameObject _titleObj = null;
    private GameObject _windowObj = null;
    private UITexture _backGroundTexture = null;

    private UISprite _windowBackgroundSprite = null;
    public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_SHOP_MENU; }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_SHOP; }

    void Awake()
    {
        // Each lookup runs only while its field is still null, so a reference that is already set
        // is kept.
        if (_grid == null) _grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();

        if (_haveCountLabel == null) _haveCountLabel = transform.Find("Window/ItemCountBox/Count").GetComponent<UILabel>();

        if (_popupItemBuyInfo == null)
        {
            GameObject prefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/PopupUI/PopupBuyInfo");
            GameObject go = NGUITools.AddChild(gameObject, prefab);
            go.SetActive(false);
            _popupItemBuyInfo = go.GetComponent<PopupItemBuyInfo>();
            // The buy popup calls back into this window with the server reply, so the general item
            // flow ends in OnRecvBuyColosseumShopItem.
            _popupItemBuyInfo.onBuyOK = OnRecvBuyColosseumShopItem;
        }

        if (_shopItemPrefab == null) _shopItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ColosseumShopItem", "None");

        if (_npcTweenPos == null) _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();

        if (_titleObj == null) _titleObj = transform.Find("TitleBox").gameObject;

        if (_windowObj == null) _windowObj = transform.Find("Window").gameObject;

        if (_backGroundTexture == null) _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

        if (_windowBackgroundSprite == null) _windowBackgroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();

        if (_popupMultiBuyItem == null)
        {
            GameObject prefab = jRes.LoadData<GameObject>("UI/M4_UI/PopupUI/PopupBuyItem", "None");
            _popupMultiBuyItem = NGUITools.AddChild(gameObject, prefab);
            _popupMultiBuyItem.SetActive(false);
            _composeReward = _popupMultiBuyItem.transform.Find("Window").GetComponent<ComposeReward>();
            // EventDelegate.Set replaces any existing handlers on the button, leaving BuyEtcItem
            // as its only onClick target.
            EventDelegate.Set(_popupMultiBuyItem.transform.Find("Window/BtnBuy").GetComponent<UIButton>().onClick, BuyEtcItem);
        }
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Layout is applied right away as well as on later rotations, because the window may open
        // in either orientation.
        RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(OnOrientationChanged);
        OnOrientationChanged();

        // When the period is already over, the list is hidden, the HUD is refreshed, and OK takes
        // the user back. The method returns before the poll starts.
        if (RefreshState())
        {
            // Setting the flag here stops CrtRefreshState from showing the same popup a second
            // time.
            isTimeOver = true;
            _windowObj.SetActive(false);
            if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            {
                VillageHud.instance.GetVillageHudUI().UpdatePeriodShop();
            }
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotPeriodOfUse"), TableManager.instance.GetStringData("GameUI_Common_Ok"),
                () =>
                {
                    OnClickBackButton();
                }
            );
            return;
        }
		// Started by name so that StopCoroutine("CrtRefreshState") in OnDisable can stop it; the
		// string form of StopCoroutine only affects coroutines started by string.
		StartCoroutine("CrtRefreshState");

		_windowObj.SetActive(true);
        UpdateShopList();
    }

    void OnDisable()
    {
        StopCoroutine("CrtRefreshState");
        // Removal works with a new delegate instance because delegates compare equal by target and
        // method.
        RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(OnOrientationChanged);
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Clears the expired flag on entry so the poll can report the period end again.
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
        // If TryToPopWindow returns true, the back press is handled there; otherwise the user goes
        // home.
        if (TryToPopWindow())
            return;

        WindowManager.instance.GotoHome();
    }

    bool isTimeOver = false;
    /// <summary>
    /// Polls once per second while the window is enabled. The isTimeOver check comes first, so
    /// after the first expiry RefreshState is not called again and the popup appears only once.
    /// </summary>
    IEnumerator CrtRefreshState()
    {
        while (true)
        {
            if (!isTimeOver && RefreshState())
            {
                isTimeOver = true;
                if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
                {
                    VillageHud.instance.GetVillageHudUI().UpdatePeriodShop();
                }
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotPeriodOfUse"), TableManager.instance.GetStringData("GameUI_Common_Ok"),
                    () =>
                    {
                        OnClickBackButton();
                    }
                );
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// When colosseumShopInfo is null, the method returns before clearing, so rows from an earlier
    /// build stay on screen.
    /// </summary>
    public void UpdateShopList()
    {
        if (GameManager.instance.playerData.colosseumShopInfo == null)
            return;

        List<ColosseumShopDataItem> shopDataList = GameManager.instance.playerData.colosseumShopInfo.ColosseumShopData;
        // Old rows are removed first so that rebuilding after a purchase does not stack
        // duplicates.
        _grid.DeleteAllChild();
        for (int i = 0; i < shopDataList.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(_grid.gameObject, _shopItemPrefab);
            GameShopItem _shopItem = obj.GetComponent<GameShopItem>();
            // Rows whose prefab has no count label reference look it up by path before UpdateData
            // needs it.
            if (_shopItem.buyCountLabel == null)
                _shopItem.buyCountLabel = _shopItem.transform.Find("BuyLimitBox/Count").GetComponent<UILabel>();

            _shopItem.UpdateData(shopDataList[i]);
            // Emoticon and customize items use a separate click handler with its own confirm
            // popup; every other type goes to the general handler.
            if (shopDataList[i].permanentItemType == PermanentItemType.EmoticonItem || shopDataList[i].permanentItemType == PermanentItemType.CustomizeItem)
            {
                _shopItem.AddClickEvent(new EventDelegate(this, "OnEmoticonItemClick"), _shopItem);
            }
            else
            {
                _shopItem.AddClickEvent(new EventDelegate(this, "OnColosseumShopItemClick"), _shopItem);
            }
        }

        // The grid lays out all new children at once after the loop.
        _grid.Reposition();

        // {0:N0} is the standard numeric format with group separators and no decimals, for example
        // 12345 shown as 12,345 in a culture that groups with commas.
        _haveCountLabel.SetText("{0:N0}", GameManager.instance.playerData.honorMedal);
    }

    bool RefreshState()
    {
        return false;
    }

    public void BuyKeyItem()
    {
        StaticFunction.BuyKeyItem(string.Empty);
    }

    /// <summary>
    /// Landscape stretches the background to the UI root size. Portrait uses a fixed 1280x720
    /// background plus a portrait overlay that is stretched to the root width. Positions pass
    /// through CalcPosScreenRatio so they adapt to the screen ratio.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184f, 0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _npcTweenPos.transform.localScale = new Vector3(1f, 1f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
            _windowBackgroundSprite.height = 594;
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -186f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 341f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182f, 341f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
            _windowBackgroundSprite.height = 575;
        }

        // Turning these objects off and then on again makes their components rerun their enable
        // logic, so the NPC tween starts again with the new from and to values.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);

        _windowObj.gameObject.SetActive(false);
        _windowObj.gameObject.SetActive(true);
    }

    /// <summary>
    /// 투기장상점 아이템 클릭(일반/개인상점)
    /// </summary>
    public void OnColosseumShopItemClick(GameShopItem data)
    {
        // Clicks are ignored once the period is over.
        if (RefreshState())
            return;

        // A Buylimit of zero or less means unlimited. With Buylimit 3 and BuyCount 3, the click is
        // refused; with Buylimit 0, this check never refuses.
        if (data.GetColosseumShopData().Buylimit > 0 && data.GetColosseumShopData().Buylimit <= data.GetColosseumShopData().BuyCount)
        {
            PopupManager.instance.ShowOnebuttonPopup("", TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }

        // A price equal to the balance passes. For example, 500 medals against a price of 500 goes
        // on to the popup.
        if (GameManager.instance.playerData.honorMedal < data.GetColosseumShopData().BuyPrice)
        {
            PopupManager.instance.ShowOnebuttonPopup("", TableManager.instance.GetStringData("GameUI_Popup_YesNo_ColosseumShop_NotEnoughHornor"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }

        // Enum.Parse throws if RewardType is not a member name of DailyMissionRewardType.
        DailyMissionRewardType dailyMissionRewardType = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), data.GetColosseumShopData().RewardType);

        // Reward types other than the three listed keep the Equip default.
        ItemType itemType = ItemType.Equip;
        switch (dailyMissionRewardType)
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

        if (GameManager.instance.playerData.honorMedal >= data.GetColosseumShopData().BuyPrice)
        {
            _selectItemInfo = data;

            if (itemType == ItemType.Avatar)
            {
                _popupItemBuyInfo.UpdateItem(data.GetColosseumShopData());
            }
            else
            {
                _popupItemBuyInfo.UpdateItem(data.GetColosseumShopData());
            }
        }
    }

    /// <summary>
    /// 장비, 인장 구매 요청
    /// </summary>
    public void OnRecvBuyColosseumShopItem(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The request object carries the server response, so the cast assumes this callback is
        // used only for colosseum shop purchases.
        PktBuyColosseumShopItem pktClass = (PktBuyColosseumShopItem)req;

        // On failure both popups stay as they are, but the loading indicator above has already
        // been cleared.
        if (pktClass.response.success == false)
            return;

        _popupItemBuyInfo.gameObject.SetActive(false);
        _popupMultiBuyItem.gameObject.SetActive(false);

        // Any permanent items granted by the purchase are appended to the player's list.
        if(0 < pktClass.response.PermanentData.Count)
        {
            for (int i = 0; i < pktClass.response.PermanentData.Count; i++)
            {
                GameManager.instance.playerData.permanentItemDataList.Add(pktClass.response.PermanentData[i]);
            }
        }
        
        // The balance is taken from the server value instead of being lowered locally by the
        // price.
        GameManager.instance.playerData.UpdateHonorMetal(pktClass.response.HonorMedal);

        _haveCountLabel.SetText("{0:N0}", GameManager.instance.playerData.honorMedal);

        // The row stored at click time gets its buy count increased by one and redrawn. The whole
        // list is then rebuilt from colosseumShopInfo.
        ColosseumShopDataItem shopdata = _selectItemInfo.GetColosseumShopData();
        if (shopdata != null)
        {
            shopdata.BuyCount++;
            _selectItemInfo.UpdateData(shopdata);
        }
        UpdateShopList();

        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Ok_Buy", "GameUI_Common_Ok", null);

        // The mail list is refreshed after each successful purchase, using the HUD only when it
        // exists.
        if (VillageHud.instance != null)
            VillageHud.instance.UpdateMailList();
    }

    /// <summary>
    /// 비품 구매
    /// </summary>
    public void BuyEtcItem()
    {
    }

    /// <summary>
    /// 이모티콘 아이템 클릭
    /// </summary>
    public void OnEmoticonItemClick(GameShopItem data)
    {
        // Runs the same period, limit and balance checks as the general handler, but shows a
        // different message when medals are short.
        if (RefreshState())
            return;

        if (data.GetColosseumShopData().Buylimit > 0 && data.GetColosseumShopData().Buylimit <= data.GetColosseumShopData().BuyCount)
        {
            PopupManager.instance.ShowOnebuttonPopup("", TableManager.instance.GetStringData("GameUI_Popup_YesNo_GuildShop_NotEnoughCount"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }

        if (GameManager.instance.playerData.honorMedal < data.GetColosseumShopData().BuyPrice)
        {
            PopupManager.instance.ShowOnebuttonPopup("", TableManager.instance.GetStringData("GameUI_Popup_YesNo_PeriodShop_NotEnoughItem"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            return;
        }

        if (GameManager.instance.playerData.honorMedal >= data.GetColosseumShopData().BuyPrice)
        {
            _selectItemInfo = data;
            // The request is sent only from the confirm action of the emoticon popup. Its reply
            // goes to the same handler as the general flow, identified by the row's ShopId.
            PopupManager.instance.ShowPopupBuyEmoticon(string.Empty, data.GetColosseumShopData(), delegate ()
            {
                MetaNetworkManager.SendBuyColosseumShopItem(OnRecvBuyColosseumShopItem, data.GetColosseumShopData().ShopId);
            }, null);
        }
    }
}
