/*
 * Shows the detail panel for one promote quest: boss name and species, mission restriction icons,
 * title, description, element icon, boss art and reward icons. ShowStageInfo must run first,
 * because it stores the quest, loads the reward prefab on first use and then calls SetResultInfo,
 * which depends on both. The enter button checks inventory space, makes the quest's class
 * character the only party member and leader, and sends the quest start once the chapter download
 * for that quest finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromoteQuestStageInfo : MonoBehaviour
{
    public UILabel stageTitle;
    public UILabel stageDescription;
    public UILabel stageMonsterName;
    public UILabel stageMonsterType;
    public UISprite stageElement;
    public UITexture stageBossImage;

    public GameObject reviveObj;
    public GameObject itemObj;

	private PromoteQuestInfo questInfo;

	private GameObject rewardItemPrefab;

    public UIGrid guid;
    private PromoteMissionOpenListItem[] questItem = new PromoteMissionOpenListItem[5];
	public void ShowStageInfo( PromoteQuestInfo inInfo )
	{
		questInfo = inInfo;
        // The boss comes from the mission's NEST-category entry, and its stat row is read at level
        // 1; name and species stay unchanged when no boss id or stat row exists.
        MissionInfo missioninfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(inInfo.missionID);

        // 보스몬스터 이름과 속성 가져오기
        string missionID = missioninfo.GetBossMonsterID(QuestCategory.NEST);
        if (missionID != null)
        {
            MonsterStat _bossStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(missionID, 1);
            if (_bossStat != null)
            {
                stageMonsterName.SetTextByLocalizedString(_bossStat.monsterNameStringId);
                stageMonsterType.SetTextByLocalizedString(_bossStat.monsterSpecies.ToString());
            }
        }

        // 미션 제한사항
        reviveObj.SetActive(missioninfo.IsUseLimitMissionBy(MISSION_OPTION.REVIVE_LIMIT));
        itemObj.SetActive(missioninfo.IsUseLimitMissionBy(MISSION_OPTION.ITEM_USE_LIMIT));

        stageTitle.SetTextByLocalizedString(inInfo.questNameID);
		stageDescription.SetTextByLocalizedString(inInfo.descriptionID);
        // The element icon's sprite name is built from the lowercased element enum name, so an
        // element member named Foo gives "icon_elemental_foo".
        stageElement.spriteName = string.Format("icon_elemental_{0}", inInfo.elementalType.ToString().ToLower());
        stageBossImage.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/PromoteMissionUI/" + inInfo.questImage);
		
		// The reward icon prefab is loaded once and kept for later calls.
		if(rewardItemPrefab == null)
		{
			rewardItemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PromoteRewardIcon", "None");
		}

		SetResultInfo();
		gameObject.SetActive(true);
	}

	public void OnClickEnter()
	{
		// Entry is blocked unless the inventory has room for at least one item of any type.
		if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1, true))
		{
			return;
		}
		StartQuest();
	}
    
    public void StartQuest()
    {        
        List<CharacterKeyType> tempList = new List<CharacterKeyType>();
		// Uses the first character whose class matches the quest's entry class as the only party
		// member and as leader.
		CharacterData data = GameManager.instance.playerData.characterDataList.Find(x => (int)x.classType == questInfo.enterClassType);

		GameManager.instance.playerData.ResetPartyPosition();
		GameManager.instance.playerData.SetPartyPosition(data.guid, true);

		GameManager.instance.playerData.leaderCharacterGuid = data.guid;
		tempList.Add(data.guid);
		QuestManager.instance.selectedCharacterGuidList = tempList;

		GameManager.instance.battlePotionManager.InitializeBattlePotion(null, null);

		ChapterDownloader chapterDownloader = GetComponent<ChapterDownloader>();
		if( chapterDownloader == null )
		{
			chapterDownloader = gameObject.AddComponent<ChapterDownloader>();
		}
		
		// The start request is deferred; the downloader calls it after the quest's chapter data is
		// ready.
		System.Action RequestGameStart = delegate()
		{
			MetaNetworkManager.SendQuestStart(questInfo.chapterID, questInfo.questID, tempList, null, null, false);
		};
		
		chapterDownloader.InitSingleQuestDownloader( questInfo.questID, RequestGameStart );
    }


	/// <summary>
	/// Clears the reward grid and adds an icon for character SP and one for cash; each is added
	/// only when its amount is above 0. A reward with only cash gives a single DIA icon.
	/// </summary>
	public void SetResultInfo()
	{
		int rewardItemsCount = 0;
		guid.DeleteAllChild();
		RewardData rewardData = TableManager.instance.GetTable<RewardTable>().GetRewardData(questInfo.rewardID);
		if (rewardData.characterSP > 0)
		{
			GameObject rewardItem = NGUITools.AddChild(guid.gameObject, rewardItemPrefab);
			PromoteMissionOpenListItem item = rewardItem.AddComponent<PromoteMissionOpenListItem>();
			item.Init(rewardItem.transform);
			item.SetItem(PromoteRewardType.ETC, (CharacterClassType)questInfo.enterClassType, rewardData.characterSP);
		}

		if (rewardData.cash > 0)
		{
			GameObject rewardItem = NGUITools.AddChild(guid.gameObject, rewardItemPrefab);
			PromoteMissionOpenListItem item = rewardItem.AddComponent<PromoteMissionOpenListItem>();
			item.Init(rewardItem.transform);
			item.SetItem(PromoteRewardType.DIA, (CharacterClassType)questInfo.enterClassType, rewardData.cash);
		}

		rewardItemsCount++;
		guid.Reposition();
	}
}
