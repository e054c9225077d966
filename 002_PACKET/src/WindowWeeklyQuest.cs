/*
 * Main window listing the quests of one weekly chapter, chosen through the static selectedWeeklyId
 * before entry. On entry and resume it rebuilds the quest grid from the quest table, skips locked
 * quests, and wires each item's button to OnSelectQuest with that quest's list index. Choosing a
 * normal, boss or nest quest opens team select and remembers the index so OnResumeWindow can
 * reopen it; a story quest is started over the network directly. After SetRestoreLast, entry
 * checks today's weekly schedule and leaves for the challenge window if this chapter is closed or
 * past its end. OnOrientationChanged switches the layout between landscape and portrait.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowWeeklyQuest)]
public class WindowWeeklyQuest : BaseMainWindow
{

    #region Fields
    UIGrid _grid;
    System.DayOfWeek _selectDay;
	UITexture _backGroundTexture;
	TweenPosition _npcTweenPos;
	UITexture _npcTexture;
    /// <summary>
    /// Chapter ID of the weekly chapter to show; SetQuest, OnSelectQuest and the restore check in
    /// OnEnterWindow all read it.
    /// </summary>
    public static int selectedWeeklyId;

    //team select창이 꺼져있는 상태로 이 창이 활성화되어 있던 상태를 확인
    bool _isActiveTeamSelect = false;
	/// <summary>
	/// Index, as text, of the quest whose team select was opened; OnResumeWindow replays it through
	/// OnSelectQuest.
	/// </summary>
	string _lastQuestID;

	GameObject _titleBoxObj;
	GameObject _questBoxObj;

	/// <summary>
	/// Static so it outlives window instances; SetRestoreLast sets it, and the next OnEnterWindow
	/// consumes it once.
	/// </summary>
	static bool _bRestoreLast = false;

	#endregion Fields

	#region Public Methods
	public WindowWeeklyQuest()
	{
	}

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_WEEKLY_QUEST;
	}
	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_CHALLENGE;
	}

	public static void SetRestoreLast()
	{
		_bRestoreLast = true;
	}
	#endregion Public Methods

	#region Protected Methods
	void Start()
	{
	}
	void Update()
	{

	}
	/// <summary>
	/// Caches children by fixed paths, each assumed to exist. Awake runs before OnEnable, which
	/// needs these references for OnOrientationChanged.
	/// </summary>
	void Awake()
	{
		if(_titleBoxObj == null)
		{
			_titleBoxObj = transform.Find("WeekTitleBox").gameObject;
		}

		if(_questBoxObj == null)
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
	void OnEnable()
	{
		// Subscribes and applies the current orientation at once. Removing it later with a new
		// delegate works because delegates to the same method and target compare equal.
		RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(OnOrientationChanged);
		OnOrientationChanged();
	}

	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(OnOrientationChanged);
	}
    void SetQuest()
    {
		// For example, selectedWeeklyId 3 loads "background_weeklyquest_3".
		_backGroundTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/BackGround/background_weeklyquest_{0}", selectedWeeklyId));
        // Old items are removed before rebuilding, so repeated entry or resume does not duplicate
        // the list.
        _grid.DeleteAllChild();

		QuestTable.ChapterData weekDayChapterData = TableManager.instance.GetTable<QuestTable>().GetweekChapterData(selectedWeeklyId);
		_npcTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/QuestChapterImg/{0}", weekDayChapterData.chapterImageSprite));

        for (int i = 0; i < weekDayChapterData.questList.Count; ++i)
        {
			// Locked quests are skipped, but i still counts them, so button parameters stay valid
			// indexes into questList.
			if (weekDayChapterData.questList[i].questProcess == QuestProcess.LOCKED)
			{
				continue;
			}

            GameObject go = GameResource.LoadQuestListItem(_grid.gameObject, weekDayChapterData.questList[i]);
			// Names count down from the list size, so with 5 quests the first becomes "05" and the
			// last "01". Alphabetic sorting below then shows them in reverse list order.
			go.name = string.Format("{0:00}", weekDayChapterData.questList.Count - i);

            QuestListItem item = go.GetComponent<QuestListItem>();
            if (item.button.onClick == null)
                item.button.onClick = new List<EventDelegate>();

            // A handler is added only when the list is empty, so a reused item keeps one
            // OnSelectQuest delegate, whose first parameter carries the index.
            if (item.button.onClick.Count == 0)
            {
                item.button.onClick.Add(new EventDelegate(this, "OnSelectQuest"));
            }

            item.backgroundSprite.spriteName = string.Format("btn_difficultylevel{0}", weekDayChapterData.questList[i].difficultyLevel);
            // The index travels as text; OnSelectQuest turns it back into a number with int.Parse.
            item.button.onClick[0].parameters[0].value = i.ToString();
			item.descriptionLabel.SetTextByLocalizedString(weekDayChapterData.questList[i].descriptionID);
			item.totalAttackLabel.SetText(string.Format("{0:N0}", weekDayChapterData.questList[i].suggestBattlePower));
            item.SetData(weekDayChapterData.questList[i]);
        }

        _grid.sorting = UIGrid.Sorting.Alphabetic;
        _grid.Reposition();
    }

    /// <summary>
    /// Returns early when there is no free inventory slot or too few key items. The index is read
    /// against a freshly fetched chapter built the same way as the list in SetQuest.
    /// </summary>
    public void OnSelectQuest(object _val)
    {
        if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1))
        {
            return;
        }

        int index = int.Parse(_val.ToString());

        // 검증
        QuestTable.ChapterData weekChapterData = TableManager.instance.GetTable<QuestTable>().GetweekChapterData(selectedWeeklyId);

        QuestInfo _questInfo = weekChapterData.questList[index];
        if (!StaticFunction.CheckKeyItem(_questInfo.requireAP))
        {
            return;
        }

        // Quest types not listed here fall through and do nothing.
        switch (_questInfo.questType)
        {
            case QuestType.NORMAL:
            case QuestType.MIDDLEBOSS:
            case QuestType.BOSS:
            case QuestType.CHAPTERNEST:
                {
					WindowTeam window = WindowManager.instance.GetWindow<WindowTeam>();
					window.SetTeamSelectData(_questInfo);
					window.SetWindowActive(true);
                    // Remembered so OnResumeWindow can reopen team select when this window comes
                    // back.
                    _isActiveTeamSelect = true;
					_lastQuestID = _val.ToString();
                    break;
                }
            case QuestType.STORY:
                MetaNetworkManager.SendQuestStart(_questInfo.chapterID, _questInfo.questID);
                break;
        }
	}

    /// <summary>
    /// Clears the remembered team select so a later resume does not reopen it.
    /// </summary>
    public override void ResetUtilWindowOpenState()
    {
        _isActiveTeamSelect = false;
		_lastQuestID = string.Empty;
    }

	//hideOnlyFirst :  함수가 TRUE를 반환하기 전에 가장 먼저 꺼지는 창 하나만 숨기도록.
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		// Checks user info, then etc inventory, then team select, in that order, and returns
		// whether any of them was open.
		bool bHaveUtilWindow = false;

		if (this.IsActiveWindow<WindowUserInfo>())
		{
			WindowUserInfo win = WindowManager.instance.GetWindow<WindowUserInfo>();
			win.OnBack();
			bHaveUtilWindow = true;

			if (hideOnlyFirst == true)
				return true;
		}

		if (this.IsActiveWindow<WindowEtcInventory>())
		{
			this.HideActiveWindow<WindowEtcInventory>();
			bHaveUtilWindow = true;

			if (hideOnlyFirst == true)
				return true;
		}

		if (this.IsActiveWindow<WindowTeam>())
		{
			this.HideActiveWindow<WindowTeam>();
			bHaveUtilWindow = true;
			// When saveState is true, the remembered team select is cleared, so a resume after
			// this hide does not reopen it.
			if (saveState == true)
				_isActiveTeamSelect = false;

			if (hideOnlyFirst == true)
				return true;
		}

		return bHaveUtilWindow;
	}

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
        // Builds the list, then clears the remembered team select, so entering never starts with
        // one pending.
        Initialize();
		ResetUtilWindowOpenState();

		if( true == _bRestoreLast )
		{
			_bRestoreLast = false;

			//camera 처리
			if (VillageHud.instance != null)
				VillageHud.instance.Hide3dCamera(true);

			System.DateTime serTime = TimerManager.instance.GetServerTime();
			// DayOfWeek numbers Sunday as 0; this remaps to a Monday-based index used for
			// WeekDays. For example, Sunday 0 becomes 6 and Wednesday 3 becomes 2.
			int nCurWeek = (int)serTime.DayOfWeek;
			nCurWeek = (nCurWeek == 0 ? 6 : nCurWeek - 1);

			bool bGotoChallengeWindow = false;
			if (GameManager.instance.playerData.weeklyQuestList != null)
			{
				for (int i = 0; i < GameManager.instance.playerData.weeklyQuestList.Count; i++)
				{
					JsonWeeklyQuest weeklyQuestJson = GameManager.instance.playerData.weeklyQuestList[i];
					int nChapterID = int.Parse(weeklyQuestJson.ChapterId);
					if (nChapterID == WindowWeeklyQuest.selectedWeeklyId)
					{
						// A zero entry for today sends the player to the challenge window instead
						// of staying here.
						if (weeklyQuestJson.WeekDays[nCurWeek] == 0)
						{
							bGotoChallengeWindow = true;
							break;
						}

						if (weeklyQuestJson.Opened != null)
						{
							// Parsed with DateTime.Parse under the current culture and compared by
							// ticks against server time. Once server time is past the end, the
							// window is left.
							System.DateTime openEndTime = System.DateTime.Parse(weeklyQuestJson.Opened.End);
							if (serTime.Ticks > openEndTime.Ticks)
							{
								bGotoChallengeWindow = true;
								break;
							}
						}
					}
				}
			}

			if (bGotoChallengeWindow == true)
			{
				WindowManager.instance.GotoWindow<WindowChallenge>();
				return;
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
	/// Rebuilds the list, then reopens team select if it was open when the window was paused.
	/// </summary>
	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		Initialize();

        if (_isActiveTeamSelect)
		{
            //자동으로 열리게.
			OnSelectQuest(_lastQuestID);
        }
	}

	/// <summary>
	/// Back first closes one open utility window, then tries popping the window stack, and only
	/// then goes to the challenge window.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (HideUtilWindows(true, true) == true)
			return;

		if (TryToPopWindow() == true)
			return;

		WindowManager.instance.GotoWindow<WindowChallenge>();
	}
	#endregion Protected Methods

	#region Private Methods

	/// <summary>
	/// Positions come from CalcPosScreenRatio on fixed design coordinates. Landscape stretches the
	/// background to the UI root and hides the portrait strip; portrait keeps it at 1280x720 and
	/// shows the strip at root width.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape == true)
		{
			_titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);

			_backGroundTexture.transform.localPosition = Vector3.zero;
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

			_questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185f, 0f);

			_npcTweenPos.transform.localScale = Vector3.one;
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);
		}
		else
		{
			_titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);

			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 280f);
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

			_questBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -180f);

			_npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 330f);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-88f, 330f);
		}

		// Turning these objects off and on runs their enable handlers again, so components that
		// act on enable pick up the new layout and tween ends.
		_questBoxObj.SetActive(false);
		_questBoxObj.SetActive(true);

		_npcTweenPos.gameObject.SetActive(false);
		_npcTweenPos.gameObject.SetActive(true);
	}

	#endregion Private Methods
}
