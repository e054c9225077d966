/*
 * A window that lists one nest entry per chapter for the current quest category and season, with a
 * popup showing the selected chapter's nest quest. List items are pooled: each refresh hides them
 * all, then reuses or appends one per shown chapter and binds its open button to that chapter.
 * Opening the window records the current main window and rebuilds the list, then either opens the
 * popup for a remembered chapter, when restoring or after SetOpenChapterNestInfo, or clears the
 * selection. Static fields keep the selection and restore state shared across instances and
 * openings. From the popup, the player goes to the waiting room as a chapter nest or to team
 * selection after inventory and key item checks.
 */
using System;
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowChapterNest)]
public class WindowChapterNest : BaseSubWindow
{
    /// <summary>
    /// Wraps one pooled list item. Init must run before UpdateQuestInfo, because it caches the
    /// child references that UpdateQuestInfo uses.
    /// </summary>
    class chapterNestInfo
    {
        private int _chapterID;
        public int chapterID { get { return _chapterID; } }

        private QuestCategory _questCategory;

        private GameObject _nestObj;
        public GameObject nestObj { get { return _nestObj; } }

        private GameObject _openObj;
        private GameObject _closeObj;
        private GameObject _monsterObj;

        private UILabel _titleLabel;
        private UI_EffectRenderQueue _effectRenderQueue;
        private UIButton _openBtn;
        public UIButton openBtn { get { return _openBtn; } }

        private UISprite _btnSprite;
        public UISprite btnSprite { get { return _btnSprite; } }

        private string _monsterNameStringId;

        public void Init(GameObject obj)
        {
            _nestObj = obj;
            _openObj = obj.transform.Find("Open").gameObject;
            _closeObj = obj.transform.Find("Close").gameObject;
            _monsterObj = obj.transform.Find("Monster").gameObject;
            _titleLabel = obj.transform.Find("Title/Label").GetComponent<UILabel>();
            _effectRenderQueue = _monsterObj.GetComponent<UI_EffectRenderQueue>();
            _openBtn = _openObj.GetComponent<UIButton>();
        }

