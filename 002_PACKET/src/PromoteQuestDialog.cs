/*
 * Drives the promote-quest window, which moves between three panels: a chapter list, a quest list
 * for the chosen chapter, and a stage-info panel for the chosen quest. Awake resolves every child
 * reference by hierarchy path, and the other methods use them to switch which panel is active. The
 * window manager's enter, resume, pause and back callbacks control the flow in and out of the
 * window. A per-frame flag on the quest manager, set when the chapter list stops scrolling, keeps
 * UpdateChapterInfo running until a chapter is selected. OnOrientationChanged repositions and
 * resizes everything for landscape or portrait each time the window is enabled and whenever the
 * device rotates.
 */
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowPromoteQuest)]
public class PromoteQuestDialog : BaseMainWindow
{
    private PromoteQuestChapterBox _chapterBox;

    private PromoteQuestBox _questBox;

    private PromoteQuestStageInfo _promoteQuestStageInfo;

    private UIGrid _chapterGrid;
    private UIGrid _questGrid;

    private Transform _backButtonTransform;

    private GameObject _titleBoxObj;

    private UITexture _backGroundTexture;

    private TweenPosition _npcTweenPos;

    private GameObject _illustObject;

    private GameObject _stageInfoRightObj;

    private GameObject _stageInfoLeftObj;

    private UITexture _stageInfoBackGround;

    private UISprite _chapterListBackGroundSprite;

    private UISprite _questBackGroundSprite;

    private UITexture _bossinfoBackGroundTexture;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_PROMOTE_QUEST;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    private bool _isActiveEtcInventory { get; set; }

    private bool m_bOpenEtcInventory { get; set; }
    
    /// <summary>
    /// Each child lookup runs only while its field is still null, so a repeated Awake keeps
    /// references it already has; every path must exist under this transform, or Find returns null
    /// and the chained call throws.
    /// </summary>
    private void Awake()
    {
        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("TitleBox").gameObject;
        }

        if(_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if (_stageInfoRightObj == null)
        {
            _stageInfoRightObj = transform.Find("StageInfoBox/Window/Right").gameObject;
        }

        if (_stageInfoLeftObj == null)
        {
            _stageInfoLeftObj = transform.Find("StageInfoBox/Window/Left").gameObject;
        }

        if (_npcTweenPos == null)
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }

        if (_illustObject == null)
        {
            _illustObject = transform.Find("Npc").gameObject;
        }

        if (_chapterListBackGroundSprite == null)
        {
            _chapterListBackGroundSprite = transform.Find("ChapterBox/ChapterListBox/BackGround").GetComponent<UISprite>();
        }

        if (_questBackGroundSprite == null)
        {
            _questBackGroundSprite = transform.Find("QuestBox/QuestListBox/BackGround").GetComponent<UISprite>();
        }

        if (_bossinfoBackGroundTexture == null)
        {
            _bossinfoBackGroundTexture = transform.Find("StageInfoBox/Window/Left/BackGround").GetComponent<UITexture>();
        }

        if (_stageInfoBackGround == null)
        {
            _stageInfoBackGround = transform.Find("StageInfoBox/BackGround").GetComponent<UITexture>();
        }

        if (_questBox == null)
        {
            _questBox = transform.Find("QuestBox").GetComponent<PromoteQuestBox>();
        }

        if (_chapterBox == null)
        {
            _chapterBox = transform.Find("ChapterBox").GetComponent<PromoteQuestChapterBox>();
        }

        if (_promoteQuestStageInfo == null)
        {
            _promoteQuestStageInfo = transform.Find("StageInfoBox").GetComponent<PromoteQuestStageInfo>();
        }

        // The two grids are always looked up again and emptied, so the chapter and quest lists
        // start with no rows before anything fills them.
        _chapterGrid = transform.Find("ChapterBox/ChapterListBox/Scroll View/Grid").GetComponent<UIGrid>();
        NGUITools.DestroyChildren(_chapterGrid.transform);

        _questGrid = transform.Find("QuestBox/QuestListBox/Scroll View/Grid").GetComponent<UIGrid>();
        NGUITools.DestroyChildren(_questGrid.transform);

