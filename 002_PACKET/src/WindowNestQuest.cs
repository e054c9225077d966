/*
 * Drives the nest quest window: it builds a scrollable list of the current nest chapter's unlocked
 * quests, and picking one swaps the list for a detail panel showing element, description, boss,
 * rewards, suggested power and ticket count. OnEnterWindow and OnResumeWindow rebuild the list
 * through SetQuest, and each list button calls OnSelectQuest with the quest's index in the
 * chapter's questList, which also makes that quest QuestManager's selected nest quest. Static
 * fields let other code pick the chapter and ask for the last selection to be reopened on the next
 * entry, unless the nest's schedule marks it unavailable, in which case the challenge window is
 * shown instead. Update polls ticket regeneration, and OnOrientationChanged lays the panels out
 * for landscape or portrait.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowNestQuest)]
public class WindowNestQuest : BaseMainWindow
{
    private UIGrid          _grid;
    private UIScrollView    _scrollView;

    private UITexture       _background;
    private UILabel         _enterLimit;
    private TweenPosition   _npcTweenPos;
    private UITexture       _npcTexture;
    private UILabel         _requireApLabel;

    private GameObject      _objQuestBox;
    private GameObject      _objQuestInfoBox;

    /// <summary>
    /// When true, OnResumeWindow reopens the quest stored in _lastQuestID; ResetUtilWindowOpenState
    /// clears it, and so does HideUtilWindows when called with saveState.
    /// </summary>
    private bool            _isActiveTeamSelect = false;
    /// <summary>
    /// Holds the value last passed to OnSelectQuest, as a string; that value is an index into the
    /// chapter's questList rather than a quest ID, and OnResumeWindow and OnClickCreateRoom reuse
    /// it.
    /// </summary>
    private string          _lastQuestID = string.Empty;

    
    private UIGrid          _rewardGrid;
    private UISprite        _elementIcon;
    private UILabel         _questInfoTitle;
    private UILabel         _questInfoDifficultyLabel;
    private UILabel         _totalAttackLabel;

    private UILabel         _questInfoDescription;
    private UILabel         _autoMatchingTimer;
    private RandomRewardTable _randomRewardTable;

    private UILabel _nestMonNameLabel;
    private UILabel _nestMonTypeLabel;

    private GameObject      _titleBoxObj;
    private GameObject      _questBoxObj;
    private GameObject      _btnBoardObj;
    /// <summary>
    /// Fetched from TableManager on first access and cached for later calls.
    /// </summary>
    public RandomRewardTable randomRewardTable
    {
        get
        {
            if(_randomRewardTable == null)
            {
                _randomRewardTable = TableManager.instance.GetTable<RandomRewardTable>();
            }

            return _randomRewardTable;
        }
    }

    /// <summary>
    /// 각각의 Window가 WindowID를 돌려주는 함수
    /// </summary>
    /// <returns></returns>
    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_NEST_QUEST;
    }

    /// <summary>
    /// 각각의 Window가 WindowGroup을 돌려주는 함수
    /// </summary>
    /// <returns></returns>
    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHALLENGE;
    }

    /// <summary>
    /// Defaults that Awake replaces with nest_ticket_charge and nest_charge_count from
    /// GeneralSetting; ChargeTicket compares against these values.
    /// </summary>
    private int NEST_TICKET_CHARGE_LIMIT = 3;
    private int NEST_TICKET_CHARGE_COST = 10;

    /// <summary>
    /// Chapter that SetQuest shows, set by other code before the window is entered; when no chapter
    /// matches it, the chapter of QuestManager's selected nest quest is used.
    /// </summary>
    public static int selectedChapterId = 0;
    /// <summary>
    /// One-shot request, consumed by the next OnEnterWindow, to check the nest schedule and then
    /// reopen _lastSelectedVal.
    /// </summary>
    static bool _bRestoreLast = false;
    /// <summary>
    /// Value handed to OnSelectQuest on restore; OnClickCreateRoom fills it with the current index
    /// string, and OnEnterWindow clears it after use.
    /// </summary>
    static object _lastSelectedVal = null;
    
    public static void SetLastSelectedVal(object objValue)
    {
        _lastSelectedVal = objValue;
    }

    public static void SetRestoreLast()
    {
        _bRestoreLast = true;
    }

    #region MonoBehaviour Functions
    /// <summary>
    /// Caches child components by hierarchy path, each only while its field is still null;
    /// transform.Find returns null for a missing path, so a renamed child makes the following
    /// member access throw.
    /// </summary>
    void Awake()
    {
        if(_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("TopTitleBox").gameObject;
        }

        if(_questBoxObj == null)
        {
            _questBoxObj = transform.Find("QuestBox").gameObject;
        }

        if(_btnBoardObj == null)
        {
            _btnBoardObj = transform.Find("QuestInfoBox/BtnBoard").gameObject;
        }

        if (_npcTweenPos == null)
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }

        if (_npcTexture == null)
        {
            _npcTexture = transform.Find("Npc/NPCIllust").GetComponent<UITexture>();
        }

        if (_scrollView == null)
        {
            _scrollView = transform.Find("QuestBox/QuestListBox/Scroll View").GetComponent<UIScrollView>();
        }

        if (_grid == null)
        {
            _grid = transform.Find("QuestBox/QuestListBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_background == null)
        {
            _background = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if (_objQuestBox == null)
        {
            _objQuestBox = transform.Find("QuestBox/QuestListBox").gameObject;
        }

        if (_objQuestInfoBox == null)
        {
            _objQuestInfoBox = transform.Find("QuestInfoBox").gameObject;
        }

        // These scroll callbacks are assigned rather than added, so they replace any handler
        // already set on the scroll view.
        _scrollView.onStoppedMoving = OnScroll;
        _scrollView.onDragStarted = OnDragStarted;

        if (_elementIcon == null)
        {
            _elementIcon = transform.Find("QuestInfoBox/TitleBox/ElementalIcon").GetComponent<UISprite>();
        }
        if (_questInfoTitle == null)
        {
            _questInfoTitle = transform.Find("QuestInfoBox/TitleBox/Title").GetComponent<UILabel>();
        }
        if (_questInfoDescription == null)
        {
            _questInfoDescription = transform.Find("QuestInfoBox/DescBox/Label").GetComponent<UILabel>();
        }

        if (_enterLimit == null)
        {
            // The ticket-count label is hidden when unlimited nest play is possible; this check
            // runs only on the lookup that first fills the field.
            _enterLimit = transform.Find("QuestInfoBox/ChallengeCount").GetComponent<UILabel>();

            //JP 무한도전
            if (StaticFunction.IsPossibleUnlimitedNestPlay() == true)
            {
               ( _enterLimit.gameObject ).SetActive(false);
            }
            else
            {
                ( _enterLimit.gameObject ).SetActive(true);
            }
        }

        if (_autoMatchingTimer == null)
        {
            _autoMatchingTimer = transform.Find("QuestInfoBox/ButtonMatching/TimerBox/Timer").GetComponent<UILabel>();
        }

        if (_rewardGrid == null)
        {
            _rewardGrid = transform.Find("QuestInfoBox/RewardBox/RewardInfo/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if(_requireApLabel == null)
        {
            _requireApLabel = transform.Find("QuestInfoBox/ButtonMakeRoom/requireAp/KeyCount").GetComponent<UILabel>();
        }

        if (_questInfoDifficultyLabel == null)
        {
            _questInfoDifficultyLabel = transform.Find("QuestInfoBox/DifficultyLevelBox/LabelDifficulty").GetComponent<UILabel>();
        }

        if(_totalAttackLabel == null)
        {
            _totalAttackLabel = transform.Find("QuestInfoBox/DifficultyLevelBox/AtkPointBox/AtkPoint").GetComponent<UILabel>();
        }

        if (_nestMonNameLabel == null)
        {
            _nestMonNameLabel = transform.Find("QuestInfoBox/MonNameBox/MonName").GetComponent<UILabel>();
        }
        if (_nestMonTypeLabel == null)
        {
            _nestMonTypeLabel = transform.Find("QuestInfoBox/MonTypeBox/MonType").GetComponent<UILabel>();
        }

        // Both values are read from GeneralSetting on each Awake, replacing the defaults of 3 and
        // 10.
        NEST_TICKET_CHARGE_LIMIT = TableManager.instance.GetTable<GeneralSetting>().nest_ticket_charge;
        NEST_TICKET_CHARGE_COST = TableManager.instance.GetTable<GeneralSetting>().nest_charge_count;
    }

    public override void Close()
    {

    }

    /// <summary>
    /// Subscribes and then applies the layout at once, so the panels match the current orientation
    /// even if it changed while the window was disabled.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Unsubscribing stops rotation events from repositioning the window while it is inactive.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Seconds since the last ticket regeneration check; Update resets it once it passes 10.
    /// </summary>
    float fCheckRegenElapse = 0f;

    void Update()
    {
        // About every 10 seconds, ticket regeneration is checked and, only while the detail panel
        // is visible, the label is refreshed with the current count and nest_ticket_max.
        if (fCheckRegenElapse > 10f)
        {
            fCheckRegenElapse = 0f;
            GameManager.instance.playerData.CheckNestTicketRegen();

            if (_objQuestInfoBox.gameObject.activeSelf)
            {
                _enterLimit.SetTextByLocalizedString("GameUI_WindowNestInfo_ChallengeCount", GameManager.instance.playerData.nestTicketCount, TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max);
            }
        }

        fCheckRegenElapse += Time.deltaTime;
    }


    #endregion

    #region Quest Functions

    /// <summary>
    /// Components of the items SetQuest builds, in questList order but without locked quests, so
    /// positions here need not match questList indexes.
    /// </summary>
    List<QuestListItem> _questItemList = new List<QuestListItem>();
    /// <summary>
    /// Clears and rebuilds the list for selectedChapterId, falling back to the chapter of
    /// QuestManager's selected nest quest; if neither exists it logs and returns, with the old
    /// items already deleted.
    /// </summary>
    void SetQuest()
    {
        _grid.DeleteAllChild();
        _questItemList.Clear();

        var chapterInfo = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(selectedChapterId);

        if (chapterInfo == null)
        {
            chapterInfo = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(QuestManager.instance.selectedNestInfo.chapterID);
            if (chapterInfo == null)
            {
                GLog.Debug.LogError("Nest ChapterData is Null [" + QuestManager.instance.selectedNestInfo.chapterID + "]");
                return;
            }
        }

        // Background and NPC art are loaded by the chapter's chapterDescID and chapterImageSprite.
        _background.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/BackGround/{0}", chapterInfo.chapterDescID));
        _npcTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/QuestChapterImg/{0}", chapterInfo.chapterImageSprite));

        for (int i = 0; i < chapterInfo.questList.Count; i++)
        {
            // Locked quests get no item, but i keeps counting, so each button's parameter stays
            // the quest's index in the full questList.
            if( chapterInfo.questList[i].questProcess == QuestProcess.LOCKED)
            {
                continue;
            }
            GameObject newObj = GameResource.LoadQuestListItem(_grid.gameObject, chapterInfo.questList[i], "UI/M4_UI/ScrollViewItem/NestQuestBox");
            // Items are named by position counted from the end, and the alphabetic grid sort
            // orders by name: three quests are named 3, 2 and 1, so the last quest appears at the
            // top.
            newObj.name = (chapterInfo.questList.Count - i).ToString();

            QuestListItem item = newObj.GetComponent<QuestListItem>();
            // A button with no handler gets one bound to OnSelectQuest; an existing first handler
            // is reused, and only its first parameter is overwritten with the index.
            if (item.button.onClick == null)
            {
                item.button.onClick = new List<EventDelegate>();
            }
            if (item.button.onClick.Count == 0)
            {
                item.button.onClick.Add(new EventDelegate(this, "OnSelectQuest"));
            }
            item.button.onClick[0].parameters[0].value = i;
            item.SetData(chapterInfo.questList[i]);

            // Description, suggested power with thousands separators and a difficulty-level
            // background sprite come from the nest quest row; without a row, the item is still
            // added and only an error is logged.
            NestQuestInfo nestInfo = TableManager.instance.GetTable<QuestTable>().GetNestQuestInfo(chapterInfo.questList[i].questID);

            if (nestInfo != null)
            {
                // Description 부분 설정 
                item.descriptionLabel.SetTextByLocalizedString(nestInfo.descriptionID);
                item.totalAttackLabel.SetText(string.Format("{0:N0}", chapterInfo.questList[i].suggestBattlePower));
                item.backgroundSprite.spriteName = string.Format("btn_difficultylevel{0}", nestInfo.difficultyLevel);
            }
            else
            {
                GLog.Debug.LogError(string.Format("ERROR NestQuestInfo Table. NestQuestInfo Is Null ! QuestID = {0}", chapterInfo.questList[i].questID));
            }
            _questItemList.Add(item);
        }
        // Sorting and repositioning come after the loop so the grid lays out every new item, then
        // the scroll view returns to its start.
        _grid.sorting = UIGrid.Sorting.Alphabetic;
        _grid.Reposition();
        _scrollView.ResetPosition();

        // After a successful build the list is shown and the detail panel hidden.
        _objQuestInfoBox.gameObject.SetActive(false);
        _objQuestBox.gameObject.SetActive(true);
    }


    /// <summary>
    /// val arrives as an int from a list button, or as a string from _lastQuestID or
    /// _lastSelectedVal; ToString followed by int.Parse accepts both.
    /// </summary>
    public void OnSelectQuest(object val)
    {
        _lastQuestID = val.ToString();
        // The list is swapped for the detail panel before the quest type is known, so for STORY
        // and other types the panel stays visible with whatever SetQuestInfoBox last wrote into
        // it.
        _objQuestBox.SetActive(false);
        _objQuestInfoBox.SetActive(true);

        int index = int.Parse(val.ToString());
        // The chapter is looked up by selectedChapterId, then by the same fallback chapter SetQuest
        // uses, so the index refers to the questList the list was built from.
        var chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(selectedChapterId);
        if (chapterData == null)
        {
            chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(QuestManager.instance.selectedNestInfo.chapterID);
        }
        // The matching row from the full nest quest list becomes QuestManager's selected nest
        // quest, which OnNestRoomList and the fallback in SetQuest read later.
        var info = TableManager.instance.GetTable<QuestTable>().nestQuestList.Find(x => x.questID == chapterData.questList[index].questID);
        QuestManager.instance.selectedNestInfo = info;

        switch (info.questType)
        {
            case QuestType.NORMAL:
            case QuestType.MIDDLEBOSS:
            case QuestType.BOSS:
            case QuestType.CHAPTERNEST:
                {
                    SetQuestInfoBox(info);
                }
                break;

            // STORY quests skip the detail panel and ask the server to start the quest directly.
            case QuestType.STORY:
                {
                    MetaNetworkManager.SendQuestStart(info.chapterID, info.questID);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Required AP of the quest last shown in the detail panel.
    /// </summary>
    int _requireAp = 0;

    /// <summary>
    /// Fills the detail panel for one quest by overwriting its labels in place; the reward grid is
    /// emptied first, so a quest without repeatRewardID shows no rewards.
    /// </summary>
    void SetQuestInfoBox(NestQuestInfo inInfo)
    {
        _requireAp = inInfo.requireAP;

        _rewardGrid.DeleteAllChild();
        var chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(inInfo.chapterID);
        
        // The sprite name uses the lowercased element type name, so an element value named X gives
        // icon_elemental_x.
        _elementIcon.spriteName = string.Format("icon_elemental_{0}", inInfo.elementalType.ToString().ToLower());
        _questInfoTitle.SetTextByLocalizedString(chapterData.chapterNameID);

        _questInfoDescription.SetTextByLocalizedString(inInfo.explainID);
        _enterLimit.SetTextByLocalizedString("GameUI_WindowNestInfo_ChallengeCount", GameManager.instance.playerData.nestTicketCount, TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max);
        _requireApLabel.text = string.Format("x {0}", inInfo.requireAP);
        // 몬스터 정보 설정 (레벨 1)
        MissionInfo missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(inInfo.missionID);

        // When there is no boss ID or no stat row, the monster name and type labels keep the text
        // an earlier quest left in them.
        string bossMonsterID = missionInfo.GetBossMonsterID(QuestCategory.NEST);
        if (bossMonsterID != null)
        {
            MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(bossMonsterID, 1);
            if (monsterStat != null)
            {
                _nestMonNameLabel.SetTextByLocalizedString(monsterStat.monsterNameStringId);
                _nestMonTypeLabel.SetTextByLocalizedString(monsterStat.monsterSpecies.ToString());
            }
        }

        if (!inInfo.repeatRewardID.IsNoneOrEmpty())
        {
            StaticFunction.SetRewardItem(_rewardGrid, inInfo, inInfo.difficultyLevel, 1);
        }

        // The difficulty label shows descriptionID, the same text the list item shows for this
        // quest.
        _questInfoDifficultyLabel.SetTextByLocalizedString(inInfo.descriptionID);
        _totalAttackLabel.SetText(string.Format("{0:N0}", inInfo.suggestBattlePower));

        // Repositioning after the rewards are added lays out the new reward items.
        _rewardGrid.Reposition();
    }

    #endregion

    /// <summary>
    /// Opens the waiting room only when StaticFunction.CheckInventoryRemain passes for one item of
    /// ItemType.All, then stores the current index so that a later restore through SetRestoreLast
    /// reopens this quest.
    /// </summary>
    public void OnClickCreateRoom()
    {
        if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1))
        {
            return;
        }
        
        PopupManager.instance.windowMergedWaitingRoom.ShowAsNormalNest();
        _lastSelectedVal = _lastQuestID;
    }

    public void OnClickMatching()
    {
    }

    public void OnNestRoomList()
    {
        // Opens the board for the quest chosen by the last OnSelectQuest.
        PopupManager.instance.windowNestBoard.Init(QuestManager.instance.selectedNestInfo.questID);
    }

    /// <summary>
    /// Passes when unlimited nest play is possible or at least one ticket remains; otherwise it
    /// shows a toast and returns false.
    /// </summary>
    bool CheckTicket()
    {
        if (StaticFunction.IsPossibleUnlimitedNestPlay() == false && GameManager.instance.playerData.nestTicketCount < 1)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_CannotMorePlayNest"));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does nothing once the player's nestCharge equals the limit. With less cash than the cost it
    /// offers a popup whose OK opens the diamond shop; otherwise it sends the charge request, which
    /// OnRecvChargeNestQuest answers.
    /// </summary>
    void ChargeTicket()
    {
        if (NEST_TICKET_CHARGE_LIMIT == GameManager.instance.playerData.nestCharge)
        {
            return;
        }

        if(GameManager.instance.playerData.cash < NEST_TICKET_CHARGE_COST)
        {
            PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"), TableManager.instance.GetStringData("GameUI_Common_Ok")
                                                     , OpenCashShop, TableManager.instance.GetStringData("GameUI_Common_Cancel"));
        }
        else
        {
            MetaNetworkManager.SendChargeNestQuest(OnRecvChargeNestQuest);
        }
    }

    /// <summary>
    /// Applies the server's ticket count and both cash balances, flags player data for update,
    /// refreshes the ticket label, then clears the loading indicator tied to this request.
    /// </summary>
    void OnRecvChargeNestQuest(object req, ApiClient client)
    {
        var _req = req as PktChargeNestQuest;

        GameManager.instance.playerData.LoadNestTicket(_req.response.NestTicket);
		GameManager.instance.playerData.UpdateFreeCash(_req.response.FreeCash);
		GameManager.instance.playerData.UpdatePayCash(_req.response.Cash);
        GameManager.instance.playerData.needToUpdate = true;
        _enterLimit.SetTextByLocalizedString("GameUI_WindowNestInfo_ChallengeCount", GameManager.instance.playerData.nestTicketCount, TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    void OpenCashShop()
    {
        WindowCashShop cashShopWindow = WindowManager.instance.GetWindow<WindowCashShop>();
        cashShopWindow.ShowDiaPopup();
    }

    /// <summary>
    /// Returns true only when it actually closed the detail panel, which lets the back button stop
    /// there.
    /// </summary>
    bool TurnOffQuestInfoBox()
    {
        if(_objQuestInfoBox.gameObject.activeSelf)
        {
            _objQuestInfoBox.gameObject.SetActive(false);
            _objQuestBox.gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Set when a drag starts and cleared when the scroll view stops; the drag start also snapshots
    /// the grid's children into _tempChildList.
    /// </summary>
    bool _dragging = false;
    List<Transform> _tempChildList = null;

    void OnScroll()
    {
        _dragging = false;
    }

    void OnDragStarted()
    {
        _dragging = true;

        _tempChildList = _grid.GetChildList();
    }

    /// <summary>
    /// Clears the select marker on each active list item, then marks the given one; inactive items
    /// keep whatever marker state they had.
    /// </summary>
    void SelectItem(QuestListItem item)
    {
        for (int i = 0; i < _questItemList.Count; i++)
        {
            if(_questItemList[i].gameObject.activeSelf == false)
            {
                continue;
            }

            _questItemList[i].selectObject.SetActive(false);
        }

        item.selectObject.SetActive(true);
    }

    #region WindowAction 
    /// <summary>
    /// Clears the team-select flag and the stored index, so a later OnResumeWindow does not reopen
    /// a quest.
    /// </summary>
    public override void ResetUtilWindowOpenState()
    {
        _isActiveTeamSelect = false;
        _lastQuestID = string.Empty;
    }

    /// <summary>
    /// Closes the inventory window and then the team window if active, returning true if either was
    /// hidden. With hideOnlyFirst it stops after the first one closed, so one back press closes one
    /// window; with saveState, closing the team window also clears _isActiveTeamSelect.
    /// </summary>
    public override bool HideUtilWindows(bool saveState = false , bool hideOnlyFirst = false)
    {
        bool beHide = false;

        if (IsActiveWindow<WindowEtcInventory>())
        {
            HideActiveWindow<WindowEtcInventory>();
            beHide = true;

            if(hideOnlyFirst)
            {
                return beHide;
            }
        }

        if (IsActiveWindow<WindowTeam>())
        {
            HideActiveWindow<WindowTeam>();
            beHide = true;

            if(saveState)
            {
                _isActiveTeamSelect = false;
            }

            if (hideOnlyFirst)
            {
                return beHide;
            }
        }

        return beHide;
    }

    /// <summary>
    /// Always rebuilds the list; only when SetRestoreLast was called beforehand does it check the
    /// nest schedule and then reopen the saved selection.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ResetUtilWindowOpenState();

        SetQuest();
        if (_bRestoreLast == true)
        {
            _bRestoreLast = false;

            if (VillageHud.instance != null)
            {
                VillageHud.instance.Hide3dCamera(true);
            }

            if (GameManager.instance.playerData.nestQuestList != null)
            {
                var now = TimerManager.instance.GetServerTime();
                var nowDayOfWeek = (int)now.DayOfWeek;
                // DayOfWeek counts Sunday as 0; this remaps to Monday 0 through Sunday 6, so
                // Wednesday (3) becomes 2 and Sunday (0) becomes 6, matching the WeekDays indexes.
                nowDayOfWeek = (nowDayOfWeek != 0 ? nowDayOfWeek - 1 : 6);

                // isOpen ends up true when the nest for selectedChapterId is unavailable now, and
                // that sends the player to the challenge window instead of restoring.
                bool isOpen = false;
                for (int i = 0; i < GameManager.instance.playerData.nestQuestList.Count; ++i)
                {
                    var nest = GameManager.instance.playerData.nestQuestList[i];
                    // Only entries for the selected chapter are checked; each can mark the nest
                    // unavailable, and the loop stops at the first that does.
                    if (nest.NestID != selectedChapterId)
                    {
                        continue;
                    }

                    if (nest.WeekDays[nowDayOfWeek] == 0)
                    { //week is closed
                        isOpen = true;
                        break;
                    }
                    //default open
                    DateTime start = !string.Empty.Equals(nest.Start.Trim()) ? DateTime.Parse(nest.Start) : DateTime.MinValue;
                    DateTime end = !string.Empty.Equals(nest.End.Trim()) ? DateTime.Parse(nest.End) : DateTime.MaxValue;
                    // An empty Start or End leaves that side unbounded through MinValue or
                    // MaxValue; outside the start-to-end range the nest counts as unavailable.
                    if (now.Ticks < start.Ticks || now.Ticks > end.Ticks)
                    {
                        isOpen = true;
                        break;
                    }

                    //option open
                    if (nest.OpenCondition.Count != 0
                        && now.Ticks > start.Ticks && now.Ticks < end.Ticks)
                    {
                        // With open conditions present and now strictly inside start and end, the
                        // nest stays available only if now falls strictly inside at least one
                        // condition's Start-to-End window.
                        bool isOneInfoOpened = false;
                        for (int s = 0; s < nest.OpenCondition.Count; s++)
                        {
                            var curOpen = nest.OpenCondition[s];
                            DateTime startOpen = DateTime.Parse(curOpen.Start);
                            DateTime endOpen = DateTime.Parse(curOpen.End);
                            if (now.Ticks > startOpen.Ticks && now.Ticks < endOpen.Ticks)
                            {
                                isOneInfoOpened = true;
                                break;
                            }
                        }

                        if (isOneInfoOpened == false)
                        {
                            isOpen = true;
                            break;
                        }
                    }
                }

                if (isOpen == true)
                {
                    WindowManager.instance.GotoWindow<WindowChallenge>();
                    return;
                }
            }

            // Reached when the schedule check passed or the player has no nestQuestList; the saved
            // value is used once and then cleared.
            if(_lastSelectedVal  != null)
            {
                OnSelectQuest(_lastSelectedVal);
                _lastSelectedVal = null;
            }
        }
    }

    public override void OnExitWindow()
    {
        HideUtilWindowsForExit();
    }

    public override void OnPauseWindow()
    {
        HideUtilWindowsForPause();
    }

    /// <summary>
    /// Rebuilds the list, which hides the detail panel, and reopens the stored quest only when
    /// _isActiveTeamSelect is set.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        SetQuest();
        if (_isActiveTeamSelect)
        {
            OnSelectQuest(_lastQuestID);
        }
    }

    /// <summary>
    /// Each press undoes one layer, first match wins: the nest board popup, the cash shop, one
    /// utility window, the detail panel (also disconnecting SimulationManager), a window popped by
    /// TryToPopWindow, and finally a move to the challenge window.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (PopupManager.instance.IsActiveWindowNestBoard())
        {
            PopupManager.instance.windowNestBoard.gameObject.SetActive(false);
            return;
        }

        if (IsActiveWindow<WindowCashShop>())
        {
            HideActiveWindow<WindowCashShop>();
            return;
        }

        if (HideUtilWindows(true, true))
        {
            return;
        }

        if (TurnOffQuestInfoBox())
        {
            SimulationManager.instance.Disconnect();
            return;
        }

        if( TryToPopWindow() == true)
        {
            return;
        }

        WindowManager.instance.GotoWindow<WindowChallenge>();
    }
    #endregion

    /// <summary>
    /// Landscape stretches the background to the UI root and hides the portrait overlay; portrait
    /// keeps the background at 1280x720, raised by 280, and stretches the overlay to the root
    /// width. Positions go through CalcPosScreenRatio, except the portrait button board, which uses
    /// fixed coordinates.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)    //가로모드
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
            _background.transform.localPosition = Vector3.zero;

            _background.width = RotationManager.Instance.uirootWidth;
            _background.height = RotationManager.Instance.uirootHeight;
            _background.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185f, 0f);
            _objQuestInfoBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185f, 0f);
            _btnBoardObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(392f, -102f);

            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);
        }
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _background.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 280f);

            _background.width = 1280;
            _background.height = 720;
            _background.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _background.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -170f);
            _objQuestInfoBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -170f);
            _btnBoardObj.transform.localPosition = new Vector3(280f, 320f);

            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 341f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-162f, 341f);
        }
    
        // Each panel is switched off and back to its previous active state, which runs its
        // components' OnDisable and OnEnable after the move without changing which panel is
        // visible.
        bool val = _questBoxObj.activeSelf;

        _questBoxObj.SetActive(false);
        _questBoxObj.SetActive(val);

        val = _objQuestInfoBox.activeSelf;

        _objQuestInfoBox.SetActive(false);
        _objQuestInfoBox.SetActive(val);

        // The NPC object ends active whatever its earlier state, and re-enabling it runs the
        // tween's enable logic with the new from and to values.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);
    }
}
