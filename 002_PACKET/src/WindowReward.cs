/*
 * Shows a scrolling popup of reward rows and handles what happens when it is dismissed. Each Set…
 * entry point first hides every pooled row, then requests rows by consecutive index from
 * GetRewardListItem, which creates WindowRewardListItem instances under rewardGrid only when the
 * pool is too short, and fills each row through SetData or SetStatus. OnEnable re-lays out the
 * grid and starts a two-frame countdown that Update turns into a one-off effect. The OK button,
 * the back button and Close all end in OnClick, which hides the window, finishes story-mission
 * work if SetStoryMissionReward armed it, and fires the one-shot OK callback.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WINDOWUI__WindowReward)]
public class WindowReward : BaseSubWindow
{
	/// <summary>
	/// The child lookups below are cached on first use; if a path no longer matches the prefab,
	/// Find returns null and the GetComponent call on it throws.
	/// </summary>
	private UIScrollView _rewardScrollView;
	public UIScrollView rewardScrollView
	{
		get {
			if(_rewardScrollView == null)
			{
				_rewardScrollView = transform.Find("Window/RewardBox/Scroll View").GetComponent<UIScrollView>();
			}
			return _rewardScrollView;
		}
	}

	private UIGrid _rewardGrid;
	public UIGrid rewardGrid
	{
		get {
			if(_rewardGrid == null)
			{
				_rewardGrid = transform.Find("Window/RewardBox/Scroll View/Grid").GetComponent<UIGrid>();
			}
			return _rewardGrid;
		}
	}

	private UIButton _okBtn;
	public UIButton okBtn
	{
		get {
			if(_okBtn == null)
			{
				_okBtn = transform.Find("Window/BtnOk").GetComponent<UIButton>();
			}
			return _okBtn;
		}
	}

	/// <summary>
	/// Row pool indexed by display position: rows are only appended, never removed, and are hidden
	/// rather than destroyed between uses.
	/// </summary>
	private List<WindowRewardListItem> _listPopupRewardListItemObj = new List<WindowRewardListItem> (); 
	private Transform	   _screen2dTransform;
	private GameObject     _effectPrefab;
	/// <summary>
	/// Frames left before the reward effect plays; 0 means no effect is pending.
	/// </summary>
	private int            m_effectTimeCount;

	private EventDelegate.Callback _okCallback = null;

	/// <summary>
	/// Set by SetStoryMissionReward so that OnClick runs the story follow-up, and cleared again by
	/// OnClick.
	/// </summary>
	private bool IsStoryMissionReward = false;
	/// <summary>
	/// Stored so that Close and the back button can pass the same flag that SetStoryMissionReward
	/// received into OnClick.
	/// </summary>
	private bool IsAdvanced = false;	// 스토리 스킵 시 

	void Awake()
	{
		rewardGrid.DeleteAllChild();

		// A fresh button may have no onClick list, so one is created before Add.
		if(okBtn.onClick == null)
			okBtn.onClick = new List<EventDelegate>();
		okBtn.onClick.Add( new EventDelegate(this, "OnClick") );

		// Loaded once per window instance and instantiated again on every showing.
		_effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Fx_result_great_effect_UI"); 

		// If no Screen2D object exists, the transform stays null and ShowRewardEffect does
		// nothing.
		if(null == _screen2dTransform)
		{
			var screen2dObject = GameObject.Find("Screen2D");

			if(null != screen2dObject)
				_screen2dTransform = screen2dObject.transform;
		}
	}

	void OnEnable ()
	{
		// The countdown starts at 2, so the first Update lowers it to 1 and the second Update
		// reaches 0 and plays the effect.
		m_effectTimeCount = 2;

		if(rewardGrid != null)
		{
			rewardGrid.Reposition();
		}

		if(rewardScrollView != null)
		{
			rewardScrollView.ResetPosition();
		}
	}

	void OnDisable ()
	{
		// Cancels any pending effect, so a window hidden within two frames never spawns it.
		m_effectTimeCount = 0;
	}

	void Update ()
	{
		if  (m_effectTimeCount > 0)
		{
			m_effectTimeCount--;
			
			// The reset to 0 stops further decrements, so the effect fires once per enable.
			if(m_effectTimeCount <= 0)
			{
				m_effectTimeCount = 0;
				ShowRewardEffect ();
			}
		}
	}

	void ShowRewardEffect ()
	{
		if(null != _effectPrefab && null != _screen2dTransform)
		{
			// A new instance is spawned on every showing and parented under Screen2D at unit scale
			// and zero local position.
			var effectObject = (GameObject)Instantiate (_effectPrefab);
			effectObject.transform.parent = _screen2dTransform;
			effectObject.transform.localScale = Vector3.one;
			effectObject.transform.localPosition = Vector3.zero;
			
			// Assumes the effect prefab carries UI_EffectRenderQueue; the component is reset and
			// pointed at the OK button's label each time.
			var renderQueue = effectObject.GetComponent<UI_EffectRenderQueue> ();
			renderQueue.Reset ();
			renderQueue.targetWidget = transform.Find ("Window/BtnOk/LabelOk").GetComponent<UILabel> ();
			effectObject.SetActive (true);
		}
	}

	/// <summary>
	/// Hides leftover rows from the previous content. GetRewardListItem reactivates only the rows
	/// that are used again.
	/// </summary>
	protected void RewardListItemAllDeactives()
	{
		for(int i = 0; i < _listPopupRewardListItemObj.Count; i++)
		{
			_listPopupRewardListItemObj[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reuses the pooled row at index when one exists; otherwise it instantiates the prefab under
	/// the grid and appends it. Because the new row goes to the end, index and position line up
	/// only when callers ask in order from 0. Example: with 2 pooled rows, index 2 creates a third
	/// row, and index 1 reuses the second.
	/// </summary>
	protected void GetRewardListItem(out WindowRewardListItem rewardListItem, int index)
	{
		rewardListItem = null;
		if(_listPopupRewardListItemObj.Count <= index)
		{
			// The prefab is loaded again each time the pool grows, not cached.
			GameObject itemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/RewardListItem", "None");
			if(itemPrefab)
			{
				GameObject itemObject = NGUITools.AddChild(rewardGrid.gameObject, itemPrefab);
				rewardListItem = itemObject.AddComponent<WindowRewardListItem>();

				_listPopupRewardListItemObj.Add(rewardListItem);
			}
		}
		else
			rewardListItem = _listPopupRewardListItemObj[index];

		// Reactivates the row in both cases, because RewardListItemAllDeactives hid every pooled
		// row.
		rewardListItem.gameObject.SetActive(true);
	}

	/// <summary>
	/// Replaces any earlier callback. OnClick invokes it once and then clears it.
	/// </summary>
	public void SetOkCallback(EventDelegate.Callback callBack)
	{
		_okCallback = callBack;
	}

	/// <summary>
	/// One row per list entry, in list order (createCount always equals i here). Unlike most
	/// setters, this one also shows the window.
	/// </summary>
	public void SetRewardItem(List<SumRewardType> rewardList)
	{
		RewardListItemAllDeactives();
		int createCount = 0;

		{
			WindowRewardListItem rewardListItem;
			for(int i = 0; i < rewardList.Count; i++)
			{
				GetRewardListItem(out rewardListItem, createCount++);

				rewardListItem.SetData(rewardList[i].rewardType, rewardList[i].rewardId, rewardList[i].rewardCount);
			}
		}

		SetWindowActive(true);
	}
	
	/// <summary>
	/// Looks up each grade's reward in DailyFinalMissionTable and adds one row per grade, in list
	/// order. It does not activate the window itself.
	/// </summary>
	public void SetDailyFinalMissionRewardList(List<int> listGradeID)
	{
		RewardListItemAllDeactives();

		{
			WindowRewardListItem rewardListItem;
			for(int i = 0; i < listGradeID.Count; i++)
			{
				DailyFinalMissionInfo missionInfo = TableManager.instance.GetTable<DailyFinalMissionTable>().GetFinalMissionInfoByGrade(listGradeID[i]);

				GetRewardListItem(out rewardListItem, i);

				rewardListItem.SetData(missionInfo.rewardType, missionInfo.rewardId, missionInfo.rewardAmount);
				rewardListItem.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Shows the single reward of one daily mission in row 0.
	/// </summary>
	public void SetDailyMissionReward(int missionID)
	{
		RewardListItemAllDeactives();

		WindowRewardListItem rewardListItem;
		DailyMissionInfo missionInfo = TableManager.instance.GetTable<DailyMissionTable>().GetDailyMissionInfoByID(missionID);

		GetRewardListItem(out rewardListItem, 0); 
		
		rewardListItem.SetData(missionInfo.rewardType, missionInfo.rewardId, missionInfo.rewardCount);
		rewardListItem.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Rewards from every listed achievement are first gathered into totalRewardList through
	/// StaticFunction.AddRewardInfo, and any stat rewards are accumulated in statReward. Item rows
	/// come first, followed by one text row for each nonzero int stat and then for each nonzero
	/// float stat. The tutorial flag only changes which table lookup is used.
	/// </summary>
	public void SetAchievementRewardList(List<int> listAchievementId, bool isTutorialReward = false)
	{
		RewardListItemAllDeactives();
		
		WindowRewardListItem rewardListItem = null;
		List<SumRewardType> totalRewardList = new List<SumRewardType>();
		StatType statReward = new StatType();

		for(int i = 0; i < listAchievementId.Count; ++i)
		{
			AchievementDataInfo dataInfo = null;
			if(!isTutorialReward)
				dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(listAchievementId[i]);
			else
				dataInfo = TableManager.instance.GetTable<AchievementTable>().GetTutorialRewardData(listAchievementId[i]);
					
			// An id with no table entry adds nothing and is skipped for stats.
			if(dataInfo != null)
				StaticFunction.AddRewardInfo(totalRewardList, dataInfo.rewardType, dataInfo.rewardId, dataInfo.rewardCount);
			
			if(dataInfo == null || dataInfo.rewardStatus.IsNoneOrEmpty() == true)
				continue;
			
			// rewardStatus must hold at least one ':'; the text before it goes to UpdateStatType
			// as the first argument and the text after it as the second.
			string[] split = dataInfo.rewardStatus.Split(':');
			
			statReward.UpdateStatType(split[0], split[1]);
		}
		
		for(int i = 0; i < totalRewardList.Count; ++i)
		{
			GetRewardListItem(out rewardListItem, i);
			rewardListItem.SetData(totalRewardList[i].rewardType, totalRewardList[i].rewardId, totalRewardList[i].rewardCount);
			rewardListItem.transform.localPosition = Vector3.zero;
		}
		
		// Stat rows continue numbering after the reward rows. Example: with 3 reward entries and
		// two nonzero int stats, those stats take rows 3 and 4, and float stats start at row 5.
		int rowIndex = totalRewardList.Count;
		for (int i = 0; i < 22; ++i)
		{
			int statValue = statReward.GetIntStat((IntStatType)i);
			if (statValue == 0)
				continue;
			
			// Stat rows are appended after the reward rows and after each other.
			GetRewardListItem(out rewardListItem, rowIndex++);
			
			string name = BaseStat.GetStatText((IntStatType)i);

			rewardListItem.SetStatus(string.Format(TableManager.instance.GetStringData("GameUI_WindowAchievement_RewardStat_Int"), name, statValue));
			rewardListItem.transform.localPosition = Vector3.zero;
		}
		
		// Float stats are shown multiplied by 100, so 0.05 is formatted as 5.
		for (int i = 0; i < 72; ++i)
		{
			float statValue = statReward.GetFloatStat((FloatStatType)i);
			if (statValue == 0)
				continue;
			
			GetRewardListItem(out rewardListItem, rowIndex++);
			
			string name = BaseStat.GetStatText((FloatStatType)i);

			rewardListItem.SetStatus(string.Format(TableManager.instance.GetStringData("GameUI_WindowAchievement_RewardStat_float"), name, statValue * 100f));
			rewardListItem.transform.localPosition = Vector3.zero;
		}
	}

	public void SetTutorialRewardList(List<int> listAchievementId)
	{
		SetAchievementRewardList(listAchievementId, true);
	}

	/// <summary>
	/// Rows appear in a fixed order: gold, cash and free cash (each only when positive), then
	/// items, then equipment and avatars at count 1. index advances only when a row is added, so no
	/// gaps appear.
	/// </summary>
	public void SetDarkLairClearReward(JsonDarkLairReceiveClearReward rewardData)
	{
		RewardListItemAllDeactives();

		WindowRewardListItem rewardListItem;
		int index = 0;

		if(0 < rewardData.Gold)
		{
			GetRewardListItem(out rewardListItem, index);
			rewardListItem.SetData(DailyMissionRewardType.Etc, 1, rewardData.Gold);
			index++;
		}
		
		if(0 < rewardData.Cash)
		{
			GetRewardListItem(out rewardListItem, index);
			rewardListItem.SetData(DailyMissionRewardType.Etc, 2, rewardData.Cash);
			index++;
		}
		
		if(0 < rewardData.Free_cash)
		{
			GetRewardListItem(out rewardListItem, index);
			rewardListItem.SetData(DailyMissionRewardType.Etc, 2, rewardData.Free_cash);
			index++;
		}
		
		if(0 < rewardData.ItemData.Count)
		{
			for(int i=0; i<rewardData.ItemData.Count; ++i)
			{
				GetRewardListItem(out rewardListItem, index);
				rewardListItem.SetData(DailyMissionRewardType.EtcItem, rewardData.ItemData[i].ItemID, rewardData.ItemData[i].ItemCount);
				index++;
			}
		}
		
		if(0 < rewardData.EquipmentData.Count)
		{
			for(int i=0; i<rewardData.EquipmentData.Count; ++i)
			{
				GetRewardListItem(out rewardListItem, index);
				rewardListItem.SetData(DailyMissionRewardType.EquipItem, rewardData.EquipmentData[i].equipmentId, 1);
				index++;
			}
		}

		if(0 < rewardData.AvatarData.Count)
		{
			for(int i=0; i<rewardData.AvatarData.Count; ++i)
			{
				GetRewardListItem(out rewardListItem, index);
				rewardListItem.SetData(DailyMissionRewardType.AvatarItem, rewardData.AvatarData[i].avatartId, 1);
				index++;
			}
		}
	}
	
	/// <summary>
	/// Arms the story-mission follow-up in OnClick and stores the advanced flag for Close.
	/// </summary>
	public void SetStoryMissionReward(bool bAdvanced)
	{
		RewardListItemAllDeactives();

		IsStoryMissionReward = true;
		IsAdvanced = bAdvanced;
		QuestInfo questInfo = GameManager.instance.questManager.processQuestInfo;

		if(QuestType.Main == questInfo.questType)
		{
			// A main quest with no reward dismisses the window at once through OnClick, so the
			// story follow-up still runs.
			if( string.Empty == questInfo.rewardID || "none" == questInfo.rewardID.ToLower() ) // Reward항목이 없거나 none일 경우
			{
				OnClick(bAdvanced);
				return;
			}
		}

		// Rows are added in a fixed order: equipment (count 1), items, then gold and cash when
		// positive.
		int createCount = 0;
		WindowRewardListItem rewardListItem;

		List<EquipData> equipReward = QuestManager.instance.processQuestRecvItemData.rewardEquipList;
		for(int i = 0; i < equipReward.Count; i++)
		{
			GetRewardListItem(out rewardListItem, createCount++);
			
			rewardListItem.SetData(DailyMissionRewardType.EquipItem, equipReward[i].equipmentId, 1);
		}

		List<JsonRewardItem> itemReward = QuestManager.instance.processQuestRecvItemData.rewardItemList;
		for(int i = 0; i < itemReward.Count; i++)
		{
			GetRewardListItem(out rewardListItem, createCount++);
			
			rewardListItem.SetData(DailyMissionRewardType.EtcItem, itemReward[i].ItemID, itemReward[i].ItemCount);
		}
		
		// The gold and cash rows are skipped when the quest manager has no rewardData.
		RewardData rewardData = GameManager.instance.questManager.rewardData;
		if (null != rewardData)
		{
			if (rewardData.gold > 0)
			{
				GetRewardListItem(out rewardListItem, createCount++);
				rewardListItem.SetData(DailyMissionRewardType.Etc, 1, rewardData.gold);
			}
			
			if (rewardData.cash > 0)
			{
				GetRewardListItem(out rewardListItem, createCount++);
				rewardListItem.SetData(DailyMissionRewardType.Etc, 2, rewardData.cash);
			}
		}
		SetWindowActive(true);
	}
	
	public override void SetWindowActive(bool _active)
	{
		base.SetWindowActive(_active);
	}


	/// <summary>
	/// Each mail is broken into type, id and count by GetReceiveMailDataInfo, and the results are
	/// gathered through AddRewardInfo before one row is drawn per gathered entry.
	/// </summary>
	public void SetGiftReceiveInfo(List<MailData> listMailData)
	{
		RewardListItemAllDeactives();

        DailyMissionRewardType rewardtype = DailyMissionRewardType.None;
        int contentsId = 0;
        int countValue = 0;

		List<SumRewardType> totalRewardList = new List<SumRewardType>();
        for (int i = 0; i < listMailData.Count; i++)
        {
            StaticFunction.GetReceiveMailDataInfo(listMailData[i], out rewardtype, out contentsId, out countValue);
            StaticFunction.AddRewardInfo(totalRewardList, rewardtype, contentsId, countValue);
        }

		{
            WindowRewardListItem rewardListItem;
			
			for(int i = 0; i < totalRewardList.Count; ++i)
            {
                GetRewardListItem(out rewardListItem, i);

                rewardListItem.SetData(totalRewardList[i].rewardType, totalRewardList[i].rewardId, totalRewardList[i].rewardCount);
                rewardListItem.transform.localPosition = Vector3.zero;
            }
		}
	}
	
	/// <summary>
	/// Reads three fixed reward slots from the event data. A slot whose type parses to None is
	/// skipped, but the slot number is still used as the row index.
	/// </summary>
	public void SetEventReward(JsonEventClearData eventClearData)
	{
		RewardListItemAllDeactives();

		{
			WindowRewardListItem rewardListItem;
			
			for(int i = 0; i < 3; ++i)
			{
				DailyMissionRewardType rewardType = DailyMissionRewardType.None;
				int rewardId = 0;
				int rewardCount = 0;
				switch(i)
				{
				case 0:
					// The parse ignores case. A type string that names no enum value makes
					// Enum.Parse throw.
					rewardType = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType1, true);
					rewardId = eventClearData.RewardID1;
					rewardCount = eventClearData.RewardCount1;
					break;
				case 1:
					rewardType = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType2, true);
					rewardId = eventClearData.RewardID2;
					rewardCount = eventClearData.RewardCount2;
					break;
				case 2:
					rewardType = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), eventClearData.RewardType3, true);
					rewardId = eventClearData.RewardID3;
					rewardCount = eventClearData.RewardCount3;
					break;
				}
				
				if(DailyMissionRewardType.None == rewardType)
					continue;
				
				GetRewardListItem(out rewardListItem, i);
				rewardListItem.SetData(rewardType, rewardId, rewardCount);
				rewardListItem.transform.localPosition = Vector3.zero;
			}
		}
	}

	public void SetFirstRewardData(JsonQuestFirstClearRewardData clearData)
	{
		// With null data the method returns before hiding the old rows, so the previous content
		// stays on screen.
		if(null == clearData)
			return;

		RewardListItemAllDeactives();

		WindowRewardListItem rewardListItem;
		int createCount = 0;

		if(null != clearData.Player)
		{
			if(0 < clearData.Player.Gold)
			{
				GetRewardListItem(out rewardListItem, createCount++);
				rewardListItem.SetData(DailyMissionRewardType.Etc, 1, clearData.Player.Gold);
			}

			if(0 < clearData.Player.Cash)
			{
				GetRewardListItem(out rewardListItem, createCount++);
				rewardListItem.SetData(DailyMissionRewardType.Etc, 2, clearData.Player.Cash);
			}
		}
		
		// Equipment and items are gathered through AddRewardInfo and then drawn after the gold and
		// cash rows.
		List<SumRewardType> rewardList = new List<SumRewardType>();
		
		if(null != clearData.EquipmentData)
		{
			for(int i=0; i<clearData.EquipmentData.Count; ++i)
			{
				StaticFunction.AddRewardInfo(rewardList, DailyMissionRewardType.EquipItem, clearData.EquipmentData[i].EquipmentID, 1);
			}
		}
		
		if(null != clearData.ItemData)
		{
			for(int i=0; i<clearData.ItemData.Count; ++i)
			{
				StaticFunction.AddRewardInfo(rewardList, DailyMissionRewardType.EtcItem, clearData.ItemData[i].ItemID, clearData.ItemData[i].ItemCount);
			}
		}
		
		// Gathered rows are offset by the number of currency rows. Example: with both gold and
		// cash present, createCount is 2 and the first gathered reward goes to row 2.
		for(int i=0; i<rewardList.Count; ++i)
		{
			GetRewardListItem(out rewardListItem, createCount + i);
			rewardListItem.SetData(rewardList[i].rewardType, rewardList[i].rewardId, rewardList[i].rewardCount);
			rewardListItem.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Zero amounts are skipped. Crystal takes row 0 when gold is 0, otherwise row 1.
	/// </summary>
	public void SetEtcRewardItem(int gold, int crystal)
	{
		this.RewardListItemAllDeactives();
		WindowRewardListItem rewardListItem;
		DailyMissionRewardType rewardType = DailyMissionRewardType.Etc;
		int rewardEtcType = 0;
		int rewardCount = 0;
		int index = 0;

		if(gold != 0)
		{
			rewardEtcType = 1;
			rewardCount = gold;
			
			this.GetRewardListItem(out rewardListItem, index);
			rewardListItem.SetData(rewardType, rewardEtcType, rewardCount);
			rewardListItem.transform.localPosition = Vector3.zero;
			++index;
		}
		if(crystal != 0)
		{
			rewardEtcType = 4;
			rewardCount = crystal;
			
			this.GetRewardListItem(out rewardListItem, index);
			rewardListItem.SetData(rewardType, rewardEtcType, rewardCount);
			rewardListItem.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// ItemCounts is read at the same positions as ItemIDs, so it needs at least as many entries.
	/// </summary>
	public void SetEquipBreakReward(List<int> ItemIDs, List<int> ItemCounts)
	{
		this.RewardListItemAllDeactives();
		WindowRewardListItem rewardListItem;
		int index = 0;
		
		int cnt = ItemIDs.Count;
		if(cnt > 0)
		{
			for(int i=0; i<cnt; ++i)
			{
				this.GetRewardListItem(out rewardListItem, index);
				rewardListItem.SetData(DailyMissionRewardType.EtcItem, ItemIDs[i], ItemCounts[i]);
				index++;
			}
		}
	}

	/// <summary>
	/// Hides the window first, then runs the story follow-up only when IsStoryMissionReward is set,
	/// and finally fires and clears the OK callback.
	/// </summary>
	public void OnClick(bool bAdvanced)
	{
		SetWindowActive(false);
		
		if(true == IsStoryMissionReward)
		{
			if(QuestManager.instance.processQuestInfo != null)
			{
				// The scenario is deactivated only when the story was not advanced. The auto-run
				// quest restarts in both cases.
				if (false == bAdvanced)
					ScenarioControlMgr.Instance.DeactiveScenario();
				GameManager.instance.questManager.StartAutoRunQuest();
			}
			
			GameManager.instance.playerData.LoadPlayer();
			GameManager.instance.questManager.isUpdateQuest = true;
			FriendManager.instance.accompanyFriendInfo = null;
			
			// Cleared so that a later non-story use of this window skips the follow-up.
			IsStoryMissionReward = false;
		}

		if(null != _okCallback)
		{
			_okCallback();
			_okCallback = null;
		}
	}

	public override void OnClickBackButton()
	{
		Close();
	}

	/// <summary>
	/// Routes closing through the same path as the OK button, reusing the stored advanced flag.
	/// </summary>
	public override void Close()
	{
		OnClick(IsAdvanced);
	}
}
