using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// The local player's account: currencies and points, characters and party, inventories, daily
/// missions and achievements, mails, quest and shop lists the server sent. Filled from the
/// /player/load reply (LoadPlayerData) or, offline, from an XML file; kept up to date by the
/// replies that change it. A neighbour's or opponent's player object is read into it as well, so
/// the account fields take the server's JSON names (GUID, UserID, AccountName, ...), which match
/// the members below case-insensitively.
/// </summary>
public class PlayerData
{
	// Inventory slots every account has before expansions.
	private const int DEFAULT_EQUIP_INVENTORY_COUNT = 100;
	private const int DEFAULT_AVATAR_INVENTORY_COUNT = 100;
	private const int DEFAULT_ETC_INVENTORY_COUNT = 100;

	// Spacing of party members around the spawn point.
	private const float PARTY_SPAWN_SPACING = 1.5f;

	private const string SAVE_FILE_NAME = "PlayerData.xml";

	#region account

	public PlayerKeyType guid = PlayerKeyType.DefaultValue;
	public string userId = string.Empty;
	public string accountName = string.Empty;
	public string UserCode = string.Empty;
	public string RegistEmail = string.Empty;

	public int accountLevel = 1;
	public int accountExp;

	public int gold;
	public int payCash;
	public int freeCash;
	public int crystal;
	public int honorMedal;
	public int HeroPoint;

	public int adventurePoint;
	public int adventurePointMax;
	/// <summary>Seconds until the next point; the HUDs count it down.</summary>
	public int adventurePointNext;
	/// <summary>Seconds between two points.</summary>
	public int adventurePointCooltime;
	/// <summary>When the server last regenerated points, as it sends it.</summary>
	public string adventurePointRegen = string.Empty;

	public int nestTicketCount;
	public int nestCharge;
	private DateTime _nestTicketRegenTime = DateTime.MaxValue;

	public int darkLairTickCount;
	public DateTime darkLairTickGegenTime;

	public string attendanceType = "1";
	public int attendanceCount;
	public List<JsonCountdownAttendanceData> countdownAttendance = new List<JsonCountdownAttendanceData>();

	public int processQuestId;
	public int equipmentLockRank;

	/// <summary>
	/// Set by replies that changed the account, so the next screen refreshes what it shows.
	/// </summary>
	public bool needToUpdate;

	/// <summary>
	/// Paid and free diamonds together; prices are checked against this.
	/// </summary>
	public int cash
	{
		get { return payCash + freeCash; }
	}

	/// <summary>
	/// Stats the account gives every character (achievement stat rewards).
	/// </summary>
	public BaseStat accountCachedStat = new BaseStat();

	#endregion

	#region characters

	public List<CharacterData> characterDataList = new List<CharacterData>();
	public List<CharacterData> defaultCharacterDataList = new List<CharacterData>();

	public CharacterKeyType mainCharacterGUID = CharacterKeyType.DefaultValue;
	public CharacterKeyType selectedCharacterGuid = CharacterKeyType.DefaultValue;
	public CharacterKeyType leaderCharacterGuid = CharacterKeyType.DefaultValue;

	private Vector3 _playerSpawnPosition = Vector3.zero;

	#endregion

	#region inventories

	public List<EquipData> inventoryEquipItemList = new List<EquipData>();
	public List<AvatarData> inventoryAvatarItemList = new List<AvatarData>();
	public List<ItemData> itemDataList = new List<ItemData>();
	public List<PermanentItemData> permanentItemDataList = new List<PermanentItemData>();

	public JsonBuyinventory buyInventoryData = new JsonBuyinventory();
	private AchievementinventoryData _achievementInventory = new AchievementinventoryData();

	private HashSet<int> _gainedEquipItemIds = new HashSet<int>();
	private HashSet<int> _gainedAvatarItemIds = new HashSet<int>();

	#endregion

	#region missions, achievements, quests

	public Dictionary<int, DailyMissionData> myDailyMissionInfo = new Dictionary<int, DailyMissionData>();
	private Dictionary<int, DailyFinalMissionData> _myDailyFinalMissionInfo = new Dictionary<int, DailyFinalMissionData>();

	public Dictionary<int, AchievementCountingData> myAchievementCountingInfo = new Dictionary<int, AchievementCountingData>();
	/// <summary>
	/// Achievements completed since the last notice, newest last; the village HUD shows and removes them.
	/// </summary>
	public List<int> complateAchievementIDList = new List<int>();

	public List<JsonWeeklyQuest> weeklyQuestList = new List<JsonWeeklyQuest>();
	public List<JsonEventQuest> eventQuestList = new List<JsonEventQuest>();
	public List<JsonNestQuest> nestQuestList = new List<JsonNestQuest>();
	public List<JsonEventBuff> eventBuffList = new List<JsonEventBuff>();
	public List<JsonEventData> eventDataList = new List<JsonEventData>();
	public List<JsonRequestJobData> requestJobDataList = new List<JsonRequestJobData>();
	public string requestJobNextRenewDate = string.Empty;

	private List<string> _clearedScenarioList = new List<string>();

	#endregion

	#region shops, mails

	public JsonPackageReward packageReward;
	public JsonPeriodShopInfo periodShopInfo;
	public JsonGuildShopList guildShopList;
	public JsonColosseumShopInfo colosseumShopInfo;
	public List<JsonTrainingInfo> trainingInfos;
	public List<GachaCount> gachaCount = new List<GachaCount>();
	private JsonRandomBoxInfo _randomBoxInfo;

	public List<MailData> mailDataList = new List<MailData>();
	public int mailTotalCount;

	#endregion

	#region tutorial

	// Plain play: no tutorial scaling. TutorialPlayerData overrides these.
	public virtual bool IsTutorial()										{ return false; }

	public virtual void SetTutorialHpRate(int rate)							{ }
	public virtual void SetTutorialStaminaRate(int rate)					{ }
	public virtual void SetTutorialStaminaRegenBonus(int add)				{ }
	public virtual void SetTutorialHpRegenBonus(int add)					{ }

	public virtual int GetTutorialHpRate()									{ return 1; }
	public virtual int GetTutorialStaminaRate()								{ return 1; }
	public virtual int GetTutorialStaminaRegenBonus()						{ return 0; }
	public virtual int GetTutorialHpRegenBonus()							{ return 0; }

	#endregion

	#region loading

