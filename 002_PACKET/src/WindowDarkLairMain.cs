/*
 * Shows the dark lair entries from DarkLairTable as grid items, each with an open button and a
 * clear-reward button bound to that entry's ID. Entering the window builds or reuses the items and
 * then refreshes the ticket labels, the reset and open buttons and the clear buttons from
 * QuestManager.instance.processDarkLairInfo; resuming only refreshes them. Open, reset and
 * clear-reward each send a request, and their response handlers update player data, the list items
 * and the buttons. Orientation events re-lay out the window, and the static helpers keep a
 * PlayerPrefs server-time stamp so a ticket-recharge toast appears at most once per calendar day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 다크라이어 대기실 (다크라이어 스테이지 선택 루트)
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowDarkLairMain)]
public class WindowDarkLairMain : BaseMainWindow
{
    /// <summary>
    /// Parent of all list items; InitWindowDarkLair sets its pivot and position from the item
    /// count.
    /// </summary>
    private UIGrid m_grid;
    private UILabel m_TicketCountLabel;
    private UILabel m_TicketTimerLabel;
    private UIButton m_ResetButton;

    //다크라이어 아이템 리스트
    private List<WindowDarkLairListItem> m_darkLairItemList = new List<WindowDarkLairListItem>();

    //이미지등등..
    private GameObject _titleBoxObj;
    private GameObject _ticketBoxObj;
    private GameObject _windowObj;
    private UITexture _backGroundTexture;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_DARK_LAIR;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHALLENGE;
    }

    /// <summary>
    /// Each lookup runs only while its field is null and resolves a child by a fixed path, so
    /// renaming a child in the prefab makes the GetComponent or gameObject access throw. Awake runs
    /// before OnEnable, which depends on these fields through OnOrientationChanged.
    /// </summary>
    private void Awake()
    {
        if (m_grid == null) m_grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
        if (_titleBoxObj == null) _titleBoxObj = transform.Find("TitleBox").gameObject;
        if (_ticketBoxObj == null) _ticketBoxObj = transform.Find("TicketBox").gameObject;
        if (_backGroundTexture == null) _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        if (_windowObj == null) _windowObj = transform.Find("Window").gameObject;


        if (m_ResetButton == null)
        {
            m_ResetButton = transform.Find("ButtonReset").GetComponent<UIButton>();
            // EventDelegate.Set replaces the click list, and this runs only when the button is
            // first resolved, so the handler is bound once.
            EventDelegate.Set(m_ResetButton.onClick, new EventDelegate(OnClickResetButton));
        }

        if (m_TicketCountLabel == null) m_TicketCountLabel = transform.Find("TicketBox/Count").GetComponent<UILabel>();
        if (m_TicketTimerLabel == null) m_TicketTimerLabel = transform.Find("TicketBox/Timer").GetComponent<UILabel>();
    }
    /// <summary>
    /// Subscribes and then applies the current orientation at once, so the layout is correct before
    /// any change event arrives; OnDisable removes the handler so a hidden window is not re-laid
    /// out.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
    /// <summary>
    /// Entry does the full build; resume, below, only refreshes state on the items that already
    /// exist.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindowDarkLair();
        CheckNoticeOpenDarkLair();
    }

    /// <summary>
    /// Re-reads ticket, open and clear state, which the pushed mission window may have changed,
    /// without rebuilding items.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        RefreshTicketState();
        RefreshButtonState();
        RefreshDarkLairClearState();

        CheckNoticeOpenDarkLair();
    }

    public override void OnPauseWindow()
    {


    }

    public override void OnExitWindow()
    {

    }
    public override void OnClickBackButton()
    {
        // A true result from TryToPopWindow ends the back press; otherwise the player is sent
        // home.
        if (TryToPopWindow())
            return;

        WindowManager.instance.GotoHome();
    }

    public void InitWindowDarkLair()
    {
        
        // Safe to call more than once: GetListItem reuses an item whose ID matches, so entries are
        // rebound instead of duplicated. A missing table leaves the count at zero.
        var table = TableManager.instance.GetTable<DarkLairTable>();
        int listCount = 0;
        if (table != null)
        {
            var enumerator = table.GetDarkLairSettingEnumerator();
            while (enumerator.MoveNext())
            {
                var darkLairData = enumerator.Current.Value;
                var listItem = GetListItem(darkLairData.m_DarkLairID);

                // Data is set before the buttons are wired; the open button is given a ticket cost
                // of 1, the same amount OnClickOpenButton checks for.
                listItem.SetData(darkLairData);

                //시작버튼과 클리어버튼의 이벤트를 할당해준다.
                InitOpenButton(darkLairData.m_DarkLairID, listItem.openButton, 1);
                InitClearButten(darkLairData.m_DarkLairID, listItem.allClearButton);

                listCount++;
            }
        }
        // Fewer than three items are centred at the origin; three or more are anchored top-left at
        // x = -440. For example, 2 items give the Center pivot and (0,0,0), while 4 items give
        // TopLeft and (-440,0,0).
        if (listCount < 3)
        {
            m_grid.pivot = UIWidget.Pivot.Center;
            m_grid.transform.localPosition = Vector3.zero;
        }
        else
        {
            m_grid.pivot = UIWidget.Pivot.TopLeft;
            m_grid.transform.localPosition = new Vector3(-440, 0, 0);
        }
        // Reposition runs after the pivot change so the children are laid out with the new pivot.
        m_grid.Reposition();

        RefreshTicketState();
        RefreshButtonState();
        RefreshDarkLairClearState();

        //다크라이어 다운로드
        if (GameManager.IsUsingBundle() && !GameManager.instance.IsTutorialWidgetActive(false))
        {
            // Runs only in bundle builds when no tutorial widget is active. The GetComponent check
            // keeps re-entry from adding a second downloader, and InitEtcDownloader runs only on
            // the newly added one.
            ChapterDownloader chapterDownloader = base.gameObject.GetComponent<ChapterDownloader>();
            if (chapterDownloader == null)
            {
                chapterDownloader = base.gameObject.AddComponent<ChapterDownloader>();
                chapterDownloader.InitEtcDownloader(ChapterDownloader.BundleDownloadType.DarkLair);
            }
        }
    }

    /// <summary>
    /// Linear search by lair ID. On a miss, it instantiates the list prefab under the grid, adds
    /// WindowDarkLairListItem if the prefab lacks it, and appends the item to m_darkLairItemList.
    /// It returns null only when the prefab does not load.
    /// </summary>
    private WindowDarkLairListItem GetListItem(int darkLairID)
    {
        WindowDarkLairListItem resultListItem = null;

        for (int i = 0; i < m_darkLairItemList.Count; i++)
        {
            if (m_darkLairItemList[i].GetDarkLairData().m_DarkLairID != darkLairID)
                continue;

            resultListItem = m_darkLairItemList[i];
            break;
        }

        if (resultListItem == null)
        {
            GameObject itemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/DarkLairListItem");
            if (itemPrefab)
            {
                GameObject newItem = NGUITools.AddChild(m_grid.gameObject, itemPrefab);
                resultListItem = newItem.GetComponent<WindowDarkLairListItem>();
                if (resultListItem == null)
                    resultListItem = newItem.AddComponent<WindowDarkLairListItem>();

                m_darkLairItemList.Add(resultListItem);
            }
        }

        return resultListItem;
    }

    /// <summary>
    /// The count is shown against a fixed maximum of 1, for example "0 / 1". Only the Hour of
    /// darkLairTickGegenTime goes into the localized reset-time text.
    /// </summary>
    void RefreshTicketState()
    {
        int count = GameManager.instance.playerData.darkLairTickCount;
        m_TicketCountLabel.SetText("{0} / 1", count);
        DateTime gegenTime = GameManager.instance.playerData.darkLairTickGegenTime;
        m_TicketTimerLabel.SetTextByLocalizedString("GameUI_WindowDarkLair_ResetTime", gegenTime.Hour);

     
    }

    /// <summary>
    /// With an opened lair, the reset button is enabled and white, the opened lair's item gets
    /// (true, true) and every other item gets (false, false). Otherwise the reset button is
    /// disabled and grey, and every item gets (false, true).
    /// </summary>
    private void RefreshButtonState()
    {
        if (QuestManager.instance.processDarkLairInfo != null &&
            QuestManager.instance.processDarkLairInfo.IsOpened())
        {
            int darkLairID = QuestManager.instance.processDarkLairInfo.m_OpenDarkLairID;

            m_ResetButton.defaultColor = Color.white;
            m_ResetButton.isEnabled = true;
            m_ResetButton.UpdateColor(true);
            
            // The label and the "icon" child are tinted by hand in both branches so they follow
            // the button's enabled state.
            m_ResetButton.GetComponentInChildren<UILabel>().color = Color.white;
            m_ResetButton.transform.Find("icon").GetComponent<UISprite>().color = Color.white;

            for (int i = 0; i < m_darkLairItemList.Count; i++)
            {
                if (m_darkLairItemList[i].GetDarkLairData().m_DarkLairID == darkLairID)
                {
                    m_darkLairItemList[i].SetOpenButtonState(true, true);
                }
                else
                {
                    m_darkLairItemList[i].SetOpenButtonState(false, false);
                }
            }
        }
        else
        {
            m_ResetButton.isEnabled = false;
            m_ResetButton.GetComponentInChildren<UILabel>().color = Color.gray;
            m_ResetButton.transform.Find("icon").GetComponent<UISprite>().color = Color.gray;
            m_ResetButton.UpdateColor(true); 

            for (int i = 0; i < m_darkLairItemList.Count; i++)
            {
                m_darkLairItemList[i].SetOpenButtonState(false, true);
            }
        }
    }

    /// <summary>
    /// A clear button is enabled only for the item whose ID equals m_OpenDarkLairID, and only while
    /// the process info reports IsClear. Null info or an uncleared lair disables every clear
    /// button.
    /// </summary>
    private void RefreshDarkLairClearState()
    {
        if (QuestManager.instance.processDarkLairInfo != null)
        {
            if (QuestManager.instance.processDarkLairInfo.IsClear() == true)
            {
                int darkLairID = QuestManager.instance.processDarkLairInfo.m_OpenDarkLairID;

                for (int i = 0; i < m_darkLairItemList.Count; i++)
                {
                    if (m_darkLairItemList[i].GetDarkLairData().m_DarkLairID == darkLairID)
                    {
                        m_darkLairItemList[i].SetClearButtonEnable(true);
                    }
                    else
                    {
                        m_darkLairItemList[i].SetClearButtonEnable(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_darkLairItemList.Count; i++)
                {
                    m_darkLairItemList[i].SetClearButtonEnable(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_darkLairItemList.Count; i++)
            {
                m_darkLairItemList[i].SetClearButtonEnable(false);
            }
        }
    }

    /// <summary>
    /// Set leaves one delegate in onClick, bound by method name, so onClick[0] is that delegate.
    /// Its first parameter is then replaced with the lair ID, which NGUI passes into
    /// OnClickOpenButton(int). Renaming the handler without changing the string breaks the binding.
    /// </summary>
    private void InitOpenButton(int darkLairID, UIButton button, int countTicketToOpen)
    {
        EventDelegate.Set(button.onClick, new EventDelegate(this, "OnClickOpenButton"));
        EventDelegate.Parameter param = new EventDelegate.Parameter((int)darkLairID);
        button.onClick[0].parameters[0] = param;

        // Needs a "closed/Count" child under the button; a cost of 1 renders as "x 1".
        var openCountLabel = button.transform.Find("closed/Count").GetComponent<UILabel>();        
        openCountLabel.text = string.Format("x {0}", countTicketToOpen.ToString());

    }

    /// <summary>
    /// Same name-bound, single-parameter pattern as InitOpenButton, targeting OnClickClearButton.
    /// </summary>
    private void InitClearButten(int darkLairID, UIButton button)
    {
        EventDelegate.Set(button.onClick, new EventDelegate(this, "OnClickClearButton"));
        EventDelegate.Parameter param = new EventDelegate.Parameter((int)darkLairID);
        button.onClick[0].parameters[0] = param;
    }

    /// <summary>
    /// Checks run in this order. If any lair is already opened, the click goes straight to the
    /// mission window whatever ID was clicked. Next, fewer than 1 ticket shows a toast. Only then
    /// is a confirm popup shown, and its Yes sends the open request for the clicked ID.
    /// </summary>
    private void OnClickOpenButton(int darkLairID)
    {
        if (QuestManager.instance.processDarkLairInfo != null &&
            QuestManager.instance.processDarkLairInfo.IsOpened() == true)
        {
            GotoDarkLairStage();
            return;
        }
        if (GameManager.instance.playerData.darkLairTickCount < 1)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughDarkLairTicket"));
            return;
        }

        PopupManager.instance.ShowTwobuttonPopup(
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_DarkLairOpen"),
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
            () =>
            {
                MetaNetworkManager.SendDarkLairOpen(darkLairID, OnRecvDarkLairOpen);
            },
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No")
        );
    }
    //리셋 버튼
    private void OnClickResetButton()
    {
        // The reset popup is offered only while a lair is opened; any other click does nothing.
        if (QuestManager.instance.processDarkLairInfo != null &&
            QuestManager.instance.processDarkLairInfo.IsOpened() == true)
        {
            PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_DarkLairReset"),
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                () =>
                {
                    MetaNetworkManager.SendDarkLairReset(OnRecvDarkLairReset);
                },
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No")
            );
        }
    }
    /// <summary>
    /// Keeps the clicked ID across the asynchronous reward request so the response can mark the
    /// matching item. A second click before the response overwrites it.
    /// </summary>
    private int m_darkLairClearID = 0;
    private  void OnClickClearButton(int darkLairID)
    {
        if (QuestManager.instance.processDarkLairInfo != null &&
            QuestManager.instance.processDarkLairInfo.IsClear() == true)
        {
            m_darkLairClearID = darkLairID;
            MetaNetworkManager.SendDarkLairReceiveClearReward(darkLairID, OnRecvDarkLairReceiveClearReward);
        }
    }
    // 던전 클리어 보상 받기
    private  void OnRecvDarkLairReceiveClearReward(object req, ApiClient client)
    {
        // Clears the loading indicator tied to req before reading the packet; a req of another
        // type stops here with nothing applied.
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var pktDarkLairReceiveClearReward = req as PktDarkLairReceiveClearReward; 
   

        if (pktDarkLairReceiveClearReward != null)
        {
            var response = pktDarkLairReceiveClearReward.response; 

            PlayerData playerData = GameManager.instance.playerData;
            int getValue;

            // The server sends new totals, and each positive total is turned into a gain before
            // the reward window sees it. For example, local gold 1000 and response 1500 give
            // getValue 500: player gold becomes 1500 and response.Gold is rewritten to 500. A zero
            // or negative total is skipped and left unchanged.
            if (0 < response.Gold)
            {
                getValue = (int)(response.Gold - playerData.gold);
                playerData.UpdateGold(response.Gold);
                response.Gold = getValue;
            }

            if (0 < response.Cash)
            {
                getValue = (int)(response.Cash - playerData.cash);
                playerData.UpdatePayCash(response.Cash);
                response.Cash = getValue;
            }

            if (0 < response.Free_cash)
            {
                getValue = (int)(response.Free_cash - playerData.freeCash);
                playerData.UpdateFreeCash(response.Free_cash);
                response.Free_cash = getValue;
            }

            // Adventure points are applied as a total and are not converted to a gain.
            if (0 < response.AdventurePoint)
            {
                playerData.UpdateAdventurePoint(response.AdventurePoint);
            }

            // An item's gain is its response count minus the count held before AddEtcItemData; an
            // item not yet held counts in full. For example, 3 held and 5 returned shows 2. The
            // held count must be read before adding, or the difference would be taken against the
            // updated data.
            int getCount = 0;
            if (0 < response.ItemData.Count)
            {
                for (int i = 0; i < response.ItemData.Count; i++)
                {
                    ItemData itemData = GameManager.instance.playerData.GetEtcItemData(response.ItemData[i].ItemID);
                    
                    if (itemData == null)
                    {
                        getCount = response.ItemData[i].ItemCount;
                    }
                    else
                    {
                        getCount = response.ItemData[i].ItemCount - itemData.itemCount;
                    }
                    GameManager.instance.playerData.AddEtcItemData(new ItemData(response.ItemData[i]));
                    NavigatorManager.Instance.AddNewEtcItem(response.ItemData[i].ItemID);
                    response.ItemData[i].ItemCount = getCount;
                }
            }

            // Equipment is looked up by _equipmentId but flagged as new by guid; the count delta
            // follows the same pattern as items.
            if (0 < response.EquipmentData.Count)
            {
                for (int i = 0; i < response.EquipmentData.Count; i++)
                {
                    EquipData equipData = GameManager.instance.playerData.GetEquipData(response.EquipmentData[i]._equipmentId);
                    if (equipData == null)
                    {
                        getCount = response.EquipmentData[i].count;
                    }
                    else
                    {
                        getCount = response.EquipmentData[i].count - equipData.count;
                    }
                    GameManager.instance.playerData.AddEquipData(response.EquipmentData[i]);
                    NavigatorManager.Instance.AddNewEquipItem(response.EquipmentData[i].guid);
                    response.EquipmentData[i].count = getCount;
                }
            }

            // Avatars follow the same pattern: lookup by _avatarID, new flag by guid.
            if (0 < response.AvatarData.Count)
            {
                for (int i = 0; i < response.AvatarData.Count; i++)
                {
                    AvatarData avatarData = GameManager.instance.playerData.GetAvatarData(response.AvatarData[i]._avatarID);
                    if (avatarData == null)
                    {
                        getCount = response.AvatarData[i].count;
                    }
                    else
                    {
                        getCount = response.AvatarData[i].count - avatarData.count;
                    }
                    GameManager.instance.playerData.AddAvatarData(response.AvatarData[i]);
                    NavigatorManager.Instance.AddNewAvatarItem(response.AvatarData[i].guid);
                    response.AvatarData[i].count = getCount;
                }
            }

            // The HUD refreshes after all totals are applied, and the reward window receives the
            // rewritten response, so it shows gains, not totals.
            VillageHud.instance.UpdateAccountInfo();

            WindowReward window_reward = WindowManager.instance.GetWindow<WindowReward>();
            
            window_reward.SetDarkLairClearReward(response);
            
            window_reward.SetWindowActive(true);

            // Marks only the first item whose ID matches the stored clear ID.
            for (int i = 0; i < m_darkLairItemList.Count; i++)
            {
                if (m_darkLairItemList[i].GetDarkLairData().m_DarkLairID != m_darkLairClearID)
                    continue;

                m_darkLairItemList[i].SetAllClearRewardRecv();
                break;
            }
        }
    }
    //다크라이어 리셋에 대한 응답함수
    private  void OnRecvDarkLairReset(object req, ApiClient client)
    {
        // Every table entry is reset and pushed back into its list item before the local lair is
        // closed. CloseDarkLair runs before the refreshes so the buttons show the closed state.
        // The request is sent only from the reset popup, which appears only when
        // processDarkLairInfo is non-null.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        var table = TableManager.instance.GetTable<DarkLairTable>();

        if (table != null)
        {
            var enumerator = table.GetDarkLairSettingEnumerator();
            while (enumerator.MoveNext())
            {
                var darkLairData = enumerator.Current.Value;
                darkLairData.OnResetDarkLair();
                var listItem = GetListItem(darkLairData.m_DarkLairID);
                listItem.SetData(darkLairData);
            }
        }


        QuestManager.instance.processDarkLairInfo.CloseDarkLair();

        RefreshButtonState();
        RefreshTicketState();
        RefreshDarkLairClearState();
    }

    //스테이지 선택으로 ㄱㄱ
    private void GotoDarkLairStage()
    {
        // Pushes the mission window on top; OnResumeWindow refreshes this window afterwards.
        WindowManager.instance.PushWindow<WindowDarkLairMission>();
    }

    //다크라이어 오픈처리
    private  void OnRecvDarkLairOpen(object req, ApiClient client)
    {
        // Takes the first DarkLairQuest entry with a non-null Opened, records it as the processing
        // lair in QuestManager, reloads tickets if the response carries them, and pushes the
        // mission window. The break keeps a second opened entry from pushing another window. With
        // no opened entry, nothing changes.
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        var pktDarkLairOpen = req as PktDarkLairOpen;

        if (pktDarkLairOpen != null)
        {
            var opened = pktDarkLairOpen.response;

            for (int i = 0; i < opened.DarkLairQuest.Count; ++i)
            {
                if (opened.DarkLairQuest[i].Opened != null)
                {
                    int darkLairID = opened.DarkLairQuest[i].DarkLairID;

                    QuestManager.instance.SetProcessDarkLair(darkLairID, true, string.Empty);

                    if (opened.DarkLairTicket != null)
                    {
                        GameManager.instance.playerData.LoadDarkLairTicket(opened.DarkLairTicket);
                        RefreshTicketState();
                    }

                    GotoDarkLairStage();

                    break; 
                }
            }
        }
    }

    //가로,세로전환
    public void OnOrientationChanged()
    {
        // In landscape, the background fills the UI root and the portrait overlay is hidden. In
        // portrait, the background is fixed at 1280×720 and the overlay is shown at the root
        // width. Most positions go through CalcPosScreenRatio; the landscape ticket box and reset
        // button use fixed coordinates.
        if (RotationManager.Instance.isLandscape)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);


            _ticketBoxObj.transform.localPosition = new Vector3(0, 260);

            m_ResetButton.transform.localPosition = new Vector3(575, -170);
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);

            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 318);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -158);

            _ticketBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 460);

            // In portrait, the reset button follows the window: for example, a window at (0, -158)
            // puts it at (300, 155).
            m_ResetButton.transform.localPosition = new Vector3(_windowObj.transform.localPosition.x + 300, _windowObj.transform.localPosition.y + 313);
        }

        // Turning the window off and on makes Unity run OnDisable and OnEnable on its children
        // after the move.
        _windowObj.SetActive(false);
        _windowObj.SetActive(true);
    }

    /// <summary>
    /// Writes the server time as a UTC string with a trailing 'Z' only when no stamp exists, so a
    /// stamp already stored is never moved here.
    /// </summary>
    public static void InitFirstNoticeOpenDarkLair()
    {
        string time = PlayerPrefs.GetString("TimeNoticeDarkLair", string.Empty);
        if (string.IsNullOrEmpty(time) == true)
        {
            DateTime servertime = TimerManager.instance.GetServerTime();
            string dateString = servertime.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            UnityEngine.PlayerPrefs.SetString("TimeNoticeDarkLair", dateString);
        }
    }

    /// <summary>
    /// Does nothing when the stored stamp is on the same day of year as server time. When the day
    /// differs, it restamps, and it also shows the recharge toast if a lair is opened. A missing
    /// stamp is written without a toast. For example, a stamp on day 40 and a server time on day 41
    /// with an opened lair give one toast, and the stamp moves to day 41, so later checks that day
    /// stay silent.
    /// </summary>
    public static void CheckNoticeOpenDarkLair()
    {
        string time = PlayerPrefs.GetString("TimeNoticeDarkLair", string.Empty);

        bool openuieffect = false;
        bool settime = false;

        DateTime servertime = TimerManager.instance.GetServerTime();

        if (string.IsNullOrEmpty(time) == false)
        {
            DateTime targetdate;
            if (DateTime.TryParse(time, out targetdate) && targetdate.DayOfYear != servertime.DayOfYear)
            {
                if (QuestManager.instance.processDarkLairInfo != null &&
                    QuestManager.instance.processDarkLairInfo.IsOpened() == true)
                {
                    openuieffect = true;
                    settime = true;
                }
                else
                {
                    settime = true;
                }
            }
        }
        else
        {
            // 첫접속시에는 다크라이어 오픈에 대한 처리를 넘어가고 시간을 갱신한다.
            settime = true;
        }

        if (openuieffect == true)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_DarkLairTicketRecharge");
        }

        if (settime == true)
        {
            string dateString = servertime.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            UnityEngine.PlayerPrefs.SetString("TimeNoticeDarkLair", dateString);
        }
    }
}
