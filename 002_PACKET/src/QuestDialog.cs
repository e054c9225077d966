/*
 * Drives the quest window, which switches between a chapter list box and a quest list box over a
 * zoomable area map. Awake caches child objects, clears both scroll grids and hooks the scroll
 * callbacks. Update then eases the map each frame toward a target scale and position set by
 * RefreshQuestMapPosition. The window manager calls OnEnterWindow, OnPauseWindow, OnResumeWindow
 * and OnExitWindow. The back button unwinds one layer per press: helper windows first, then the
 * quest list, then the window stack. Two flag pairs carry state across calls: the static restore
 * flag with its chapter, and the team-select flag with its quest ID.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
// [일반] 퀘스트 양식 다이얼로그
///////////////////////////////////////////////////////////////////////////////
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowQuest)]
public class QuestDialog : BaseMainWindow {

    /// <summary>
    /// Fraction of the remaining gap covered per second of frame time. At 60 fps, deltaTime is
    /// about 1/60, so each frame moves the map about 0.1 of the way to its target.
    /// </summary>
    private const float LERP_SPEED = 6f;

	QuestChapterBox				_chapterBox;                    // 퀘스트 챕터 리스트 박스
    QuestBox                    _questBox;                      // 퀘스트 리스트 박스

    UIButton	                _mainChapterButton;             // 메인 챕터 버튼
    UIButton	                _mainSubButton;                 // 서브 챕터 버튼

    UIGrid                      _chapterGrid;                   // 챕터 스크롤 뷰용 그리드
    UIGrid                      _questGrid;                     // 퀘스트 스크롤 뷰용 그리드

    Transform                   _questMapTransform;
	/// <summary>
	/// Filled in Awake in hierarchy order, so index i holds the area whose ID is i + 1.
	/// </summary>
	List<Transform>				_questMapAreaTransform = new List<Transform>();


    /// <summary>
    /// Target values that UpdateQuestMapTransform eases the map toward, set by
    /// RefreshQuestMapPosition.
    /// </summary>
    public float _targetScale = 1f;
    public Vector3 _targetPosition = Vector3.zero;

	Transform					_backButtonTransform = null;	// back button
	/// <summary>
	/// Set by OnOpenQuestTeamSelect and read by OnResumeWindow to reselect _lastQuestID after the
	/// team window closes.
	/// </summary>
	private bool				_isActiveTeamSelect = false;
	private bool		        _isActiveEtcInventory {get; set; }
	private string				_lastQuestID = string.Empty;
	/// <summary>
	/// One-shot flag that OnEnterWindow consumes. When it is set, the window reopens on
	/// _lastChapterData's quest list instead of the chapter list.
	/// </summary>
	static public bool			_bRestoreLast = false;
	static public QuestTable.ChapterData		_lastChapterData {get; set;}
	
	public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_NORMAL_QUEST; }
	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_QUEST; }

	/// <summary>
	/// Must be called before the window is entered for the restore to happen.
	/// </summary>
	static public void SetRestoreLast()
	{
		_bRestoreLast = true;
	}
	
	
    // 컴포넌트 초기화
    void Awake()
    {
        if (null == _mainChapterButton) 
		{
            _chapterBox		   = this.transform.Find("ChapterBox").GetComponent<QuestChapterBox>();
            _mainChapterButton = this.transform.Find("ChapterBox/BtnMainMission").GetComponent<UIButton>();
            _mainSubButton     = this.transform.Find("ChapterBox/BtnSubMission").GetComponent<UIButton>();
        }

        if (_questBox == null) 
            _questBox = this.transform.Find("QuestBox").GetComponent<QuestBox>();

        // The table switches decide whether each category button is clickable.
        _mainChapterButton.isEnabled = TableManager.instance.GetTable<QuestTable>().enabledMainChapter;
        _mainSubButton.isEnabled = TableManager.instance.GetTable<QuestTable>().enabledSubChapter;

        _chapterGrid = this.transform.Find("ChapterBox/ChapterListBox/Scroll View/Grid").GetComponent<UIGrid>();
        // Removes any rows left in the prefab, so the boxes can fill the grids themselves.
        NGUITools.DestroyChildren(_chapterGrid.transform);

        _questGrid = this.transform.Find("QuestBox/QuestListBox/Scroll View/Grid").GetComponent<UIGrid>();
        NGUITools.DestroyChildren(_questGrid.transform);

        // These callbacks replace any earlier handlers rather than adding to them.
        _chapterBox.chapterScroll.onStoppedMoving = OnChapterScroll;
        _chapterBox.chapterScroll.onDragStarted = OnChapterDragStarted;

        _questBox.scrollView.onStoppedMoving = OnQuestScroll;
        _questBox.scrollView.onDragStarted = OnQuestDragStarted;
        _questMapTransform = transform.Find("MapIllust/BackGround");
		for ( int i = 0; i < _questMapTransform.childCount; ++i )
		{
			Transform child = _questMapTransform.GetChild(i);
			_questMapAreaTransform.Add(child);
		}
		if ( _backButtonTransform == null )
		{
			_backButtonTransform = this.transform.Find("TopButton");
		}
	}

    // 컴포넌트 초기화 이후 호출
    void Start()
    {
    }

    void Update()
    {
        // The flag is raised by OnChapterScroll and cleared by UpdateChapterInfo, so the refresh
        // runs once per scroll stop.
        if (GameManager.instance.questManager.isUpdateChapterImg) 
            UpdateChapterInfo();
        UpdateQuestMapTransform();
    }

    void OnEnable()
    {

    }

    public override void Close()
    {
    }

    // 메인 퀘스트 선택
    public void OnMainQuest()
    {
        _chapterBox.SetList(QuestCategory.MAIN);
        GameManager.instance.questManager.isUpdateChapter = true;            
    }

    // 서브 퀘스트 선택
    public void OnSubQuest()
    {
        _chapterBox.SetList(QuestCategory.SUB);
        GameManager.instance.questManager.isUpdateChapter = true;
    }

    // 챕터 박스 <-> 퀘스트 박스 스위칭
    public void OnChapterBack()
    {
        // When the chapter list is already showing, there is no inner layer left, so the shared
        // back handling runs on the TopButton object.
        if (_chapterBox.gameObject.activeSelf) {
			StaticFunction.OnBackButton( _backButtonTransform );
		}
        else if (_questBox.gameObject.activeSelf) {
            _questBox.gameObject.SetActive(false);
            _chapterBox.gameObject.SetActive(true);
        }
    }

    // 메인 메뉴 버튼 그룹 토글
    public void OnMainMenu()
    {
        StaticFunction.ToggleMainMenuButtonGroup();
    }

    // 챕터 스크롤 뷰 스크롤
    public void OnChapterScroll()
    {
        _chapterBox.OnScoll();
        GameManager.instance.questManager.isUpdateChapterImg = true;
    }

    // 챕터 스크롤 뷰 드래그 시작
    public void OnChapterDragStarted()
    {
        _chapterBox.OnDragStarted();
    }

    // 퀘스트 스크롤 뷰 스크롤
    public void OnQuestScroll()
    {
        _questBox.OnScoll();
    }

    // 퀘스트 스크롤 뷰 드래그 시작
    public void OnQuestDragStarted()
    {
        _questBox.OnDragStarted();
    }

    // 선택 챕터 이미지들 정보 갱신
    public void UpdateChapterInfo()
    {
        // With no current chapter, the flag stays set and the check is retried on the next Update.
        if (_chapterBox.curChapter == null)
            return;
                      
        GameManager.instance.questManager.isUpdateChapterImg = false;
    }

    // 퀘스트 지도 갱신
    public void RefreshQuestMapPosition(bool zoom, int focusAreaId)
    {
        // focusAreaId is 1-based. For example, ID 2 reads child index 1. If that child sits at
        // (100, 50, 0), scale 1.5 gives a target of (-150, -75, 0), and the x shift makes it
        // (-470, -75, 0). This centres the area in the scaled map.
        if( zoom )
        {
            _targetScale = 1.5f;
            _targetPosition = -_questMapAreaTransform[focusAreaId-1].localPosition * _targetScale;
			_targetPosition.x -= 320f;
        }
        else
        {
            _targetScale = 1f;
            _targetPosition = Vector3.zero;
        }
    }
    
    void UpdateQuestMapTransform()
    {
        // Lerp with a per-frame factor approaches the target asymptotically, so the map settles
        // smoothly rather than snapping.
        _questMapTransform.localPosition = Vector3.Lerp(_questMapTransform.localPosition, _targetPosition, Time.deltaTime * LERP_SPEED);
        _questMapTransform.localScale = Vector3.Lerp(_questMapTransform.localScale, new Vector3(_targetScale, _targetScale, _targetScale), Time.deltaTime * LERP_SPEED);
	}

	public override void ResetUtilWindowOpenState()
	{
		_isActiveTeamSelect = false;
		_isActiveEtcInventory = false;
		_lastQuestID = string.Empty;		
	}
	
	/// <summary>
	/// Checks the user info, etc inventory and team windows in that order. With hideOnlyFirst it
	/// closes only the first open one, so each back press peels off one window. saveState clears
	/// the matching reopen flag so a resume does not reopen it. The result is true if any window
	/// was closed.
	/// </summary>
	public override bool HideUtilWindows( bool saveState, bool hideOnlyFirst )
	{
		bool result = false;
		
		if ( IsActiveWindow<WindowUserInfo>() == true )
		{
			WindowUserInfo userInfo = WindowManager.instance.GetWindow<WindowUserInfo>();
			userInfo.OnBack();
			result = true;
			if ( hideOnlyFirst == true )
				return true;			
		}		

		if ( IsActiveWindow<WindowEtcInventory>() == true )
		{
			HideActiveWindow<WindowEtcInventory>();
			result = true;
			if ( saveState == true ) 
				_isActiveEtcInventory = false;
			if ( hideOnlyFirst == true )
				return true;
		}
		
		if ( IsActiveWindow<WindowTeam>() == true )
		{
			HideActiveWindow<WindowTeam>();
			result = true;
			if ( saveState == true ) 	
				_isActiveTeamSelect = false;
			if ( hideOnlyFirst == true )
				return true;
		}
		
		return result;
	}

	/// <summary>
	/// Returns true only when it actually switched from the quest list back to the chapter list,
	/// which lets the back-button chain stop there.
	/// </summary>
	private bool TurnOffQuestBox()
	{
		if ( _questBox.gameObject.activeSelf == true )
		{
            _questBox.gameObject.SetActive(false);
            _chapterBox.gameObject.SetActive(true);
			return true;
		}
		
		return false;
	}
	
	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
        // Every entry starts from the main chapter list, even when a restore follows.
        OnMainQuest();              // 메인 퀘스트 선택
        TurnOffQuestBox();          // 챕터 화면으로 전환

        ResetUtilWindowOpenState();
		if ( _bRestoreLast == true )
		{
			// The restore runs after the reset, so the chapter selection and quest list view win
			// over the defaults above. The flag is cleared so it fires only once.
			_chapterBox.OnSelectChapter(_lastChapterData);
			_chapterBox.gameObject.SetActive(false);
			_questBox.gameObject.SetActive(true);			
			_bRestoreLast = false;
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
		// Brings the quest list back to the quest that opened the team window.
		if ( _isActiveTeamSelect == true )
		{
			_questBox.OnSelectQuest(_lastQuestID);
		} 		
	}
	
	public override void OnClickBackButton()
	{
		// Each step returns as soon as it handles the press. Home is reached only when there is
		// nothing to close, nothing to switch back from and nothing to pop.
		if ( HideUtilWindows(true, true) == true )
			return;

		if ( TurnOffQuestBox() == true )
			return;
			
		if ( TryToPopWindow() == true )
			return;	
		
		WindowManager.instance.GotoHome();
	}	
	
	public void OnOpenQuestTeamSelect( string questID )
	{
		_isActiveTeamSelect = true;
		_lastQuestID = questID;
	}
}
