/*
 * Shows a quest's name, description and completion marker, and starts the quest on accept. Awake
 * caches the labels, eight reward icons and the completed marker. SetQuestInfo must run first to
 * store the quest ID, which OnClickAccept reads again. When logged in, accept sends a start
 * request; otherwise it saves the quest ID locally and, for chapter quests, plays the story
 * scenario.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestStroyInfoDialog : MonoBehaviour {

	UILabel QuestName;
	UILabel Decription;
	GameObject RewardCompleteObject;

	List<Item_Material> RewardItemList = new List<Item_Material>();

	private int QuestID;

	// Use this for initialization
	void Awake () {
		QuestName = transform.Find("Window/TitleBox/Label_Title").GetComponent<UILabel>();
		Decription = transform.Find("Window/CompleteBox/Label_Desc").GetComponent<UILabel>();
		// The slot names are 1-based, _1 to _8, while the list is 0-based.
		for(int i = 0; i < 8; ++i )
		{
			RewardItemList.Add(transform.Find("Window/Reward Scroll View/Grid/ItemIcon_Material_"+(i+1)).GetComponent<Item_Material>());
		}

		RewardCompleteObject = transform.Find("Window/Label_RewardEnd").gameObject;
	}

	public void OnClickAccept()
	{
		// Reads the quest again at click time, so the LOCKED check uses its current progress.
		QuestInfo info = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(QuestID);
		if(info == null)
		{
			GLog.Debug.LogError("[OnClickAccept] QuestInfo is NULL ["+QuestID+"]");
			return;
		}

		if(info.questProcess == QuestProcess.LOCKED)
		{
			GLog.Debug.Log("[OnClickAccept] LOCKED!!");
			return;
		}

		if (ApiClient.instance.loggedIn)
		{
			MetaNetworkManager.SendQuestStart(info.chapterID, info.questID, null, gameObject);
		}
		else
		{
			// The offline path saves before SetProcessQuest runs; if SetProcessQuest fails, the
			// dialog stays open.
			GameManager.instance.playerData.processQuestId = QuestID;
			GLog.Debug.Log("[OnClickAccept] QUEST ACCEPT ["+QuestID+"]");
			
			GameManager.instance.playerData.SavePlayerDataToXML();
			if (QuestType.CHAPTER == info.questType)
			{
				if (!GameManager.instance.questManager.SetProcessQuest())
				{
					return;
				}
				
				ScenarioControlMgr.Instance.PlayScenarioByQuest(info.storyID);
				gameObject.SetActive(false);
			}
		}
	}


	public void SetQuestInfo(int inQuestID)
	{
		QuestID = inQuestID;

		QuestInfo info = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(QuestID);
		if(info == null)
		{
			GLog.Debug.LogError("[SetQuestInfo] QuestInfo is NULL ["+QuestID+"]");
			return;
		}

		QuestName.SetTextByLocalizedString(info.questNameID);
		Decription.SetTextByLocalizedString(info.descriptionID);

		// Hides every reward icon; nothing in this method shows them again.
		for (int i = 0; i < RewardItemList.Count; ++i)
		{
			RewardItemList[i].gameObject.SetActive(false);
		}

		// The completed marker is shown only for CLEARED quests.
		if(info.questProcess != QuestProcess.CLEARED)
		{
			RewardCompleteObject.SetActive(false);
		}
		else
		{
			RewardCompleteObject.SetActive(true);
		}
	}
}
