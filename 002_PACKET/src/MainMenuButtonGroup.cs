/*
 * Runs the main HUD menu. In landscape the menu sits behind a toggle button and its entries slide
 * in and out with tweeners. In portrait the same entries are laid out as a fixed grid bar. Awake
 * caches child objects by path and registers the click and tween-finished callbacks, so it must
 * run before Start, which subscribes to orientation changes and applies the current layout.
 * SetMenuOnOff drives the open state, button icon, blind overlay, tweens, sound and navigator
 * marks, and OnTweenFinish hides the menu once a closing tween ends. Each entry handler opens or
 * re-shows its window and then closes the menu.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__Hud__MainMenuButtonGroup)]
public class MainMenuButtonGroup : BaseSubWindow
{
    private enum MainMenuButtonType
    {
        HOME,
        CHARACTER,
        ITEM,
        SHOP,
        GACHA,
        SKILL,
        QUEST,
        NEST,
        WEEKLY,
        Friend,
        COUNT
    }

    private GameObject _menuObj;
    private UIButton _buttonMenu;
    private GameObject _openObj;
    private GameObject _closeObj;

    private GameObject _decoObj;
    private GameObject _blindObj;
    private GameObject _decoBoxObj;
    private GameObject _menuPortraitBackGroundObj;

    private GameObject _buttonCharacterObj = null;
    private GameObject _buttonGacharObj = null;
    private GameObject _buttonItemObj = null;
    private GameObject _buttonFriendObj = null;
    private GameObject _buttonGuildObj = null;
    private GameObject _buttonMenuNaviIcon = null;

    /// <summary>
    /// Landscape starts this closed. OnOrientationChanged sets it true in portrait, so the
    /// always-visible bar counts as open.
    /// </summary>
    private bool _isMenuObjOpen;

    /// <summary>
    /// Holds the tweeners of the Menu children plus the Deco01 tweener. Each one reports to
    /// OnTweenFinish.
    /// </summary>
    private List<UITweener> _listTweener = new List<UITweener>();

    /// <summary>
    /// Seconds since the last guild mark check; UpdateGuildNavigatorIcon uses it as a
    /// once-per-second throttle.
    /// </summary>
    private float _currTime;

    public bool IsMenuObjOpen
    {
        get { return _isMenuObjOpen; }
    }

    public override string GetTutorialWindowName()
    {
        return "HUD_MENU_GROUP";
    }
    
    private void Start()
    {
        // Subscribing here pairs with the removal in OnDestroy. The immediate call applies the
        // current orientation without waiting for a change.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();

        LuaScriptManager.Instance.OnInitializeUI("HUD_MENU_GROUP");

        // 길드 잠금 확인
        _buttonGuildObj.transform.Find("Lock").gameObject.SetActive( StaticFunction.OpenContentsInfo(OpenContentID.GUILD) == false );
    }

    private void SetCharacterButtonIndicator()
    {
        // Attaches an indicator to the character button at offset (30, 60), with
        // PromoteConditionChecker as its display condition.
        GameObject rootObj = transform.Find("Menu/ButtonCharCter").gameObject;
        GameObject prefab = jRes.LoadData<GameObject>("UI/M4_UI/Hud/MainMenuIndicator");
        CommonIndicator indicator = CommonIndicator.Create(rootObj, prefab, "전직가능", PromoteConditionChecker);
        indicator.transform.localPosition = new Vector3(30, 60, 0);
    }

    bool PromoteConditionChecker()
    {
        return TableManager.instance.GetTable<QuestTable>().GetIsPromoteProcessable();
    }


    void Update()
    {
        // Runs every frame, but the guild check inside is throttled to about once a second.
        UpdateGuildNavigatorIcon();
    }

    void Awake()
    {
        if (_menuObj == null)
        {
            _menuObj = transform.Find("Menu").gameObject;
            for (int i = 0; i < _menuObj.transform.childCount; ++i)
            {
                UITweener tweener = _menuObj.transform.GetChild(i).GetComponent<UITweener>();
                if (tweener != null)
                {
                    // The callback is bound by method name, so renaming OnTweenFinish breaks the
                    // menu hiding without a compile error.
                    tweener.AddOnFinished(new EventDelegate(this, "OnTweenFinish"));
                    _listTweener.Add(tweener);
                }
            }
        }


        if (_buttonMenu == null)
        {
            _buttonMenu = transform.Find("ButtonMenu").GetComponent<UIButton>();
            // OnBtnMenuOnOff is added only when the prefab supplied no click handler, so an
            // existing handler is kept instead of being doubled.
            if (_buttonMenu.onClick == null)
            {
                _buttonMenu.onClick = new List<EventDelegate>();
            }
            if (_buttonMenu.onClick.Count == 0)
            {
                _buttonMenu.onClick.Add(new EventDelegate(this, "OnBtnMenuOnOff"));
            }
        }

        if (_blindObj == null)
        {
            _blindObj = transform.Find("Blind").gameObject;
            // The blind starts hidden. Its click list is replaced with the toggle, so tapping
            // outside the open menu closes it.
            _blindObj.SetActive(false);

            UIEventTrigger eventTrigger = transform.Find("Blind").GetComponent<UIEventTrigger>();
            eventTrigger.onClick = new List<EventDelegate>();
            eventTrigger.onClick.Add(new EventDelegate(this, "OnBtnMenuOnOff"));

        }

        if (_openObj == null)
        {
            _openObj = transform.Find("ButtonMenu/Open").gameObject;
        }

        if (_closeObj == null)
        {
            _closeObj = transform.Find("ButtonMenu/Close").gameObject;
        }

        if (_decoObj == null)
        {
            _decoObj = transform.Find("DecoBox/Deco01").gameObject;

            UITweener tweener = _decoObj.GetComponent<UITweener>();
            if (tweener != null)
            {
                // Deco01's tweener joins the same list, so it animates and reports together with
                // the menu entries.
                _listTweener.Add(tweener);
                tweener.AddOnFinished(new EventDelegate(this, "OnTweenFinish"));
            }
        }

        if (_decoBoxObj == null)
        {
            _decoBoxObj = transform.Find("DecoBox").gameObject;
        }

        if (_menuPortraitBackGroundObj == null)
        {
            _menuPortraitBackGroundObj = transform.Find("MenuPortraitBackGround").gameObject;
        }


        if (_buttonCharacterObj == null)
        {
            _buttonCharacterObj = transform.Find("Menu/ButtonCharCter").gameObject;
        }

        if (_buttonItemObj == null)
        {
            _buttonItemObj = transform.Find("Menu/ButtonItem").gameObject;
        }

        if (_buttonGacharObj == null)
        {
            _buttonGacharObj = transform.Find("Menu/ButtonGacha").gameObject;
        }

        if (_buttonFriendObj == null)
        {
            _buttonFriendObj = transform.Find("Menu/ButtonFriend").gameObject;
        }

        if (_buttonGuildObj == null)
        {
            _buttonGuildObj = transform.Find("Menu/ButtonGuild").gameObject;
        }

        if (_buttonMenuNaviIcon == null)
        {
            _buttonMenuNaviIcon = transform.Find("ButtonMenu/NoticeBox/Icon").gameObject;
        }

        _currTime = 0;

    }

    public override void Close()
    {
        
    }

    void UpdateMainMenuButton(bool isHome = false)
    {
    }

    public override void SetWindowActive(bool _active)
    {
        // State is reset before the object is activated, so the window never appears with a stale
        // open state.
        SetInitWindowState(_active);

        gameObject.SetActive(_active);
    }

    void SetInitWindowState(bool value)
    {
        // Every call starts closed. In landscape, when showing, each tween is set forward and
        // rewound to its start pose. The navigator is refreshed only when showing. In portrait on
        // the home screen the bar is forced visible.
        _isMenuObjOpen = false;
        if (RotationManager.Instance.isLandscape)
        {
            if (value == true)
            {
                for (int i = 0; i < _listTweener.Count; i++)
                {
                    _listTweener[i].Play(true);
                    _listTweener[i].ResetToBeginning();
                }
            }

            SetButtonMenuImageState();
            if (value == true)
                UpdateNavigatorIcon();
        }
        else
        {
            if (WindowManager.instance.IsHome())
            {
                _menuObj.SetActive(true);
            }
        }
    }

    public void SetBlindObjActive(bool value)
    {
        // The home screen never shows the blind, whatever value is passed.
        if (WindowManager.instance.IsHome())
        {
            _blindObj.SetActive(false);
        }
        else
        {
            _blindObj.SetActive(value);
        }
    }

    public void OnHome()
    {
        // Off the home screen this navigates home. On the home screen in landscape it only
        // collapses the menu.
        if (!WindowManager.instance.IsHome())
        {
            WindowManager.instance.GotoHome();
        }
        else
        {
            if (RotationManager.Instance.isLandscape)
            {
                SetInitWindowState(false);
            }
        }
    }

    public void OnCharacterMenu()
    {
        // When the character window is already the current main window, it is re-shown (only if
        // HideUtilWindows returns true) instead of being pushed again.
        if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_CHARACTER_MENU)
        {
            if (WindowManager.instance.GetCurrentMainWindow().HideUtilWindows(true, true) == true)
                WindowManager.instance.GetCurrentMainWindow().SetWindowActive(true);
        }
        else
        {
            WindowManager.instance.PushWindow<WindowCharacterMenu>();
        }
        SetMenuOnOff(false);
    }

    public void OnItemMenu()
    {
        if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_MENU)
        {
            if (WindowManager.instance.GetCurrentMainWindow().HideUtilWindows(true, true) == true)
                WindowManager.instance.GetCurrentMainWindow().SetWindowActive(true);
        }
        else
        {
            WindowManager.instance.PushWindow<WindowItemMenu>();
        }

        SetMenuOnOff(false);
    }

    public void OnShopMenu()
    {
        WindowManager.instance.PushWindow<WindowShopMenu>();
        SetMenuOnOff(false);
    }

    public void OnGachaMenu()
    {
        WindowGachaShop shopMenu = WindowManager.instance.PushWindow<WindowGachaShop>();
        shopMenu.Init(null);
        SetMenuOnOff(false);
    }

    public void OnSkillMenu()
    {
        WindowManager.instance.GetWindow<WindowSkill>();
         SetMenuOnOff(false);
    }

    public void OnFriendMenu()
    {
        WindowManager.instance.PushWindow<WindowFriend>();
        SetMenuOnOff(false);
    }

    public void OnGuildMenu()
    {
        // Unless the guild lobby is already current, guild data is requested first, and
        // OnRecvGetMyGuild decides what opens.
        if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_GUILD_LOBBY)
        {
            if (WindowManager.instance.GetCurrentMainWindow().HideUtilWindows(true, true) == true)
                WindowManager.instance.GetCurrentMainWindow().SetWindowActive(true);
        }
        else
        {
            MetaNetworkManager.SendGetMyGuild( OnRecvGetMyGuild ) ;
        }

        SetMenuOnOff(false);
    }

    void OnRecvGetMyGuild(object req, ApiClient client)
    {
        // Clears the loading indicator and hands the reply to the guild manager. A member fetches
        // the guild shop list once (while the cached list is null) before joining the guild chat
        // room; a non-member gets the lobby window.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        GameManager.instance.guild.OnRecvGetMyGuild(req, client);

        if ( GameManager.instance.guild.isInGuild == true)
        {
            if (GameManager.instance.playerData.guildShopList == null)
            {
                MetaNetworkManager.SendGetGuildShopList(OnRecvGetGuildShopList,GameManager.instance.guild.guildInfo.guildGUID);
            }
            else
            {
                ChatManager.instance.SendGuildRoomJoin();
            }
        }
        else
        {
            WindowManager.instance.PushWindow<WindowGuildLobby>();
        }

        SetMenuOnOff(false);
    }

    // 처음에 길드의 상점 정보를 셋팅한다.
    public void OnRecvGetGuildShopList(object req, ApiClient client)
    {
        // The shop list is cached only on success, but the guild room join is sent either way.
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktGetGuildShopList Pkt = (PktGetGuildShopList)req;
        if (Pkt.response.success)
        {
            GameManager.instance.playerData.guildShopList = Pkt.response;
        }

        ChatManager.instance.SendGuildRoomJoin();
    }

    private void OnDestroy()
    {
        // Matches the subscription in Start, so the destroyed object is not called on later
        // rotations.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void SetButtonMenuImageState()
    {
        // The Open icon shows while closed and the Close icon while open. The blind follows the
        // open state, subject to the home-screen rule.
        if (_isMenuObjOpen)
        {
            _openObj.SetActive(false);
            _closeObj.SetActive(true);
        }
        else
        {
            _openObj.SetActive(true);
            _closeObj.SetActive(false);
        }

        SetBlindObjActive( _isMenuObjOpen );
    }

    public void OnBtnMenuOnOff()
    {
        // While a tutorial widget is active, the toggle works only if the last blocking target is
        // "HOME_BUTTON".
        if (GameManager.instance.IsTutorialWidgetActive() && GameManager.instance.GetLastBlockingTargetName() != "HOME_BUTTON" )
            return;

        SetMenuOnOff(!_isMenuObjOpen);
    }

    public void SetMenuOnOff(bool openState)
    {
        // Portrait ignores this because the bar is always shown there.
        if (!RotationManager.Instance.isLandscape) 
            return;

        _isMenuObjOpen = openState;

        SetButtonMenuImageState();

        // Set directly after SetButtonMenuImageState, so this overrides that call's home-screen
        // rule, and the blind shows while open even at home.
        _blindObj.SetActive(openState);

        for (int i = 0; i < _listTweener.Count; ++i)
        {
            UITweener tweener = _listTweener[i];

            // When opening, a tweener whose object is inactive is rewound before activation so it
            // plays from its start. All other tweeners just run forward when opening or backward
            // when closing.
            if (_isMenuObjOpen == true && tweener.gameObject.activeSelf == false)
            {
                tweener.Play(true);
                tweener.ResetToBeginning();
                tweener.gameObject.SetActive(true);
            }
            else
            {
                tweener.Play(_isMenuObjOpen);
            }
        }

        // Opening reactivates the menu and deco box. Closing leaves them active until
        // OnTweenFinish hides them.
        if (_isMenuObjOpen == true && _menuObj.activeSelf == false)
        {
            _menuObj.SetActive(true);
            _decoBoxObj.SetActive(true);
        }

        PlayBtnSound();
        UpdateNavigatorIcon();
    }

    public void OnTweenFinish()
    {
        // Fires for each tweener. Only in landscape while closed, the first finish with the menu
        // still active hides the menu and deco box. Finishes during opening do nothing because the
        // state is open.
        if (RotationManager.Instance.isLandscape)
        {
            if (_isMenuObjOpen == false)
            {
                if (_menuObj.activeSelf == true)
                {
                    _menuObj.SetActive(false);
                    _decoBoxObj.SetActive(false);
                }
            }
        }
    }

    public void UpdateNavigatorIcon()
    {
        // Closed: the menu button carries the mark and the entry marks are hidden. Open: the mark
        // moves off the menu button onto the character, gacha and friend entries.
        if (!_isMenuObjOpen)
        {
            NavigatorManager.Instance.UpdateNavigatorObj((NavigatorManager.NAVIGATOR_TYPE)77335, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
                _buttonMenu.gameObject);
            NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MSG, _buttonCharacterObj, false);
            NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonCharacterObj, false);
            NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonGacharObj, false);
            NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonFriendObj, false);
        }
        else
        {
            NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonMenu.gameObject, false);
            NavigatorManager.Instance.UpdateNavigatorObj((NavigatorManager.NAVIGATOR_TYPE)69127, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonCharacterObj);
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.FREE_GACHAR, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonGacharObj);
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.FRIEND_REQUEST, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonFriendObj);
        }
    }

    void UpdateGuildNavigatorIcon()
    {
        // At 60 fps about 60 frames pass before a check. The counter then resets to 0 and drops
        // any remainder.
        _currTime += Time.deltaTime;
        if (_currTime < 1)
            return;

        _currTime = 0;

        if (!_isMenuObjOpen)
        {
            // While closed, the guild check skips its update whenever the menu button's notice
            // icon is already showing.
            if(_buttonMenuNaviIcon.activeSelf)
            return;

            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.GUILD_OPENBOX, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonMenu.gameObject);
        }
        else
        {
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.GUILD_OPENBOX, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _buttonGuildObj);
        }
    }

    public void PlayBtnSound()
    {
        if (!_isMenuObjOpen)
        {
            SoundManager.instance.PlayUISound("UI_MenuClose");
        }
        else
        {
            SoundManager.instance.PlayUISound("UI_MenuOpen");
        }
    }

    // 화면 회전시 UI 변경되는 값들 세팅하기
    public void OnOrientationChanged()
    {
        // Landscape collapses the menu and places objects with screen-ratio positions. The UIGrid
        // is disabled so it does not fight the TweenPositions, and each child is snapped to its
        // tween's from position.
        if (RotationManager.Instance.isLandscape)
        {
            _isMenuObjOpen = false;
            _buttonMenu.gameObject.SetActive(true);
            _menuObj.gameObject.SetActive(false);
            _decoObj.SetActive(false);

            _buttonMenu.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(578, -304);
            _menuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(438, -283);
            _decoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(607, -319);

            _menuObj.GetComponent<UIGrid>().enabled = false;
            for (int i = 0; i < _menuObj.transform.childCount; i++)
            {
                TweenPosition tp = _menuObj.transform.GetChild(i).GetComponent<TweenPosition>();
                if (tp != null)
                {
                    tp.enabled = true;
                    tp.gameObject.transform.localPosition = tp.from;
                }
            }

            _menuPortraitBackGroundObj.SetActive(false);
        }
        else
        {
            // Portrait shows the bar open as a grid with 120-wide cells. Tweeners are disabled so
            // they cannot move children off the grid.
            _isMenuObjOpen = true;
            _menuObj.SetActive(true);
            
            _buttonMenu.gameObject.SetActive(false);
            _decoObj.SetActive(false);
            _blindObj.SetActive(false);

            _menuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -580);

            _menuObj.GetComponent<UIGrid>().enabled = true;
            _menuObj.GetComponent<UIGrid>().cellWidth = 120;
            _menuObj.GetComponent<UIGrid>().Reposition();

            for (int i = 0; i < _menuObj.transform.childCount; i++)
            {
                UITweener ut = _menuObj.transform.GetChild(i).GetComponent<UITweener>();
                if (ut != null)
                {
                    ut.enabled = false;
                }
            }

            _menuPortraitBackGroundObj.SetActive(true);
            _menuPortraitBackGroundObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -583);
        }
        UpdateNavigatorIcon();

        // During a tutorial the menu check is deferred 0.1 s. CancelInvoke first keeps rapid
        // rotations to a single pending check.
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            CancelInvoke("CheckTutorialMenuOnOff");
            Invoke("CheckTutorialMenuOnOff", 0.1f);
        }
    }

    private void CheckTutorialMenuOnOff()
    {
        GLog.Debug.Log("CheckTutorialMenuOnOff");
        // If blocking is active in landscape and the target name starts with "MENU_BUTTON_"
        // (IndexOf 0 means a prefix match), the menu is opened so the targeted entry is reachable.
        if (BlockingUIObject.Instance.IsBlockingActive() && RotationManager.Instance.isLandscape)
        {
            string tgtName = GameManager.instance.GetLastBlockingTargetName();
            GLog.Debug.Log("last blocking name : " + tgtName);

            if (!string.IsNullOrEmpty(tgtName))
            {
                if (tgtName.IndexOf("MENU_BUTTON_") == 0)
                {
                    GLog.Debug.Log("SetMenuOnOff : true");
                    SetMenuOnOff(true);
                }
            }

        }
    }


    /// <summary>
    /// A tap on the guild lock shows the toast for the guild's open condition instead of opening
    /// the guild.
    /// </summary>
    public void OnGuildLockClick()
    {
        StaticFunction.OpenContentsToastMessage(OpenContentID.GUILD);
    }
}