        // The scroll callbacks are assigned with "=", not "+=", so they replace any handler
        // already on the chapter and quest scroll views.
        _chapterBox.chapterScroll.onStoppedMoving = OnChapterScroll;
        _chapterBox.chapterScroll.onDragStarted = OnChapterDragStarted;

        _questBox.scrollView.onStoppedMoving = OnQuestScroll;
        _questBox.scrollView.onDragStarted = OnQuestDragStarted;

        if (_backButtonTransform == null)
        {
            _backButtonTransform = transform.Find("TopButton");
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Polls the quest manager's flag every frame; OnChapterScroll sets it, and UpdateChapterInfo
    /// clears it only once a chapter is selected, so until then this call repeats every frame.
    /// </summary>
    void Update()
    {
        if (GameManager.instance.questManager.isUpdateChapterImg)
        {
            UpdateChapterInfo();
        }
    }

    /// <summary>
    /// Awake runs before OnEnable on the same object, so the fields used by OnOrientationChanged
    /// are already set; the immediate call applies the layout for the current orientation.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    /// <summary>
    /// Unsubscribing here balances the subscription in OnEnable, so repeated enable/disable cycles
    /// never register the handler more than once.
    /// </summary>
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Steps back one level, starting from whichever panel is visible: stage info returns to the
    /// quest list, the quest list returns to chapters, and the chapter list hands off to the shared
    /// back-button handler.
    /// </summary>
    public void OnChapterBack()
    {
        if (_chapterBox.gameObject.activeSelf == true)
        {
            StaticFunction.OnBackButton(_backButtonTransform);
        }
        else if (_promoteQuestStageInfo.gameObject.activeSelf == true)
        {
            _promoteQuestStageInfo.gameObject.SetActive(false);
            _questBox.gameObject.SetActive(true);
        }
        else if (_questBox.gameObject.activeSelf == true)
        {
            _questBox.gameObject.SetActive(false);
            _chapterBox.gameObject.SetActive(true);
        }
        
    }

    public void OnMainMenu()
    {
        StaticFunction.ToggleMainMenuButtonGroup();
    }

    /// <summary>
    /// Raises the chapter-update flag after forwarding the scroll stop, which makes Update call
    /// UpdateChapterInfo on the following frames.
    /// </summary>
    public void OnChapterScroll()
    {
        _chapterBox.OnScoll();

        GameManager.instance.questManager.isUpdateChapterImg = true;
    }

    public void OnChapterDragStarted()
    {
        _chapterBox.OnDragStarted();
    }

    public void OnQuestScroll()
    {
        _questBox.OnScoll();
    }

    public void OnQuestDragStarted()
    {
        _questBox.OnDragStarted();
    }

    /// <summary>
    /// Clears the update flag only when a current chapter exists; with none selected it returns
    /// early and leaves the flag set.
    /// </summary>
    public void UpdateChapterInfo()
    {
        if(_chapterBox.curChapter == null )
        { 
           return;            
        }

        GameManager.instance.questManager.isUpdateChapterImg = false;
    }

	/// <summary>
	/// Reports whether the quest list was open. If so, it replaces the NPC illustration with the
	/// one for the main character's class and returns to the chapter list. For a class name of "X",
	/// the prefab path is "UI/M4_UI/CharacterUI/Npc_X".
	/// </summary>
	private bool TurnOffQuestBox()
	{
		if( _questBox.gameObject.activeSelf )
		{
			int i;
			Transform child;

			for ( i = 0; i < _illustObject.transform.childCount; ++i )
			{
				child = _illustObject.transform.GetChild(i);
				NGUITools.Destroy( child.gameObject );	
			}	

			string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID).className);
			NGUITools.AddChild( _illustObject, jRes.LoadData_UI<GameObject>(path) );

			_npcTweenPos.gameObject.SetActive(true);
			_questBox.gameObject.SetActive(false);
			_chapterBox.gameObject.SetActive(true);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Re-shows the NPC that ShowStageInfo hid, then returns from stage info to the quest list.
	/// </summary>
	private bool TurnOffStageInfoBox()
	{
		if( _promoteQuestStageInfo.gameObject.activeSelf )
		{
			_npcTweenPos.gameObject.SetActive(true);
			_promoteQuestStageInfo.gameObject.SetActive( false );
			_questBox.gameObject.SetActive( true );

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets the window to its starting state: main-character illustration reloaded, with only the
	/// chapter list visible.
	/// </summary>
	private void TurnOnChapterBox()
	{
		int i;
		Transform child;

		for ( i = 0; i < _illustObject.transform.childCount; ++i )
		{
			child = _illustObject.transform.GetChild(i);
			NGUITools.Destroy( child.gameObject );	
		}	

		string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID).className);
		NGUITools.AddChild( _illustObject, jRes.LoadData_UI<GameObject>(path) );

		_chapterBox.gameObject.SetActive(true);
		_questBox.gameObject.SetActive(false);
		_promoteQuestStageInfo.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Casts the id to the class enum; if the player has no character of that class, the current
	/// illustration is left in place.
	/// </summary>
	public void ChangeChapterClass(int classID)
	{
		CharacterClassType ClassType = (CharacterClassType)classID;
		CharacterData characterData = GameManager.instance.playerData.GetCharacterDataByClassType(ClassType);
		
		if(characterData != null)
		{
			int i;
			Transform child;

			for ( i = 0; i < _illustObject.transform.childCount; ++i )
			{
				child = _illustObject.transform.GetChild(i);
				NGUITools.Destroy( child.gameObject );	
			}	

			string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", characterData.className);
			NGUITools.AddChild( _illustObject, jRes.LoadData_UI<GameObject>(path) );
		}
	}

	/// <summary>
	/// Rebuilds the chapter list and resets to it on every entry. If SetRestoreLast was called
	/// beforehand, it then reopens the last chapter's quest list once and clears the static flag,
	/// so later entries start from chapters.
	/// </summary>
	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
		if( this.IsActiveWindow<WindowCharacterMenu>() == true )
		{
			this.HideActiveWindow<WindowCharacterMenu>();
		}

		_chapterBox.SetList();
		TurnOnChapterBox();

		if (true == _bRestoreLast)
		{
			_chapterBox.OnSelectChapter( _lastChapterData );
			_chapterBox.gameObject.SetActive(false);
			_questBox.gameObject.SetActive(true);
			_bRestoreLast = false;

			if (VillageHud.instance != null)
				VillageHud.instance.Hide3dCamera(true);
		}
    }

    /// <summary>
    /// After OnOpenQuestTeamSelect has recorded a quest, resuming this window reselects that quest
    /// in the quest box.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        if (_isActiveTeamSelect == true)
        {
            _questBox.OnSelectQuest(_lastQuestID);
        }
    }

