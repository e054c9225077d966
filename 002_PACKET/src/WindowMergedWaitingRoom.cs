/*
 * Container popup that switches between the normal, chapter and event nest waiting rooms. Each
 * Show method sets whether the popup runs in merged mode, re-initialises all three rooms, marks a
 * category checkbox, and calls ChangeCategory, which activates the matching room and calls its
 * Init. Joining takes two steps: OnJoin only asks for the room's details, and OnRecvRoomInfo then
 * picks the room window by nest type. For room-number searches it also checks key items and event
 * play counts before asking the chosen window to join. The back button lets each child room handle
 * the press before the popup closes.
 */
using UnityEngine;

public class WindowMergedWaitingRoom : MonoBehaviour
{
	private WindowWaitingRoom _windowNormalNest;
	private WindowChapterWaitingRoom _windowChapterNest;
	private WindowEventWaitingRoom _windowEventNest;
	private UI_CheckBoxGroup categoryGroup;

	private bool _joinByRoomSearch = false;

	/// <summary>
	/// True when the popup offers all categories. The Show methods for a single nest set it to
	/// false, which hides the category bar and the create and sort buttons.
	/// </summary>
	private bool useForMerged = true;    // M: mergeNestPopup,    S: normalNestPopup

	public WindowWaitingRoom windowNormalNest
	{
		get
		{
			return _windowNormalNest;
		}
	}

	public WindowChapterWaitingRoom windowChapterNest
	{
		get
		{
			return _windowChapterNest;
		}
	}

	public WindowEventWaitingRoom windowEventNest
	{
		get
		{
			return _windowEventNest;
		}
	}

	public bool UseForMerged
	{
		get
		{
			return useForMerged;
		}
	}

	public bool JoinByRoomSearch
	{
		get { return _joinByRoomSearch; }
		set { _joinByRoomSearch = value; }
	}

	private void Awake()
	{
		_windowNormalNest  = transform.Find("Window/ScrollBox/ScrollNormalNest").GetComponent<WindowWaitingRoom>();
		_windowChapterNest = transform.Find("Window/ScrollBox/ScrollChapterNest").GetComponent<WindowChapterWaitingRoom>();
		_windowEventNest = transform.Find("Window/ScrollBox/ScrollEventNest").GetComponent<WindowEventWaitingRoom>();
		categoryGroup      = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();

		UIButton closeButton = transform.Find("Window/BtnClose").GetComponent<UIButton>();

		// The close handler is added only when the button has no onClick handlers yet, so it never
		// stacks on an existing one.
		if (closeButton.onClick.Count == 0)
		{
			closeButton.onClick.Add(new EventDelegate(this, "OnClickBackButton"));
		}
	}

