/*
 * Shows the quests of one event chapter as a scrollable list and sends the player into the quest
 * they pick. Awake caches the child widgets, then OnEnterWindow and OnResumeWindow rebuild the
 * list through Initialize and SetQuest. Each list button passes its quest index as a string to
 * OnSelectQuest, which opens team select, the waiting room or a story start depending on quest
 * type. The static selectedChapterId picks the chapter, and the static restore flag makes the next
 * entry check whether that event is still playable and, if not, go back to the challenge window.
 * OnOrientationChanged re-lays out the widgets for landscape or portrait.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEventQuest)]
public class WindowEventQuest : BaseMainWindow
{
    UIGrid _grid = null;
    UITexture _backGroundTexture = null;

    TweenPosition _npcTweenPos = null;
    UITexture _npcTexture = null;

    bool  _isActiveTeamSelect = false;
    /// <summary>
    /// Holds the quest index string last sent to team select, so OnResumeWindow can repeat that
    /// selection.
    /// </summary>
    string _lastQuestID = string.Empty;

    GameObject _titleBoxObj = null;
    GameObject _questBoxObj = null;

    /// <summary>
    /// Static, so every instance reads the same chapter; SetQuest, OnSelectQuest and the restore
    /// check all look it up by this id.
    /// </summary>
    public static int selectedChapterId = int.MaxValue;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_EVENT_QUEST;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHALLENGE;
    }

    /// <summary>
    /// One-shot flag: OnEnterWindow clears it the first time it sees it set, so the availability
    /// check runs at most once per SetRestoreLast call.
    /// </summary>
    private static bool _bRestoreLast = false;
    public static void SetRestoreLast()
    {
        _bRestoreLast = true;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Every lookup uses a fixed child path under this window's transform, and OnOrientationChanged
    /// and SetQuest need all six fields set.
    /// </summary>
    void Awake()
    {
        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("TopTitleBox").gameObject;
        }

        if (_questBoxObj == null)
        {
            _questBoxObj = transform.Find("QuestBox").gameObject;
        }

        if (_npcTweenPos == null)
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }

        if (_npcTexture == null)
        {
            _npcTexture = transform.Find("Npc/NPCIllust").GetComponent<UITexture>();
        }

        if (_grid == null)
        {
            _grid = transform.Find("QuestBox/QuestListBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }
    }

    public override void Close()
    {

    }

    void Initialize()
    {
        SetQuest();
    }


    /// <summary>
    /// Runs after Awake, so the cached widgets exist; calling the handler right away applies the
    /// current orientation without waiting for a change.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    /// <summary>
    /// Unsubscribing here stops the rotation manager from calling into this window while it is
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void SetQuest()
    {
        _grid.DeleteAllChild();

        var chapterData = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(selectedChapterId);
        _backGroundTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/BackGround/background_eventquest_{0}", chapterData.chapterID));

        _npcTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/QuestChapterImg/{0}", chapterData.chapterImageSprite));

        for (int i = 0; i < chapterData.questList.Count; i++)
        {
            if (chapterData.questList[i].questProcess == QuestProcess.LOCKED)
            {
                continue;
            }

            var itemGo = GameResource.LoadQuestListItem(_grid.gameObject, chapterData.questList[i]);
            // Names count down and are zero-padded to two digits, so the alphabetic sort below
            // puts later quests first; with 3 quests, i=0 becomes "03" and i=2 becomes "01", which
            // sorts to the top.
            itemGo.name = string.Format("{0:00}", chapterData.questList.Count - i);

            var questItem = itemGo.GetComponent<QuestListItem>();
            if (questItem.button.onClick == null)
                questItem.button.onClick = new List<EventDelegate>();
            // A handler is added only when the list is empty, so a button that already has one
            // does not get a second.
            if (questItem.button.onClick.Count == 0)
                questItem.button.onClick.Add(new EventDelegate(this, "OnSelectQuest"));

            questItem.backgroundSprite.spriteName = string.Format("btn_difficultylevel{0}", chapterData.questList[i].difficultyLevel);

            // Stores i, the index into the full questList (locked quests included), which
            // OnSelectQuest parses back to find the same quest.
            questItem.button.onClick[0].parameters[0].value = i.ToString();

            questItem.descriptionLabel.SetTextByLocalizedString(chapterData.questList[i].descriptionID);
            questItem.totalAttackLabel.SetText(System.String.Format("{0:N0}", chapterData.questList[i].suggestBattlePower));

            questItem.SetData(chapterData.questList[i]);
        }

        _grid.sorting = UIGrid.Sorting.Alphabetic;
        _grid.Reposition();
    }

    public void OnSelectQuest(System.Object _val)
    {
        // Nothing happens unless the inventory has room for at least one more item.
        if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1, true))
            return;

        int index = int.Parse(_val.ToString());
        var chapterData = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(selectedChapterId);
        var quest = chapterData.questList[index];

        // Stops here if the check on the quest's requireAP fails.
        if (!StaticFunction.CheckKeyItem(quest.requireAP))
            return;

        // Quest types not listed below fall through and do nothing.
        switch (quest.questType)
        {
            case QuestType.NORMAL:
            case QuestType.MIDDLEBOSS:
            case QuestType.BOSS:
            case QuestType.CHAPTERNEST:
                var team = WindowManager.instance.GetWindow<WindowTeam>();
                team.SetTeamSelectData(quest);
                team.SetWindowActive(true);

                // Remembering the selection lets OnResumeWindow reopen team select after another
                // window returns here.
                _isActiveTeamSelect = true;
                _lastQuestID = _val.ToString();
                break;
            case QuestType.EVENTNEST:
                PopupManager.instance.windowMergedWaitingRoom.ShowAsEventNest(quest);
                break;
            case QuestType.STORY:
                MetaNetworkManager.SendQuestStart(quest.chapterID, quest.questID, null, null, null, false);
                break;
        }
    }

    public override void ResetUtilWindowOpenState()
    {
        _isActiveTeamSelect = false;
        _lastQuestID = string.Empty;
    }

    /// <summary>
    /// Checks user info, then the etc inventory, then the team window; with hideOnlyFirst it stops
    /// after the first one it hides. Returns true if any was hidden.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        bool bHide = false;

        if (IsActiveWindow<WindowUserInfo>())
        {
            WindowUserInfo userInfo = WindowManager.instance.GetWindow<WindowUserInfo>();
            userInfo.OnBack();

            bHide = true;

            if (hideOnlyFirst)
            {
                return true;
            }
        }

        if (IsActiveWindow<WindowEtcInventory>())
        {
            HideActiveWindow<WindowEtcInventory>();

            bHide = true;

            if (hideOnlyFirst)
            {
                return true;
            }
        }

        if (IsActiveWindow<WindowTeam>())
        {
            HideActiveWindow<WindowTeam>();

            bHide = true;

            // With saveState, clearing the flag keeps OnResumeWindow from reopening team select
            // after the player closed it.
            if (saveState)
            {
                _isActiveTeamSelect = false;
            }

            if (hideOnlyFirst)
            {
                return true;
            }
        }

        return bHide;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        Initialize();

        // A fresh entry forgets any earlier team selection, unlike OnResumeWindow, which keeps it.
        ResetUtilWindowOpenState();

        if(_bRestoreLast) {
            _bRestoreLast = false;

            if(VillageHud.instance != null) {
                VillageHud.instance.Hide3dCamera(true);
            }

            if(GameManager.instance.playerData.eventQuestList != null) {
                System.DateTime    cuTime = TimerManager.instance.GetServerTime();

                int weekDay = (int)cuTime.DayOfWeek;
                // Turns DayOfWeek (Sunday 0) into a Monday-first index: Wednesday 3 becomes 2, and
                // Sunday 0 becomes 6.
                weekDay = (weekDay == 0)? 6: weekDay - 1;

                System.DateTime eventStart;
                System.DateTime eventEnd;

                bool       needBack = false;
                for(int i = 0; i < GameManager.instance.playerData.eventQuestList.Count; ++ i) {
                    var    info = GameManager.instance.playerData.eventQuestList[i];

                    // Only entries for the shown chapter are checked; the first failed check ends
                    // the loop.
                    if(info.ChapterID != selectedChapterId) continue;

                    // A PlayMax of 0 means no play limit.
                    if((info.PlayMax != 0) && (info.PlayCount >= info.PlayMax)) {
                        needBack = true;
                        break;
                    }

                    if(info.WeekDays[weekDay] == 0) {
                        needBack = true;
                        break;
                    }

                    // A blank Start or End leaves that side of the period open, using MinValue or
                    // MaxValue.
                    eventStart = (string.Empty != info.Start.Trim())? System.DateTime.Parse(info.Start): System.DateTime.MinValue;
                    eventEnd = (string.Empty != info.End.Trim())? System.DateTime.Parse(info.End): System.DateTime.MaxValue;

                    // The period bounds are inclusive here, so a time exactly at start or end
                    // still passes.
                    if(cuTime.Ticks < eventStart.Ticks || cuTime.Ticks > eventEnd.Ticks) {
                        needBack = true;
                        break;
                    }

                    // Uses strict comparisons, so at the exact start or end tick the
                    // open-condition windows are not checked at all.
                    if(info.OpenCondition.Count > 0 && cuTime.Ticks > eventStart.Ticks && cuTime.Ticks < eventEnd.Ticks) {
                        bool    isFound = false;

                        System.DateTime    openStart, openEnd;
                        for(int j = 0; j < info.OpenCondition.Count; ++ j) {
                            var    open = info.OpenCondition[j];

                            openStart = System.DateTime.Parse(open.Start);
                            openEnd = System.DateTime.Parse(open.End);

                            // The current time must fall strictly inside at least one open window;
                            // if none matches, the player is sent back.
                            if(cuTime.Ticks > openStart.Ticks && cuTime.Ticks < openEnd.Ticks) {
                                isFound = true;
                                break;
                            }
                        }

                        if(!isFound) {
                            needBack = true;
                            break;
                        }
                    }
                }

                if(needBack) {
                    WindowManager.instance.GotoWindow<WindowChallenge>();
                }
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

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // OnSelectQuest runs again here, so the inventory and requireAP checks are repeated before
        // team select reopens.
        Initialize();

        if (_isActiveTeamSelect)
        {
            OnSelectQuest(_lastQuestID);
        }

    }

    public override void OnClickBackButton()
    {
        // Back closes the first open helper window, then tries to pop a window, and leaves for the
        // challenge window only if neither happened.
        if (HideUtilWindows(true, true))
        {
            return;
        }
        else if (TryToPopWindow())
        {
            return;
        }
        else
        {
            WindowManager.instance.GotoWindow<WindowChallenge>();
        }
    }

    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405.0f, 327.0f);
            _backGroundTexture.transform.localPosition = Vector3.zero;
            // In landscape the background fills the whole UI root; in portrait it keeps a fixed
            // 1280x720 size and a portrait strip is stretched to the root width.
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185.0f, 0.0f);

            _npcTweenPos.transform.localScale = Vector3.one;
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000.0f, 0.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400.0f, 0.0f);
        }
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112.0f, 605.0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 280.0f);
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -180.0f);

            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580.0f, 330.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-123.0f, 330.0f);
        }
        // Turning these objects off and on makes their components run OnDisable and OnEnable
        // again, so the NPC tween can start over with the new from and to positions.
        _questBoxObj.SetActive(false);
        _questBoxObj.SetActive(true);
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);
    }
}