    /// <summary>
    /// Back is handled in a fixed order, and each step returns as soon as it closes something:
    /// utility windows, the quest list, stage info, the window stack, then home. The quest list and
    /// stage info are never both open, because ShowStageInfo hides the quest list. So from stage
    /// info, TurnOffQuestBox returns false, and TurnOffStageInfoBox brings the quest list back.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (this.HideUtilWindows(true, true) == true)
        {
            this.SetWindowActive(true);
            return;
        }

		if (TurnOffQuestBox() == true)
		{
			return;
		}

		if (TurnOffStageInfoBox() == true)
		{
			return;
		}

		if (TryToPopWindow() == true)
		{
			return;
		}

		WindowManager.instance.GotoHome();
    }

	/// <summary>
	/// Hides the NPC and the quest list; the stage-info panel fills itself and activates itself
	/// inside its own ShowStageInfo.
	/// </summary>
	public void ShowStageInfo( PromoteQuestInfo inInfo )
	{
		_npcTweenPos.gameObject.SetActive(false);

		_questBox.gameObject.SetActive ( false );
		_promoteQuestStageInfo.ShowStageInfo( inInfo ) ;
	}

	private bool _isActiveTeamSelect = false;
    private string _lastQuestID;

	/// <summary>
	/// Static, so the restore request survives until the next OnEnterWindow on any instance of this
	/// window; _lastChapterData is static for the same reason.
	/// </summary>
	private static bool _bRestoreLast = false;
	public static void SetRestoreLast()
	{
		_bRestoreLast = true;
	}

	public static QuestTable.ChapterData _lastChapterData
	{
		get; set;
	}

    /// <summary>
    /// Records the quest whose team selection was opened, so OnResumeWindow can reselect it when
    /// this window comes back.
    /// </summary>
    public void OnOpenQuestTeamSelect(string questID)
    {
        _isActiveTeamSelect = true;
        _lastQuestID = questID;
    }

    public override void SetWindowActive(bool _active)
    {
        base.SetWindowActive(_active);
    }

	public override void OnPauseWindow()
	{
		HideUtilWindowsForPause();
	}

	public override void OnExitWindow()
	{
		HideUtilWindowsForExit();
	}

	public override void ResetUtilWindowOpenState()
	{
		m_bOpenEtcInventory = false;
	}

	/// <summary>
	/// Returns true when the etc inventory was open and has been hidden. With saveState, it also
	/// records the inventory as closed. Only that one window is checked, so hideOnlyFirst gives the
	/// same result either way.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		bool bHideWindow = false;

		if (this.IsActiveWindow<WindowEtcInventory>() == true)
		{
			this.HideActiveWindow<WindowEtcInventory>();
			bHideWindow = true;

			if (saveState == true)
			{
				m_bOpenEtcInventory = false;
			}

			if (hideOnlyFirst == true)
			{
				return true;
			}
		}

		return bHideWindow;
	}

	/// <summary>
	/// Sizes and places each element for the current orientation; the layout values in each branch
	/// are fixed numbers passed through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 0.0f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _npcTweenPos.transform.localScale = new Vector3(1, 1,1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000.0f, -376.0f);
            // Overwrites the y that CalcPosScreenRatio returned, so in landscape only the NPC's x
            // follows the screen-ratio conversion and its height stays at -376.
            _npcTweenPos.from.y = -376;
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-275.0f, -376.0f);
            _npcTweenPos.to.y = -376;

            _chapterListBackGroundSprite.height = 595;
            _questBackGroundSprite.height = 595;
            _bossinfoBackGroundTexture.height = 578;
            _bossinfoBackGroundTexture.width = 420;

            _chapterBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184, 0);

            _questBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184, 0);

            _stageInfoRightObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(262, 0);
            _stageInfoLeftObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-357, 0);

        }
        else
        {
            // In portrait, the main background keeps a fixed 1280x720 size; the portrait overlay
            // is then stretched to the UI root width instead.
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 278.0f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580.0f, 30.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-95.0f, 30.0f);

            _chapterListBackGroundSprite.height = 580;
            _questBackGroundSprite.height = 580;
            _bossinfoBackGroundTexture.height = 430;
            _bossinfoBackGroundTexture.width = 625;

            _chapterBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -185f);

            _questBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -185f);

            _stageInfoRightObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -210f);
            _stageInfoLeftObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 305f);
        }

        // The stage-info backdrop always covers the full UI root, whatever the orientation.
        _stageInfoBackGround.height = RotationManager.Instance.uirootHeight;
        _stageInfoBackGround.width = RotationManager.Instance.uirootWidth;

        // Each panel is switched off and back to its previous state, which fires
        // OnDisable/OnEnable on the panels that were active. Components that lay themselves out on
        // enable then pick up the new positions, and hidden panels stay hidden.
        bool _npcActive = _npcTweenPos.gameObject.activeSelf;
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(_npcActive);

        bool _chapterBoxActive = _chapterBox.gameObject.activeSelf;
        _chapterBox.gameObject.SetActive(false);
        _chapterBox.gameObject.SetActive(_chapterBoxActive);

        bool _questBoxActive = _questBox.gameObject.activeSelf;
        _questBox.gameObject.SetActive(false);
        _questBox.gameObject.SetActive(_questBoxActive);

        bool _promoteQuestStageInfoActive = _promoteQuestStageInfo.gameObject.activeSelf;
        _promoteQuestStageInfo.gameObject.SetActive(false);
        _promoteQuestStageInfo.gameObject.SetActive(_promoteQuestStageInfoActive);
    }	
}
