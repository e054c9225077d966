/*
 * Shows one party member's row on a nest result screen and plays that member's rewards as a
 * staged, frame-driven count-up. Awake caches the child widgets. SetInfo binds the party entry and
 * looks up its reward data, and UpdateRewardInfo can supply that data later. Refresh clears the
 * row, and StartRewardInfo or SetStep starts the state machine. Update then runs one stage per
 * frame: contribution gauge, item icons through a coroutine, account exp, gold, cash, then
 * character exp. Stages advance by incrementing the enum in SetNextStep, and OnClick releases the
 * wait stages. For the local player's own row, the exp counted each frame is also added to the
 * local player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultCharacterNest : MonoBehaviour
{
    /// <summary>
    /// How long GetIsEnd treats the gauge as still showing; SetEnd jumps _fElapse straight to this
    /// value.
    /// </summary>
    private const float GAUGE_SHOW_TIME = 3f;

    /// <summary>
    /// Current stage of the reward animation; Update dispatches on it every frame once _isStart is
    /// set.
    /// </summary>
    private M4_NEST_REWARD_STEP _step;

    private UIGrid _itemGrid;
    private UIScrollView _itemScrollView;
    private UILabel _accountLabel;
    private UILabel _contributionRate;
    private UISlider _contributionGauge;
    private UISlider _accountExpGauge;
    private UILabel _accountPercentLabel;
    private UILabel _accountExpLabel;
    private UILabel _accountLevelLabel;
    private GameObject _boosterGold;
    private UILabel _rewardGoldLabel;
    private UILabel _rewardCashLabel;
    private UILabel _characterPercentLabel;
    private UILabel _characterExpLabel;
    private UILabel _characterLevelLabel;
    private UISprite _characterPortrait;
    private UISlider _characterExpGauge;
    private GameObject _boosterExp;

    private NestPartyInfo _nestPartyInfo;
    private NestRewardInfo _pRewardInfo;

    private GameObject _proposalButtonObject;
    private GameObject _blacklistButtonObject;
    private GameObject _myIcon;
    private GameObject _ConnectIndicator;
    private GameObject _blackListUserObj;

    private GameObject _partyLeaderBox;

    /// <summary>
    /// Contribution rate fetched in Refresh; UpdateContribution counts _updateContributionRate up
    /// to it.
    /// </summary>
    private float   _fContributionRate;
    private float   _fCurrentRate;
    private float   _fElapse;
    private bool    _updateGauge;

    /// <summary>
    /// Level row used as the denominator for the account exp gauge; it is reloaded when the
    /// remaining exp runs out or the gauge wraps on level-up.
    /// </summary>
    private LvXpTable _curExpTable;

    /// <summary>
    /// Seconds to wait between revealing consecutive reward icons in UpdateRewardItem.
    /// </summary>
    private float   _updateRewardGap = 0.5f;

    /// <summary>
    /// Stays false until StartRewardInfo or a non-PLAYER_OUT SetStep, so Update does nothing before
    /// then.
    /// </summary>
    private bool    _isStart;

    private int     _accountLv;
    private int     _accountExp;
    /// <summary>
    /// Exp left before the next account level, as computed from _curExpTable; a value of zero or
    /// less triggers a table reload.
    /// </summary>
    private int     _remainAccountExp;
    private int     _rewardAccountExp;
    /// <summary>
    /// Account exp counted so far in this animation; the stage ends when it reaches
    /// _rewardAccountExp.
    /// </summary>
    private int     _updateAccountExp;
    private int     _rewardGold;
    /// <summary>
    /// Gold and cash counters are floats so that fractional per-frame increments accumulate before
    /// being shown.
    /// </summary>
    private float   _updateGold;
    private int     _rewardCash;
    private float   _updateCash;

    private int     _characterLv;
    private int     _characterExp;
    private int     _remainCharacterExp;
    private int     _rewardCharacterExp;
    private int     _updateCharacterExp;

    private float   _updateContributionRate;

    /// <summary>
    /// True when this row belongs to the local player; only then are counted exp amounts written
    /// back into GameManager player data.
    /// </summary>
    private bool    _IsMyData;

    private GameObject[] _stepObj = null;

    /// <summary>
    /// Level-up popup data built in StartRewardInfo, and queued when the character exp stage ends.
    /// </summary>
    private PopupCharacterLevelUp.ParamObject levelupPopupParam = null;

    void Awake()
    {
        // All lookups rely on this fixed child hierarchy. If a path is renamed, Find returns null
        // and the GetComponent or gameObject access throws.
        _itemGrid           = transform.Find("Step1/ItemRewardBox/Scroll View/ItemGrid").GetComponent<UIGrid>();
        _itemScrollView     = transform.Find("Step1/ItemRewardBox/Scroll View").GetComponent<UIScrollView>();

        _accountLabel       = transform.Find("CharacterNameBox/CharacterName").GetComponent<UILabel>();

        _contributionRate   = transform.Find("Step1/Gauge/Percent").GetComponent<UILabel>();
        _contributionGauge  = transform.Find("Step1/Gauge").GetComponent<UISlider>();

        _accountExpGauge    = transform.Find("Step2/Gauge").GetComponent<UISlider>();
        _accountPercentLabel = transform.Find("Step2/Gauge/Percent").GetComponent<UILabel>();
        _accountExpLabel    = transform.Find("Step2/Gauge/RankExp").GetComponent<UILabel>();
        _accountLevelLabel  = transform.Find("Step2/Gauge/RankTitle").GetComponent<UILabel>();
        _boosterGold        = transform.Find("Step2/BoosterGold").gameObject;
        _rewardGoldLabel    = transform.Find("Step2/RewardMoney/Gold/Value").GetComponent<UILabel>();
        _rewardCashLabel    = transform.Find("Step2/RewardMoney/Dia/Value").GetComponent<UILabel>();

        _characterPercentLabel  = transform.Find("Step3/Gauge/Percent").GetComponent<UILabel>();
        _characterExpLabel      = transform.Find("Step3/Exp").GetComponent<UILabel>();
        _characterLevelLabel    = transform.Find("Step3/Level").GetComponent<UILabel>();
        _characterPortrait      = transform.Find("Step3/Portrait").GetComponent<UISprite>();
        _characterExpGauge      = transform.Find("Step3/Gauge").GetComponent<UISlider>();
        _boosterExp             = transform.Find("Step3/BoosterGold").gameObject;

        _partyLeaderBox         = transform.Find("PartyLeaderBox").gameObject;

        _ConnectIndicator           = transform.Find("Connecting").gameObject;
        _ConnectIndicator.SetActive(false);
        _proposalButtonObject       = transform.Find("ButtonFirend").gameObject;
        _blacklistButtonObject      = transform.Find("ButtonBlackList").gameObject;
        _myIcon                     = transform.Find("MyIcon").gameObject;
        _blackListUserObj           = transform.Find("BlackListUser").gameObject;
        _blackListUserObj.SetActive(false);

        // Caches the Step1..Step3 panels at indices 0..2; the exp stages toggle them to show one
        // panel at a time.
        if (_stepObj == null)
        {
            _stepObj = new GameObject[3];
            for (int i = 0; i < _stepObj.Length; ++i)
            {
                _stepObj[i] = transform.Find(string.Format("Step{0}", i + 1)).gameObject;
            }
        }
    }

    public void SetInfo(NestPartyInfo inInfo)
    {
        _nestPartyInfo = inInfo;

        if(null != _nestPartyInfo)
        {
            // Reward data may not have arrived yet. In that case the Connecting indicator stays
            // visible until UpdateRewardInfo receives non-null data.
            _pRewardInfo = SimulationManager.instance.GetRewardInfo(_nestPartyInfo.user_guid);

            if(null == _pRewardInfo)
            {
                _ConnectIndicator.SetActive(true);
            }
            _IsMyData = (_nestPartyInfo.user_guid == GameManager.instance.playerData.guid ? true : false);
            // Passing a null reward returns early, so the row keeps waiting for a later
            // UpdateRewardInfo call.
            UpdateRewardInfo(_pRewardInfo);
        }
    }

    /// <summary>
    /// Blanks every label and hides the booster and leader markers so a reused row shows no stale
    /// values.
    /// </summary>
    private void Init()
    {
        _accountLabel.text          = string.Empty;
        _contributionRate.text      = string.Empty;
        _contributionGauge.value    = 0;
        _accountExpGauge.value      = 0;
        _accountPercentLabel.text   = string.Empty;
        _accountExpLabel.text       = string.Empty;
        _accountLevelLabel.text     = string.Empty;
        _rewardGoldLabel.text       = string.Empty;
        _rewardCashLabel.text       = string.Empty;

        _characterPercentLabel.text = string.Empty;
        _characterExpLabel.text     = string.Empty;
        _characterLevelLabel.text   = string.Empty;

        _boosterGold.SetActive(false);
        _boosterExp.SetActive(false);

        _partyLeaderBox.SetActive(false);
    }

    /// <summary>
    /// Requires SetInfo to have been called with a non-null entry, since _nestPartyInfo is read
    /// without a check.
    /// </summary>
    public void Refresh()
    {
        Init();

        _fContributionRate  = SimulationManager.instance.GetContributionRate(_nestPartyInfo.guid);

        _fCurrentRate = 0f;
        // Resetting _fElapse makes GetIsEnd false again until SetEnd is called.
        _fElapse = 0f;

        _accountLabel.text = _nestPartyInfo.accountName;
        _contributionGauge.value    = 0f;
        _contributionRate.text      = "0%";
        _updateContributionRate     = 0f;

        _itemGrid.DeleteAllChild();

        bool isMyCharacter = GameManager.instance.playerData.guid == _nestPartyInfo.user_guid;
        _myIcon.SetActive(isMyCharacter);

        // Friend and blacklist buttons are recomputed from FriendManager state each time the row
        // is refreshed.
        SetProposalButton();
        SetBlackListButton();

        GeneralSetting generalTable = TableManager.instance.GetTable<GeneralSetting>();

        // The leader marker only shows for the host, and only when the general table's
        // nest_decrease_reward_rate is non-zero.
        if (0 != generalTable.nest_decrease_reward_rate)
        {
            _partyLeaderBox.SetActive(_nestPartyInfo.host);
        }
    }

    public PlayerKeyType GetUserGUID()
    {
        return _nestPartyInfo.user_guid;
    }

    /// <summary>
    /// Prepares the account exp stage from the reward's pre and now values. The starting level is
    /// derived from the pre exp total through GetLevel rather than read from the reward.
    /// </summary>
    public void UpdateRewardInfo(NestRewardInfo rewardInfo)
    {
        if (null == rewardInfo)
        {
            return;
        }

        _pRewardInfo = rewardInfo;

        _ConnectIndicator.SetActive(false);
        // Example: preAccountExp 1200 and nowAccountExp 1500 give 300 exp to count up.
        _rewardAccountExp   = _pRewardInfo.nowAccountExp - _pRewardInfo.preAccountExp;
        _accountExp         = _pRewardInfo.preAccountExp;
        _accountLv          = GetLevel(_pRewardInfo.preAccountExp);
    }

    /// <summary>
    /// Reveals reward icons one at a time, equipment first and then other items, pausing
    /// _updateRewardGap between each. When done, it either moves to the next stage or ends the row,
    /// depending on the nest type.
    /// </summary>
    private IEnumerator UpdateRewardItem()
    {
        if(null == _pRewardInfo) yield break;

        int itemCount = 0;
        _itemScrollView.ResetPosition();

        List<EquipData> rewardEquipList = _pRewardInfo.rewardEquipList;
        for (int i = 0; i < rewardEquipList.Count; ++i)
        {
            itemCount++;
            GameObject        obj       = StaticFunction.AddEquipIcon(_itemGrid.gameObject, rewardEquipList[i], IconDisplayType.RARITY);
            UIEquipIcon       equipIcon = obj.GetComponent<UIEquipIcon>();

            // IsBoostRewardEquipItem removes the matching boost entry, so each boost entry marks
            // at most one icon.
            if (true == IsBoostRewardEquipItem(rewardEquipList[i].equipmentId))
            {
                equipIcon.boosterIconObj.SetActive(true);
            }
            // Each icon gets a UIDragScrollView so that dragging on an icon scrolls the reward
            // list.
            UIDragScrollView  drag      = obj.GetComponent<UIDragScrollView>();
            if (null == drag)
            {
                drag = obj.AddComponent<UIDragScrollView>();
            }

            // The grid is repositioned after each icon so it lays out immediately, before the
            // wait.
            _itemGrid.Reposition();

            yield return new WaitForSeconds(_updateRewardGap);
        }

        List<JsonRewardItem> rewardItemList = _pRewardInfo.rewardItemList;
        for (int i = 0; i < rewardItemList.Count; ++i)
        {
            itemCount++;
            ItemData item = new ItemData(rewardItemList[i].ItemID, rewardItemList[i].ItemCount);
            GameObject obj = StaticFunction.AddEtcIcon(_itemGrid.gameObject, item, IconDisplayType.RARITY);

            UIEtcItemIcon itemIcon = obj.GetComponent<UIEtcItemIcon>();
            if (true == IsBoostRewardItem(rewardItemList[i].ItemID))
            {
                itemIcon.boosterIconObj.SetActive(true);
            }

            _itemGrid.Reposition();

            yield return new WaitForSeconds(_updateRewardGap);
        }

        // Chapter nests continue to the next stage after the items, while NEST and EVENT_NEST rows
        // stop here at END. Other nest types leave _step unchanged.
        if (SimulationManager.instance.nestType == NEST_TYPE.CHAPTER_NEST)
        {
            SetNextStep();
        }
        else if (SimulationManager.instance.nestType == NEST_TYPE.NEST || SimulationManager.instance.nestType == NEST_TYPE.EVENT_NEST)
        {
            _step = M4_NEST_REWARD_STEP.END;
        }
    }

    /// <summary>
    /// Scrolls the item list so the newest icon is visible, assuming 105 units per icon. Example: 8
    /// icons need 840, and with a 600-wide view the clip offset becomes 240 plus the panel's clip
    /// softness. The panel position moves by the negative of that amount, and nothing happens while
    /// the user is dragging.
    /// </summary>
    private void UpdateScrollViewPosition(int itemCount)
    {
        if (_itemScrollView.isDragging || null == _itemScrollView.panel)
        {
            return;
        }

        float cellWidth = 105;

        float iconTotalSize = (float)itemCount * cellWidth;

        if (iconTotalSize > _itemScrollView.panel.GetViewSize().x)
        {
            float clipSoftness = iconTotalSize - _itemScrollView.panel.GetViewSize().x + _itemScrollView.panel.clipSoftness.x;

            _itemScrollView.panel.clipOffset = new Vector3(clipSoftness, 0, 0);
            _itemScrollView.gameObject.transform.localPosition = new Vector3(clipSoftness * -1, _itemScrollView.transform.localPosition.y, 0);
        }
    }

    void Update()
    {
        if (!_isStart) return;

        // Stages with empty cases do no per-frame work. They are left either by the item coroutine
        // or by OnClick for the wait stages.
        switch (_step)
        {
            case M4_NEST_REWARD_STEP.START:
                {
                } break;

            case M4_NEST_REWARD_STEP.CONTRIBUTION:
                {
                    UpdateContribution();
                }
                break;

            case M4_NEST_REWARD_STEP.GET_ITEM:
                {
                } break;

            case M4_NEST_REWARD_STEP.WAIT_1:
                {
                } break;

            case M4_NEST_REWARD_STEP.GET_EXP:
                {
                    UpdateAccountExp();
                } break;

            case M4_NEST_REWARD_STEP.GET_GOLD:
                {
                    UpdateGold();
                } break;

            case M4_NEST_REWARD_STEP.GET_CASH:
                {
                    UpdateCash();
                } break;

            case M4_NEST_REWARD_STEP.WAIT_2:
                {
                } break;

            case M4_NEST_REWARD_STEP.CHARACTER_EXP:
                {
                    UpdateCharacterExp();
                } break;

            case M4_NEST_REWARD_STEP.END:
                {
                } break;
        }
    }
    
    /// <summary>
    /// The increment is rate times deltaTime, so the gauge reaches the target in about one second
    /// whatever the rate. Example: a rate of 0.4 grows by 0.4 per second. A rate of 0 finishes on
    /// the first frame.
    /// </summary>
    private void UpdateContribution()
    {
        _updateContributionRate += (1.0f * _fContributionRate) * Time.deltaTime;

        if (_updateContributionRate >= _fContributionRate)
        {
            _updateContributionRate = _fContributionRate;

            // Advancing first keeps this branch from re-running next frame, so the item coroutine
            // starts only once.
            SetNextStep();
            StartCoroutine(UpdateRewardItem());
        }

        // The P format multiplies by 100, so a rate of 0.4 shows as 40.00% with the default
        // culture.
        _contributionRate.text      = string.Format("{0:P}", _updateContributionRate);
        _contributionGauge.value    = _updateContributionRate;
    }

    /// <summary>
    /// Counts account exp up over roughly 1/1.3 s, about 0.77 s, by adding reward×deltaTime×1.3 per
    /// frame. Example: a 1000 reward at 0.016 s per frame adds 20. AddEXP raises the level when a
    /// threshold is crossed.
    /// </summary>
    private void UpdateAccountExp()
    {
        if (_stepObj[0].activeSelf)
        {
            _stepObj[0].SetActive(false);
        }

        if (!_stepObj[1].activeSelf)
        {
            _stepObj[1].SetActive(true);
        }

        // When the current level's remaining exp is used up, the level row is reloaded and the
        // count-up sound starts.
        if (_remainAccountExp <= 0)
        {
            _curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_accountLv);
            _remainAccountExp = _curExpTable.accountExp - _accountExp;
            SoundManager.instance.PlayUISound("UI_Score", true);
        }

        int addExp = (int)(_rewardAccountExp * Time.deltaTime * 1.3f);

        // Once the whole reward is counted, this frame adds nothing and the gold stage is prepared
        // from the reward's now and pre gold.
        if (_updateAccountExp >= _rewardAccountExp)
        {
            SetNextStep();
            addExp = 0;
            _rewardGold     = _pRewardInfo.nowGold - _pRewardInfo.preGold;
            _updateGold     = 0f;

            _boosterGold.SetActive(_pRewardInfo.boostGold);
        }
        else
        {
            // A minimum of 1 per frame keeps small rewards or very short frames from stalling the
            // count.
            if(1 > addExp)
            {
                addExp = 1;
            }

            if(_rewardAccountExp < addExp)
            {
                addExp = _remainAccountExp;
            }

            // Clamps the step so the counted total never passes _rewardAccountExp. Example: 990
            // counted, a step of 20 and a reward of 1000 give a step of 10.
            if (_rewardAccountExp < _updateAccountExp + addExp)
            {
                addExp = _rewardAccountExp - _updateAccountExp;
            }
            _updateAccountExp           += addExp;
            _remainAccountExp           -= addExp;
            AddEXP(ref _accountExp, ref _accountLv, addExp);
        }

        LvXpTable   nextLvXpTable   = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_accountLv);
        // Gauge fill is the exp above the level's cumulative start, divided by the per-level
        // requirement of _curExpTable.
        float       fCurrentExp     = _accountExp - (float)nextLvXpTable.sumAccountExp;
        float       fGauge          = fCurrentExp / _curExpTable.accountExp;

        // A gauge below its previous value means a level was gained. In that case _curExpTable and
        // the remaining exp are reloaded for the new level before the value is shown.
        if (_accountExpGauge.value < 1.0f && _accountExpGauge.value > fGauge)
        {
            _curExpTable        = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_accountLv);
            _remainAccountExp   = _curExpTable.accountExp - _accountExp;
            fCurrentExp         = _accountExp - (float)nextLvXpTable.sumAccountExp;
            fGauge              = fCurrentExp / _curExpTable.accountExp;
        }

        _accountExpGauge.value      = fGauge;
        // Shows the amount counted in this animation, not the account's total exp.
        _accountExpLabel.text       = string.Format("{0:N0}", _updateAccountExp);
        _accountPercentLabel.text   = string.Format("{0:P}", (fCurrentExp / _curExpTable.accountExp));
        _accountLevelLabel.text     = string.Format("Rank.{0}", _accountLv.ToString());

        if(_IsMyData)
        {
            // Applies the same per-frame amount to local data, so across the stage the local
            // account gains the counted total.
            GameManager.instance.playerData.AddAccountEXP(addExp);
        }
    }

    /// <summary>
    /// Adds exp to a running total, then raises the level while the total reaches that level's
    /// cumulative start plus its requirement. Example: a level with sum 300 and requirement 200 has
    /// a cap of 500, so a total of 520 moves up one level and the next level is checked. isAccount
    /// picks the account or character columns.
    /// </summary>
    private void AddEXP(ref int totalExp, ref int level, int exp, bool isAccount = true)
    {
        totalExp += exp;

        while(true)
        {
            LvXpTable lvXpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);
            // A missing row for the level logs an error and stops the climb at the current level.
            if (null == lvXpTable)
            {
                GLog.Debug.LogError("[AddAccountEXP] Table is None [" + _accountLv + "]");
                break;
            }
            else
            {
                int maxExp = lvXpTable.sumAccountExp + lvXpTable.accountExp;
                if(!isAccount)
                {
                    maxExp = lvXpTable.sumCharacterExp + lvXpTable.characterExp;
                }

                if (totalExp >= maxExp)
                {
                    ++level;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Walks the level table in the dictionary's enumeration order, adding each level's
    /// requirement. It returns the lvId of the first row where the running sum exceeds exp, or of
    /// the last row if it never does. Example: requirements of 100 and 150 with exp 120 give a sum
    /// of 100, then 250, so the second row's lvId is returned.
    /// </summary>
    private int GetLevel(int exp, bool isAccount = true)
    {
        Dictionary<int, LvXpTable> tableList = TableManager.instance.GetTable<ItemTableList>().lvXpTableList;
        Dictionary<int, LvXpTable>.Enumerator enumer = tableList.GetEnumerator();

        LvXpTable result = null;
        int totalExp = 0;
        while(enumer.MoveNext())
        {
            var now = enumer.Current;
            result = now.Value;

            if(isAccount)
            {
                totalExp += enumer.Current.Value.accountExp;
            }
            else
            {
                totalExp += enumer.Current.Value.characterExp;
            }

            if(totalExp > exp)
            {
                break;
            }
        }

        return result.lvId;
    }

    /// <summary>
    /// Counts gold up at _rewardGold per second, so about one second. The coin sound plays only on
    /// the first frame and only when there is gold to show.
    /// </summary>
    private void UpdateGold()
    {
        if (_updateGold == 0f && 0 < _rewardGold)
        {
            SoundManager.instance.PlayUISound("UI_CoinUp", true);
        }

        _updateGold += _rewardGold * Time.deltaTime;

        // Finishing clamps the display to the exact reward and prepares the cash stage.
        if (_updateGold >= _rewardGold)
        {
            SetNextStep();
            _updateGold = _rewardGold;

            _rewardCash = _pRewardInfo.nowCash - _pRewardInfo.preCash;
            _updateCash = 0f;
        }

        _rewardGoldLabel.text = string.Format("{0:N0}", _updateGold);
    }

    /// <summary>
    /// Same one-second count-up as gold. On completion it also sets up the character panel for the
    /// next stage.
    /// </summary>
    private void UpdateCash()
    {
        _updateCash += _rewardCash * Time.deltaTime;

        if (_updateCash >= _rewardCash)
        {
            SetNextStep();

            _updateCash = _rewardCash;

            // The character stage counts this difference down as remaining exp, while
            // _updateCharacterExp counts up from 0.
            _remainCharacterExp     = _pRewardInfo.nowCharacterExp - _pRewardInfo.preCharacterExp;
            _updateCharacterExp     = 0;

            _boosterExp.SetActive(_pRewardInfo.boostExp);

            LvXpTable   preLvXpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_pRewardInfo.preCharacterLevel);

            // The starting gauge shows the progress that the pre exp had within the pre level.
            // Example: pre exp 450, a level sum of 400 and a requirement of 200 give 0.25.
            if (_pRewardInfo.preCharacterExp == 0)
            {
                _characterExpGauge.value = 0.0f;
                _characterPercentLabel.text = "0%";
            }
            else
            {
                int addedPrevExp    = _pRewardInfo.preCharacterExp - preLvXpTable.sumCharacterExp;
                if (addedPrevExp == 0)
                {
                    _characterExpGauge.value = 0f;
                    _characterPercentLabel.text = "0.00%";
                }
                else
                {
                    _characterExpGauge.value = (addedPrevExp) / (float)preLvXpTable.characterExp;
                    _characterPercentLabel.text = string.Format("{0:P}", (addedPrevExp) / (float)preLvXpTable.characterExp);
                }
            }

            _characterLevelLabel.text           = _pRewardInfo.preCharacterLevel.ToString();
            _characterExpLabel.text             = string.Format("{0:N0}", _updateCharacterExp);
            // The portrait sprite name is the class type name lowercased, with "portrait_" in
            // front.
            _characterPortrait.spriteName       = string.Format("portrait_{0}", _nestPartyInfo.classType.ToString().ToLower());
        }

        // Cash is shown truncated to a whole number, without thousands separators.
        _rewardCashLabel.text = ((int)_updateCash).ToString();
    }

    /// <summary>
    /// Counts character exp into _pRewardInfo's pre fields in place, so the pre exp and level
    /// advance toward the now values as it plays. The per-frame step is proportional to what is
    /// left, so the count slows as it nears the end.
    /// </summary>
    private void UpdateCharacterExp()
    {
        if (_stepObj[1].activeSelf)
        {
            _stepObj[1].SetActive(false);
        }

        if (!_stepObj[2].activeSelf)
        {
            _stepObj[2].SetActive(true);
        }

        // When nothing is left, the row ends, and the level-up popup prepared in StartRewardInfo
        // is queued once.
        if (_remainCharacterExp <= 0)
        {
            _step = M4_NEST_REWARD_STEP.END;

            if (levelupPopupParam != null)
            {
                PopupManager.instance.Enqueue<PopupCharacterLevelUp>(levelupPopupParam);
            }

            return;
        }

        int addExp = (int)(_remainCharacterExp * Time.deltaTime * 1.3f);

        // At least 1 per frame so the remaining amount always reaches zero, and never more than
        // what remains.
        if (addExp < 1) addExp = 1;

        if (_remainCharacterExp < addExp)
        {
            addExp = _remainCharacterExp;
        }

        _remainCharacterExp -= addExp;
        _updateCharacterExp += addExp;

        AddEXP(ref _pRewardInfo.preCharacterExp, ref _pRewardInfo.preCharacterLevel, addExp, false);

        LvXpTable   nextLvXpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(_pRewardInfo.preCharacterLevel);

        // The gauge uses the row for the level reached after AddEXP, so it restarts near 0 after a
        // level-up.
        _characterExpGauge.value    = (float)(_pRewardInfo.preCharacterExp - nextLvXpTable.sumCharacterExp) / (float)nextLvXpTable.characterExp;
        _characterPercentLabel.text = string.Format("{0:P}", (float)(_pRewardInfo.preCharacterExp - nextLvXpTable.sumCharacterExp) / (float)nextLvXpTable.characterExp);
        _characterLevelLabel.text   = _pRewardInfo.preCharacterLevel.ToString();
        _characterExpLabel.text     = string.Format("{0:N0}", _updateCharacterExp);

        if(_IsMyData)
        {
            // Only for the local player's row; adds the same amount to the character data matching
            // this entry's class type.
            GameManager.instance.playerData.GetCharacterDataByClassType(_nestPartyInfo.classType).AddCharacterExp(addExp);
        }
    }

    /// <summary>
    /// Jumps a row to the start of the stage group containing the given step. Steps up to WAIT_1
    /// map to CONTRIBUTION, steps up to WAIT_2 map to GET_EXP, and later steps map to
    /// CHARACTER_EXP. PLAYER_OUT is stored without starting the animation.
    /// </summary>
    public void SetStep(M4_NEST_REWARD_STEP step)
    {
        if (step == M4_NEST_REWARD_STEP.PLAYER_OUT)
        {
            _step = step;

            return;
        }

        _isStart = true;
        if (step <= M4_NEST_REWARD_STEP.WAIT_1)
        {
            _step = M4_NEST_REWARD_STEP.CONTRIBUTION;
        }
        else if(step > M4_NEST_REWARD_STEP.WAIT_1 && step <= M4_NEST_REWARD_STEP.WAIT_2)
        {
            _step = M4_NEST_REWARD_STEP.GET_EXP;
        }
        else
        {
            _step = M4_NEST_REWARD_STEP.CHARACTER_EXP;
        }
    }

    public M4_NEST_REWARD_STEP GetStep()
    {
        return _step;
    }

    /// <summary>
    /// Clicks only matter during the two wait stages, where they move the row on to the next stage.
    /// </summary>
    public void OnClick()
    {
        if (_step != M4_NEST_REWARD_STEP.WAIT_1 && _step != M4_NEST_REWARD_STEP.WAIT_2)
        {
            return;
        }

        SetNextStep();
    }

    /// <summary>
    /// Moves to the next enum value, so the declared order of M4_NEST_REWARD_STEP is the order the
    /// stages run in. It never moves past END, and a step already at or past END is left unchanged.
    /// </summary>
    private void SetNextStep()
    {
        if (_step >= M4_NEST_REWARD_STEP.END)
        {
            return;
        }

        _step += 1;

        if (_step > M4_NEST_REWARD_STEP.END)
        {
            _step = M4_NEST_REWARD_STEP.END;
        }
    }

    /// <summary>
    /// Searches from the end and removes the first match found. Example: two equips with the same
    /// id and one boost entry mark only the first icon. The boost list on the reward info is
    /// consumed as a result.
    /// </summary>
    private bool IsBoostRewardEquipItem(int equipId)
    {
        if (null == _pRewardInfo) return false;
        if (null == _pRewardInfo.rewardBoostEquipList) return false;

        for (int i = _pRewardInfo.rewardBoostEquipList.Count - 1; i >= 0; i--)
        {
            if (_pRewardInfo.rewardBoostEquipList[i].EquipmentID != equipId)
            {
                continue;
            }

            _pRewardInfo.rewardBoostEquipList.RemoveAt(i);
            return true;
        }

        return false;
    }

    private bool IsBoostRewardItem(int itemID)
    {
        if (null == _pRewardInfo) return false;
        if (null == _pRewardInfo.rewardBoostItemList) return false;

        for (int i = _pRewardInfo.rewardBoostItemList.Count - 1; i >= 0; i--)
        {
            if (_pRewardInfo.rewardBoostItemList[i].ItemID != itemID)
            {
                continue;
            }

            _pRewardInfo.rewardBoostItemList.RemoveAt(i);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Must follow a successful SetInfo or UpdateRewardInfo; without reward data it does nothing.
    /// The level-up popup is prepared only for the local player when the character level rose. It
    /// takes the current level from local character data and the new level from the reward.
    /// </summary>
    public void StartRewardInfo()
    {
        if (null == _pRewardInfo) return;

        if (_pRewardInfo.user_guid == GameManager.instance.playerData.guid && _pRewardInfo.preCharacterLevel < _pRewardInfo.nowCharacterLevel)
        {
            CharacterData characterData = GameManager.instance.playerData.GetCharacterDataByClassType(_nestPartyInfo.classType);
            levelupPopupParam = new PopupCharacterLevelUp.ParamObject(characterData.classType,
                                                                    characterData.level,
                                                                    _pRewardInfo.nowCharacterLevel,
                                                                    characterData.promotionLevel);
        }

        _isStart = true;
        _step = M4_NEST_REWARD_STEP.CONTRIBUTION;

        // Shows the contribution panel, which the account exp stage hides again later.
        _stepObj[0].SetActive(true);
    }

    public void SetRank()
    {

    }

    public void SetEnd()
    {
        _fElapse = GAUGE_SHOW_TIME;
    }

    /// <summary>
    /// Refresh sets _fElapse to 0 and SetEnd sets it to GAUGE_SHOW_TIME. So this reports whether
    /// SetEnd has been called since the last Refresh.
    /// </summary>
    public bool GetIsEnd()
    {
        return _fElapse >= GAUGE_SHOW_TIME;
    }

    public void UpdateGauge()
    {
        _updateGauge = true;
    }

    public void OnClickProposal()
    {
        // SetProposalButton is passed as the callback so the button visibility is recomputed after
        // the request completes.
        FriendManager.instance.SendRequest(_nestPartyInfo.accountID, _nestPartyInfo.accountName, SetProposalButton, null);
    }

    public void OnClickBlackList()
    {
        FriendManager.instance.ConfirmBlackList(_nestPartyInfo.accountID, _nestPartyInfo.accountName, SetBlackListButton);
    }

    /// <summary>
    /// The friend request button shows only for another player's character that is not a friend and
    /// not blacklisted, and has no request pending in either direction.
    /// </summary>
    void SetProposalButton()
    {
        bool myCharacter = GameManager.instance.playerData.GetCharacterData(_nestPartyInfo.guid) != null ? true : false;
        bool myFriend       = FriendManager.instance.GetIsMyFriend(_nestPartyInfo.accountID);
        bool receivedFriend = FriendManager.instance.GetIsRecivedFriend(_nestPartyInfo.accountID);
        bool sentFriend    = FriendManager.instance.GetIsSentRequest(_nestPartyInfo.accountID);
        bool blackList     = FriendManager.instance.GetIsBlackList(_nestPartyInfo.accountID);

        _proposalButtonObject.SetActive(!myCharacter && !myFriend && !receivedFriend && !sentFriend && !blackList);
    }
    /// <summary>
    /// Blacklisting is offered for any character that is not the player's own and not already
    /// blacklisted. Blacklisted users get the BlackListUser marker instead.
    /// </summary>
    void SetBlackListButton()
    {
        bool myCharacter = GameManager.instance.playerData.GetCharacterData(_nestPartyInfo.guid) != null ? true : false;
        bool blackList     = FriendManager.instance.GetIsBlackList(_nestPartyInfo.accountID);

        _blacklistButtonObject.SetActive(!myCharacter && !blackList);
        _blackListUserObj.SetActive(blackList);
    }

    public CharacterKeyType GetCharacterGUID()
    {
        // Returns CharacterKeyType.DefaultValue when no party entry has been bound.
        return (_nestPartyInfo != null) ? _nestPartyInfo.guid : CharacterKeyType.DefaultValue;
    }
}