	/// <summary>
	/// Replaces the account with the /player/load reply. The reply carries the account totals
	/// (AchievementData) and the lists of MyData.
	/// </summary>
	public void LoadPlayerData(MyData data)
	{
		guid = data.GUID;
		if (string.IsNullOrEmpty(data.AccountName) == false)
		{
			accountName = data.AccountName;
		}
		UserCode = data.UserCode;

		accountLevel = Math.Max(1, data.AccountLevel);
		accountExp = data.AccountExp;
		gold = data.Gold;
		payCash = data.Cash;
		freeCash = data.Free_cash;
		crystal = data.Crystal;
		honorMedal = data.HonorMedal;
		HeroPoint = data.HeroPoint;
		adventurePoint = data.AdventurePoint;
		adventurePointNext = data.AdventurePointNext;
		adventurePointCooltime = data.AdventurePointCooltime;
		adventurePointRegen = data.AdventurePointRegen ?? string.Empty;
		RefreshAdventurePointMax();

		equipmentLockRank = data.EquipmentLockRank;
		if (data.GachaCount != null)
		{
			gachaCount = data.GachaCount;
		}

		// Items first: the characters' stats read their worn equipment.
		inventoryEquipItemList.Clear();
		if (data.EquipmentData != null)
		{
			inventoryEquipItemList.AddRange(data.EquipmentData);
		}
		inventoryAvatarItemList.Clear();
		if (data.AvatarData != null)
		{
			inventoryAvatarItemList.AddRange(data.AvatarData);
		}
		itemDataList.Clear();
		if (data.ItemData != null)
		{
			for (int i = 0; i < data.ItemData.Count; ++i)
			{
				if (data.ItemData[i] != null && data.ItemData[i].itemCount > 0)
				{
					itemDataList.Add(data.ItemData[i]);
				}
			}
		}

		if (data.Buyinventory != null)
		{
			// Each bag's record is told its bag, as the purchase reply does (StaticFunction.OnRecvBuyInventory): the
			// popup and the next shop step are looked up by it.
			buyInventoryData = data.Buyinventory;
			buyInventoryData.equipment.type = INVENTORY_TYPE.EQUIP;
			buyInventoryData.avatar.type = INVENTORY_TYPE.AVATAR;
			buyInventoryData.item.type = INVENTORY_TYPE.ETC;
			buyInventoryData.friend.type = INVENTORY_TYPE.FRIEND;
		}
		if (data.Achievement != null && data.Achievement.addslot != null)
		{
			_achievementInventory = data.Achievement.addslot;
		}

		// Achievement stat rewards go into the account stat the characters read while loading.
		LoadPlayerData_AchievementData(data.AchievementData, true);
		RefreshAccountCachedStat();

		characterDataList.Clear();
		if (data.CharacterData != null)
		{
			for (int i = 0; i < data.CharacterData.Count; ++i)
			{
				CharacterData characterData = new CharacterData();
				characterData.LoadCharacterData(data.CharacterData[i], this);
				characterDataList.Add(characterData);
			}
		}
		RefreshItemSetFlags();

		// The main character is the one at party position 0, else the first one.
		CharacterData main = characterDataList.Find(x => x.partyPosition == 0);
		if (main == null && characterDataList.Count > 0)
		{
			main = characterDataList[0];
		}
		mainCharacterGUID = main != null ? main.guid : CharacterKeyType.DefaultValue;
		leaderCharacterGuid = mainCharacterGUID;
		if (GetCharacterData(selectedCharacterGuid) == null)
		{
			selectedCharacterGuid = mainCharacterGUID;
		}

		LoadPlayerData_DailyMissionData(data.DailyMissionData);

		SetRandomBoxInfo(data.RandomBoxInfo);
		weeklyQuestList = data.WeeklyQuest ?? new List<JsonWeeklyQuest>();
		eventQuestList = data.EventQuest ?? new List<JsonEventQuest>();
		nestQuestList = data.NestQuest ?? new List<JsonNestQuest>();
		eventBuffList = data.EventBuff ?? new List<JsonEventBuff>();
		eventDataList = data.EventData ?? new List<JsonEventData>();
		requestJobDataList = data.ReceivedJobData ?? new List<JsonRequestJobData>();
		countdownAttendance = data.CountdownAttendance ?? new List<JsonCountdownAttendanceData>();
		// The attendance set and its days stamped; a load that stamps a new day has the attendance window shown.
		if (!string.IsNullOrEmpty(data.AttendanceType))
		{
			attendanceType = data.AttendanceType;
			attendanceCount = data.AttendanceCount;
		}
		if (data.NewAttendance)
		{
			WindowAttendance.needShowAttendance = true;
		}
		packageReward = data.PackageReward ?? new JsonPackageReward();

		LoadNestTicket(data.NestTicket);
		LoadDarkLairTicket(data.DarkLairTicket);
		// The lair left open (its first opened entry, as the open reply is read) comes back with the state the game saved.
		JsonDarkLairOpen.JsonDarkLairQuest openLair = data.DarkLairQuest != null ? data.DarkLairQuest.Find(x => x.Opened != null) : null;
		GameManager.instance.questManager.SetProcessDarkLair(openLair != null ? openLair.DarkLairID : 0, openLair != null, data.DarkLairState);

		// The tutorial save text the server keeps; the village's event state starts from it.
		VillageHud.SaveTutorialSaveText(data.TutorialSteps ?? string.Empty);

		needToUpdate = true;
	}

	/// <summary>
	/// Asks the server for the whole account again and replaces it with the reply.
	/// </summary>
	public void LoadPlayer()
	{
		if (ApiClient.instance == null || ApiClient.instance.loggedIn == false)
		{
			return;
		}
		MetaNetworkManager.SendLoadPlayer(OnRecvLoadPlayer);
	}

	private void OnRecvLoadPlayer(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		LoadPlayer loadPlayer = (LoadPlayer)req;
		if (loadPlayer.response != null && loadPlayer.response.success)
		{
			LoadPlayerData(loadPlayer.response);
		}
	}

	/// <summary>
	/// Rebuilds the achievement progress from the server list. After the first load, tiers that
	/// became complete are queued for the village notice.
	/// </summary>
	public void LoadPlayerData_AchievementData(List<JsonAchievementInfo> achievementList, bool isFirstLoad)
	{
		if (achievementList == null)
		{
			return;
		}

		AchievementTable table = TableManager.instance.GetTable<AchievementTable>();
		for (int i = 0; i < achievementList.Count; ++i)
		{
			JsonAchievementInfo info = achievementList[i];
			int achievementId;
			if (int.TryParse(info.AchievementID, out achievementId) == false)
			{
				continue;
			}

			AchievementCountingData countingData;
			bool wasComplete = false;
			if (myAchievementCountingInfo.TryGetValue(achievementId, out countingData))
			{
				wasComplete = countingData.complated;
			}
			else
			{
				countingData = new AchievementCountingData();
				countingData.achievementId = achievementId;
				myAchievementCountingInfo.Add(achievementId, countingData);
			}

			AchievementDataInfo dataInfo = table != null ? table.GetAchievementData(achievementId) : null;
			if (dataInfo != null)
			{
				countingData.achievementGroupType = dataInfo.achievementGroupType;
				countingData.groupId = dataInfo.groupId;
				countingData.completeValue = dataInfo.termsValue;
			}
			countingData.currentValue = info.CurrentValue;
			countingData.complated = info.Complated;
			countingData.rewarded = info.Rewarded;

			if (isFirstLoad == false && wasComplete == false && countingData.complated && countingData.rewarded == false)
			{
				complateAchievementIDList.Add(achievementId);
			}
		}
	}

	/// <summary>
	/// Rebuilds today's daily missions from the server list, and the bonus grades from them.
	/// </summary>
	public void LoadPlayerData_DailyMissionData(List<JsonDailyMissionInfo> dailyMissionList)
	{
		if (dailyMissionList == null)
		{
			return;
		}

		myDailyMissionInfo.Clear();
		DailyMissionTable table = TableManager.instance.GetTable<DailyMissionTable>();
		for (int i = 0; i < dailyMissionList.Count; ++i)
		{
			int missionId;
			if (int.TryParse(dailyMissionList[i].DailyMissionID, out missionId) == false)
			{
				continue;
			}

			DailyMissionData missionData = new DailyMissionData();
			missionData.dailyMissionId = missionId;
			missionData.currentValue = dailyMissionList[i].CurrentValue;
			missionData.complated = dailyMissionList[i].Complated;
			missionData.rewarded = dailyMissionList[i].Rewarded;

			DailyMissionInfo info = table != null ? table.GetDailyMissionInfoByID(missionId) : null;
			missionData.completeValue = info != null ? info.completeValue : missionData.currentValue;

			myDailyMissionInfo[missionId] = missionData;
		}

		// The claimed state of the grades is kept across reloads of the same day.
		Dictionary<int, DailyFinalMissionData> previous = _myDailyFinalMissionInfo;
		_myDailyFinalMissionInfo = new Dictionary<int, DailyFinalMissionData>();
		DailyFinalMissionTable finalTable = TableManager.instance.GetTable<DailyFinalMissionTable>();
		if (finalTable != null)
		{
			foreach (KeyValuePair<int, DailyFinalMissionInfo> pair in finalTable.finalMissionInfoList)
			{
				DailyFinalMissionData finalData = new DailyFinalMissionData();
				finalData.grade = pair.Value.grade;
				finalData.termsValue = pair.Value.termsValue;
				DailyFinalMissionData old;
				if (previous.TryGetValue(finalData.grade, out old))
				{
					finalData.rewarded = old.rewarded;
				}
				_myDailyFinalMissionInfo[finalData.grade] = finalData;
			}
		}
		RefreshDailyFinalMissionData();
	}

