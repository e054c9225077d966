/*
 * Runs a timed, frame-by-frame reward presentation after a quest ends. Init runs on every enable.
 * It reads the quest, mission and received-item data from the quest manager, fills _reward, and
 * resets two UI pages. Update dispatches on _page. The account page walks the REWARD_STEP1 values
 * in declaration order, because the code uses _step1++. Some steps wait until _tickTime reaches
 * _nextSetpTime, some wait for a click, and gold, cash and experience are counted up across
 * frames, with the experience written into player data as it counts. The run ends on the character
 * page or in Close, which leaves for the scenario or the village.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 계정, 아이템 관련 연출만 표시하고 있음
public class QuestResultDialog : MonoBehaviour
{
	/// <summary>
	/// Created once and reused; Init calls _reward.Init() on each enable before refilling it.
	/// </summary>
	private RewardData _reward = new RewardData();
	private REWARD_PAGE _page;
	private REWARD_STEP1 _step1;
	/// <summary>
	/// Delay between timed steps, set to 0.5 seconds in InitAccountInfo.
	/// </summary>
	private float _nextSetpTime = 0;
	/// <summary>
	/// Grows by Time.deltaTime after every Update dispatch; steps reset it to 0 to start a new
	/// wait.
	/// </summary>
	private float _tickTime = 0;

	private QuestTable.ChapterData _chapterData;
	private QuestInfo _questInfo;
	private MissionInfo _missionInfo;
	private QuestRewardRecvItemData _rewardRecvItem;

	private AccoutInfoPage _accountInfoPage = null;
	private CharacterInfoPage _characterInfoPage = null;

	/// <summary>
	/// Displayed running totals, counted from 0 up to _reward.gold and _reward.cash.
	/// </summary>
	private float _updateGold = 0f;
	private float _updateCash = 0f;

	/// <summary>
	/// Experience still needed to finish the current account level; when it reaches 0, UpdateExp
	/// loads the next level's requirement.
	/// </summary>
	private int _remainExp = 0;
	/// <summary>
	/// Experience counted so far out of _reward.accountExp.
	/// </summary>
	private int _updateExp = 0;
	private LvXpTable _curExpTable;
	/// <summary>
	/// Level info captured before any experience is added, compared later to detect a rank up and a
	/// max AP increase.
	/// </summary>
	private AcountLvInfo _beforeInfo;

	private string _remainExpMessage = string.Empty;
	/// <summary>
	/// Lines shown one by one in the CONTANTS_OPEN step; the bonus AP line is inserted at the
	/// front.
	/// </summary>
	List<string> _rankUpMessages = new List<string>();

	/// <summary>
	/// Shared cursor, used first for contents messages and then for reward item slots; it is reset
	/// to 0 between the two uses.
	/// </summary>
	private int _curOpenContantsIndex = 0;

	private int _curUpdateCharacterCnt = 0;

	/// <summary>
	/// Sum of rewardAP over every level reached while the experience counts up.
	/// </summary>
	private int _addAP = 0;

	/// <summary>
	/// Awake runs once per instance, while Init runs on every enable.
	/// </summary>
	public void Awake()
	{
		TimerManager.instance.ResetTimeScale();
		SoundManager.instance.PlayBGMVictory();
	}

	public void Start ()
	{
	}

	/// <summary>
	/// Re-running Init here restarts the whole sequence each time the dialog is shown again.
	/// </summary>
	public void OnEnable()
	{
		Init();
	}

	public void Init()
	{
		_reward.Init();
		

		_questInfo = GameManager.instance.questManager.processQuestInfo;
		_missionInfo = GameManager.instance.questManager.processMissionInfo;
		_rewardRecvItem = GameManager.instance.questManager.processQuestRecvItemData;

		// For categories other than MAIN and SUB, _chapterData keeps its previous value, which
		// InitAccountInfo then reads.
		switch (_questInfo.category)
		{
		case QuestCategory.MAIN:
			_chapterData = TableManager.instance.GetTable<QuestTable>().mainChapterList[_questInfo.chapterID];
			break;
		case QuestCategory.SUB:
			_chapterData = TableManager.instance.GetTable<QuestTable>().subChapterList[_questInfo.chapterID];
			break;
		}

		// 계정, 경험치, 아이템 정보
		if (_questInfo.questProcess != QuestProcess.CLEARED)
		{
		}

		if (_missionInfo != null)
		{
		}

		// Must run before InitAccountInfo, which reads _reward.accountExp.
		_reward.MakeRewardItemFromJsonRewardItem(_rewardRecvItem.rewardItemList);


		InitAccountInfo();

		InitCharacterInfo();

		_page = REWARD_PAGE.ACCOUNT;
		_step1 = REWARD_STEP1.START;
	}

	/// <summary>
	/// The UI lookups run only the first time (while _accountInfoPage is null); the value and
	/// visibility reset below runs on every Init.
	/// </summary>
	void InitAccountInfo()
	{
		_beforeInfo = TableManager.instance.GetTable<AccountLvTable>().GetCurAccountLvInfo();

		if (_accountInfoPage == null)
		{
			_accountInfoPage = new AccoutInfoPage();

			_accountInfoPage.accountInfoPage = transform.Find("Step_1").gameObject;
			_accountInfoPage.chapterName = transform.Find("Step_1/StageInfo/Label_ChapterName").GetComponent<UILabel>();
			_accountInfoPage.stageName = transform.Find("Step_1/StageInfo/Label_StageName").GetComponent<UILabel>();
			_accountInfoPage.resultGoldBox = transform.Find("Step_1/Result_GoldBox").gameObject;
			_accountInfoPage.resultGoldName = transform.Find("Step_1/Result_GoldBox/Name").GetComponent<UILabel>();
			_accountInfoPage.resultGoldValue = transform.Find("Step_1/Result_GoldBox/Count").GetComponent<UILabel>();

			_accountInfoPage.resultCashBox = transform.Find("Step_1/Result_CashBox").gameObject;
			_accountInfoPage.resultCashName = transform.Find("Step_1/Result_CashBox/Name").GetComponent<UILabel>();
			_accountInfoPage.resultCashValue = transform.Find("Step_1/Result_CashBox/Count").GetComponent<UILabel>();

			_accountInfoPage.resultRankBox = transform.Find("Step_1/RankBox").gameObject;
			_accountInfoPage.resultExpName = transform.Find("Step_1/RankBox/Result_RankBox/Label_ExpName").GetComponent<UILabel>();
			_accountInfoPage.resultExpValue = transform.Find("Step_1/RankBox/Result_RankBox/Count_Exp").GetComponent<UILabel>();
			_accountInfoPage.curExpSlider = transform.Find("Step_1/RankBox/Result_RankBox/RankExp_Gauge").GetComponent<UISlider>();
			_accountInfoPage.curLevel = transform.Find("Step_1/RankBox/Result_RankBox/Label_Rank").GetComponent<LocalizeLabel>();
			_accountInfoPage.remainExp = transform.Find("Step_1/RankBox/Result_RankBox/Count_NextExp").GetComponent<UILabel>();
			// Localized format key, filled later with _remainExp.
			_remainExpMessage = "GameUI_Result_RankBox_NextExp";

			
			_accountInfoPage.rankUpBox = transform.Find("Step_1/RankUp").gameObject;
			_accountInfoPage.rankUpEff = transform.Find("Step_1/RankUp/RankUpEffect").gameObject;
			_accountInfoPage.beforeMaxAP = transform.Find("Step_1/RankUp/Label_MaxAp_Before").GetComponent<UILabel>();
			_accountInfoPage.changeMaxAPArrow = transform.Find("Step_1/RankUp/Label_Arrow").gameObject;
			_accountInfoPage.afterMaxAP = transform.Find("Step_1/RankUp/Label_MaxAp_After").GetComponent<UILabel>();

			_accountInfoPage.openContents = transform.Find("Step_1/RankUp/Label_ContentsOpen").GetComponent<UIScrollView>();
			_accountInfoPage.openContentsGrid = transform.Find("Step_1/RankUp/Label_ContentsOpen/Grid").GetComponent<UIGrid>();
			
			_accountInfoPage.rewardItemBox = transform.Find("Step_1/RewardItemBox").gameObject;
			// Twelve fixed slots, RewardItem_0 to RewardItem_11; UpdateRewardItem reveals them by
			// index, one per tick.
			for (int index = 0; index < 12; index++)
			{
				_accountInfoPage.rewardItemList.Add(_accountInfoPage.rewardItemBox.transform.Find("RewardItemGrid/RewardItem_"+index).gameObject);
				_accountInfoPage.rewardItemInfoList.Add(new RewardItemInfo());
				_accountInfoPage.rewardItemInfoList[index].icon = _accountInfoPage.rewardItemList[index].transform.Find("Icon_Item").GetComponent<UITexture>();
				_accountInfoPage.rewardItemInfoList[index].frame = _accountInfoPage.rewardItemList[index].transform.Find("Frame").GetComponent<UISprite>();
				_accountInfoPage.rewardItemInfoList[index].itemClass = _accountInfoPage.rewardItemList[index].transform.Find("Label_Class").GetComponent<UILabel>();
				_accountInfoPage.rewardItemInfoList[index].count = _accountInfoPage.rewardItemList[index].transform.Find("Label_ItemCount").GetComponent<UILabel>();
				_accountInfoPage.rewardItemList[index].SetActive(false);
			}
		}

		_accountInfoPage.chapterName.SetTextByLocalizedString(_chapterData.chapterDescID);
		_accountInfoPage.stageName.SetTextByLocalizedString(_questInfo.questNameID);
		_accountInfoPage.resultGoldValue.text = "0";
		_accountInfoPage.resultCashValue.text = "0";
		_accountInfoPage.resultExpValue.text = _reward.accountExp.ToString();

		// The 0.5 second gap applies to every timed step of the account page.
		_nextSetpTime = 0.5f;

		_accountInfoPage.accountInfoPage.SetActive(true);
		_accountInfoPage.chapterName.gameObject.SetActive(false);
		_accountInfoPage.stageName.gameObject.SetActive(false);
		_accountInfoPage.resultGoldBox.SetActive(false);
		_accountInfoPage.resultCashBox.SetActive(false);
		_accountInfoPage.resultRankBox.SetActive(false);
		_accountInfoPage.rewardItemBox.SetActive(false);
		_accountInfoPage.beforeMaxAP.gameObject.SetActive(false);
		_accountInfoPage.changeMaxAPArrow.SetActive(false);
		_accountInfoPage.afterMaxAP.gameObject.SetActive(false);

		for (int index = 0; index < 12; index++)
		{
			_accountInfoPage.rewardItemList[index].SetActive(false);
		}

		_curOpenContantsIndex = 0;
		_rankUpMessages.Clear();

		// Detaches and hides existing message rows so a reopened dialog starts with an empty
		// contents grid.
		IList<Transform> list = _accountInfoPage.openContentsGrid.GetChildList();
		for (int i = 0; i < list.Count; ++i)
		{
			list[i].parent = null;
			list[i].gameObject.SetActive(false);
		}

		// The level label starts at the level from before the reward.
		_accountInfoPage.curLevel.SetStringData(_beforeInfo.acountLv);
	}

	/// <summary>
	/// Finds the three character slots once; the page stays hidden until SetPage2.
	/// </summary>
	void InitCharacterInfo()
	{
		if (_characterInfoPage == null)
		{
			_characterInfoPage = new CharacterInfoPage();

			_characterInfoPage.characterInfoPage = transform.Find("Step_2").gameObject;

			for (int index = 0; index < 3; index++)
			{
				_characterInfoPage.charcterResultItemList.Add(transform.Find("Step_2/Grid/Character_"+index).GetComponent<CharacterResultItem>());
				_characterInfoPage.charcterResultItemList[index].gameObject.SetActive(false);
			}
		}
		
		_characterInfoPage.characterInfoPage.SetActive(false);
	}

	public void Update ()
	{
		switch(_page)
		{
		case REWARD_PAGE.ACCOUNT:
			UpdateAccountInfo();
			break;
		case REWARD_PAGE.CHARACTER:
			UpdateCharacterInfo();
			break;
		case REWARD_PAGE.CLOSE:
			Close();
			break;
		}

		// Added after dispatch, so a step that just reset _tickTime to 0 starts the next wait with
		// this frame's delta already counted.
		_tickTime += Time.deltaTime;
	}

	public void UpdateAccountInfo()
	{
		switch(_step1)
		{
		// Each timed step waits for _tickTime >= 0.5 and then shows one element. The chapter name
		// and stage name therefore appear about half a second apart.
		case REWARD_STEP1.START:
			if (_tickTime >= _nextSetpTime)
			{
				_accountInfoPage.chapterName.gameObject.SetActive(true);
				_tickTime = 0;
				_step1++;
			}
			break;
		case REWARD_STEP1.CHAPTER_TITLE:
			if (_tickTime >= _nextSetpTime)
			{
				_tickTime = 0;
				_accountInfoPage.stageName.gameObject.SetActive(true);
				_step1++;
			}
			break;
		case REWARD_STEP1.MISSION_TITLE:
			if (_tickTime >= _nextSetpTime)
			{
				// This step does not reset _tickTime; the gold counter starts at 0 on the next
				// frame.
				_accountInfoPage.resultGoldBox.SetActive(true);
				_updateGold = 0;
				_step1++;
			}
			break;
		case REWARD_STEP1.GET_GOLD:
			UpdateGold();
			break;
		case REWARD_STEP1.GET_CASH:
			UpdateCash();
			break;
		case REWARD_STEP1.GET_EXP:
			UpdateExp();
			break;
		case REWARD_STEP1.CHANGE_MAX_AP:
			if (_tickTime >= _nextSetpTime)
			{
				_step1++;
				_curOpenContantsIndex = 0;
			}
			break;
		// Shows one message every 0.5 seconds until all of them are shown. A click then hides the
		// rank-up box and moves on to the reward items.
		case REWARD_STEP1.CONTANTS_OPEN:
			if (_curOpenContantsIndex == _rankUpMessages.Count)
			{
				if(Input.GetMouseButtonDown(0))
				{
					_accountInfoPage.rankUpEff.SetActive(false);
					_accountInfoPage.rankUpBox.SetActive(false);
					_accountInfoPage.rewardItemBox.SetActive(true);
					_curOpenContantsIndex = 0;
					_step1++;
				}
			}
			else
			{
				if (_tickTime >= _nextSetpTime)
				{
					_tickTime = 0;
					UpdateOpenContants();
				}
			}
			break;
		// Reveals one reward item every 0.5 seconds. After that, if characters got experience, a
		// click opens the character page when there is a mission, or goes to CLOSE otherwise. With
		// zero character experience, Close runs at once without a click.
		case REWARD_STEP1.GET_ITEM:
			if (_curOpenContantsIndex == _rewardRecvItem.rewardItemList.Count)
			{
				if(0 < _reward.characterExp)
				{
					if(Input.GetMouseButtonDown(0))
					{
						if(_missionInfo != null)
						{
							_accountInfoPage.rewardItemBox.SetActive(false);
							_accountInfoPage.accountInfoPage.SetActive(false);		
							SetPage2();
							_page = REWARD_PAGE.CHARACTER;
						}
						else
						{
							_page = REWARD_PAGE.CLOSE;
						}
					}
				}
				else
				{
					Close();
				}
			}
			else
			{
				if (_tickTime >= _nextSetpTime)
				{
					_tickTime = 0;
					UpdateRewardItem();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Adds gold * deltaTime each frame, so the full amount takes about one second whatever its
	/// size. For example, 600 gold at 60 fps adds about 10 per frame. With 0 gold the check passes
	/// on the first frame. N0 formatting prints, for example, "x 1,234".
	/// </summary>
	void UpdateGold()
	{
		_updateGold += _reward.gold*Time.deltaTime;

		if (_updateGold >= _reward.gold)
		{
			_step1++;
			_updateCash = 0;
			_tickTime = 0;
			_updateGold = _reward.gold;
			_accountInfoPage.resultCashBox.SetActive(true);
		}

		_accountInfoPage.resultGoldValue.text = string.Format ("x {0:N0}", (int)_updateGold);
	}

	/// <summary>
	/// Counts cash the same way as gold. When it finishes, it sets up the experience count.
	/// Remaining experience is the current level's requirement minus the experience the player
	/// already has; for example, 1000 - 700 = 300.
	/// </summary>
	void UpdateCash()
	{
		_updateCash += _reward.cash*Time.deltaTime;

		if (_updateCash >= _reward.cash)
		{
			_step1++;
			_tickTime = 0;
			_updateCash = _reward.cash;
			_updateExp = 0;
			_accountInfoPage.resultRankBox.SetActive(true);
			int accLevel = GameManager.instance.playerData.accountLevel;
			_curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(accLevel);
			_remainExp = _curExpTable.accountExp-GameManager.instance.playerData.accountExp;

			_addAP = 0;
		}

		_accountInfoPage.resultCashValue.text = string.Format ("x {0:N0}", (int)_updateCash);
	}

	/// <summary>
	/// Each frame adds accountExp * deltaTime, truncated but at least 1. For example, 3000 * 0.016
	/// gives 48, and 120 * 0.016 gives 1. The amount is capped by _remainExp and by what is left of
	/// the reward.
	/// </summary>
	public void UpdateExp()
	{
		// Capping by _remainExp stops at every level boundary. The following frame then loads the
		// requirement for the level playerData now reports and adds that level's rewardAP.
		if (0 >= _remainExp )
		{
			int level = GameManager.instance.playerData.accountLevel;
			_curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);
			_remainExp = _curExpTable.accountExp;
			_accountInfoPage.curLevel.SetStringData(level);

			
			AccountLvTable lvTable = TableManager.instance.GetTable<AccountLvTable>();
			AcountLvInfo info = lvTable.GetCurAccountLvInfo();
			_addAP += info.rewardAP;
		}

		// Counting is done. A higher level than _beforeInfo goes to the rank-up effect. Otherwise
		// it skips straight to the reward items, and no rank-up messages are shown.
		if (_updateExp >= _reward.accountExp)
		{
			if (0 < _addAP)
			{
				string msg = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Result_RankBox_BonusAp"), _addAP);
				_rankUpMessages.Insert(0,msg);
			}

			if (_beforeInfo.acountLv < GameManager.instance.playerData.accountLevel)
			{
				// No case in UpdateAccountInfo handles RANK_UP_EFF, so the sequence waits here
				// until OnFinishRankUpEff is called.
				_step1 = REWARD_STEP1.RANK_UP_EFF;
				_accountInfoPage.rankUpBox.SetActive(true);
				_accountInfoPage.rankUpEff.SetActive(true);
			}
			else
			{
				_step1 = REWARD_STEP1.GET_ITEM;
				_accountInfoPage.rewardItemBox.SetActive(true);
				_curOpenContantsIndex = 0;
			}
		}
		else
		{
			int change = (int)(_reward.accountExp*Time.deltaTime);
			if (1 > change)
			{
				change = 1;
			}

			if (_remainExp < change)
			{
				change = _remainExp;
			}

			if (_reward.accountExp < _updateExp+change)
			{
				change = _reward.accountExp-_updateExp;
			}

			_updateExp += change;
			_remainExp -= change;

			GameManager.instance.playerData.AddAccountEXP(change);
		}

		int cur = GameManager.instance.playerData.accountExp;
		// Shows progress within the current level; for example, 700 of 1000 gives a slider value
		// of 0.7.
		_accountInfoPage.curExpSlider.value = (float)cur/_curExpTable.accountExp;
		_accountInfoPage.remainExp.SetTextByLocalizedString(_remainExpMessage, _remainExp);
	}

	/// <summary>
	/// Moves the sequence from the rank-up effect to CHANGE_MAX_AP and restarts the timer. The
	/// before and after max AP labels are shown only if the new level's maxAp is higher.
	/// </summary>
	public void OnFinishRankUpEff()
	{
		_step1 = REWARD_STEP1.CHANGE_MAX_AP;

		_tickTime = 0;
		if (_beforeInfo.maxAp < TableManager.instance.GetTable<AccountLvTable>().GetCurAccountLvInfo().maxAp)
		{
			string msg = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_MaxAP");
			
			_accountInfoPage.beforeMaxAP.gameObject.SetActive(true);
			_accountInfoPage.beforeMaxAP.SetTextByLocalizedString(msg, _beforeInfo.maxAp);
			_accountInfoPage.changeMaxAPArrow.SetActive(true);
			_accountInfoPage.afterMaxAP.gameObject.SetActive(true);
			_accountInfoPage.afterMaxAP.SetTextByLocalizedString(msg, TableManager.instance.GetTable<AccountLvTable>().GetCurAccountLvInfo().maxAp);
		}
	}

	/// <summary>
	/// Reuses a grid child at the cursor index if there is one, otherwise adds a new row from the
	/// text item prefab. The row's text is the message at the same index. From the fourth message
	/// on, the view scrolls by -0.25 so new rows stay in view.
	/// </summary>
	public void UpdateOpenContants()
	{
		IList<Transform> list = _accountInfoPage.openContentsGrid.GetChildList();
		UILabel msgLabel = null;
		if (_curOpenContantsIndex < list.Count)
		{
			msgLabel = list[_curOpenContantsIndex].Find("Label").GetComponent<UILabel>();
			list[_curOpenContantsIndex].parent = _accountInfoPage.openContentsGrid.transform;
			list[_curOpenContantsIndex].gameObject.SetActive(true);
		}
		else
		{
			GameObject obj = NGUITools.AddChild(_accountInfoPage.openContentsGrid.gameObject, jRes.LoadData<GameObject>("UI/M3_ScrollViewItemUI/Text Item", "None"));
			msgLabel = obj.transform.Find("Label").GetComponent<UILabel>();
		}

		msgLabel.text = _rankUpMessages[_curOpenContantsIndex];
		_accountInfoPage.openContentsGrid.Reposition();
		if (3 <= _curOpenContantsIndex)
		{
			_accountInfoPage.openContents.Scroll(-0.25f);
		}
		_curOpenContantsIndex++;
	}

	public void UpdateRewardItem()
	{
		_accountInfoPage.rewardItemList[_curOpenContantsIndex].SetActive(true);
		_curOpenContantsIndex++;
	}

	/// <summary>
	/// Shows one slot per party member, but calls Init on all three with the party-position data
	/// and the shared _reward.
	/// </summary>
	public void SetPage2()
	{
		_characterInfoPage.characterInfoPage.SetActive(true);
		
		_curUpdateCharacterCnt = GameManager.instance.playerData.GetPartyMemberCount();
		
		for (int index = 0; index < 3; index++)
		{
			_characterInfoPage.charcterResultItemList[index].gameObject.SetActive(index < _curUpdateCharacterCnt);
			_characterInfoPage.charcterResultItemList[index].Init(GameManager.instance.playerData.GetCharacterDataByPartyPosition(index), _reward);
		}
	}

	/// <summary>
	/// A slot whose UpdateCharacterInfo returns true counts as finished. A click moves to the next
	/// REWARD_PAGE value only when the finished count equals the party size.
	/// </summary>
	public void UpdateCharacterInfo()
	{
		int overMaxCharacterCount = 0;

		for (int i = 0; i < _curUpdateCharacterCnt; ++i)
		{
			if (true == _characterInfoPage.charcterResultItemList[i].UpdateCharacterInfo())
			{
				overMaxCharacterCount++;
			}
		}

		if(overMaxCharacterCount == GameManager.instance.playerData.GetPartyMemberCount() && Input.GetMouseButtonDown(0))
		{
			_page = _page + 1;
		}
	}

	/// <summary>
	/// CHAPTER quests hide the dialog, deactivate the scenario and start the auto-run quest; other
	/// quest types move to the village. In both cases the player is reloaded and _page becomes END,
	/// so Update dispatches nothing more.
	/// </summary>
	public void Close()
	{
		if(GameManager.instance.questManager.processQuestInfo.questType == QuestType.CHAPTER)
		{
			gameObject.SetActive(false);
			ScenarioControlMgr.Instance.DeactiveScenario();
			GameManager.instance.questManager.StartAutoRunQuest();
		}
		else
		{
			GameManager.instance.questManager.MoveToVillage();
		}

		GameManager.instance.playerData.LoadPlayer();
		GameManager.instance.questManager.isUpdateQuest = true;
		_page = REWARD_PAGE.END;
	}
}
