/*
 * Event-nest waiting room: keeps a cached list of event quest IDs and uses it to request, create
 * and join event nest rooms through SimulationManager. GetQuestList fills the cache on first use
 * by calling SetQuest with -1, which collects every unlocked event-nest quest; a positive quest ID
 * narrows the list to that one quest. The cache is cleared and rebuilt on each SetQuest call.
 * Confirming the sort options triggers a delayed refresh of the room list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WindowEventWaitingRoom : WindowWaitingBase
{
	/// <summary>
	/// Built lazily by SetQuest. It stays empty when event content is not open.
	/// </summary>
	List<int> questList;
	public override void Initialize()
	{
		base.Initialize();
	}

	public void Init()
	{
		gameObject.SetActive(true);
		SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.EVENT_NEST);

		waitRoomPublicSetting.gameObject.SetActive(false);
		waitRoomPublicSetting.publicHandler  = CreatePublicRoom;
		waitRoomPublicSetting.privateHandler = CreatePrivateRoom;
	}

	public void OnRefresh()
	{
		StartCoroutine(OnRefreshAsync());
	}

	IEnumerator OnRefreshAsync()
	{
		Overlay.instance.ActivateLoadingIndicator(true, "OnRefreshAsync");
		yield return new WaitForSeconds(0.5f);
		SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.EVENT_NEST);
		Overlay.instance.ActivateLoadingIndicator(false, "OnRefreshAsync");
	}

	/// <summary>
	/// Ends silently when there is no selected event nest, the requirements fail, or there is no
	/// main character.
	/// </summary>
	protected override void DoCreateRoom(bool isPrivate)
	{
		QuestInfo questInfo = QuestManager.instance.selectedEventNestInfo;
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

		SimulationManager.instance.CreateNestRoom(questInfo.questID, mainCharacterData.guid, GameManager.instance.playerData.accountName, (int)mainCharacterData.classType, mainCharacterData.level, mainCharacterData.promotionLevel, isPrivate, FriendManager.instance.GetBlackListGUIDList(),NEST_TYPE.EVENT_NEST);
	}


	public override void DoJoin(room_data roomData, NEST_JOIN_TYPE inJoinType)
	{
		base.DoJoin(roomData, inJoinType);

		// Only the category and nest type are set before joining; no chapter is selected here.
		if (CheckJoin(roomData) == true)
		{
			QuestInfo questInfo           = roomData.GetQuestInfo();
			QuestManager.instance.currentQuestCategory     = questInfo.category;
			SimulationManager.instance.nestType = NEST_TYPE.EVENT_NEST;
			SimulationManager.instance.SendJoinRoom(roomData.channel, inJoinType);
		}
		else
		{
			Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
			OnRefresh();
		}
	}

	
	public override void OnConfirmSort ()
	{
		base.OnConfirmSort ();
		OnRefresh();
	}
	
	public override void OnCancelSort ()
	{
		base.OnCancelSort ();
	}
	
	/// <summary>
	/// The list is reset first, so a closed event feature yields an empty list rather than stale
	/// IDs.
	/// </summary>
	protected override void SetQuest (int questId)
	{
		if (questList == null)
			questList = new List<int>();
		else
			questList.Clear();

		if (StaticFunction.OpenContentsInfo(OpenContentID.EVENT_QUEST) == false)
			return;
			
		// Any positive ID is added as it is. Zero or a negative value means the whole quest table
		// is scanned.
		if (questId > 0)
		{
			QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questId);
			questList.Add(questInfo.questID);
		}
		else
		{
			List<QuestInfo> questInfoList = TableManager.instance.GetTable<QuestTable>().questInfoList;

			for (int i = 0; i < questInfoList.Count; ++i)
			{
				QuestInfo questInfo = questInfoList[i];

				if (questInfo.questType != QuestType.EVENTNEST)
					continue;

				if (questInfo != null && questInfo.questProcess != QuestProcess.LOCKED)
				{
					questList.Add(questInfo.questID);
				}
			}
		}		
	}

	protected override List<int> GetQuestList()
	{
		if (questList == null)
			SetQuest(-1);

		return questList;
	}

	protected override void SaveSortOption()
	{
		base.SaveSortOption();
	}
	
	protected override void RestoreSortOption()
	{
		base.RestoreSortOption();
	}
}