	public void LoadNestTicket(JsonNestTicket nestTicket)
	{
		if (nestTicket == null)
		{
			return;
		}
		nestTicketCount = nestTicket.Count;
		nestCharge = nestTicket.Charge;
		_nestTicketRegenTime = ParseServerTime(nestTicket.RegenTime, DateTime.MaxValue);
	}

	public void LoadDarkLairTicket(JsonDarkLairOpen.JsonDarkLairTicket darkLairTicket)
	{
		if (darkLairTicket == null)
		{
			return;
		}
		darkLairTickCount = darkLairTicket.Count;
		darkLairTickGegenTime = ParseServerTime(darkLairTicket.RegenTime, DateTime.MinValue);
	}

	/// <summary>
	/// When the regen time the server gave has passed, the nest tickets are full again; the next
	/// regen time comes with the next reply.
	/// </summary>
	public void CheckNestTicketRegen()
	{
		int max = TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max;
		if (nestTicketCount >= max || _nestTicketRegenTime == DateTime.MaxValue)
		{
			return;
		}
		if (TimerManager.instance.GetServerTime() >= _nestTicketRegenTime)
		{
			nestTicketCount = max;
			_nestTicketRegenTime = DateTime.MaxValue;
		}
	}

	public void SetRandomBoxInfo(JsonRandomBoxInfo randomBoxInfo)
	{
		_randomBoxInfo = randomBoxInfo;
	}

	/// <summary>
	/// Marks which equipment and avatar IDs the account has ever owned (dress room).
	/// </summary>
	public void SetEquipGainFlag(List<int> equipmentIdList, List<int> avatarIdList)
	{
		_gainedEquipItemIds.Clear();
		if (equipmentIdList != null)
		{
			_gainedEquipItemIds.UnionWith(equipmentIdList);
		}
		_gainedAvatarItemIds.Clear();
		if (avatarIdList != null)
		{
			_gainedAvatarItemIds.UnionWith(avatarIdList);
		}
	}

	public bool IsGainedEquipItem(int equipmentId)
	{
		return _gainedEquipItemIds.Contains(equipmentId);
	}

	public bool IsGainedAvatarItem(int avatarId)
	{
		return _gainedAvatarItemIds.Contains(avatarId);
	}

	#endregion

	#region currencies and points

	public void UpdateGold(int value)			{ gold = value; }
	public void UpdatePayCash(int value)		{ payCash = value; }
	public void UpdateFreeCash(int value)		{ freeCash = value; }
	public void UpdateCrystal(int value)		{ crystal = value; }
	public void UpdateHonorMetal(int value)		{ honorMedal = value; }
	public void AddPayCash(int value)			{ payCash += value; }

	public void UpdateAdventurePoint(int value)
	{
		adventurePoint = value;
	}

	/// <summary>
	/// Regenerated points stop at the maximum; points over it (from items) are kept.
	/// </summary>
	public void AddAdventurePoint(int value)
	{
		if (adventurePoint >= adventurePointMax)
		{
			return;
		}
		adventurePoint = Math.Min(adventurePoint + value, adventurePointMax);
	}

	public bool IsMaxAdventurePoint()
	{
		return adventurePoint >= adventurePointMax;
	}

	/// <summary>
	/// "current/max", as the HUDs show it.
	/// </summary>
	public string GetAdventurePoint()
	{
		return string.Format("{0}/{1}", adventurePoint, adventurePointMax);
	}

	/// <summary>
	/// Time to the next point as "mm:ss".
	/// </summary>
	public string GetAdventurePointTime()
	{
		int seconds = Math.Max(0, adventurePointNext);
		return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}

	/// <summary>
	/// Adds account experience; each level's bar (LvXp table) is used up in turn. The level stops
	/// at the last level the table has.
	/// </summary>
	public void AddAccountEXP(int exp)
	{
		accountExp += exp;
		ItemTableList table = TableManager.instance.GetTable<ItemTableList>();
		LvXpTable lvXp = table.GetLvXp(accountLevel);
		while (lvXp != null && lvXp.accountExp > 0 && accountExp >= lvXp.accountExp)
		{
			LvXpTable next = table.GetLvXp(accountLevel + 1);
			if (next == null)
			{
				accountExp = Math.Min(accountExp, lvXp.accountExp);
				break;
			}
			accountExp -= lvXp.accountExp;
			accountLevel++;
			lvXp = next;
		}
		RefreshAdventurePointMax();
	}

	/// <summary>
	/// Applies a reply that grants rewards: account level and experience, the currency and point
	/// totals and the updated etc items. Equipment and avatars are added by the callers.
	/// </summary>
	public void UpdateAchievementData(AchievementData data)
	{
		if (data == null)
		{
			return;
		}

		if (data.AccountLevel > 0)
		{
			accountLevel = data.AccountLevel;
			accountExp = data.AccountExp;
			RefreshAdventurePointMax();
		}
		gold = data.Gold;
		payCash = data.Cash;
		freeCash = data.Free_cash;
		crystal = data.Crystal;
		honorMedal = data.HonorMedal;
		HeroPoint = data.HeroPoint;
		adventurePoint = data.AdventurePoint;

		if (data.ItemData != null)
		{
			for (int i = 0; i < data.ItemData.Count; ++i)
			{
				AddEtcItemData(data.ItemData[i]);
			}
		}
		if (data.GachaCount != null && data.GachaCount.Count > 0)
		{
			gachaCount = data.GachaCount;
		}
		needToUpdate = true;
	}

	private void RefreshAdventurePointMax()
	{
		AccountLvTable table = TableManager.instance.GetTable<AccountLvTable>();
		AcountLvInfo info = table != null ? table.GetAccountLvInfo(accountLevel) : null;
		if (info != null)
		{
			adventurePointMax = info.maxAp;
		}
	}

	public GachaCount GetDiscountGachaCount(int gachaId)
	{
		if (gachaCount == null)
		{
			return null;
		}
		return gachaCount.Find(x => x.GachaID == gachaId);
	}

	#endregion

	#region characters