        /// <summary>
        /// Redraws the item for a chapter's nest quest and does nothing when the quest is null.
        /// </summary>
        public void UpdateQuestInfo(QuestInfo questInfo)
        {
            if (questInfo == null)
            {
                return;
            }

            // A change of chapter or category forces the boss effect check below, even when an
            // effect is already loaded.
            bool renewImg = (_chapterID != questInfo.chapterID || _questCategory != questInfo.category);

            _chapterID = questInfo.chapterID;
            _questCategory = questInfo.category;

            // Open and Close are mutually exclusive, depending on whether the quest is locked.
            // btnSprite then points at whichever one is visible.
            _openObj.SetActive(questInfo.questProcess != QuestProcess.LOCKED);
            _closeObj.SetActive(questInfo.questProcess == QuestProcess.LOCKED);

            UILabelExtensions.SetTextByLocalizedString(_titleLabel, questInfo.questNameID, new object[0]);

            string spriteNameFormat;
            if (_openObj.activeSelf == true)
            {
                _btnSprite = _openObj.GetComponent<UISprite>();
                spriteNameFormat = "stagebossicon_on_{0}";

            }
            else
            {
                _btnSprite = _closeObj.GetComponent<UISprite>();
                spriteNameFormat = "stagebossicon_off_{0}";
            }
            _btnSprite.spriteName = string.Format(spriteNameFormat, questInfo.elementalType.ToString().ToLower());

            // The effect is reloaded only when the boss name ID differs from the last one loaded,
            // so two chapters with the same boss keep the existing instance.
            if (_monsterObj.transform.childCount == 0 || renewImg)
            {

                MissionInfo missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(questInfo.missionID);
                string monsterID = missionInfo.GetBossMonsterID(QuestCategory.NEST);

                if (monsterID != null)
                {
                    MonsterStat stat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterID, 1);

                    if (stat != null)
                    {
                        if (string.Compare(stat.monsterNameStringId, _monsterNameStringId) != 0)
                        {
                            _monsterNameStringId = stat.monsterNameStringId;

                            string resPath = string.Format("FX/FX_Prefab/UI/BossSprite/Chapter_{0}", stat.monsterNameStringId);

                            var res_obj = jRes.LoadData_FX<GameObject>(resPath);
                            if (res_obj != null)
                            {
                                // Replaces the single effect child rather than stacking a new one.
                                if (_monsterObj.transform.childCount != 0)
                                {
                                    NGUITools.Destroy(_monsterObj.transform.GetChild(0).gameObject);
                                }

                                var add_obj = NGUITools.AddChild(_monsterObj, res_obj);

                                // Copies the prefab's local transform onto the instance, so the
                                // instance keeps the offsets authored on the prefab.
                                add_obj.transform.localPosition = res_obj.transform.localPosition;
                                add_obj.transform.localRotation = res_obj.transform.localRotation;
                                add_obj.transform.localScale = res_obj.transform.localScale;

                                // Adds UI_ParticleScaleForOrientation to every object carrying
                                // UI_EffectRenderQueue under each direct child, including the
                                // child itself, when it is missing.
                                for (int i = 0; i < add_obj.transform.childCount; i++)
                                {
                                    Transform child = add_obj.transform.GetChild(i);
                                    UI_EffectRenderQueue[] effectRenderQueueArray = child.GetComponentsInChildren<UI_EffectRenderQueue>();

                                    if (effectRenderQueueArray != null)
                                    {
                                        for (int j = 0; j < effectRenderQueueArray.Length; j++)
                                        {
                                            UI_ParticleScaleForOrientation particleScale = effectRenderQueueArray[j].gameObject.GetComponent<UI_ParticleScaleForOrientation>();

                                            if (particleScale == null)
                                            {
                                                effectRenderQueueArray[j].gameObject.AddComponent<UI_ParticleScaleForOrientation>();
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // The render queue follows the currently visible button sprite, so the effect tracks
            // the Open or Close sprite chosen above.
            _effectRenderQueue.targetWidget = _btnSprite;
        }
    }

    PopUpChapterNestStageInfo _popUpChapterNestStageInfo;

    /// <summary>
    /// The pool of list items, indexed by chapter position within the season. Items are never
    /// removed, only hidden.
    /// </summary>
    private System.Collections.Generic.List<chapterNestInfo> _chapterNestList;

    private UIScrollView _scrollView;
    private UIGrid _grid;

    private GameObject _prefabChapterNestInfo;

    /// <summary>
    /// A half item width plus clip softness, computed on the first SetPanelPosition call. Zero
    /// means it has not been computed yet.
    /// </summary>
    private float _prefabSize;

    private GameObject _windowObj;
    private UISprite _windowBackgroundSprite;


    /// <summary>
    /// Set by SetOpenChapterNestInfo so the next opening shows that chapter's popup, and cleared
    /// once the popup is shown.
    /// </summary>
    private static bool _autoOpenChapterNestPopup = false;
    public static bool autoOpenChapterNestPopup { get { return _autoOpenChapterNestPopup; } }

    private static int _selectChapterID = 0;


    /// <summary>
    /// _restoreMainWindow is the main window that was current at the last opening, and
    /// _bRestoreWindow records whether IsRestoreWindow matched it.
    /// </summary>
    private static bool _bRestoreWindow;
    private static E_MAIN_WINDOW_ID _restoreMainWindow;
    public override string GetTutorialWindowName()
    {
        return "WINDOW_CHAPTER_NEST";
    }

    /// <summary>
    /// Caches child references, wires the close button only when it has no handler yet, and loads
    /// the list item prefab once.
    /// </summary>
    void Awake()
    {
        _chapterNestList = new System.Collections.Generic.List<chapterNestInfo>();

        _popUpChapterNestStageInfo = transform.Find("PopUpNestInfo").GetComponent<PopUpChapterNestStageInfo>();

        _scrollView = transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
        _grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();

        UIButton btn = transform.Find("Window/BtnClose").GetComponent<UIButton>();
        if (btn.onClick.Count == 0)
        {
            btn.onClick.Add(new EventDelegate(this, "OnCloseWindow"));
        }

        if (_prefabChapterNestInfo == null)
        {
            _prefabChapterNestInfo = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/ChapterNestListItem");
        }

        if (_windowObj == null)
        {
            _windowObj = transform.Find("Window").gameObject;
        }

        if (_windowBackgroundSprite == null)
        {
            _windowBackgroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();
        }

        _prefabSize = 0;
    }

    /// <summary>
    /// Subscribes to orientation changes and applies the current orientation immediately, so the
    /// background width is right whenever the window is shown. OnDisable unsubscribes.
    /// </summary>
    private void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Rebuilds the list for the current quest category and season.
    /// </summary>
    private void UpdateChapterNestInfo()
    {
        System.Collections.Generic.Dictionary<int, QuestTable.ChapterData> chapterList = null;

        if (QuestManager.instance.currentQuestCategory == QuestCategory.MAIN)
        {
            chapterList = TableManager.instance.GetTable<QuestTable>().mainChapterList;
        }
        else if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
        {
            chapterList = TableManager.instance.GetTable<QuestTable>().hardChapterList;
        }

        // Hides all pooled items first, so chapters filtered out of this season stay hidden.
        for (int i = 0; i < _chapterNestList.Count; i++)
        {
            _chapterNestList[i].nestObj.SetActive(false);
        }

        foreach (var item in chapterList)
        {
            QuestTable.ChapterData chapterData = item.Value;

            // Season 1 keeps chapters below 13 and season 2 keeps 13 and above.
            if ((int)QuestManager.instance.currQuestSeason == (int)QuestSeason.SEASON_1 && chapterData.chapterID >= 13)
            {
                continue;
            }
            else if (QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2 && chapterData.chapterID < 13)
            {
                continue;
            }

            // Season 1 uses the chapter ID as its position, and other seasons subtract 12. For
            // example, chapter 15 in season 2 gets position 3, which is pool index 2.
            int chapterIndex = (int)QuestManager.instance.currQuestSeason == (int)QuestSeason.SEASON_1 ? chapterData.chapterID : chapterData.chapterID - 13 + 1;

            chapterNestInfo chapterNestInfo = GetChapterNestInfo(chapterIndex - 1);

            if (chapterNestInfo == null)
            {
                continue;
            }

            // Open 버튼 클릭 시에 팝업 오픈
            if (chapterNestInfo.openBtn.onClick.Count != 0)
            {
                // Items are reused across refreshes, so the chapter ID bound to the open button's
                // first callback is rewritten each time.
                chapterNestInfo.openBtn.onClick[0].parameters[0] = new EventDelegate.Parameter(chapterData.chapterID);
            }

            chapterNestInfo.UpdateQuestInfo(chapterData.GetChapterNestQuestInfo());
            chapterNestInfo.nestObj.SetActive(true);
        }

        // Reposition runs after activation, so hidden items take no grid cells.
        _grid.Reposition();

        // The scroll position is reset only on a plain opening. The restore and auto-popup paths
        // scroll to a chapter through OnShowPopupChapterNestStageInfo instead.
        if (_bRestoreWindow == false && _autoOpenChapterNestPopup == false)
        {
            _scrollView.ResetPosition();
        }

        //1스테이지 진행하다 뒤로갔을 경우, 네스트가 리스트 중앙에 오도록  화면을 세팅
        if (_restoreMainWindow == E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE && _bRestoreWindow == false && _autoOpenChapterNestPopup == false)
        {
            SetPanelPosition(WindowStage.SelectChapterID);
        }
    }

    /// <summary>
    /// Returns the pooled item at the index, or creates one under the grid, hooks its open button
    /// to the popup, and appends it. At most one item is added per call.
    /// </summary>
    chapterNestInfo GetChapterNestInfo(int index)
    {
        chapterNestInfo chapterNestInfo = null;

        if (_chapterNestList.Count <= index)
        {
            GameObject go = NGUITools.AddChild(_grid.gameObject, _prefabChapterNestInfo);
            chapterNestInfo = new chapterNestInfo();
            chapterNestInfo.Init(go);

            EventDelegate eventCallback = new EventDelegate(this, "OnShowPopupChapterNestStageInfo");

            if (chapterNestInfo.openBtn.onClick.Count == 0)
            {
                chapterNestInfo.openBtn.onClick.Add(eventCallback);
            }

            _chapterNestList.Add(chapterNestInfo);
        }
        else
        {
            chapterNestInfo = _chapterNestList[index];
        }

        return chapterNestInfo;
    }

    public static void clearRestoreWindowInfo()
    {
        _bRestoreWindow = false;
        _restoreMainWindow = E_MAIN_WINDOW_ID.MW_NONE;
    }

    /// <summary>
    /// Has a side effect: it stores whether the given window matches the main window recorded at
    /// the last opening.
    /// </summary>
    public static bool IsRestoreWindow(E_MAIN_WINDOW_ID windowID)
    {
        _bRestoreWindow = windowID == _restoreMainWindow;
        return _bRestoreWindow;
    }

    /// <summary>
    /// Call this before opening the window, so that opening shows the popup for this chapter.
    /// </summary>
    public static void SetOpenChapterNestInfo(int chapterID)
    {
        _selectChapterID = chapterID;
        _autoOpenChapterNestPopup = true;
    }

    void OnCloseWindow()
    {
        SetWindowActive(false, false);
    }

    /// <summary>
    /// Hides the popup on every call. On opening, it records the current main window before
    /// rebuilding the list, because the rebuild reads that record. On closing with isBackUp false,
    /// as from the close button, it clears the restore state. Team selection closes with the
    /// default true and keeps the state.
    /// </summary>
    public void SetWindowActive(bool _active, bool isBackUp = true)
    {
        _popUpChapterNestStageInfo.SetActive(false);
        base.SetWindowActive(_active);

        int hashID = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_CHAPTER_NEST", false);

        if (_active == true)
        {
            _restoreMainWindow = WindowManager.instance.GetCurrentMainWindowID();

            UpdateChapterNestInfo();

            // A restore or auto-open shows the stored chapter's popup. Otherwise the selection
            // resets to 0.
            if (_bRestoreWindow == true || _autoOpenChapterNestPopup == true)
            {
                OnShowPopupChapterNestStageInfo(_selectChapterID);
            }
            else
            {
                _selectChapterID = 0;
            }
            LuaScriptManager.Instance.OnInitializeUI("WINDOW_CHAPTER_NEST");
            EventManager.Instance.LateTriggerWindowEnter(hashID);
        }
        else
        {
            if (isBackUp == false)
            {
                clearRestoreWindowInfo();
            }
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, hashID);
        }
    }

    /// <summary>
    /// Opens the popup for the chapter's nest quest and does nothing when the chapter has none. The
    /// chapter is stored both here and in WindowStage, the auto-open flag is cleared, and the list
    /// scrolls to the chapter's item.
    /// </summary>
    void OnShowPopupChapterNestStageInfo(int chapterID)
    {
        QuestInfo questInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(chapterID).GetChapterNestQuestInfo();

        if (questInfo == null)
            return;

        _selectChapterID = chapterID;
        WindowStage.SelectChapterID = chapterID;

        _popUpChapterNestStageInfo.SetStageInfo(questInfo);
        _popUpChapterNestStageInfo.SetActive(true);
        _autoOpenChapterNestPopup = false;

        SetPanelPosition(chapterID);
    }

    /// <summary>
    /// Scrolls so the chapter's item is in view, clamped to the list ends. For example, with a clip
    /// width of 800, a button width of 200, softness of 10, 10 items and a cell width of 250:
    /// _prefabSize is 110 and sizeLimit is 290, so rangeLimit is 9 × 250 - 290 = 1960. An item at x
    /// 1000 scrolls to -1000, and an item at 0 clamps to -290.
    /// </summary>
    void SetPanelPosition(int chapterID)
    {
        chapterNestInfo info = _chapterNestList.Find(x => x.chapterID == chapterID);

        if (info == null)
        {
            return;
        }

        if (_prefabSize == 0)
        {
            _prefabSize = info.btnSprite.width / 2 + _scrollView.panel.clipSoftness.x;
        }

        float sizeLimit = _scrollView.panel.baseClipRegion.z / 2 - _prefabSize;
        float rangeLimit = (_chapterNestList.Count - 1) * _grid.cellWidth - sizeLimit;

        Vector3 target = Vector3.zero;
        target.x = Mathf.Clamp(info.nestObj.transform.localPosition.x * -1, rangeLimit * -1, sizeLimit * -1);

        // MoveRelative takes a delta, so the target is turned into an offset from the current
        // scroll position.
        var delta = target - _scrollView.transform.localPosition;
        _scrollView.MoveRelative(delta);
    }

    /// <summary>
    /// Needs room for one item and enough of the quest's required key item, then marks the nest
    /// type as a chapter nest before opening the waiting room.
    /// </summary>
    public void OnGotoChapterNestList()
    {
        if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1, true))
            return;

        QuestInfo questInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(_selectChapterID).GetChapterNestQuestInfo();

        if (questInfo == null)
        {
            return;
        }


        if (!StaticFunction.CheckKeyItem(questInfo.requireAP))
            return;

        SimulationManager.instance.nestType = NEST_TYPE.CHAPTER_NEST;
        PopupManager.instance.windowMergedWaitingRoom.ShowAsChapterNest(questInfo);
    }

    public void OnGotoWindowTeamSelect()
    {
        if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1, true))
            return;

        QuestInfo questInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(_selectChapterID).GetChapterNestQuestInfo();

        // A hard quest that is not opened through the chapter nest needs at least one selected
        // effect before team selection.
        if (questInfo.category == QuestCategory.HARD
            && questInfo.openType != QuestOpenType.ChapterNest
            && questInfo.GetSelectEffectCount() == 0)
        {
            return;
        }

        if (!StaticFunction.CheckKeyItem(questInfo.requireAP))
            return;

        // Clears the nest type, opens team selection for the quest, and closes this window with
        // restore info kept.
        SimulationManager.instance.nestType = NEST_TYPE.NONE;

        WindowTeam windowTeam = WindowManager.instance.GetWindow<WindowTeam>();
        windowTeam.SetTeamSelectData(questInfo);
        windowTeam.SetWindowActive(true);

        SetWindowActive(false);
    }

    /// <summary>
    /// Back closes the popup and its item tooltip first, and only closes the window when no popup
    /// is open.
    /// </summary>
    public void OnBack()
    {
        if (_popUpChapterNestStageInfo.gameObject.activeSelf)
        {
            _popUpChapterNestStageInfo.SetActive(false);
            PopupManager.instance.TryToHidePopupItemToolTip();
        }
        else
        {
            OnCloseWindow();
        }
    }

    /// <summary>
    /// Matches the background to the UI root width, then toggles the window object off and on so
    /// its components run their disable and enable handlers with the new width.
    /// </summary>
    public void OnOrientationChanged()
    {
        _windowBackgroundSprite.width = RotationManager.Instance.uirootWidth;

        _windowObj.SetActive(false);
        _windowObj.SetActive(true);
    }
}
