/*
 * Chapter-nest waiting room: builds one sort toggle per numbered chapter button, turns the
 * selected chapters and difficulty toggles into a list of quest IDs, and asks SimulationManager
 * for the matching rooms. Initialize must run before Init or GetQuestList, because both read
 * _chapterButtonList. Confirming the sort options refreshes the room list, while cancelling does
 * not. Toggle states are kept in a static list and saved and restored by position alongside the
 * base sort options.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Text.RegularExpressions;

public class WindowChapterWaitingRoom : WindowWaitingBase
{
	/// <summary>
	/// Holds one entry per chapter button whose name contains digits, in child order. It is rebuilt
	/// on every Initialize.
	/// </summary>
	List<SortButton> _chapterButtonList;

	/// <summary>
	/// This list is static, so chapter selections survive re-initialising and are shared by every
	/// instance. Its positions follow _chapterButtonList.
	/// </summary>
	static List<bool> _prevChapterButtonState;
	
	public override void Initialize()
	{
		Transform chapterButtonBox = transform.Find("PopupSortChapterNest/ChapterListBox");
		
		if (_chapterButtonList != null)
		{
			_chapterButtonList.Clear();
		}
		
		// The list is filled only once, with one true per child, so every chapter starts selected.
		if (_prevChapterButtonState == null)
		{
			_prevChapterButtonState = new List<bool>();
			
			//정의되지 않은 값은 true
			for (int i = 0; i < chapterButtonBox.childCount; ++i)
			{
				_prevChapterButtonState.Add(true);
			}
		}
		
		_chapterButtonList = new List<SortButton>();
		for (int i = 0; i < chapterButtonBox.childCount; ++i)
		{
			Transform child = chapterButtonBox.GetChild(i);
			
			int index = -1;
			
			// The chapter number comes from the digits in the child's name, so "Chapter12" gives
			// 12. A child with no digits parses an empty string, fails, and gets no button.
			if (int.TryParse(Regex.Replace(child.name, @"\D", string.Empty), out index) == true)
			{
				SortButton button = new SortButton(index, child, CheckChapterButton);
				
				_chapterButtonList.Add(button);
			}
		}
		
		base.Initialize();
		
	}

	public void Init()
	{
		gameObject.SetActive(true);
		SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.CHAPTER_NEST);

		waitRoomPublicSetting.gameObject.SetActive(false);
		waitRoomPublicSetting.publicHandler  = CreatePublicRoom;
		waitRoomPublicSetting.privateHandler = CreatePrivateRoom;
	}

	public void OnRefresh()
	{
		StartCoroutine(OnRefreshAsync());
	}

	/// <summary>
	/// The half-second wait runs while the loading indicator is shown, before the list request is
	/// sent.
	/// </summary>
	IEnumerator OnRefreshAsync()
	{
		Overlay.instance.ActivateLoadingIndicator(true, "OnRefreshAsync");
		yield return new WaitForSeconds(0.5f);
		SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.CHAPTER_NEST);
		Overlay.instance.ActivateLoadingIndicator(false, "OnRefreshAsync");
	}

	/// <summary>
	/// Returns without any message when no chapter nest is selected, its requirements fail, or the
	/// main character cannot be found. Otherwise it asks to create the room as the main character
	/// and passes the blacklist.
	/// </summary>
	protected override void DoCreateRoom(bool isPrivate)
	{
		QuestInfo questInfo = QuestManager.instance.selectedChapterNestInfo;
		if (questInfo == null)
		{
			return;
		}

		if (CheckRequirement(questInfo.questID, true) == false)
		{
			return;
		}

		CharacterData mainCharacterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
		if (mainCharacterData == null)
		{
			return;
		}

		SimulationManager.instance.CreateNestRoom(questInfo.questID, mainCharacterData.guid, GameManager.instance.playerData.accountName, (int)mainCharacterData.classType, mainCharacterData.level, mainCharacterData.promotionLevel, isPrivate, FriendManager.instance.GetBlackListGUIDList(),NEST_TYPE.CHAPTER_NEST);
	}


	public override void DoJoin(room_data roomData, NEST_JOIN_TYPE inJoinType)
	{
		base.DoJoin(roomData, inJoinType);

		// The quest category, selected chapter and nest type are all set before SendJoinRoom. If
		// the join check fails, the indicator is cleared and the list is refreshed instead.
		if (CheckJoin(roomData) == true)
		{
			QuestInfo questInfo           = roomData.GetQuestInfo();
			QuestManager.instance.currentQuestCategory     = questInfo.category;
			WindowStage.SelectChapterID = questInfo.chapterID;
			SimulationManager.instance.nestType = NEST_TYPE.CHAPTER_NEST;
			SimulationManager.instance.SendJoinRoom(roomData.channel, inJoinType);
		}
		else
		{
			Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
			OnRefresh();
		}
	}


	/// <summary>
	/// Each chapter button gets this callback. CheckButtonAtLeastOne decides whether the change is
	/// allowed and uses the given toast key when it is not.
	/// </summary>
	bool CheckChapterButton(SortButton sortButton)
	{
		return CheckButtonAtLeastOne(_chapterButtonList, sortButton, "GameUI_Popup_Toast_ChapterMustSelectAtLeastOne");
	}
	
	public override void OnConfirmSort ()
	{
		base.OnConfirmSort ();
		
		ConfirmSort(_chapterButtonList, true);
		OnRefresh();
	}
	
	public override void OnCancelSort ()
	{
		base.OnCancelSort ();
		
		ConfirmSort(_chapterButtonList, false);
	}
	
	/// <summary>
	/// A questId of 0 selects every chapter; otherwise only the button whose index equals the
	/// quest's chapter is selected. An unknown quest leaves chapter at 0, so only a button numbered
	/// 0 would be selected.
	/// </summary>
	protected override void SetQuest (int questId)
	{
		int chapter = 0;
		
		QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questId);
		if (questInfo != null)
			chapter = questInfo.chapterID;
		
		for (int i = 0; i < _chapterButtonList.Count; ++i)
		{
			_chapterButtonList[i].DoSelect(questId == 0 || _chapterButtonList[i].index == chapter);
		}
	}

	/// <summary>
	/// Each selected chapter can add up to two IDs: its normal nest quest when the first difficulty
	/// toggle is on, and its hard one when the second is on. Locked quests are skipped. With
	/// chapters 1 and 2 selected, both toggles on and nothing locked, the list holds four IDs.
	/// </summary>
	protected override List<int> GetQuestList()
	{
		List<int> questList = new List<int>();
		
		for (int i = 0; i < _chapterButtonList.Count; i++)
		{
			if (_chapterButtonList[i].isSelected)
			{
				//일반 체크박스
				QuestInfo questInfo = null;

				if (_sortBtnDifficultyLevel[0].isSelected)
				{
					questInfo =  QuestManager.instance.GetCurrentChapterDataFromChapterID(_chapterButtonList[i].index, QuestCategory.MAIN).GetChapterNestQuestInfo();
				}
				
				if (questInfo != null && questInfo.questProcess != QuestProcess.LOCKED)
				{
					questList.Add(questInfo.questID);
				}

				//하드 체크박스
				questInfo = null;
				if (_sortBtnDifficultyLevel[1].isSelected)
				{
					questInfo = QuestManager.instance.GetCurrentChapterDataFromChapterID(_chapterButtonList[i].index, QuestCategory.HARD).GetChapterNestQuestInfo();
				}

				if (questInfo != null && questInfo.questProcess != QuestProcess.LOCKED)
				{
					questList.Add(questInfo.questID);
				}
			}
		}
		
		return questList;
	}

	protected override void SaveSortOption()
	{
		base.SaveSortOption();
		
		for (int i = 0; i < _chapterButtonList.Count; ++i)
		{
			_prevChapterButtonState[i] = _chapterButtonList[i].isSelected;
		}
	}
	
	protected override void RestoreSortOption()
	{
		base.RestoreSortOption();
		for (int i = 0; i < _chapterButtonList.Count; ++i)
		{
			_chapterButtonList[i].DoSelect(_prevChapterButtonState[i]);
		}
	}
}
