/*
 * Fills a stage info popup for a chapter quest. SetStageInfo picks the boss info table for hard or
 * normal quests and shows the boss image, elemental icon, title and key cost. It also shows the
 * boss name and species from the mission's boss monster, the suggested battle power, one
 * equipment-part icon per entry in the table's comma-separated list, and the reward items. The
 * stored _bossInfoTable is what OnClickBossInfo later hands to the equipment make list window, so
 * SetStageInfo must run first. Child widgets are resolved by path on first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpChapterNestStageInfo : MonoBehaviour
{
	#region Mothods

	/// <summary>
	/// Kinds of boost item; GetBoostItemID maps EXP, GOLD and ITEM to fixed item IDs, and MAX has
	/// no mapping.
	/// </summary>
	public enum BoostItem
	{
		EXP = 0,
		GOLD = 1,
		ITEM = 2,
		MAX = 3,

	}

	#endregion Mothods

	#region Fields

	/// <summary>
	/// Assigned in the Inspector; the icon loop in SetStageInfo fills at most this many slots.
	/// </summary>
	public UISprite[] makeTypeIconSprite;

    RandomRewardTable _randomRewardTable = null;

    UITexture _bossTexture = null;
    UILabel _bossTypeLabel = null;
    UILabel _bossNameLabel = null;
    UILabel _totalAttackLabel = null;

	UIGrid _rewardGrid = null;
	UIScrollView _rewardScrollView = null;

	GameObject _hardObj = null;

	UILabel _keyCountLabel = null;

	UISprite _stageElemental = null;
	UILabel _stageTitle = null;

	EquipMakeBossInfoTable _bossInfoTable = null;
	List<long> _selectBoostItemList = new List<long>();

	#endregion Fields

	#region Properties

	public RandomRewardTable randomRewardTable
	{
		get
		{
			// Fetched from TableManager on first access and kept for later calls.
			if (_randomRewardTable == null) _randomRewardTable = TableManager.instance.GetTable<RandomRewardTable>();

			return _randomRewardTable;
		}
	}

	public UITexture bossTexture
	{
		get
		{
			// Like the other widget getters, this checks the path first so a missing child returns
			// null rather than throwing, and caches only on success.
			if (_bossTexture == null)
			{
				Transform trans = this.transform.Find("BossInfo/Texture");
				if (trans == null)
					return null;

				_bossTexture = transform.Find("BossInfo/Texture").GetComponent<UITexture>();
			}

			return _bossTexture;
		}
	}

	public UILabel bossTypeLabel
	{
		get
		{
			if (_bossTypeLabel == null)
			{
				Transform trans = this.transform.Find("BossInfo/MonTypeBox/MonType");
				if (trans == null)
					return null;

				_bossTypeLabel = transform.Find("BossInfo/MonTypeBox/MonType").GetComponent<UILabel>();
			}

			return _bossTypeLabel;
		}
	}

	public UILabel bossNameLabel
	{
		get
		{
			if (_bossNameLabel == null)
			{
				Transform trans = this.transform.Find("BossInfo/MonNameBox/MonName");
				if (trans == null)
					return null;

				_bossNameLabel = transform.Find("BossInfo/MonNameBox/MonName").GetComponent<UILabel>();
			}

			return _bossNameLabel;
		}
	}

	public UILabel totalAttackLabel
	{
		get
		{
			if (_totalAttackLabel == null)
			{
				Transform trans = this.transform.Find("BossInfo/AtkPointBox/AtkPoint");
				if (trans == null)
					return null;

				_totalAttackLabel = transform.Find("BossInfo/AtkPointBox/AtkPoint").GetComponent<UILabel>();
			}

			return _totalAttackLabel;
		}
	}

	public UIGrid rewardGrid
	{
		get
		{
			if (_rewardGrid == null)
			{
				Transform trans = this.transform.Find("RewardInfo/Scroll View/Grid");
				if (trans == null)
					return null;

				_rewardGrid = transform.Find("RewardInfo/Scroll View/Grid").GetComponent<UIGrid>();
			}

			return _rewardGrid;
		}
	}

	public UIScrollView rewardScrollView
	{
		get
		{
			if( _rewardScrollView == null)
			{
				Transform trans = this.transform.Find("RewardInfo/Scroll View");
				if (trans == null)
					return null;

				_rewardScrollView = transform.Find("RewardInfo/Scroll View").GetComponent<UIScrollView>();
			}

			return _rewardScrollView;
		}
	}

	public GameObject hardObj
	{
		get
		{
			if(_hardObj ==null)
			{
				Transform trans = this.transform.Find("HardObj");
				if (trans == null)
					return null;

				// The GameObject itself is cached, so callers can toggle it with SetActive
				// directly.
				_hardObj = transform.Find("HardObj").gameObject;
			}

			return _hardObj;
		}
	}

	public UILabel keyCountLabel
	{
		get
		{
			if (_keyCountLabel == null)
			{
				Transform trans = this.transform.Find("ButtonStart/KeyCount");
				if (trans == null)
					return null;

				_keyCountLabel = transform.Find("ButtonStart/KeyCount").GetComponent<UILabel>();
			}

			return _keyCountLabel;
		}
	}

	public UISprite stageElemental
	{
		get
		{
			if (_stageElemental == null)
			{
				Transform trans = this.transform.Find("StageTitle/Sprite");
				if (trans == null)
					return null;

				_stageElemental = transform.Find("StageTitle/Sprite").GetComponent<UISprite>();
			}

			return _stageElemental;
		}
	}

	public UILabel stageTitle
	{
		get
		{
			if (_stageTitle == null)
			{
				Transform trans = this.transform.Find("StageTitle");
				if (trans == null)
					return null;

				_stageTitle = transform.Find("StageTitle").GetComponent<UILabel>();
			}

			return _stageTitle;
		}
	}
	#endregion Properties

	#region Methods

	/// <summary>
	/// Returns the fixed etc item ID for EXP, GOLD or ITEM. MAX or any other value falls through to
	/// 0.
	/// </summary>
	int GetBoostItemID(BoostItem item)
	{
		switch (item)
		{
		case BoostItem.EXP  : return 11005;
		case BoostItem.GOLD	: return 11006;
		case BoostItem.ITEM	: return 11007;
		}

		return 0;
	}

	#endregion Methods

	#region Unity Methods

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
	#endregion Unity Methods

	#region Public Methods

    public void SetStageInfo(QuestInfo data)
    {
        // The current quest category comes from QuestManager, not from the QuestInfo passed in.
        if(QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
	    {
		    hardObj.SetActive(true);
		    // Hard quests show HardObj and use the HardChapter make table; every other category
		    // hides it and uses Chapter.
		    _bossInfoTable = TableManager.instance.GetTable<EquipMakeTable>().GetEquipMakeInfoData(EquipMakeCategory.HardChapter, data.questID);
	    }
	    else
        {
			hardObj.SetActive(false);
			_bossInfoTable = TableManager.instance.GetTable<EquipMakeTable>().GetEquipMakeInfoData(EquipMakeCategory.Chapter, data.questID);
	    }
		
        bossTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/NestBossImg/" + data.questImage);
		// The enum name is lowercased into the sprite name: an elemental type named Fire gives
		// "icon_elemental_fire".
		stageElemental.spriteName = string.Format("icon_elemental_{0}", data.elementalType.ToString().ToLower());
		stageTitle.SetTextByLocalizedString(data.questNameID);

        // For example, requireAP 5 shows "x 5".
        keyCountLabel.text = string.Format("x {0}", data.requireAP);

		// 부스터 아이템
		EtcItemTable expItem = TableManager.instance.GetTable<ItemTableList>().etcItemTable[GetBoostItemID(BoostItem.EXP)];
		EtcItemTable goldItem = TableManager.instance.GetTable<ItemTableList>().etcItemTable[GetBoostItemID(BoostItem.GOLD)];
		EtcItemTable itemItem = TableManager.instance.GetTable<ItemTableList>().etcItemTable[GetBoostItemID(BoostItem.ITEM)];

		// _bossInfoTable must be non-null here; each comma-separated entry must name a
		// CharacterEquipParts value.
		string[] iconArray = _bossInfoTable.makeTypeIcon.Split(',');
		// 초기화 먼저
		for (int i = 0; i < makeTypeIconSprite.Length; ++i)
		{
			// Every slot is hidden first, so slots past the new list's length do not keep icons
			// from a previous stage.
			makeTypeIconSprite[i].gameObject.SetActive(false);
		}

		MissionInfo mission = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(data.missionID);
		// Only the NEST-category boss is looked up. When none is found, the boss name and type
		// labels keep their previous text.
		string stageBossId = mission.GetBossMonsterID(QuestCategory.NEST);

		if (stageBossId != null)
		{
			// The level-1 stats are used only for the name and species.
			MonsterStat monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(stageBossId, 1);
			if(monsterStat != null)
			{
				bossNameLabel.SetTextByLocalizedString(monsterStat.monsterNameStringId);
				bossTypeLabel.SetTextByLocalizedString(monsterStat.monsterSpecies.ToString());
			}
		}
		// N0 adds group separators and drops decimals, so 12345 shows as "12,345" under an English
		// culture.
		totalAttackLabel.SetText(string.Format("{0:N0}", data.suggestBattlePower));

		for (int i = 0; i < iconArray.Length; ++i)
		{
			// Parsing ignores case, and it runs before the bounds check, so every entry must parse
			// even when no slot is left for it.
			CharacterEquipParts parts = (CharacterEquipParts)System.Enum.Parse(typeof(CharacterEquipParts), iconArray[i], true);
			// Entries beyond the sprite array are not shown.
			if (makeTypeIconSprite.Length <= i)
				break;
			makeTypeIconSprite[i].spriteName = string.Format("icon_symbol_{0}", parts.ToString().ToLower());
			makeTypeIconSprite[i].gameObject.SetActive(true);
		}

        // Rewards are filled only when a repeat reward ID is set; otherwise the grid is left
        // untouched here.
        if(!data.repeatRewardID.IsNoneOrEmpty())
            StaticFunction.SetRewardItem(rewardGrid, data, data.difficultyLevel);
	}

	/// <summary>
	/// Resets the reward scroll only when showing, so the list opens at its start each time.
	/// </summary>
	public void SetActive(bool isActive)
	{
		this.gameObject.SetActive(isActive);
		if (isActive == true)
			rewardScrollView.ResetPosition();
	}

	/// <summary>
	/// Does nothing until SetStageInfo has set a boss table. Otherwise it hides the chapter nest
	/// window when PeekWindow returns one, then pushes the equipment make list for this boss.
	/// </summary>
	public void OnClickBossInfo()
	{
		if(_bossInfoTable != null)
        {
            WindowChapterNest window = WindowManager.instance.PeekWindow<WindowChapterNest>();
            if(window != null)
            {
                window.SetWindowActive(false, true);
            }
            
			WindowEquipMakeList list = WindowManager.instance.PushWindow<WindowEquipMakeList>();
			list.SetListView(_bossInfoTable);
		}
	}
	#endregion Methods
}