	/// <summary>
	/// The main-menu button group state follows this popup's visibility: it is set on enable and
	/// cleared on disable. Both steps are skipped when no village HUD exists.
	/// </summary>
	void OnEnable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR, true);
	}

	void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR, false);
	}

	/// <summary>
	/// Category index 1 is the normal nest tab. The quest and AP label come from the nest table
	/// entry for the currently selected normal nest.
	/// </summary>
	public void ShowAsNormalNest()
	{
		useForMerged                        = false;

		_windowNormalNest.Initialize();
		_windowChapterNest.Initialize();
		_windowEventNest.Initialize();

		NestQuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetNestQuestInfo(QuestManager.instance.selectedNestInfo.questID);

		_windowNormalNest.SetQuestAndDifficulty (questInfo.questID, questInfo.difficultyLevel);
		_windowNormalNest.SetApLabel(questInfo.requireAP);
		categoryGroup.SetCheckBoxState (1, true);
		ChangeCategory();
	}

	public void ShowAsChapterNest(QuestInfo info)
	{
		QuestManager.instance.selectedChapterNestInfo = info;
		useForMerged               = false;

		_windowNormalNest.Initialize();
		_windowChapterNest.Initialize();
		_windowEventNest.Initialize();

		_windowChapterNest.SetQuestAndDifficulty(info.questID, info.difficultyLevel);
		_windowChapterNest.SetApLabel(info.requireAP);
		categoryGroup.SetCheckBoxState(0, true);
		ChangeCategory();
	}

	public void ShowAsEventNest(QuestInfo info)
	{
		QuestManager.instance.selectedEventNestInfo = info;
		useForMerged           = false;

		_windowNormalNest.Initialize();
		_windowChapterNest.Initialize();
		_windowEventNest.Initialize();

		_windowEventNest.SetQuestAndDifficulty(info.questID, info.difficultyLevel);
		_windowEventNest.SetApLabel(info.requireAP);
		categoryGroup.SetCheckBoxState(2, true);
		ChangeCategory();
	}
	
	/// <summary>
	/// Clears the selected chapter and every stored nest selection, then opens on the chapter tab
	/// (index 0).
	/// </summary>
	public void ShowAsMerged ()
	{
		useForMerged = true;
		_windowNormalNest.Initialize();
		_windowChapterNest.Initialize();
		_windowEventNest.Initialize();
		
		WindowStage.SelectChapterID = 0;
		QuestManager.instance.selectedChapterNestInfo = null;
		QuestManager.instance.selectedNestInfo = null;
		QuestManager.instance.selectedEventNestInfo = null;
		
		categoryGroup.SetCheckBoxState(0, true);
		ChangeCategory();
	}

	/// <summary>
	/// Checkbox index 0 maps to chapter, 1 to normal and 2 to event; any other index leaves the
	/// room windows as they are. Only the activated window gets Init, which sends its room list
	/// request.
	/// </summary>
	public void ChangeCategory()
	{
		gameObject.SetActive(true);
		categoryGroup.gameObject.SetActive(useForMerged);
		_windowNormalNest.ShowCreateBtnAndSortBtn(useForMerged);
		_windowChapterNest.ShowCreateBtnAndSortBtn(useForMerged);
		_windowEventNest.ShowCreateBtnAndSortBtn(useForMerged);

		switch (categoryGroup.GetSelectCheckBoxIndex())
		{
			case 0:
				_windowNormalNest.gameObject.SetActive(false);
				_windowChapterNest.gameObject.SetActive(true);
				_windowEventNest.gameObject.SetActive(false);

				_windowChapterNest.Init();
				break;
			case 1:
				_windowNormalNest.gameObject.SetActive(true);
				_windowChapterNest.gameObject.SetActive(false);
				_windowEventNest.gameObject.SetActive(false);
				_windowNormalNest.Init();
				break;

			case 2:
				_windowNormalNest.gameObject.SetActive(false);
				_windowChapterNest.gameObject.SetActive(false);
				_windowEventNest.gameObject.SetActive(true);

				_windowEventNest.Init();
				break;
		}
	}

	/// <summary>
	/// Refreshes only the first active window found, checking chapter, then normal, then event.
	/// </summary>
	public void RefreshListActiveWindow()
	{
		if (_windowChapterNest.gameObject.activeSelf)
		{
			_windowChapterNest.OnRefresh();
		}
		else if (_windowNormalNest.gameObject.activeSelf)
		{
			_windowNormalNest.OnRefresh();
		}
		else if (_windowEventNest.gameObject.activeSelf)
		{
			_windowEventNest.OnRefresh();
		}
	}

	/// <summary>
	/// Room-number joining is reported only when the search panel of the normal or chapter window
	/// is open.
	/// </summary>
	NEST_JOIN_TYPE GetJoinType()
	{
		if (windowNormalNest.roomSearch.gameObject.activeSelf || windowChapterNest.roomSearch.gameObject.activeSelf)
		{
			return NEST_JOIN_TYPE.ROOM_NUMBER;
		}

		return NEST_JOIN_TYPE.FROM_LIST;
	}

	/// <summary>
	/// Picks the window from the room's nest type. An unrecognised type falls back to the first
	/// active window (normal, chapter, event), or null if none is active.
	/// </summary>
	WindowWaitingBase GetAcriveWindow(room_data roomData)
	{
		if (roomData.nesttype == (int)NEST_TYPE.NEST)
		{
			return windowNormalNest;
		}
		else if (roomData.nesttype == (int)NEST_TYPE.CHAPTER_NEST)
		{
			return windowChapterNest;
		}
		else if (roomData.nesttype == (int)NEST_TYPE.EVENT_NEST)
		{
			return windowEventNest;
		}
		else
		{
			if (windowNormalNest.gameObject.activeSelf == true)
			{
				return windowNormalNest;
			}

			if (windowChapterNest.gameObject.activeSelf == true)
			{
				return windowChapterNest;
			}

			if (windowEventNest.gameObject.activeSelf == true)
			{
				return windowEventNest;
			}
		}

		return null;
	}

	public void OnJoin(room_data roomData)
	{
		SimulationManager.instance.SendGetNestRoomInfo(GameManager.instance.playerGUID, roomData.channel);
	}

	public void OnRecvRoomInfo(room_data roomData)
	{
		WindowWaitingBase win = GetAcriveWindow(roomData);
		if (win == null)
		{
			GLog.Debug.LogError("no nest waiting room pop up activated !!!");
		}

		// Room-number searches need extra checks and a confirm popup. Rooms chosen from the list
		// are joined directly.
		if (JoinByRoomSearch == true)
		{
			Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
			QuestInfo questInfo   = roomData.GetQuestInfo();
			// The cost is reduced by the table rate and truncated: requireAP 10 with a rate of
			// 0.25 gives 10 - (int)2.5 = 8.
			int   requireAP = questInfo.requireAP - (int)((float)questInfo.requireAP * TableManager.instance.GetTable<GeneralSetting>().nest_decrease_cost_rate);
			if (StaticFunction.CheckKeyItem(requireAP) == false)
			{
				return;
			}

			// This entry is looked up for every quest type but used only for event nests, matched
			// by chapter ID.
			JsonEventQuest info = GameManager.instance.playerData.eventQuestList.Find(x => x.ChapterID == questInfo.chapterID );

			if (questInfo.questType == QuestType.EVENTNEST)
			{
				if (info == null)
				{
					Overlay.instance.ActivateToastMessageLocalized("GameUI_Common_NotEnoughJoinCount");
					return;
				}

				// A PlayMax of 0 skips the count check and uses the popup without counts.
				// Otherwise a player at or above the cap is stopped.
				if (info.PlayMax != 0 && info.PlayCount >= info.PlayMax)
				{
					Overlay.instance.ActivateToastMessageLocalized("GameUI_Common_NotEnoughJoinCount");
					return;
				}

				if (info.PlayMax == 0)
				{
					PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_RecheckUseKey_Multi2"), requireAP),
					                                         TableManager.instance.GetStringData("GameUI_Common_Ok"), delegate
					{
						Overlay.instance.ActivateLoadingIndicator(true, "NestRoomInfo");
						win.DoJoin(roomData, GetJoinType());
					}, TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
				}
				else
				{
					// The remaining count is PlayMax - PlayCount, so PlayMax 3 with PlayCount 1
					// shows 2 of 3.
					PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_RecheckUseKey_Multi"), requireAP, info.PlayMax - info.PlayCount, info.PlayMax),
					                                         TableManager.instance.GetStringData("GameUI_Common_Ok"), delegate
					{
						// The join runs only from the OK button, so the loading indicator is shown
						// again here after being cleared above.
						Overlay.instance.ActivateLoadingIndicator(true, "NestRoomInfo");
						win.DoJoin(roomData, GetJoinType());
					}, TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
				}
			}
			else
			{
				PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_RecheckUseKey"), requireAP),
				                                         TableManager.instance.GetStringData("GameUI_Common_Ok"), delegate
				{
					Overlay.instance.ActivateLoadingIndicator(true, "NestRoomInfo");
					win.DoJoin(roomData, GetJoinType());
				}, TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
			}
		}
		else
		{
			win.DoJoin(roomData, GetJoinType());
		}
	}

	/// <summary>
	/// Each room gets the press in turn, and a room returning true ends the call. Only when no room
	/// handles it does the popup close and the nest type reset to NONE.
	/// </summary>
	public void OnClickBackButton()
	{
		if (_windowNormalNest != null && _windowNormalNest.OnClickBackButton() == true)
		{
			return;
		}

		if (_windowChapterNest != null && _windowChapterNest.OnClickBackButton() == true)
		{
			return;
		}

		if (_windowEventNest != null && _windowEventNest.OnClickBackButton() == true)
		{
			return;
		}

		if (gameObject.activeSelf == true)
		{
			gameObject.SetActive(false);
		}

		SimulationManager.instance.nestType = NEST_TYPE.NONE;
	}
}
