/*
 * Drives the quest world map window. It builds chapter markers on one of two season maps, lets the
 * player switch between MAIN and HARD categories and between seasons, and zooms into a chapter
 * before pushing the stage window. Each enter or resume runs InitWorldMap, which normalizes the
 * season and category held by QuestManager, resets the map transform and calls UpdateChapterInfo.
 * UpdateChapterInfo reuses a pool of chapter items, picks the chapter the scroll view centres on,
 * and plays any pending chapter-open, chapter-clear or season-open effect. A chapter click sets a
 * flag that blocks further clicks and back presses until the stage window has been pushed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowWorldMapR)]
public class WindowWorldMap : BaseMainWindow
{
    private GameObject _chapterPrefab;

    /// <summary>
    /// The MapIllust transform that UpdateWorldMapTransform scales and moves during the chapter
    /// zoom.
    /// </summary>
    private Transform _questMapTransform;
    
    /// <summary>
    /// Interpolation factor for the zoom. It grows by Time.deltaTime * LERP_SPEED each frame, is
    /// capped at 1, and is reset to 0 by InitWorldMapTransform.
    /// </summary>
    private float _currTime;
    /// <summary>
    /// Starts at 2.5 but is overwritten with 1.0 whenever a chapter zoom begins, so a zoom reaches
    /// its factor of 1 after about one second of frames.
    /// </summary>
    private float LERP_SPEED = 2.5f;

    /// <summary>
    /// Chapter IDs at or above this value belong to season 2. GetChapterInfoItem and InitWorldMap
    /// both use it to split chapter IDs between the seasons.
    /// </summary>
    private const int SEASON2_CHAPTER_ID = 13;
    private float _targetScale = 2.5f;
    /// <summary>
    /// Zoom destination for the map, already multiplied by _targetScale. It stays zero until the
    /// first chapter click sets it.
    /// </summary>
    private Vector3 _targetPosition = Vector3.zero;

    /// <summary>
    /// While true, Update runs UpdateWorldMapTransform every frame. Only a chapter click sets it,
    /// and InitWorldMapTransform clears it.
    /// </summary>
    private bool IsZoomQuestMap = false;
    private GameObject _hardObj;
    private UIButton _normalBtn;
    private UIButton _hardBtn;
    private GameObject _chapterNestBtnobj;
    private UITexture _backGroundTexture;
    private GameObject _topTitleBoxObj;
    private GameObject _topMenuObj;
    private GameObject _bottomMenuObj;
    private UIPanel _backPanel;
    private UIScrollView _backScrollView;
    private UIButton _worldMap01Btn;
    private UIButton _worldMap02Btn;
    private GameObject _worldMapParentObj;
    private GameObject[] _worldMapObj;
    /// <summary>
    /// Pool of chapter items shared by both seasons. A slot index comes from the chapter ID, so
    /// season 1 chapter 1 and season 2 chapter 13 both use slot 0, and the item is moved under the
    /// current map's marker on each refresh.
    /// </summary>
    private List<ChapterInfoItem> _listChapterInfo = new List<ChapterInfoItem>();

    /// <summary>
    /// The chapter that SetTargetPosition scrolls to. UpdateChapterInfo recomputes it on every
    /// refresh.
    /// </summary>
    private ChapterInfoItem _lastChapterInfo = null;

    /// <summary>
    /// Static, so it outlives one refresh. It is set when a chapter-open effect scrolls the map
    /// itself, which keeps SetTargetPosition from overriding that scroll. OnDisable resets it.
    /// </summary>
    private static bool skipSetTargetPosition = false;
    public static bool isAllChapterClear = false;

    /// <summary>
    /// True from a chapter click until the stage window is pushed. While it is set, further chapter
    /// clicks and the back button are ignored.
    /// </summary>
    private bool m_bDoingGotoChapter = false;

    /// <summary>
    /// Resolves every child reference by path, only when it is still null, so references already
    /// assigned are kept. Each mode and season button shares one handler. If the button has no
    /// click delegate, one is added, and then the first delegate's first parameter is set to the
    /// button's category or season so the handler can tell the buttons apart.
    /// </summary>
    void Awake()
    {
        if (_chapterPrefab == null)
        {
            _chapterPrefab = jRes.LoadData<GameObject>("UI/M4_UI/StageInfo/WorldMapChapter", "None");
        }
        if (_topTitleBoxObj == null)
        {
            _topTitleBoxObj = transform.Find("MenuBox/TitleBox").gameObject;
        }
        if (_topMenuObj == null)
        {
            _topMenuObj = transform.Find("MenuBox/Top").gameObject;
        }
        if (_bottomMenuObj == null)
        {
            _bottomMenuObj = transform.Find("MenuBox/Bottom").gameObject;
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("MapIllust/WorldMapBox").GetComponent<UITexture>();
        }
        
        if (_questMapTransform == null)
        {
            _questMapTransform = transform.Find("MapIllust");
        }
        
        if (_hardObj == null)
        {
            _hardObj = transform.Find("MenuBox/Top/HardObj").gameObject;
        }
        
        if (_normalBtn == null)
        {
            _normalBtn = transform.Find("MenuBox/Bottom/ButtonNormal").GetComponent<UIButton>();
            if(_normalBtn.onClick == null) 
            {
                _normalBtn.onClick = new List<EventDelegate>();
            }
            if (_normalBtn.onClick.Count == 0)
            {
                _normalBtn.onClick.Add(new EventDelegate(this, "OnChangeMode"));
            }
            // OnChangeMode receives this value as its object argument and casts it back to
            // QuestCategory.
            _normalBtn.onClick[0].parameters[0].value = QuestCategory.MAIN;
        }

        if (_hardBtn == null)
        {
            _hardBtn = transform.Find("MenuBox/Bottom/ButtonHard").GetComponent<UIButton>();
            if(_hardBtn.onClick == null) 
            {
                _hardBtn.onClick = new List<EventDelegate>();
            }
            if (_hardBtn.onClick.Count == 0)
            {
                _hardBtn.onClick.Add(new EventDelegate(this, "OnChangeMode"));
            }
            _hardBtn.onClick[0].parameters[0].value = QuestCategory.HARD;
        }
        
        if (_backPanel == null)
        {
            _backPanel = transform.Find("MapIllust").GetComponent<UIPanel>();
        }
        
        if (_backScrollView == null)
        {
            _backScrollView = transform.Find("MapIllust").GetComponent<UIScrollView>();
        }
        
        if (_chapterNestBtnobj == null)
        {
            _chapterNestBtnobj = transform.Find("MenuBox/ButtonChapterNest").gameObject;
            UIButton chapterNestBtn = transform.Find("MenuBox/ButtonChapterNest/GoChapterNest").GetComponent<UIButton>();
            // Unlike the other buttons, this delegate is appended without checking for existing
            // entries.
            chapterNestBtn.onClick.Add(new EventDelegate(this, "onShowChapterNestList"));
        }
        
        if (_worldMap01Btn == null)
        {
            _worldMap01Btn = transform.Find("MenuBox/Left/Map01").GetComponent<UIButton>();
            if(_worldMap01Btn.onClick == null) 
            {
                _worldMap01Btn.onClick = new List<EventDelegate>();
            }
            if (_worldMap01Btn.onClick.Count == 0)
            {
                _worldMap01Btn.onClick.Add(new EventDelegate(this, "OnChangeWorld"));
            }
            _worldMap01Btn.onClick[0].parameters[0].value = QuestSeason.SEASON_1;
        }

        if (_worldMap02Btn == null)
        {
            _worldMap02Btn = transform.Find("MenuBox/Left/Map02").GetComponent<UIButton>();
            if(_worldMap02Btn.onClick == null) 
            {
                _worldMap02Btn.onClick = new List<EventDelegate>();
            }
            if (_worldMap02Btn.onClick.Count == 0)
            {
                _worldMap02Btn.onClick.Add(new EventDelegate(this, "OnChangeWorld"));
            }
            _worldMap02Btn.onClick[0].parameters[0].value = QuestSeason.SEASON_2;
        }
        
        if (_worldMapParentObj == null)
        {
            _worldMapParentObj = transform.Find("MenuBox/Left").gameObject;
        }

        // Index 0 holds the season 1 map and index 1 the season 2 map. UpdateChapterInfo indexes
        // this array with the integer value of currQuestSeason.
        if (_worldMapObj == null)
        {
            _worldMapObj = new GameObject[2];
            _worldMapObj[0] = transform.Find("MapIllust/WorldMapBox/WorldMap01").gameObject;
            _worldMapObj[1] = transform.Find("MapIllust/WorldMapBox/WorldMap02").gameObject;
        }
    }

    private void onShowChapterNestList()
    {
        WindowChapterNest window = WindowManager.instance.GetWindow<WindowChapterNest>();
        window.SetWindowActive(true, true);
    }

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_WORLD;
    }


    /// <summary>
    /// Unsubscribing here matches the subscription in OnEnable, so a disabled window gets no
    /// orientation callbacks. Clearing skipSetTargetPosition lets the next visit centre on the
    /// selected chapter again.
    /// </summary>
    void OnDisable()
    {
        skipSetTargetPosition = false;
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
        
    }
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        // Called once at once so the menus get laid out for the current orientation, not only
        // after a later change.
        OnOrientationChanged();
    }

    /// <summary>
    /// Maps a chapter ID to a pool slot. Season 2 IDs subtract SEASON2_CHAPTER_ID and season 1 IDs
    /// subtract 1. For example, 13 gives slot 0, 15 gives slot 2, and 5 gives slot 4. When the pool
    /// is not yet long enough, a new item is created under the marker, wired to OnChapterClick with
    /// itself as the parameter, and appended. Otherwise the existing item is reparented to the
    /// marker and centred on it.
    /// </summary>
    private ChapterInfoItem GetChapterInfoItem(Transform parent, int chapterID)
    {
        if (chapterID >= SEASON2_CHAPTER_ID)
        {
            chapterID -= SEASON2_CHAPTER_ID;
        }
        else
        {
            chapterID -= 1;
        }

        if (_listChapterInfo.Count <= chapterID)
        {
            GameObject item = NGUITools.AddChild(parent.gameObject, _chapterPrefab);
            ChapterInfoItem chapterInfo = item.GetComponent<ChapterInfoItem>();
            if (chapterInfo == null)
            {
                chapterInfo = item.AddComponent<ChapterInfoItem>();
            }

            chapterInfo.uiButton.onClick.Add(new EventDelegate(this, "OnChapterClick"));
            chapterInfo.uiButton.onClick[0].parameters[0].value = chapterInfo;
            _listChapterInfo.Add(chapterInfo);
        }
        else
        {
            _listChapterInfo[chapterID].transform.parent = parent;
            _listChapterInfo[chapterID].transform.localPosition = Vector3.zero;
        }

        return _listChapterInfo[chapterID];
    }

    /// <summary>
    /// Rebuilds the chapter markers for the current season and category, then chooses which effect,
    /// if any, to play.
    /// </summary>
    private void UpdateChapterInfo()
    {
        // Both records are read before the loop. A non-null open record names a chapter whose
        // unlock animation has not played yet, and a non-null clear record means a chapter-clear
        // popup is pending.
        QuestTable.ChapterData openChapterData = TableManager.instance.GetTable<QuestTable>().LoadChapterOpenEffectData();

        QuestTable.ChapterData clearChapterData = TableManager.instance.GetTable<QuestTable>().LoadClearChapterEffectData();

        // Moving by the negative of the current local position puts the scroll view back at its
        // origin before it is re-centred.
        Vector3 resetPos = Vector3.zero - _backScrollView.transform.localPosition;
        _backScrollView.MoveRelative(resetPos);

        for (int i = 0; i < _listChapterInfo.Count; i++)
        {
            _listChapterInfo[i].SetActive(false);
        }

        _lastChapterInfo = null;
            
        int idx = (int)QuestManager.instance.currQuestSeason;
        GameObject worldMapObj = _worldMapObj[idx];
        
        // The season index becomes one-based for the background file name. With D2 formatting,
        // index 0 loads the file ending in 01.
        idx += 1;

        _backGroundTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/BackGround/background_worldmap" + idx.ToString("D2"));
        
        ChapterInfoItem openChapterInfo = null;

        ChapterInfoItem lastChapterInfo = null;
        for (int i = 0; i < worldMapObj.transform.childCount; i++)
        {
            Transform parentChapterObj = worldMapObj.transform.GetChild(i);
            // Each child of a season map is a marker whose name must parse as an integer chapter
            // ID. int.Parse throws a FormatException for any other name.
            int chapterID = int.Parse(parentChapterObj.gameObject.name);
            QuestTable.ChapterData chapterData = QuestManager.instance.GetCurrentChapterDataFromChapterID(chapterID);
            if (chapterData == null)
            {
                continue;
            }
            ChapterInfoItem chapterInfo = this.GetChapterInfoItem(parentChapterObj, chapterID);
            chapterInfo.SetChapter(chapterData);
            // Every item is first put in the locked state. Unlocked chapters then switch to
            // opened, except the one waiting for its open effect, which stays locked until
            // OnOpenChapterEffect plays.
            chapterInfo.LockedChapter();
            chapterInfo.SetActive(true);
                
            WindowManager.instance.RegisterNewSceneUIObject(chapterInfo.gameObject, $"WORLD_CHAPTER_{chapterData.chapterID}");

            if (chapterData.chapterProcess == QuestProcess.LOCKED)
            {
                continue;
            }

            if (openChapterData != null)
            {
                // The pending open effect belongs to this item only if chapter ID, category and
                // season all match.
                if (openChapterData.chapterID == chapterData.chapterID && openChapterData.category == chapterData.category && 
                    QuestManager.instance.isSeason2Chapter(openChapterData.chapterID) == QuestManager.instance.isSeason2Chapter(chapterData.chapterID))
                {
                    skipSetTargetPosition = true;
                    openChapterInfo = chapterInfo;
                }
                else
                {
                    chapterInfo.OpenedChapter();
                }
            }
            else
            {
                chapterInfo.OpenedChapter();
            }

            lastChapterInfo = chapterInfo;
            
            // With no selected chapter, _lastChapterInfo keeps moving forward and ends on the last
            // unlocked chapter in child order. Otherwise it locks onto the chapter whose ID
            // matches WindowStage.SelectChapterID.
            if (WindowStage.SelectChapterID == 0)
            {
                _lastChapterInfo = chapterInfo;
            }
            else if (WindowStage.SelectChapterID == chapterData.chapterID)
            {
                _lastChapterInfo = chapterInfo;
            }
        }

        // If the selected chapter was not found among the unlocked ones, the map centres on the
        // last unlocked chapter. It stays null only when no chapter is unlocked.
        if (_lastChapterInfo == null)
        {
            _lastChapterInfo = lastChapterInfo;
        }

        
        // This uses Unity's object-to-bool conversion, so it is true only for a live, non-null
        // item.
        if (openChapterInfo)
        {
            // Locks touch, scrolls to the newly opened chapter, plays its open effect and records
            // that effect as shown so it does not play again.
            EventDelegate.Callback func = delegate()
                {
                    GameUtility.LockTouch(true);

                    Vector3 resetPos2 = GetTargetPosition(openChapterInfo.gameObject.transform.parent.gameObject) - _backScrollView.transform.localPosition;
                    _backScrollView.MoveRelative(resetPos2);

                    openChapterInfo.OnOpenChapterEffect();

                    TableManager.instance.GetTable<QuestTable>().SaveChapterOpenEffectData(openChapterInfo.chapterData, true);
                };
                                
            // When a clear popup is also pending, the open effect is handed to the popup as its
            // callback, so the popup shows first and the open effect follows.
            if (clearChapterData != null)
            {
                ShowPopupChapterClearEffect(func);
            }
            else
            {
                func();
            }

            ShowLockIconOnBtn();
        }
        else if (clearChapterData != null)
        {
            // A clear of MAIN chapter 12 takes its own path. After the clear popup, the hard and
            // season 2 buttons show their open effects and touch locks for 1.5 seconds. The player
            // guid is then stored under the key that CheckShowSeasonOpenEffect reads, so the
            // separate season-open effect does not play afterwards for this player.
            if (clearChapterData.category == QuestCategory.MAIN && clearChapterData.chapterID == 12)
            {
                EventDelegate.Callback func = delegate()
                    {
                        GameUtility.LockTouch(true);

                        _hardBtn.transform.Find("OpenEffect").gameObject.SetActive(true);
                        _worldMap02Btn.transform.Find("OpenEffect").gameObject.SetActive(true);

                        TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1.5f, false, LockTouchTimer);

                        string guid = (string) GameManager.instance.playerData.guid;
                        PlayerPrefs.SetString("SEASON_OEPN_EFFECT_2", guid);
                    };
                
                ShowPopupChapterClearEffect(func);
            }
            else
            {
                ShowPopupChapterClearEffect();

                ShowLockIconOnBtn();
            }
        }
        else if (CheckShowSeasonOpenEffect() == false)
        {
            ShowLockIconOnBtn();
        }

        // This does nothing when an open effect already scrolled the map, because
        // skipSetTargetPosition is then true.
        SetTargetPosition();
    }

    /// <summary>
    /// Each lock icon shows while the QuestTable reports that mode or season as not open.
    /// </summary>
    private void ShowLockIconOnBtn()
    {
        _hardBtn.transform.Find("Lock").gameObject.SetActive(!TableManager.instance.GetTable<QuestTable>().IsHardChapterOpen());
        _worldMap02Btn.transform.Find("Lock").gameObject.SetActive(!TableManager.instance.GetTable<QuestTable>().IsSeason2ChapterOpen());
    }

    /// <summary>
    /// Returns true only when season 2 is open and PlayerPrefs does not hold the current player's
    /// guid under the season-open key. In that case it also plays the effect, which stores the
    /// guid. Storing the guid, not a flag, makes the effect play once per player account on the
    /// device.
    /// </summary>
    private bool CheckShowSeasonOpenEffect()
    {
        if (TableManager.instance.GetTable<QuestTable>().IsSeason2ChapterOpen())
        {
            if (!PlayerPrefs.HasKey("SEASON_OEPN_EFFECT_2"))
            {
                ShowSeasonOpenEffect();
                return true;
            }

            string userKey = PlayerPrefs.GetString("SEASON_OEPN_EFFECT_2");
            string guid = (string) GameManager.instance.playerData.guid;
            if (userKey.CompareTo(guid) != 0)
            {
                ShowSeasonOpenEffect();
                return true;
            }

            return false;
        }

        return false;
    }

    private void ShowSeasonOpenEffect()
    {
        GameUtility.LockTouch(true);

        _worldMap02Btn.transform.Find("OpenEffect").gameObject.SetActive(true);

        TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1.5f, false, LockTouchTimer);

        object guid = (string) GameManager.instance.playerData.guid;
        PlayerPrefs.SetString("SEASON_OEPN_EFFECT_2", (string) guid);
    }

    /// <summary>
    /// Ends a 1.5-second open effect. It removes its own timer, hides both lock icons and releases
    /// the touch lock.
    /// </summary>
    private void LockTouchTimer(int timerId, object obj)
    {
        TimerManager.instance.RemoveTimer(timerId);

        _hardBtn.transform.Find("Lock").gameObject.SetActive(false);
        _worldMap02Btn.transform.Find("Lock").gameObject.SetActive(false);

        GameUtility.LockTouch(false);
    }

    void Start()
    {
    }

    void Update()
    {
        if (IsZoomQuestMap)
        {
            UpdateWorldMapTransform();
        }
    }

    /// <summary>
    /// Order matters here. A selected chapter at or above SEASON2_CHAPTER_ID forces season 2.
    /// Season 2 forces MAIN. Any category other than MAIN or HARD also becomes MAIN. Only after
    /// this are the transform, the button visuals and the chapters refreshed.
    /// </summary>
    private void InitWorldMap()
    {
        if (WindowStage.SelectChapterID >= SEASON2_CHAPTER_ID)
        {
            QuestManager.instance.currQuestSeason = QuestSeason.SEASON_2;
        }
        
        if (QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2)
        {
            if (QuestManager.instance.currentQuestCategory != QuestCategory.MAIN)
            {
                QuestManager.instance.currentQuestCategory = QuestCategory.MAIN;
            }
        }
        
        if (QuestManager.instance.currentQuestCategory != QuestCategory.MAIN && QuestManager.instance.currentQuestCategory != QuestCategory.HARD)
        {
            QuestManager.instance.currentQuestCategory = QuestCategory.MAIN;
        }
        
        this.InitWorldMapTransform();
        this.SetModeObject(QuestManager.instance.currentQuestCategory);
        this.SetSeasonObject(QuestManager.instance.currQuestSeason);
        this.UpdateChapterInfo();

        // The chapter nest popup reopens when restore info was saved for this window or the
        // auto-open flag is set.
        if (WindowChapterNest.IsRestoreWindow(GetMainWindowID()) || WindowChapterNest.autoOpenChapterNestPopup)
        {
            onShowChapterNestList();
        }
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_QUEST;
    }

    /// <summary>
    /// Undoes a chapter zoom. It resets the scale to 1, restores the panel rect to the screen size,
    /// and aligns clipOffset with the map position so the clipping matches.
    /// </summary>
    private void InitWorldMapTransform()
    {
        m_bDoingGotoChapter = false;
        _currTime = 0;
        _backPanel.SetRect(0.0f, 0.0f, RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight);
        _questMapTransform.localScale = Vector3.one;
        _questMapTransform.localPosition = _targetPosition;
        Vector2 dropArea = new Vector2(-1 * _questMapTransform.localPosition.x, 
            -1 * _questMapTransform.localPosition.y);
        _backPanel.clipOffset = dropArea;
        IsZoomQuestMap = false;
    }

    /// <summary>
    /// Starts a zoom toward a marker. The target scale is 2.5, and the clamped centring offset is
    /// multiplied by that scale because the map itself is scaled. The panel rect grows by 500 in
    /// each dimension so it is not clipped while the map enlarges.
    /// </summary>
    private void SetTargetPosition(bool zoom, GameObject obj)
    {
        LERP_SPEED = 1.0f;
        _targetScale = 2.5f;
        _targetPosition = GetTargetPosition(obj) * _targetScale;

        this._backPanel.SetRect(0.0f, 0.0f, RotationManager.Instance.uirootWidth + 500, RotationManager.Instance.uirootHeight + 500);
        IsZoomQuestMap = true;
    }

    /// <summary>
    /// Returns the map offset that centres a marker, clamped so the view stays inside the
    /// background. For example, with a background 2048 wide at scale 1 and a clip width of 1280,
    /// the limit is 1024 - 640 = 384. A marker at x = 500 clamps to 384 and gives an offset of
    /// -384.
    /// </summary>
    Vector3 GetTargetPosition(GameObject obj)
    {
        Vector3 fixPos = Vector3.zero;
        Vector2 dropArea = new Vector2();
        dropArea.x = _backGroundTexture.gameObject.transform.localScale.x * _backGroundTexture.width / 2 -
                     _backPanel.baseClipRegion.z / 2;
        dropArea.y = _backGroundTexture.gameObject.transform.localScale.y * _backGroundTexture.height / 2 -
                     _backPanel.baseClipRegion.w / 2;

        fixPos.x = Mathf.Clamp(obj.transform.localPosition.x, dropArea.x * -1, dropArea.x) * -1;
        fixPos.y = Mathf.Clamp(obj.transform.localPosition.y, dropArea.y * -1, dropArea.y) * -1;
        return fixPos;
    }

    /// <summary>
    /// Scrolls so _lastChapterInfo's marker is centred. The difference to the current scroll
    /// position is used because MoveRelative takes a delta.
    /// </summary>
    public void SetTargetPosition()
    {
        if (skipSetTargetPosition)
        {
            return;
        }

        if (_lastChapterInfo == null)
        {
            return;
        }

        GameObject selectChapObj = _lastChapterInfo.gameObject.transform.parent.gameObject;
        Vector3 nextChapPos = GetTargetPosition(selectChapObj) - _backScrollView.transform.localPosition;
        _backScrollView.MoveRelative(nextChapPos);
    }

    /// <summary>
    /// Each frame lerps position and scale toward the targets with a growing factor, so the motion
    /// converges no later than when _currTime reaches 1. Dividing by the target scale converts the
    /// map offset back into panel clip space.
    /// </summary>
    private void UpdateWorldMapTransform()
    {
        _currTime += Time.deltaTime * LERP_SPEED;
        if (_currTime > 1.0f)
        {
            _currTime = 1.0f;
        }

        _questMapTransform.localPosition = Vector3.Lerp(_questMapTransform.localPosition, _targetPosition, _currTime);
        _questMapTransform.localScale = Vector3.Lerp(_questMapTransform.localScale, new Vector3(_targetScale, _targetScale, _targetScale), _currTime);
        _backPanel.clipOffset = _questMapTransform.localPosition * -1.0f / _targetScale;
    }

    /// <summary>
    /// Ignores clicks while a chapter transition runs, and ignores items with no data or with a
    /// locked chapter. Otherwise it sets the guard flag, starts the zoom toward the item's marker
    /// and begins the transition coroutine.
    /// </summary>
    public void OnChapterClick(ChapterInfoItem chapterInfo)
    {
        if (m_bDoingGotoChapter)
        {
            return;
        }
        
        if (chapterInfo == null)
        {
            return;
        }

        QuestTable.ChapterData chapData = chapterInfo.chapterData;
        if (chapData == null)
        {
            return;
        }
        
        if(chapData.chapterProcess == QuestProcess.LOCKED)
        {
            return;
        }
        
        m_bDoingGotoChapter = true;
        GameObject selectChapObj = chapterInfo.gameObject.transform.parent.gameObject;
        this.SetTargetPosition(true, selectChapObj);
        StartCoroutine(GotoChpater(chapData.chapterID));
    }

    /// <summary>
    /// Waits for the fade-out, passes the chosen chapter and a fade-in request to WindowStage
    /// through its static fields, then pushes the stage window and clears the guard.
    /// </summary>
    IEnumerator GotoChpater(int chapterID)
    {
        yield return Overlay.instance.FadeOut(0.5f);
            
        WindowStage.IsFadeInEffect = true;
        WindowStage.SelectChapterID = chapterID;
            
        WindowManager.instance.PushWindow<WindowStage>();
        
        m_bDoingGotoChapter = false;
    }

    public void OnChangeWorld(QuestSeason season)
    {
        // 버튼을 변경했을때만 메뉴 초기화
        if (QuestManager.instance.currQuestSeason == season)
        {
            return;
        }
        
        // Season 2 is blocked with a toast until it opens. If hard mode is selected, the category
        // falls back to MAIN, because season 2 is shown only in MAIN.
        if (season == QuestSeason.SEASON_2)
        {
            if (!TableManager.instance.GetTable<QuestTable>().IsSeason2ChapterOpen())
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_HardModeLock"));
                        
                return;
            }
            else
            {
                // Setting the season here as well as in GotoChangeWorld keeps QuestManager
                // consistent before the category is forced back to MAIN.
                if(QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
                {
                    QuestManager.instance.currQuestSeason = season;
                    QuestManager.instance.currentQuestCategory = QuestCategory.MAIN;
                }
            }
        }

        StartCoroutine(GotoChangeWorld(season));
    }

    /// <summary>
    /// Applies the season and refreshes the chapters synchronously, then waits for the overlay
    /// fade-in.
    /// </summary>
    IEnumerator GotoChangeWorld(QuestSeason season)
    {
        QuestManager.instance.currQuestSeason = season;
        this.SetSeasonObject(season);
        this.SetModeObject(QuestManager.instance.currentQuestCategory);

        UpdateChapterInfo();

        yield return StartCoroutine(Overlay.instance.FadeIn(0.5f, false));
    }
    
    /// <summary>
    /// Shared by the Normal and Hard buttons. The category arrives as the delegate parameter set in
    /// Awake.
    /// </summary>
    public void OnChangeMode(object value)
    {
        QuestCategory category = (QuestCategory)value;
        
        // 버튼을 변경했을때만 메뉴 초기화
        if (QuestManager.instance.currentQuestCategory == category)
        {
            return;
        }

        // 잠김
        if (category == QuestCategory.HARD)
        {
            if (!TableManager.instance.GetTable<QuestTable>().IsHardChapterOpen())
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_HardModeLock"));
                
                return;
            }
        }
        
        StartCoroutine(GotoChangeChpater(category));
    }

    /// <summary>
    /// Applies the category and rebuilds the chapters before the fade-in. The season is left
    /// unchanged.
    /// </summary>
    IEnumerator GotoChangeChpater(QuestCategory category)
    {
        QuestManager.instance.currentQuestCategory = category;
        
        this.SetModeObject(category);
            
        UpdateChapterInfo();

        yield return StartCoroutine(Overlay.instance.FadeIn(0.5f, false));
    }

    /// <summary>
    /// Tints the background and toggles the On and Off children of the two mode buttons. Any
    /// category other than MAIN or HARD leaves the visuals unchanged.
    /// </summary>
    private void SetModeObject(QuestCategory category)
    {
        switch (category)
        {
            case QuestCategory.MAIN:
                _backGroundTexture.color = new Color().SetFromHex("FFFFFFFF");
                _normalBtn.transform.Find("On").gameObject.SetActive(true);
                _normalBtn.transform.Find("Off").gameObject.SetActive(false);
                _hardBtn.transform.Find("On").gameObject.SetActive(false);
                _hardBtn.transform.Find("Off").gameObject.SetActive(true);
                break;
            case QuestCategory.HARD:
                _backGroundTexture.color = new Color().SetFromHex("900000FF");
                _normalBtn.transform.Find("On").gameObject.SetActive(false);
                _normalBtn.transform.Find("Off").gameObject.SetActive(true);
                _hardBtn.transform.Find("On").gameObject.SetActive(true);
                _hardBtn.transform.Find("Off").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Toggles the season buttons. Season 2 hides the bottom menu that holds the mode buttons,
    /// which matches season 2 allowing only MAIN.
    /// </summary>
    private void SetSeasonObject(QuestSeason season)
    {
        switch (season)
        {
            case QuestSeason.SEASON_1:
                _worldMap01Btn.transform.Find("On").gameObject.SetActive(true);
                _worldMap01Btn.transform.Find("Off").gameObject.SetActive(false);
                _worldMap02Btn.transform.Find("On").gameObject.SetActive(false);
                _worldMap02Btn.transform.Find("Off").gameObject.SetActive(true);
                _bottomMenuObj.SetActive(true);
                break;
            case QuestSeason.SEASON_2:
                _worldMap01Btn.transform.Find("On").gameObject.SetActive(false);
                _worldMap01Btn.transform.Find("Off").gameObject.SetActive(true);
                _worldMap02Btn.transform.Find("On").gameObject.SetActive(true);
                _worldMap02Btn.transform.Find("Off").gameObject.SetActive(false);
                _bottomMenuObj.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Entering and resuming both rebuild the whole map from QuestManager's current state.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWorldMap();
    }

    public override void OnExitWindow()
    {
        HideUtilWindowsForExit();
    }

    /// <summary>
    /// Passing saveState as true keeps the chapter nest restore info, so the popup can reopen on
    /// resume.
    /// </summary>
    public override void OnPauseWindow()
    {
        HideUtilWindows(true, false);
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWorldMap();
    }

    /// <summary>
    /// Returns true when a back press was used up by closing a sub window. The team window is
    /// handled before the chapter nest. After the team window closes, the chapter nest reopens if
    /// restore info exists. When the chapter nest is not active and saveState is false, its restore
    /// info is cleared.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        if (IsActiveWindow<WindowTeam>())
        {
            HideActiveWindow<WindowTeam>();
            if (hideOnlyFirst)
            {
                if (WindowChapterNest.IsRestoreWindow(GetMainWindowID()))
                {
                    onShowChapterNestList();
                }
                
                return true;
            }
        }
        
        if( IsActiveWindow<WindowChapterNest>()) 
        {
            var chapterNestWindow = WindowManager.instance.PeekWindow<WindowChapterNest>();
            if (hideOnlyFirst)
            {
                chapterNestWindow.OnBack();
                
                return true;
            }
            else
            {
                chapterNestWindow.SetWindowActive(false, true);
            }
        }
        else
        {
            if(!saveState) 
            {
                WindowChapterNest.clearRestoreWindowInfo();
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Back press order: ignored during a chapter transition, then closes one sub window, then pops
    /// the window stack, and otherwise goes home.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (m_bDoingGotoChapter)
        {
            return;
        }
        
        if (HideUtilWindows(false, true))
        {
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        WindowManager.instance.GotoHome();
    }
    
    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);
            
        //  자동 닫기인데 별도의 변수 두지 않고 처리.
        if (IsActiveWindow<WindowChapterNest>()) 
        {
            // This runs on both activation and deactivation, so any open chapter nest popup closes
            // either way.
            HideActiveWindow<WindowChapterNest>();
        }
    }

    // 가로, 세로모드 변경시 호출
    public void OnOrientationChanged()
    {
        // Each layout position is passed through CalcPosScreenRatio for the current orientation.
        if(RotationManager.Instance.isLandscape)
        {
            _topMenuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,300);
            _bottomMenuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-360);
            _topTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _chapterNestBtnobj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-535, -227);
            _worldMapParentObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(640, 0);
        }
        else
        {
            _topMenuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,580);
            _bottomMenuObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0,-530);
            _topTitleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112,605);
            _chapterNestBtnobj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-262,-330);
            _worldMapParentObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(360, 240);
        }
        
        // The panel rect is reset to the new screen size before re-centring, because
        // GetTargetPosition's limits depend on the clip region.
        this._backPanel.SetRect(0.0f, 0.0f, RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight);
        SetTargetPosition();
    }
    
    /// <summary>
    /// Starts a 0.1-second unscaled timer that carries the callback as its user object until the
    /// popup can be shown.
    /// </summary>
    private void ShowPopupChapterClearEffect(EventDelegate.Callback callBack = null)
    {
        TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 0.1f, true, ShowPopupChapterClearTimerHandler, callBack);
    }

    /// <summary>
    /// While UILoadingBase.Instance exists the handler does nothing. Once it is gone, it removes
    /// the timer, reloads the clear record and shows the popup with the callback. It then saves the
    /// record as shown so the popup is not shown again.
    /// </summary>
    private void ShowPopupChapterClearTimerHandler(int timerId, object obj)
    {
        if (UILoadingBase.Instance == null)
        {
            TimerManager.instance.RemoveTimer(timerId);
            QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().LoadClearChapterEffectData();
            EventDelegate.Callback callBack = (EventDelegate.Callback)obj;
            PopupManager.instance.ShowPopupChapterClear(chapterData, callBack);

            TableManager.instance.GetTable<QuestTable>().SaveClearChapterEffectData(chapterData, true);
        }
    }
}