	public CharacterData GetCharacterData(CharacterKeyType characterGuid)
	{
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			if (characterDataList[i].guid == characterGuid)
			{
				return characterDataList[i];
			}
		}
		return null;
	}

	public CharacterData GetCharacterDataByClassType(CharacterClassType classType)
	{
		return characterDataList.Find(x => x.classType == classType);
	}

	/// <summary>
	/// The character that may take the promotion quest: of the quest's class and, with
	/// checkLevel, at its entry level.
	/// </summary>
	public CharacterData GetCharacterDataByPromotionQuest(PromoteQuestInfo questInfo, bool checkLevel)
	{
		if (questInfo == null)
		{
			return null;
		}
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			CharacterData characterData = characterDataList[i];
			if ((int)characterData.classType != questInfo.enterClassType)
			{
				continue;
			}
			if (checkLevel && characterData.level < questInfo.enterClassLevel)
			{
				continue;
			}
			return characterData;
		}
		return null;
	}

	public CharacterData GetMainCharacterData()
	{
		CharacterData characterData = GetCharacterData(mainCharacterGUID);
		if (characterData == null && characterDataList.Count > 0)
		{
			characterData = characterDataList[0];
		}
		return characterData;
	}

	/// <summary>
	/// The selected character; the main character while none (or an unknown one) is selected.
	/// </summary>
	public CharacterData GetSelectedCharacterData()
	{
		CharacterData characterData = GetCharacterData(selectedCharacterGuid);
		if (characterData == null)
		{
			characterData = GetMainCharacterData();
		}
		return characterData;
	}

	public int GetSelectedCharacterIndex()
	{
		CharacterData characterData = GetSelectedCharacterData();
		return characterData != null ? characterDataList.IndexOf(characterData) : -1;
	}

	/// <summary>
	/// The character picked for the nest (simulation) screens: the selected one.
	/// </summary>
	public CharacterData GetSelectedNestCharacterData()
	{
		return GetSelectedCharacterData();
	}

	public CharacterData GetLeaderCharacter()
	{
		CharacterData characterData = GetCharacterData(leaderCharacterGuid);
		if (characterData == null)
		{
			characterData = GetMainCharacterData();
		}
		return characterData;
	}

	public CharacterClassType GetCharacterClass(CharacterKeyType characterGuid)
	{
		CharacterData characterData = GetCharacterData(characterGuid);
		return characterData != null ? characterData.classType : CharacterClassType.NONE;
	}

	public string GetAiId(CharacterKeyType characterGuid)
	{
		CharacterData characterData = GetCharacterData(characterGuid);
		return characterData != null ? characterData.aiId : string.Empty;
	}

	/// <summary>
	/// Adds the character the server just created.
	/// </summary>
	public void AddCharacterData(JsonCharacter data)
	{
		CharacterData characterData = GetCharacterData(data.GUID);
		if (characterData == null)
		{
			characterData = new CharacterData();
			characterDataList.Add(characterData);
		}
		characterData.LoadCharacterData(data, this);

		if (GetCharacterData(mainCharacterGUID) == null)
		{
			mainCharacterGUID = characterData.guid;
		}
	}

	/// <summary>
	/// One level-1 character per creatable main class, in class order (index = main class - 1), for
	/// the creation screen and the tutorial. Built once; clear the list to build it again.
	/// </summary>
	public void InitDefaultCharacterDatas()
	{
		if (defaultCharacterDataList.Count > 0)
		{
			return;
		}

		CharacterTable characterTable = TableManager.instance.GetTable<CharacterTable>();
		for (int mainClass = (int)CharacterClassType.WARRIOR_ALL; mainClass < (int)CharacterClassType.MAX; ++mainClass)
		{
			// The first job of the main class (101 for the warrior).
			CharacterClassType classType = (CharacterClassType)(mainClass * 100 + 1);
			if (characterTable != null && characterTable.GetCharacterCreateData(classType) == null)
			{
				break;
			}

			JsonCharacter json = new JsonCharacter();
			json.GUID = CharacterKeyType.DefaultValue;
			json.CharacterName = string.Empty;
			json.Class = (int)classType;
			json.Level = 1;
			json.PromotionLevel = 1;
			json.BaseSkillData = new List<BaseSkillData>();
			json.PassiveSkillData = new List<PassiveSkillData>();
			json.EquipItemData = new List<List<EquipmentKeyType>>();
			json.AvatarData = new List<List<AvatarKeyType>>();
			json.AvatarShowFlags = new List<List<int>>();
			// Avatar sets as a character from the server has them: an empty key and a shown flag per avatar part.
			for (int set = 0; set < TableManager.instance.GetTable<GameSetupTable>().MaxCharacterAvatarItemSet; ++set)
			{
				List<AvatarKeyType> parts = new List<AvatarKeyType>();
				List<int> flags = new List<int>();
				for (int part = (int)CharacterAvatarParts.Hat; part < (int)CharacterAvatarParts.Max; ++part)
				{
					parts.Add(AvatarKeyType.DefaultValue);
					flags.Add(1);
				}
				json.AvatarData.Add(parts);
				json.AvatarShowFlags.Add(flags);
			}
			SetDefaultCustomizing(json, classType);
			json.PartyPos = -1;
			json.OpenCustomizeIDs = new List<int>();

			CharacterData characterData = new CharacterData();
			characterData.LoadCharacterData(json, this);
			defaultCharacterDataList.Add(characterData);
		}
	}

	/// <summary>
	/// The class's first look of each kind from the customizing table.
	/// </summary>
	private static void SetDefaultCustomizing(JsonCharacter json, CharacterClassType classType)
	{
		CharacterCustomizingTable table = TableManager.instance.GetTable<CharacterCustomizingTable>();
		if (table == null)
		{
			return;
		}

		CharacterCustomizingData hairStyle = table.GetDefaultCustomizingData(classType, CustomizingType.HairStyle);
		if (hairStyle != null)
		{
			json.HairType = hairStyle.hairPrefab;
		}
		CharacterCustomizingData hairColor = table.GetDefaultCustomizingData(classType, CustomizingType.HairColor);
		if (hairColor != null)
		{
			json.HairColor1 = hairColor.hairColor[0];
			json.HairColor2 = hairColor.hairColor[1];
			json.HairColor3 = hairColor.hairColor[2];
			json.HairShininess = hairColor.hairShininess;
			json.HairIntensity = hairColor.hairIntensity;
		}
		CharacterCustomizingData eyesColor = table.GetDefaultCustomizingData(classType, CustomizingType.EyesColor);
		if (eyesColor != null)
		{
			json.EyeColor = eyesColor.eyeColor;
		}
		CharacterCustomizingData eyesForm = table.GetDefaultCustomizingData(classType, CustomizingType.EyesForm);
		if (eyesForm != null)
		{
			json.EyesForm = eyesForm.eyesFormPath;
		}
		CharacterCustomizingData makeup = table.GetDefaultCustomizingData(classType, CustomizingType.Makeup);
		if (makeup != null)
		{
			json.Makeup = makeup.makeupPath;
		}
	}

	public CharacterData GetDefaultCharacterData(CharacterClassType classType)
	{
		InitDefaultCharacterDatas();
		// Asked by job (101) or by main class (1).
		return defaultCharacterDataList.Find(x => x.classType == classType || x.mainClassType == classType);
	}

	public AvatarShowFlagSet GetSelectEquipShowFlagSet()
	{
		CharacterData characterData = GetSelectedCharacterData();
		return characterData != null ? characterData.GetSelectEquipShowFlagSet() : new AvatarShowFlagSet();
	}

	public AvatarShowFlagSet GetSelectAvatarShowFlagSet()
	{
		CharacterData characterData = GetSelectedCharacterData();
		return characterData != null ? characterData.GetSelectAvatarShowFlagSet() : new AvatarShowFlagSet();
	}

	/// <summary>
	/// Marks the base skills whose promotion quest is now cleared.
	/// </summary>
	public void UpdatePromoteQuestProcess()
	{
		QuestTable questTable = TableManager.instance.GetTable<QuestTable>();
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			List<BaseSkillData> skills = characterDataList[i].skillDataList;
			for (int j = 0; j < skills.Count; ++j)
			{
				if (skills[j].promotionQuestID <= 0)
				{
					continue;
				}
				PromoteQuestInfo questInfo = questTable.GetPromoteQuest(skills[j].promotionQuestID);
				if (questInfo != null && questInfo.questProcess == QuestProcess.CLEARED)
				{
					skills[j].isPromotionQuestClear = true;
				}
			}
		}
	}

	#endregion

	#region party

	// Party positions run from 0 (the leader's slot) up; -1 means out of the party.

	public int GetPartyMemberCount()
	{
		int count = 0;
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			if (characterDataList[i].partyPosition >= 0)
			{
				count++;
			}
		}
		return count;
	}

	public CharacterData GetCharacterDataByPartyPosition(int position)
	{
		if (position < 0)
		{
			return null;
		}
		return characterDataList.Find(x => x.partyPosition == position);
	}

	public CharacterKeyType GetGuidByPartyPosition(int position)
	{
		CharacterData characterData = GetCharacterDataByPartyPosition(position);
		return characterData != null ? characterData.guid : CharacterKeyType.DefaultValue;
	}

	public CharacterClassType GetClassTypeByPartyPosition(int position)
	{
		CharacterData characterData = GetCharacterDataByPartyPosition(position);
		return characterData != null ? characterData.classType : CharacterClassType.NONE;
	}

	public void ResetPartyPosition()
	{
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			characterDataList[i].partyPosition = -1;
		}
	}

	/// <summary>
	/// Joining takes the next free position; leaving closes the gap behind the character.
	/// </summary>
	public void SetPartyPosition(CharacterKeyType characterGuid, bool join)
	{
		CharacterData characterData = GetCharacterData(characterGuid);
		if (characterData == null)
		{
			return;
		}

		if (join)
		{
			if (characterData.partyPosition < 0)
			{
				characterData.partyPosition = GetPartyMemberCount();
			}
			return;
		}

		int removed = characterData.partyPosition;
		if (removed < 0)
		{
			return;
		}
		characterData.partyPosition = -1;
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			if (characterDataList[i].partyPosition > removed)
			{
				characterDataList[i].partyPosition--;
			}
		}
	}

	public void SwapPartyPosition(int positionA, int positionB)
	{
		CharacterData a = GetCharacterDataByPartyPosition(positionA);
		CharacterData b = GetCharacterDataByPartyPosition(positionB);
		if (a != null)
		{
			a.partyPosition = positionB;
		}
		if (b != null)
		{
			b.partyPosition = positionA;
		}
	}

	#endregion

	#region spawning

	/// <summary>
	/// Spawns the player's characters at the spawn point and returns the one the player controls.
	/// In a mission that is the whole party (the leader controlled, the others on AI); elsewhere
	/// the selected character (in the village with the others hidden beside it).
	/// </summary>
	public PlayerActor CreateCharacters(int teamId, Transform spawnTransform)
	{
		return SpawnCharacters(teamId, spawnTransform, CharacterControllerType.PLAYER);
	}

	/// <summary>
	/// As CreateCharacters, for the training room: the characters get no player control.
	/// </summary>
	public PlayerActor CreateTrainingCharacter(int teamId, Transform spawnTransform)
	{
		return SpawnCharacters(teamId, spawnTransform, CharacterControllerType.SIMULATE);
	}

	/// <summary>
	/// Spawns one party member later in a mission (one reserved in the previous zone).
	/// </summary>
	public PlayerActor SpawnPartyCharacter(int teamId, CharacterKeyType characterGuid, Transform spawnTransform)
	{
		CharacterData characterData = GetCharacterData(characterGuid);
		if (characterData == null)
		{
			return null;
		}
		int slot = Math.Max(0, characterData.partyPosition);
		return SpawnCharacter(teamId, characterData, CharacterControllerType.COMRADE, characterData.aiId, spawnTransform, slot, false);
	}

	/// <summary>
	/// Places the accompanying friend FriendManager made next to the party and puts it in the team
	/// on its own AI.
	/// </summary>
	public void CreateFriend(int teamId, Transform spawnTransform)
	{
		PlayerActor friend = FriendManager.instance.accompanyFriend;
		if (friend == null || friend.actorController == null)
		{
			return;
		}

		friend.controllerType = CharacterControllerType.COMRADE;
		PlaceActor(friend, spawnTransform, GetPartyMemberCount());

		Valtevik.TeamManager teamManager = GameManager.instance.currentGameModeController.teamManager;
		if (teamManager.GetTeamActorList(teamId) == null || teamManager.GetTeamActorList(teamId).Contains(friend) == false)
		{
			teamManager.AddActor(teamId, friend);
		}

		if (friend.actorAi == null)
		{
			friend.actorAi = new ActorAi();
		}
		if (friend.characterData != null && string.IsNullOrEmpty(friend.characterData.aiId) == false)
		{
			friend.actorAi.SetAI(friend, friend.characterData.aiId);
		}
	}

	public Vector3 GetPlayerSpawnPosition()
	{
		return _playerSpawnPosition;
	}

	private PlayerActor SpawnCharacters(int teamId, Transform spawnTransform, CharacterControllerType leaderControllerType)
	{
		_playerSpawnPosition = spawnTransform != null ? spawnTransform.position : Vector3.zero;
		bool inMission = GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST;

		if (inMission == false)
		{
			CharacterData selected = GetSelectedCharacterData();
			if (selected == null)
			{
				return null;
			}
			PlayerActor shown = SpawnCharacter(teamId, selected, leaderControllerType, string.Empty, spawnTransform, 0, true);
			// In the village every character stands in the team, hidden but the selected one: the village waits
			// for all of them, and a leader change (VillageModeController.ChangeMainCharacter) swaps the shown one.
			if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
			{
				foreach (CharacterData other in characterDataList.FindAll(x => x != selected))
				{
					PlayerActor hidden = SpawnCharacter(teamId, other, CharacterControllerType.COMRADE, string.Empty, spawnTransform, 0, true);
					if (hidden != null)
					{
						hidden.actorController.gameObject.SetActive(false);
					}
				}
			}
			return shown;
		}

		// The leader is the chosen leader when in the party, else whoever stands at position 0.
		CharacterData leader = GetCharacterData(leaderCharacterGuid);
		if (leader == null || leader.partyPosition < 0)
		{
			leader = GetCharacterDataByPartyPosition(0);
		}
		if (leader == null)
		{
			leader = GetSelectedCharacterData();
			if (leader == null)
			{
				return null;
			}
			leader.partyPosition = 0;
		}
		leaderCharacterGuid = leader.guid;

		PlayerActor leaderActor = SpawnCharacter(teamId, leader, leaderControllerType, leader.aiId, spawnTransform, 0, false);

		List<CharacterData> members = characterDataList.FindAll(x => x.partyPosition >= 0 && x != leader);
		members.Sort((a, b) => a.partyPosition.CompareTo(b.partyPosition));
		CharacterControllerType memberControllerType = leaderControllerType == CharacterControllerType.PLAYER ? CharacterControllerType.COMRADE : leaderControllerType;
		for (int i = 0; i < members.Count; ++i)
		{
			SpawnCharacter(teamId, members[i], memberControllerType, members[i].aiId, spawnTransform, i + 1, false);
		}

		// A nest raid: the room's other players stand in beside the spawn point, in the map's prefabs (the waiting
		// room's village stand-ins are taken away first, the party kept), and their moves are sent from here on.
		if (GameTestProperty.bSimulationMode && spawnTransform != null)
		{
			SimulationManager.instance.RemoveAllSimulationArmy(true);
			SimulationManager.instance.CreateSimulationActor(spawnTransform.position, spawnTransform.rotation);
		}

		return leaderActor;
	}

	private PlayerActor SpawnCharacter(int teamId, CharacterData characterData, CharacterControllerType controllerType, string aiId, Transform spawnTransform, int slot, bool forVillage)
	{
		string path = forVillage ? CharacterData.GetVillageCharacterPrefabName(characterData.mainClassType) : CharacterData.GetCharacterPrefabName(characterData.mainClassType);
		PlayerActor actor = PlayerActor.Create(teamId, characterData.guid, controllerType, path, aiId);
		if (actor == null)
		{
			return null;
		}
		PlaceActor(actor, spawnTransform, slot);
		return actor;
	}

	/// <summary>
	/// Slot 0 stands on the spawn point; the others alternate left and right of it, one spacing
	/// further back per pair.
	/// </summary>
	private static void PlaceActor(PlayerActor actor, Transform spawnTransform, int slot)
	{
		if (actor.actorController == null || spawnTransform == null)
		{
			return;
		}

		Vector3 offset = Vector3.zero;
		if (slot > 0)
		{
			int row = (slot + 1) / 2;
			float side = (slot % 2 == 1) ? -1f : 1f;
			offset = spawnTransform.right * (side * PARTY_SPAWN_SPACING) - spawnTransform.forward * (row * PARTY_SPAWN_SPACING);
		}
		actor.transform.position = spawnTransform.position + offset;
		actor.transform.rotation = spawnTransform.rotation;
	}

	#endregion

	#region equipment and avatars

	public EquipData GetEquipData(EquipmentKeyType equipGuid)
	{
		return inventoryEquipItemList.Find(x => x.guid == equipGuid);
	}

	/// <summary>
	/// The first owned piece with the table ID.
	/// </summary>
	public EquipData GetEquipData(int equipmentId)
	{
		return inventoryEquipItemList.Find(x => x.equipmentId == equipmentId);
	}

	/// <summary>
	/// Adds a piece, or replaces the owned one with the same key.
	/// </summary>
	public void AddEquipData(EquipData equipData)
	{
		if (equipData == null)
		{
			return;
		}
		int index = inventoryEquipItemList.FindIndex(x => x.guid == equipData.guid);
		if (index >= 0 && equipData.count <= 0)
		{
			// A piece the server sends back with no count left is gone (sold or broken).
			inventoryEquipItemList.RemoveAt(index);
			return;
		}
		if (index >= 0)
		{
			CopyEquipFlags(inventoryEquipItemList[index], equipData);
			inventoryEquipItemList[index] = equipData;
		}
		else
		{
			inventoryEquipItemList.Add(equipData);
		}
		_gainedEquipItemIds.Add(equipData.equipmentId);
	}

	/// <summary>
	/// Replaces the owned pieces with the updated ones the server sent.
	/// </summary>
	public void UpdateEquipData(List<EquipData> equipDataList)
	{
		if (equipDataList == null)
		{
			return;
		}
		for (int i = 0; i < equipDataList.Count; ++i)
		{
			AddEquipData(equipDataList[i]);
		}
	}

	public void DeleteEquipData(EquipData equipData)
	{
		if (equipData == null)
		{
			return;
		}
		inventoryEquipItemList.RemoveAll(x => x.guid == equipData.guid);
	}

	public AvatarData GetAvatarData(AvatarKeyType avatarGuid)
	{
		return inventoryAvatarItemList.Find(x => x.guid == avatarGuid);
	}

	/// <summary>
	/// The first owned avatar with the table ID.
	/// </summary>
	public AvatarData GetAvatarData(int avatarId)
	{
		return inventoryAvatarItemList.Find(x => x.avatartId == avatarId);
	}

	public void AddAvatarData(AvatarData avatarData)
	{
		SetAvatarData(avatarData);
		if (avatarData != null)
		{
			_gainedAvatarItemIds.Add(avatarData.avatartId);
		}
	}

	/// <summary>
	/// Adds an avatar, or replaces the owned one with the same key.
	/// </summary>
	public void SetAvatarData(AvatarData avatarData)
	{
		if (avatarData == null)
		{
			return;
		}
		int index = inventoryAvatarItemList.FindIndex(x => x.guid == avatarData.guid);
		if (index >= 0)
		{
			AvatarData old = inventoryAvatarItemList[index];
			if (old != avatarData)
			{
				avatarData.isAvatarInSet = old.isAvatarInSet;
				avatarData.isNewItem = avatarData.isNewItem || old.isNewItem;
			}
			inventoryAvatarItemList[index] = avatarData;
		}
		else
		{
			inventoryAvatarItemList.Add(avatarData);
		}
	}

	/// <summary>
	/// Whether the character has an empty equipment slot that an unworn piece of its class fits.
	/// </summary>
	public bool IsHaveCharacterEquipItem(CharacterData characterData)
	{
		if (characterData == null)
		{
			return false;
		}
		for (int i = 0; i < inventoryEquipItemList.Count; ++i)
		{
			EquipData equipData = inventoryEquipItemList[i];
			if (equipData.characterGUID.IsValid() || equipData.equipBaseTable == null || equipData.equipBaseTable.isEquip == false)
			{
				continue;
			}
			CharacterClassType equipClass = equipData.equipBaseTable.equipClass;
			if (equipClass != CharacterClassType.ALL_CLASS && equipClass != characterData.mainClassType && equipClass != characterData.classType)
			{
				continue;
			}
			if (characterData.GetEquipItemID(equipData.equipBaseTable.equipSlotType) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether any of the listed pieces is worn by a character.
	/// </summary>
	public bool HasCharacterEquipItem(List<string> equipGuidList)
	{
		for (int i = 0; i < equipGuidList.Count; ++i)
		{
			EquipData equipData = GetEquipData((EquipmentKeyType)equipGuidList[i]);
			if (equipData != null && equipData.characterGUID.IsValid())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether any listed piece has at least the given equipment rank.
	/// </summary>
	public bool HasOverRankItem(List<string> equipGuidList, int rank)
	{
		for (int i = 0; i < equipGuidList.Count; ++i)
		{
			EquipData equipData = GetEquipData((EquipmentKeyType)equipGuidList[i]);
			if (equipData != null && equipData.equipBaseTable != null && equipData.equipBaseTable.equipRank >= rank)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasOverRankAvatar(List<string> avatarGuidList, int rank)
	{
		for (int i = 0; i < avatarGuidList.Count; ++i)
		{
			AvatarData avatarData = GetAvatarData((AvatarKeyType)avatarGuidList[i]);
			if (avatarData != null && avatarData.rank >= rank)
			{
				return true;
			}
		}
		return false;
	}

	public int GetMaxEquipInventoryCnt()
	{
		return DEFAULT_EQUIP_INVENTORY_COUNT + GetBoughtSlots(buyInventoryData.equipment) + _achievementInventory.equipment;
	}

	public int GetMaxAvatarInventoryCnt()
	{
		return DEFAULT_AVATAR_INVENTORY_COUNT + GetBoughtSlots(buyInventoryData.avatar) + _achievementInventory.avatar;
	}

	public int GetMaxEtcInventoryCnt()
	{
		return DEFAULT_ETC_INVENTORY_COUNT + GetBoughtSlots(buyInventoryData.item) + _achievementInventory.item;
	}

	private static int GetBoughtSlots(BuyinventoryData data)
	{
		return data != null ? data.addslot : 0;
	}

	/// <summary>
	/// Sets the worn-in-set flags and the wearer's class of every owned piece from the characters'
	/// item sets.
	/// </summary>
	private void RefreshItemSetFlags()
	{
		for (int i = 0; i < characterDataList.Count; ++i)
		{
			CharacterData characterData = characterDataList[i];
			for (int setIndex = 0; setIndex < characterData.equipItemSetData.Count; ++setIndex)
			{
				List<EquipmentKeyType> parts = characterData.equipItemSetData[setIndex].partsList;
				for (int p = 0; p < parts.Count; ++p)
				{
					EquipData equipData = parts[p] == EquipmentKeyType.DefaultValue ? null : GetEquipData(parts[p]);
					if (equipData == null)
					{
						continue;
					}
					if (setIndex < equipData.isEquipInSet.Length)
					{
						equipData.isEquipInSet[setIndex] = true;
					}
					equipData.characterGUID = characterData.guid;
					equipData.characterClassType = characterData.classType;
				}
			}
			for (int setIndex = 0; setIndex < characterData.avatarItemSetData.Count; ++setIndex)
			{
				List<AvatarKeyType> parts = characterData.avatarItemSetData[setIndex].partsList;
				for (int p = 0; p < parts.Count; ++p)
				{
					AvatarData avatarData = parts[p] == AvatarKeyType.DefaultValue ? null : GetAvatarData(parts[p]);
					if (avatarData == null)
					{
						continue;
					}
					if (setIndex < avatarData.isAvatarInSet.Length)
					{
						avatarData.isAvatarInSet[setIndex] = true;
					}
					avatarData.characterGUID = characterData.guid;
				}
			}
		}
	}

	private static void CopyEquipFlags(EquipData from, EquipData to)
	{
		if (from == to)
		{
			return;
		}
		to.isEquipInSet = from.isEquipInSet;
		to.characterClassType = from.characterClassType;
		to.isNewItem = to.isNewItem || from.isNewItem;
	}

	#endregion

	#region etc items

	public ItemData GetEtcItemData(int itemId)
	{
		return itemDataList.Find(x => x.itemId == itemId);
	}

	public ItemData GetEtcItemData(ItemKeyType itemGuid)
	{
		return itemDataList.Find(x => x.guid == itemGuid);
	}

	/// <summary>
	/// Stores a stack as the server sent it: the count is the new total, and a stack of 0 is
	/// removed. Matched by key, or by item ID when the key is not set.
	/// </summary>
	public void AddEtcItemData(ItemData itemData)
	{
		if (itemData == null)
		{
			return;
		}

		int index = itemData.guid.IsValid() ? itemDataList.FindIndex(x => x.guid == itemData.guid) : -1;
		if (index < 0)
		{
			index = itemDataList.FindIndex(x => x.itemId == itemData.itemId);
		}

		if (itemData.itemCount <= 0)
		{
			if (index >= 0)
			{
				itemDataList.RemoveAt(index);
			}
			return;
		}

		if (index >= 0)
		{
			ItemData owned = itemDataList[index];
			owned.itemCount = itemData.itemCount;
			if (itemData.guid.IsValid())
			{
				owned.guid = itemData.guid;
			}
		}
		else
		{
			itemDataList.Add(itemData);
		}
	}

	public void SetEtcItemData(ItemData itemData)
	{
		AddEtcItemData(itemData);
	}

	public List<PermanentItemData> GetPermanentItemTypeList(PermanentItemType type)
	{
		List<PermanentItemData> result = new List<PermanentItemData>();
		if (permanentItemDataList == null)
		{
			return result;
		}
		for (int i = 0; i < permanentItemDataList.Count; ++i)
		{
			if (permanentItemDataList[i].permanentItemType == type)
			{
				result.Add(permanentItemDataList[i]);
			}
		}
		return result;
	}

	#endregion

	#region daily missions and achievements

	/// <summary>
	/// Counts progress on the daily missions of the type (and, with updateAchievement, on the
	/// achievements with that terms type) until they are complete.
	/// </summary>
	public void UpdatePlayerDailyMissionDataOfType(DailyMissionType type, int quantity, bool updateAchievement = true)
	{
		DailyMissionTable missionTable = TableManager.instance.GetTable<DailyMissionTable>();
		foreach (KeyValuePair<int, DailyMissionData> pair in myDailyMissionInfo)
		{
			DailyMissionData missionData = pair.Value;
			if (missionData.complated)
			{
				continue;
			}
			DailyMissionInfo info = missionTable != null ? missionTable.GetDailyMissionInfoByID(missionData.dailyMissionId) : null;
			if (info == null || info.missionType != type)
			{
				continue;
			}
			missionData.currentValue = Math.Min(missionData.currentValue + quantity, missionData.completeValue);
			if (missionData.currentValue >= missionData.completeValue)
			{
				missionData.complated = true;
			}
		}

		if (updateAchievement == false)
		{
			return;
		}

		AchievementTable achievementTable = TableManager.instance.GetTable<AchievementTable>();
		foreach (KeyValuePair<int, AchievementCountingData> pair in myAchievementCountingInfo)
		{
			AchievementCountingData countingData = pair.Value;
			if (countingData.complated)
			{
				continue;
			}
			AchievementDataInfo dataInfo = achievementTable != null ? achievementTable.GetAchievementData(countingData.achievementId) : null;
			if (dataInfo == null || dataInfo.termsType != type)
			{
				continue;
			}
			countingData.currentValue = Math.Min(countingData.currentValue + quantity, countingData.completeValue);
			if (countingData.currentValue >= countingData.completeValue)
			{
				countingData.complated = true;
				complateAchievementIDList.Add(countingData.achievementId);
			}
		}
	}

	public DailyMissionData GetPlayerDailyMissionDataByID(int dailyMissionId)
	{
		DailyMissionData missionData;
		myDailyMissionInfo.TryGetValue(dailyMissionId, out missionData);
		return missionData;
	}

	public DailyFinalMissionData GetPlayerDailyFinalMissionDataByGrade(int grade)
	{
		RefreshDailyFinalMissionData();
		DailyFinalMissionData finalData;
		_myDailyFinalMissionInfo.TryGetValue(grade, out finalData);
		return finalData;
	}

	/// <summary>
	/// Daily missions whose reward is claimed.
	/// </summary>
	public int GetPlayerClearDailyMissionRewardCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, DailyMissionData> pair in myDailyMissionInfo)
		{
			if (pair.Value.rewarded)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Daily missions complete but not yet claimed.
	/// </summary>
	public int GetPlayerActiveDailyMissionRewardCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, DailyMissionData> pair in myDailyMissionInfo)
		{
			if (pair.Value.complated && pair.Value.rewarded == false)
			{
				count++;
			}
		}
		return count;
	}

	public int GetPlayerActiveDailyFinalMissionRewardCount()
	{
		RefreshDailyFinalMissionData();
		int count = 0;
		foreach (KeyValuePair<int, DailyFinalMissionData> pair in _myDailyFinalMissionInfo)
		{
			if (pair.Value.complated && pair.Value.rewarded == false)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Whether every bonus grade is claimed.
	/// </summary>
	public bool IsPlayerDailyFinalMissionClearAll()
	{
		if (_myDailyFinalMissionInfo.Count == 0)
		{
			return false;
		}
		foreach (KeyValuePair<int, DailyFinalMissionData> pair in _myDailyFinalMissionInfo)
		{
			if (pair.Value.rewarded == false)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A bonus grade is reached when as many daily missions are claimed as it needs.
	/// </summary>
	private void RefreshDailyFinalMissionData()
	{
		int claimed = GetPlayerClearDailyMissionRewardCount();
		foreach (KeyValuePair<int, DailyFinalMissionData> pair in _myDailyFinalMissionInfo)
		{
			pair.Value.complated = claimed >= pair.Value.termsValue;
		}
	}

	public AchievementCountingData GetPlayerAchievementDataById(int achievementId)
	{
		AchievementCountingData countingData;
		myAchievementCountingInfo.TryGetValue(achievementId, out countingData);
		return countingData;
	}

	/// <summary>
	/// Rebuilds the account stat from the claimed achievements' stat rewards, written as
	/// "StatName:Value" pairs separated by '|'.
	/// </summary>
	public void RefreshAccountCachedStat()
	{
		BaseStat stat = new BaseStat();
		AchievementTable table = TableManager.instance.GetTable<AchievementTable>();
		foreach (KeyValuePair<int, AchievementCountingData> pair in myAchievementCountingInfo)
		{
			if (pair.Value.rewarded == false || table == null)
			{
				continue;
			}
			AchievementDataInfo dataInfo = table.GetAchievementData(pair.Key);
			if (dataInfo == null || string.IsNullOrEmpty(dataInfo.rewardStatus) || dataInfo.rewardStatus == "None")
			{
				continue;
			}

			string[] entries = dataInfo.rewardStatus.Split('|');
			for (int i = 0; i < entries.Length; ++i)
			{
				string[] pairText = entries[i].Split(':');
				if (pairText.Length != 2)
				{
					continue;
				}
				float value;
				if (float.TryParse(pairText[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) == false)
				{
					continue;
				}
				IntStatType intType;
				FloatStatType floatType;
				StatTypeHelper.ConvertStatType(pairText[0].Trim(), out intType, out floatType);
				if (intType != IntStatType.None && (int)intType < stat._intStatType.Length)
				{
					stat._intStatType[(int)intType] += (int)value;
				}
				else if (floatType != FloatStatType.None && (int)floatType < stat._floatStatType.Length)
				{
					stat._floatStatType[(int)floatType] += value;
				}
			}
		}
		accountCachedStat = stat;
	}

	#endregion

	#region request jobs

	public JsonRequestJobData FindRequestJobData(string requestJobId)
	{
		if (requestJobDataList == null)
		{
			return null;
		}
		return requestJobDataList.Find(x => x.ID == requestJobId);
	}

	/// <summary>
	/// Counts progress on the received jobs of the terms type; a sub type of "NONE" matches any.
	/// </summary>
	public void UpdatePlayerRequestJobTermsType(RequestJobTermsType termsType, string subTermsType, int quantity)
	{
		if (requestJobDataList == null)
		{
			return;
		}
		string termsName = termsType.ToString();
		for (int i = 0; i < requestJobDataList.Count; ++i)
		{
			JsonRequestJobData job = requestJobDataList[i];
			if (job.TermsType != termsName)
			{
				continue;
			}
			if (subTermsType != "NONE" && job.SubTermsType != subTermsType)
			{
				continue;
			}
			job.Count = Math.Min(job.Count + quantity, job.TermsValue);
		}
	}

	#endregion

	#region mails

	public void SetMailDataList(List<MailData> mailList, int totalCount)
	{
		mailDataList = mailList ?? new List<MailData>();
		mailTotalCount = totalCount;
	}

	public void DeleteMailData(string mailGuid)
	{
		int removed = mailDataList.RemoveAll(x => x.GUID == mailGuid);
		mailTotalCount = Math.Max(0, mailTotalCount - removed);
	}

	public void DeleteMailDataAll()
	{
		mailDataList.Clear();
		mailTotalCount = 0;
	}

	#endregion

	#region offline save

	public void AddClearedScenario(string scenarioName)
	{
		if (_clearedScenarioList.Contains(scenarioName) == false)
		{
			_clearedScenarioList.Add(scenarioName);
		}
	}

	/// <summary>
	/// Loads an account written in the SavePlayerDataToXML layout from a data asset (the tutorial's
	/// fixed party, or a saved offline game).
	/// </summary>
	public void LoadPlayerDataFromXML(string resourcePath)
	{
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset == null)
		{
			GLog.Debug.LogError("PlayerData XML not found : " + resourcePath);
			return;
		}

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(asset.text);
		LoadPlayerDataFromXML(xmlDoc);
	}

	/// <summary>
	/// Writes the account to PlayerData.xml in the save folder (offline play).
	/// </summary>
	public void SavePlayerDataToXML()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlNode root = xmlDoc.CreateElement("PlayerData");
		xmlDoc.AppendChild(root);

		AddAttribute(xmlDoc, root, "GUID", guid.ToString());
		AddAttribute(xmlDoc, root, "AccountName", accountName);
		AddAttribute(xmlDoc, root, "AccountLevel", accountLevel.ToString());
		AddAttribute(xmlDoc, root, "AccountExp", accountExp.ToString());
		AddAttribute(xmlDoc, root, "Gold", gold.ToString());
		AddAttribute(xmlDoc, root, "PayCash", payCash.ToString());
		AddAttribute(xmlDoc, root, "FreeCash", freeCash.ToString());
		AddAttribute(xmlDoc, root, "AdventurePoint", adventurePoint.ToString());
		AddAttribute(xmlDoc, root, "ProcessQuestId", processQuestId.ToString());
		AddAttribute(xmlDoc, root, "MainCharacter", mainCharacterGUID.ToString());
		AddAttribute(xmlDoc, root, "LeaderCharacter", leaderCharacterGuid.ToString());

		for (int i = 0; i < inventoryEquipItemList.Count; ++i)
		{
			EquipData equipData = inventoryEquipItemList[i];
			XmlNode node = xmlDoc.CreateElement("Equip");
			AddAttribute(xmlDoc, node, "GUID", equipData.guid.ToString());
			AddAttribute(xmlDoc, node, "ID", equipData.equipmentId.ToString());
			AddAttribute(xmlDoc, node, "Level", equipData.level.ToString());
			AddAttribute(xmlDoc, node, "Grade", equipData.grade.ToString());
			AddAttribute(xmlDoc, node, "Rarity", equipData.rarity.ToString());
			root.AppendChild(node);
		}

		for (int i = 0; i < itemDataList.Count; ++i)
		{
			XmlNode node = xmlDoc.CreateElement("Item");
			AddAttribute(xmlDoc, node, "GUID", itemDataList[i].guid.ToString());
			AddAttribute(xmlDoc, node, "ID", itemDataList[i].itemId.ToString());
			AddAttribute(xmlDoc, node, "Count", itemDataList[i].itemCount.ToString());
			root.AppendChild(node);
		}

		for (int i = 0; i < characterDataList.Count; ++i)
		{
			XmlNode node = xmlDoc.CreateElement("CharacterData");
			root.AppendChild(node);
			characterDataList[i].SaveCharacterDataToXML(xmlDoc, node);
		}

		for (int i = 0; i < _clearedScenarioList.Count; ++i)
		{
			XmlNode node = xmlDoc.CreateElement("ClearedScenario");
			AddAttribute(xmlDoc, node, "Name", _clearedScenarioList[i]);
			root.AppendChild(node);
		}

		string path = Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
		xmlDoc.Save(path);
	}

	private void LoadPlayerDataFromXML(XmlDocument xmlDoc)
	{
		XmlNode root = xmlDoc.SelectSingleNode("PlayerData");
		if (root == null)
		{
			return;
		}

		guid = GetAttribute(root, "GUID", guid.ToString());
		accountName = GetAttribute(root, "AccountName", accountName);
		accountLevel = GetIntAttribute(root, "AccountLevel", 1);
		accountExp = GetIntAttribute(root, "AccountExp", 0);
		gold = GetIntAttribute(root, "Gold", 0);
		payCash = GetIntAttribute(root, "PayCash", 0);
		freeCash = GetIntAttribute(root, "FreeCash", 0);
		RefreshAdventurePointMax();
		adventurePoint = GetIntAttribute(root, "AdventurePoint", adventurePointMax);
		processQuestId = GetIntAttribute(root, "ProcessQuestId", 0);

		inventoryEquipItemList.Clear();
		XmlNodeList equipNodes = root.SelectNodes("Equip");
		for (int i = 0; i < equipNodes.Count; ++i)
		{
			EquipData equipData = new EquipData(GetIntAttribute(equipNodes[i], "ID", 0));
			equipData.guid = EquipmentKeyType.Parse(GetAttribute(equipNodes[i], "GUID", "0"));
			equipData.level = GetIntAttribute(equipNodes[i], "Level", 1);
			equipData.grade = GetIntAttribute(equipNodes[i], "Grade", 1);
			equipData.rarity = GetIntAttribute(equipNodes[i], "Rarity", 0);
			inventoryEquipItemList.Add(equipData);
		}

		itemDataList.Clear();
		XmlNodeList itemNodes = root.SelectNodes("Item");
		for (int i = 0; i < itemNodes.Count; ++i)
		{
			ItemData itemData = new ItemData(GetIntAttribute(itemNodes[i], "ID", 0), GetIntAttribute(itemNodes[i], "Count", 0));
			itemData.guid = GetAttribute(itemNodes[i], "GUID", "0");
			itemDataList.Add(itemData);
		}

		characterDataList.Clear();
		XmlNodeList characterNodes = root.SelectNodes("CharacterData");
		for (int i = 0; i < characterNodes.Count; ++i)
		{
			CharacterData characterData = new CharacterData();
			characterData.LoadCharacterDataFromXML(characterNodes[i], this);
			characterDataList.Add(characterData);
		}
		RefreshItemSetFlags();

		_clearedScenarioList.Clear();
		XmlNodeList scenarioNodes = root.SelectNodes("ClearedScenario");
		for (int i = 0; i < scenarioNodes.Count; ++i)
		{
			AddClearedScenario(GetAttribute(scenarioNodes[i], "Name", string.Empty));
		}

		CharacterData main = GetCharacterData(CharacterKeyType.Parse(GetAttribute(root, "MainCharacter", "0")));
		if (main == null)
		{
			main = characterDataList.Find(x => x.partyPosition == 0);
		}
		if (main == null && characterDataList.Count > 0)
		{
			main = characterDataList[0];
		}
		mainCharacterGUID = main != null ? main.guid : CharacterKeyType.DefaultValue;

		CharacterData leader = GetCharacterData(CharacterKeyType.Parse(GetAttribute(root, "LeaderCharacter", "0")));
		leaderCharacterGuid = leader != null ? leader.guid : mainCharacterGUID;
		selectedCharacterGuid = mainCharacterGUID;
	}

	private static void AddAttribute(XmlDocument xmlDoc, XmlNode node, string name, string value)
	{
		XmlAttribute attribute = xmlDoc.CreateAttribute(name);
		attribute.Value = value ?? string.Empty;
		node.Attributes.Append(attribute);
	}

	private static string GetAttribute(XmlNode node, string name, string defaultValue)
	{
		XmlAttribute attribute = node.Attributes[name];
		return attribute != null ? attribute.Value : defaultValue;
	}

	private static int GetIntAttribute(XmlNode node, string name, int defaultValue)
	{
		int value;
		return int.TryParse(GetAttribute(node, name, null), out value) ? value : defaultValue;
	}

	/// <summary>
	/// Server times come as text; an empty or unreadable one gives the fallback.
	/// </summary>
	private static DateTime ParseServerTime(string text, DateTime fallback)
	{
		DateTime time;
		if (string.IsNullOrEmpty(text) || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) == false)
		{
			return fallback;
		}
		return time;
	}

	#endregion
}
