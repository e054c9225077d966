/*
 * Plays the end-of-mission result screen as a sequence driven frame by frame. SetResultInfo reads
 * the finished quest, mission and reward data from the quest manager, resets the UI through Init
 * and InitResultBox, and activates the window. Each Update then calls UpdateAccountInfo, a switch
 * on _step1 that runs the stage for the current value (star rank, first-clear reward window, clear
 * time, exp, gold, cash, reward icons, character exp, friend proposal) and moves on with ++_step1
 * when that stage finishes. Stages share _tickTime and the _isStepStart/_isStepEnd flags, and some
 * advance from coroutines, a window callback or OnTouchScreen rather than from the switch. After
 * the result buttons appear, the next, retry and exit handlers leave the screen, and _doOnClick
 * makes later clicks do nothing once a handler has set it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult)]
public class WindowResult : BaseWindow
{
    /// <summary>
    /// Init loads this prefab each time a result is set up and makes three copies of it, one per
    /// star slot.
    /// </summary>
    public const string RESULT_STAR_FX_PREFAB_PATH = "FX/FX_Prefab/UI/FX_Resultstar_effect";

    /// <summary>
    /// Current stage of the sequence that UpdateAccountInfo runs. Every stage moves on with
    /// ++_step1, so the declared order of the M4_REWARD_STEP1 values is the order the stages run
    /// in. SetResultInfo sets it back to START.
    /// </summary>
    M4_REWARD_STEP1 _step1 = M4_REWARD_STEP1.START;

    /// <summary>
    /// Received reward data for the finished quest, set in SetResultInfo. Its boost drop data
    /// decides which booster icons are turned on.
    /// </summary>
    QuestRewardRecvItemData _rewardRecvItem;

    /// <summary>
    /// Totals that are counted up on screen. SetResultInfo replaces this with the quest manager's
    /// reward data and subtracts the first-clear gold and cash, because the reward window shows
    /// those separately.
    /// </summary>
    RewardData _reward = new RewardData();
    QuestInfo _questInfo;
    MissionInfo _missionInfo;

    /// <summary>
    /// A gated stage waits until _tickTime reaches this value before it starts. Init sets it to 0.
    /// </summary>
    float _nextSetpTime = 0f;
    /// <summary>
    /// Seconds since the current stage began. Update adds Time.deltaTime each frame after the stage
    /// runs, and each stage change sets it back to 0.
    /// </summary>
    float _tickTime = 0f;

    GameObject[] _rankStarObj;
    // 스타 터질때의 이펙트 추가.
    GameObject[] _rankStarFX;

    // 미션 클래스 랭킹 상승 이펙트
    GameObject _rankUpFX;
    UILabel _rankLabel;
    UILabel _clearTimeLabel;
    UILabel _nextExpLabel;
    UILabel _addExpLabel;
    UILabel _addGoldLabel;
    UILabel _addCashLabel;
    /// <summary>
    /// Account exp gauge. UpdateExp treats a drop in its value as a level-up.
    /// </summary>
    UISlider _expSlider;
    UIGrid _itemGrid;
    UIScrollView _itemScrollView;

	GameObject _boostGoldIconObj;
    /// <summary>
    /// One booster icon for each of the three ResultCharacter slots, at the same index. An entry
    /// stays null when the prefab has no Booster node under that slot.
    /// </summary>
    GameObject[] _boostExpIconObj = new GameObject[3];
    GameObject _boostAccountExtIconObj;
    UISprite _accompanyFriendPortrait;
    UILabel _accompanyFriendLevel;
    UILabel _accompanyFriendName;

    /// <summary>
    /// UpdateClearTime adds frame time here, and the clear-time stage ends once it reaches 0.5
    /// seconds.
    /// </summary>
    float _clearTimeDelay;

	/// <summary>
	/// Pause between reward icons in UpdateRewardItem. It also works as a flag: 0 means the icons
	/// stopped pausing, either because the coroutine finished or because a touch skipped the wait.
	/// </summary>
	float _updateRewardGap = 0.5f;
    /// <summary>
    /// Gold and cash are float counters so that fractional per-frame increments add up.
    /// </summary>
    float _updateGold;
    float _updateCash;
    /// <summary>
    /// Exp still needed to reach the next account level. It is recomputed from the level table
    /// whenever a level boundary is reached.
    /// </summary>
    int _remainExp;
    /// <summary>
    /// Exp counted into the display so far. UpdateExp stops when this reaches _reward.accountExp.
    /// </summary>
    int _updateExp;
    /// <summary>
    /// Skill points passed to SetResultInfo. When the value is above 0, a popup reports them at the
    /// end of the exp stage.
    /// </summary>
    int _bonusSP;

    LvXpTable _curExpTable;

    /// <summary>
    /// _isStepStart makes a stage's one-time setup, such as starting a coroutine or activating a
    /// panel, run only once even though UpdateAccountInfo is called every frame. _isStepEnd stops
    /// the character stage from being evaluated again after it has handed off.
    /// </summary>
    bool _isStepStart = false;
    bool _isStepEnd = false;

    /// <summary>
    /// UpdateCharacterExp adds an entry for each character whose reward level is above its current
    /// level. The list goes to the popup queue as one batch and is then cleared.
    /// </summary>
    List<PopupCharacterLevelUp.ParamObject> levelupPopupParam = new List<PopupCharacterLevelUp.ParamObject>();

    /// <summary>
    /// Set for two seconds after a touch skips the reward icon delays, so that a quick second touch
    /// does not also advance the stage.
    /// </summary>
    bool _blockTouchScreen = false;

    /// <summary>
    /// The Step1, Step2 and optional Step3 panels. Index 2 stays null when the prefab has no Step3.
    /// </summary>
    GameObject[] _stepObj;
    /// <summary>
    /// Three character slots under Step2, indexed by each character's uiPartyPosition.
    /// </summary>
    ResultCharacter[] _resultCharacter;

    GameObject _resultStarObj;
    GameObject _resultClearObj;
    protected GameObject _resultButtonObj;

    /// <summary>
    /// The next, retry and exit paths clear this once they act, so repeated clicks during the scene
    /// change do nothing. Init sets it back to true.
    /// </summary>
    bool _doOnClick = true;

    /// <summary>
    /// Caches child objects by hierarchy path. Each lookup is skipped when its field is already
    /// set, so a later run keeps earlier references. Lookups wrapped in a Find null check are
    /// optional parts of the prefab. The others call gameObject or GetComponent directly on the
    /// Find result, so those paths must exist.
    /// </summary>
    void Awake()
    {
        if( null == _resultStarObj )
        {
            _resultStarObj = transform.Find("ResultStar/ClearUI").gameObject;
        }

        if( null == _rankStarObj )
        {
            _rankStarObj = new GameObject[3];

            for (int i = 0; i < 3; i++)
            {
                // Slot paths are 1-based: i = 0 finds Slot1/Star1.
                _rankStarObj[i] = transform.Find(string.Format("ResultStar/ClearUI/SlotBox/Slot{0}/Star{0}", i + 1)).gameObject;
            }
        }

        if (null == _rankStarFX)
        {
            _rankStarFX = new GameObject[3];

            for (int i = 0; i < 3; i++)
            {
                _rankStarFX[i] = transform.Find(string.Format("ResultStar/ClearUI/PlayObject/Star{0}", i + 1)).gameObject;
            }
        }


        if (null == _resultClearObj && null != transform.Find("ResultClear"))
        {
            _resultClearObj = transform.Find("ResultClear").gameObject;
        }

        if( null == _resultButtonObj && null != transform.Find("ResultButton") )
        {
            _resultButtonObj = transform.Find("ResultButton").gameObject;
        }

        if( null == _clearTimeLabel )
        {
            var t = transform.Find("Step1/TimeBox/GetCash");
            if (null != t)
            {
                _clearTimeLabel = t.GetComponent<UILabel>();
            }
        }

        if (null == _rankUpFX)
        {
            _rankUpFX = transform.Find("Step1/RankBox/Gauge/FX_Rankup_effect").gameObject;
        }

        if (null == _rankLabel)
        {
            _rankLabel = transform.Find("Step1/RankBox/Rank").GetComponent<UILabel>();
        }

        if (null == _nextExpLabel)
        {
            _nextExpLabel = transform.Find("Step1/RankBox/NextExp").GetComponent<UILabel>();
        }

        if (null == _addExpLabel)
        {
            _addExpLabel = transform.Find("Step1/RankBox/RankExp").GetComponent<UILabel>();
        }

        if (null == _addGoldLabel)
        {
            _addGoldLabel = transform.Find("Step1/GoldBox/GetGold").GetComponent<UILabel>();
        }

        if (null == _addCashLabel)
        {
            _addCashLabel = transform.Find("Step1/CashBox/GetCash").GetComponent<UILabel>();
        }

        if (null == _expSlider)
        {
            _expSlider = transform.Find("Step1/RankBox/Gauge").GetComponent<UISlider>();
        }

        if (null == _itemScrollView)
        {
            _itemScrollView = transform.Find("Step1/ResultItemBox/Scroll View").GetComponent<UIScrollView>();
        }

        if (null == _itemGrid)
        {
            _itemGrid = transform.Find("Step1/ResultItemBox/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (null == _stepObj)
        {
            _stepObj = new GameObject[3];

            _stepObj[0] = transform.Find("Step1").gameObject;
            _stepObj[1] = transform.Find("Step2").gameObject;

            if( null != transform.Find("Step3") )
            {
                _stepObj[2] = transform.Find("Step3").gameObject;
            }
        }

        if (null == _resultCharacter)
        {
            _resultCharacter = new ResultCharacter[3];

            for (int i = 0; i < 3; i++)
            {
                // ToString("D2") pads to two digits, so i = 0 gives ResultCharacter_Mission01.
                _resultCharacter[i] = transform.Find(string.Format("Step2/Grid/ResultCharacter_Mission{0}", (i + 1).ToString("D2"))).GetComponent<ResultCharacter>();
            }
        }

        // Each booster icon sits under the character slot with the same index. A missing icon
        // leaves a null entry, which SetBoostExpIconActive skips.
        for (int i = 0; i < _boostExpIconObj.Length; ++i)
        {
            if (null != _boostExpIconObj[i])
                continue;

            string exsitPath = string.Format("Step2/Grid/ResultCharacter_Mission{0}/Booster", (i + 1).ToString("D2"));

            if (null != transform.Find(exsitPath))
            {
                _boostExpIconObj[i] = transform.Find(exsitPath).gameObject;
            }
        }

        if (null == _boostGoldIconObj && null != transform.Find("Step1/Booster/IconGold"))
        {
            _boostGoldIconObj = transform.Find("Step1/Booster/IconGold").gameObject;
        }

        if (null == _boostAccountExtIconObj && null != transform.Find("Step1/Booster/IconAccount"))
        {
            _boostAccountExtIconObj = transform.Find("Step1/Booster/IconAccount").gameObject;
        }

        if (null == _accompanyFriendLevel && null != transform.Find("Step3/Portrait/LabelLevel"))
        {
            _accompanyFriendLevel = transform.Find("Step3/Portrait/LabelLevel").GetComponent<UILabel>();
        }

        if (null == _accompanyFriendName && null != transform.Find("Step3/UserName"))
        {
            _accompanyFriendName = transform.Find("Step3/UserName").GetComponent<UILabel>();
        }

        if (null == _accompanyFriendPortrait && null != transform.Find("Step3/Portrait"))
        {
            _accompanyFriendPortrait = transform.Find("Step3/Portrait").GetComponent<UISprite>();
        }

        // When the result button container's tween finishes, OnResultBtnTweenFinish runs and may
        // show the appraisal popup.
        var bottomContainer = transform.Find("ResultButton/Container");
        if( null != bottomContainer )
        {
            var tween = bottomContainer.GetComponent<UITweener>();
            if( null != tween )
            {
                tween.AddOnFinished(new EventDelegate(this, "OnResultBtnTweenFinish"));
            }
        }
    }

    /// <summary>
    /// The current stage runs before this frame's time is added. A stage that resets _tickTime to 0
    /// therefore gives the next stage a wait that starts from one frame's time.
    /// </summary>
    public void Update()
    {
        UpdateAccountInfo();
        _tickTime += Time.deltaTime;
    }

    /// <summary>
    /// Turns every existing per-character booster icon on or off, skipping slots the prefab lacks.
    /// </summary>
    void SetBoostExpIconActive(bool active)
    {
        for (int i = 0; i < _boostExpIconObj.Length; ++i)
        {
            if (null == _boostExpIconObj[i])
                continue;

            _boostExpIconObj[i].SetActive(active);
        }
    }

    /// <summary>
    /// Resets the window for a new result. It clears flags and timers, hides the step panels, the
    /// result button and the booster icons, rebuilds the three star effects and empties the reward
    /// grid. SetResultInfo calls it before the stage machine restarts.
    /// </summary>
    void Init()
    {
        _doOnClick = true;

        _tickTime = 0f;
        _nextSetpTime = 0f;
        _isStepStart = false;
        _isStepEnd = false;

        _stepObj[0].SetActive(false);
        _stepObj[1].SetActive(false);

        if (null != _stepObj[2])
        {
            _stepObj[2].SetActive(false);
        }

        if (null != _resultButtonObj)
        {
            _resultButtonObj.SetActive(false);
        }

        SetBoostExpIconActive(false);

        if (null != _boostGoldIconObj)
        {
            _boostGoldIconObj.SetActive(false);
        }

        if (null != _boostAccountExtIconObj)
        {
            _boostAccountExtIconObj.SetActive(false);
        }

        // reset stars.
        // fx setting. 별 위치 잡아주기 위한 트릭.
        var FX_Star = _resultStarObj.transform.Find("FX_Star");

        // The local positions of the current FX_Star children are read before those children are
        // destroyed, so the fresh copies land in the same places. FX_Star must hold at least three
        // children; after the first Init it holds exactly the three copies made below.
        var pos = new Vector3[3];
        for (int i = 0; i < 3; ++i )
            pos[i] = FX_Star.GetChild(i).localPosition;

        NGUITools.DestroyChildren(FX_Star);

        var fx = jRes.LoadData_FX<GameObject>(RESULT_STAR_FX_PREFAB_PATH);

        for (var index = 0; index < 3; ++index)
        {
            var fxObj = GameObject.Instantiate(fx) as GameObject;
            // This 1-based name is what the reset loop below finds with
            // FX_Star/FX_Resultstar_effect{n}.
            fxObj.name = string.Format("FX_Resultstar_effect{0}", index+1);
            fxObj.transform.parent = FX_Star;
            fxObj.transform.localPosition = pos[index];
            fxObj.transform.localScale = Vector3.one;
            fxObj.transform.localRotation = Quaternion.identity;

            // "FX_Resultstar_effect1", EffectRenderQueue 추가.
            var eff = fxObj.GetComponent<UI_EffectRenderQueue>();
            // Each effect's render queue targets the matching slot widget, so each effect is drawn
            // relative to its own slot.
            eff.targetWidget = _resultStarObj.transform.Find(string.Format("SlotBox/Slot{0}", index + 1)).GetComponent<UIWidget>();

            // The new effect becomes target 0 of that star's UI_ObjectActiveSet, replacing the
            // effect that was just destroyed.
            _rankStarFX[index].GetComponent<UI_ObjectActiveSet>().SetTargetAt(0, fxObj);
        }

        // Hides the played stars, their effects and the slot stars, so the rank stage starts from
        // an empty row.
        for( int i = 0; i < 3; ++i )
        {
            _resultStarObj.transform.Find(string.Format("PlayObject/Star{0}", i + 1)).gameObject.SetActive(false);
            _resultStarObj.transform.Find(string.Format("FX_Star/FX_Resultstar_effect{0}", i + 1)).gameObject.SetActive(false);
            _resultStarObj.transform.Find(string.Format("SlotBox/Slot{0}/Star{1}", i + 1, i + 1)).gameObject.SetActive(false);
        }

        NGUITools.DestroyChildren(_itemGrid.transform);
    }

    //------------------------------------------------------
    public override void Close() {
    }

    /// <summary>
    /// Entry point for showing the result. It reads the finished quest from the quest manager,
    /// resets the UI, copies the reward and picks the star or clear display by category. It then
    /// re-enables touch effects and notifies the Lua UI layer. After it returns, Update runs the
    /// stages starting from START.
    /// </summary>
    public void SetResultInfo(int bonusSP = 0)
    {
        _bonusSP = bonusSP;

        TimerManager.instance.ResetTimeScale();

        _questInfo = GameManager.instance.questManager.processQuestInfo;

        // A story quest with no reward ID, or with the ID "none" in any letter case, has nothing
        // to show. End runs at once and the window is never activated.
        if (QuestType.STORY == _questInfo.questType &&
            (string.Empty == _questInfo.rewardID || "none" == _questInfo.rewardID.ToLower())
            )
        {
            End();
            return;
        }

        Init();

        InitResultBox();

        _missionInfo = GameManager.instance.questManager.processMissionInfo;

        _reward = GameManager.instance.questManager.rewardData;
        // First-clear gold and cash are removed from the counted totals because the first-clear
        // stage shows them in a separate reward window. Example: 1,200 total gold with 200 from
        // first clear leaves 1,000 for the gold count.
        if (null != GameManager.instance.questManager.processQuestRecvItemData.firstClearRewardData && null != GameManager.instance.questManager.processQuestRecvItemData.firstClearRewardData.Player)
        {
            _reward.gold -= GameManager.instance.questManager.processQuestRecvItemData.firstClearRewardData.Player.Gold;
            _reward.cash -= GameManager.instance.questManager.processQuestRecvItemData.firstClearRewardData.Player.Cash;
        }
        _rewardRecvItem = GameManager.instance.questManager.processQuestRecvItemData;

        if (_questInfo != null && _questInfo.questProcess != QuestProcess.CLEARED)
        {
        }

        if (_missionInfo != null)
        {
        }

        if (_rewardRecvItem != null)
        {
            // Builds the reward items in _reward from the received item list.
            _reward.MakeRewardItemFromJsonRewardItem(_rewardRecvItem.rewardItemList);
        }

        // Restarts the stage machine and shows the window. The first Update after this begins the
        // START stage.
        _step1 = M4_REWARD_STEP1.START;
        gameObject.SetActive(true);

        // Main and hard quests show the star row, except for chapter nests. Every other category
        // shows the plain clear object instead.
        switch (_questInfo.category)
        {
            case QuestCategory.MAIN:
            case QuestCategory.HARD:
                {
                    if (_questInfo.questType == QuestType.CHAPTERNEST)      //챕터 둥지의 경우 별 표시 안해줌
                    {
                        _resultStarObj.gameObject.SetActive(false);

                        if (null != _resultClearObj)
                        {
                            _resultClearObj.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        _resultStarObj.gameObject.SetActive(true);

                        if (null != _resultClearObj)
                        {
                            _resultClearObj.gameObject.SetActive(false);
                        }
                    }
                    break;
                }
            default:
                {
                    _resultStarObj.gameObject.SetActive(false);
                    if (null != _resultClearObj)
                    {
                        _resultClearObj.gameObject.SetActive(true);
                    }
                }
                break;
        }

        // 파티클 제어 오브젝트가 없을 수 있다. 구조.
        if( null != ScreenTouchEffect.Instance )
        {
            ScreenTouchEffect.Instance.SetResolutionFactor(); // #2125 대응
            ScreenTouchEffect.Instance.IsEnabled = true;    // 터치 이펙트 되살리기
        }

        // Initializes the Lua side for this window, reads the window's flag constant from Lua and
        // passes it to the event manager's window-enter trigger.
        LuaScriptManager.Instance.OnInitializeUI( "WINDOW_MISSION_RESULT" );
        int uiFlag = LuaScriptManager.Instance.GetLuaConstValue( "WINDOW_MISSION_RESULT" );
        EventManager.Instance.LateTriggerWindowEnter( uiFlag );
    }

    /// <summary>
    /// Clears every counter label and the reward grid, then shows the account level and fills the
    /// gauge from the current exp. Example: 300 exp against a table requirement of 1,000 gives a
    /// slider value of 0.3.
    /// </summary>
    void InitResultBox()
    {
        for (int i = 0; i < 3; i++)
        {
            _rankStarObj[i].SetActive(false);

            // FX star.
            _rankStarFX[i].SetActive(false);
        }

        if (null != _clearTimeLabel)
        {
            _clearTimeLabel.text = string.Empty;
        }

        _rankLabel.text = string.Empty;
        _nextExpLabel.text = string.Empty;
        _addExpLabel.text = string.Empty;
        _addGoldLabel.text = string.Empty;
        _addCashLabel.text = string.Empty;
        _itemGrid.DeleteAllChild();

        int level = GameManager.instance.playerData.accountLevel;
        int exp = GameManager.instance.playerData.accountExp;

        _curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);

        _rankLabel.text = level.ToString();
        float sliderValue = (float)exp / (float)_curExpTable.accountExp;
        _expSlider.value = sliderValue;
    }

    void SetResultBox()
    {
        InitResultBox();
    }

    //---------------------------------------------------------
    void InitCharacterBox() { }

    /// <summary>
    /// Counts the gold label up at a rate of _reward.gold per second, so the count takes about one
    /// second whatever the amount. Example: 500 gold at 0.02 s per frame adds 10 per frame and ends
    /// after 50 frames. With 0 gold, the first call already meets the total and advances without
    /// the coin sound.
    /// </summary>
    void UpdateGold()
    {
        // _updateGold is still 0 only on the first frame of the count, which is when the looping
        // coin sound starts.
        if (0f == _updateGold && 0 < _reward.gold)
        {
            SoundManager.instance.PlayUISound("UI_CoinUp", true);
        }

        _updateGold += _reward.gold * Time.deltaTime;
        // When the total is reached, the value is clamped so the label never shows more than the
        // reward. The cash counter and label are then readied and the coin loop is stopped.
        if (_updateGold >= _reward.gold)
        {
            ++_step1;
            _updateCash = 0f;
            _tickTime = 0f;
            _updateGold = _reward.gold;

            _addCashLabel.gameObject.SetActive(true);
            SoundManager.instance.StopUISoundLoop();
        }

        // N0 inserts thousands separators and rounds away fractions, so 1234.6 shows as 1,235.
        _addGoldLabel.text = string.Format("{0:N0}", _updateGold);
    }

    /// <summary>
    /// Counts cash up the same way as gold, one second for the full amount, with no sound. When
    /// done, it resets the exp counter, shows the item grid and works out the exp left to the next
    /// level from the current level's table entry.
    /// </summary>
    void UpdateCash()
    {
        _updateCash += _reward.cash * Time.deltaTime;
        if (_updateCash >= _reward.cash)
        {
            ++_step1;
            _tickTime = 0f;
            _updateCash = _reward.cash;

            _updateExp = 0;
            _itemGrid.gameObject.SetActive(true);
            int level = GameManager.instance.playerData.accountLevel;

            _curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);
            _remainExp = _curExpTable.accountExp - GameManager.instance.playerData.accountExp;
        }

        // The int cast truncates toward zero, unlike the N0 format used for gold, which rounds.
        _addCashLabel.text = ((int)_updateCash).ToString();
    }

    /// <summary>
    /// Fills the Step3 portrait, level and name from the accompanying friend, and does nothing if
    /// there is none. Each part is set only if the prefab has it. The sprite name is portrait_
    /// followed by the lowercase class type name.
    /// </summary>
    void UpdateAccompanyFriend()
    {
        if(null == FriendManager.instance.accompanyFriendInfo)
        {
            return;
        }

        if (null != _accompanyFriendPortrait)
        {
            _accompanyFriendPortrait.spriteName = string.Format("portrait_{0}", FriendManager.instance.accompanyFriendInfo.classType.ToString().ToLower());
        }

        if (null != _accompanyFriendLevel)
        {
            _accompanyFriendLevel.text = string.Format("Lv. {0}", FriendManager.instance.accompanyFriendInfo.characterLevel);
        }

        if (null != _accompanyFriendName)
        {
            _accompanyFriendName.text = FriendManager.instance.accompanyFriendInfo.accountName;
        }
    }

    /// <summary>
    /// Returns the prefab path for a result character entry. Because it is virtual, a subclass can
    /// return a different path.
    /// </summary>
    public virtual string GetResultCharacterPath()
    {
        return  "UI/M4_UI/ScrollViewItem/ResultCharacter";
    }

    /// <summary>
    /// Hides all three slots, then shows one slot for each character whose uiPartyPosition is 0 or
    /// more, using that position as the slot index, so positions must be below 3. Each slot gets
    /// the character's reward exp entry. Characters whose rewarded level is above their current
    /// level are queued for the level-up popup.
    /// </summary>
    public void UpdateCharacterExp()
    {
        for(int i = 0; i < _resultCharacter.Length; ++i)
        {
            _resultCharacter[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
        {
            CharacterData characterData = GameManager.instance.playerData.characterDataList[i];

            if (characterData.uiPartyPosition < 0)
            {
                continue;
            }

            _resultCharacter[characterData.uiPartyPosition].gameObject.SetActive(true);
            _resultCharacter[characterData.uiPartyPosition].SetCharacterData(characterData, _reward.GetRewardExp(characterData.guid));

            if (characterData.level < _reward.GetRewardExp(characterData.guid)._characterLevel)
            {
                levelupPopupParam.Add(new PopupCharacterLevelUp.ParamObject(characterData, _reward.GetRewardExp(characterData.guid)));
            }
        }
    }

    /// <summary>
    /// Shows the elapsed mission time as hh:mm:ss, then holds the stage for 0.5 seconds before
    /// advancing. Without a clear-time label, the stage is skipped at once.
    /// </summary>
    private void UpdateClearTime()
    {
        if (null == _clearTimeLabel)
        {
            ++_step1;
            return;
        }

        // Example: 3,725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
        int time = (int)QuestManager.instance.missionElapsedTime;
        int hour = time / 3600;
        int minute = (time % 3600) / 60;
        int second = time % 60;

        // InitResultBox empties this label, so the text is written only on the first frame of the
        // stage.
        if (string.Empty == _clearTimeLabel.text)
        {
            _clearTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
        }

        _clearTimeDelay += Time.deltaTime;
        if (_clearTimeDelay >= 0.5f)
        {
            _tickTime = 0f;
            ++_step1;
        }
    }

    /// <summary>
    /// Turns on the per-character booster icons only when the boost drop gave character exp. If the
    /// first slot has no booster icon, no slot's icon is changed.
    /// </summary>
    void UpdateBoostExpIcon()
    {
        if (null == _boostExpIconObj[0])
            return;

        if (null != _rewardRecvItem &&
            null != _rewardRecvItem.boostRewardDropData &&
            null != _rewardRecvItem.boostRewardDropData.Player &&
            0 != _rewardRecvItem.boostRewardDropData.Player.CharacterExp)
        {
            SetBoostExpIconActive(true);
        }
    }

    /// <summary>
    /// Moves the displayed account exp toward _reward.accountExp one step per frame and adds each
    /// step to the player's data, so the level and gauge update as it counts. Once the full reward
    /// is counted, it advances the stage and shows the bonus skill point popup and whichever gold
    /// and account booster icons apply.
    /// </summary>
    public void UpdateExp()
    {
        #region 유저 경험치 반영

        //마지막 경험치 테이블이 갱신되지 않았다. 즉, 업데이트 첫회 이다.
        if (0 >= _remainExp)
        {
            //결과창의 연출일 뿐, 실제 광고시점에 이미 격렬한 레벨업 실행됨.
            var level = GameManager.instance.playerData.accountLevel;
            // Runs on the first call. It runs again each time a step lands exactly on a level
            // boundary and leaves _remainExp at 0. Each time, it reloads the requirement for the
            // current level and restarts the looping score sound.
            _curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);

            _remainExp = _curExpTable.accountExp - GameManager.instance.playerData.accountExp;

            SoundManager.instance.PlayUISound("UI_Score", true);
        }

        // With a reward of 0 this is true on the first call, so the sound started just above is
        // stopped at once and the stage ends.
        if (_updateExp >= _reward.accountExp)
        {
            SoundManager.instance.StopUISoundLoop();

            ++_step1;

            if (_bonusSP > 0)
            {
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, string.Format(TableManager.instance.GetStringData("GameUI_Popup_Ok_GetRewardSkillPoint"), _bonusSP), TableManager.instance.GetStringData("GameUI_Common_Ok"));
            }

            if (null != _boostGoldIconObj)
            {
                if (null != _rewardRecvItem &&
                    null != _rewardRecvItem.boostRewardDropData &&
                    null != _rewardRecvItem.boostRewardDropData.Player &&
                    0 != _rewardRecvItem.boostRewardDropData.Player.Gold)
                {
                    _boostGoldIconObj.SetActive(true);
                }
            }

            if (null != _boostAccountExtIconObj)
            {
                // The account booster icon turns on if any event buff that is active at server
                // time has the event name RewardAccountEXPUp.
                for (int i = 0; i < GameManager.instance.playerData.eventBuffList.Count; ++i)
                {
                    if (EventQuestOpenTime.IsEventBuffOpen(TimerManager.instance.GetServerTime(), GameManager.instance.playerData.eventBuffList[i]))
                    {
                        var eventName = TableManager.instance.GetTable<EventBuffTable>().GetEventBuffData(GameManager.instance.playerData.eventBuffList[i].UniqueID).EventName;

                        if ("RewardAccountEXPUp" == eventName)
                        {
                            _boostAccountExtIconObj.SetActive(true);
                        }
                    }
                }
            }
        }
        else
        {
            // The step is 1.3 times the reward per second, so the count takes about 0.77 seconds.
            // The step is at least 1, never goes past the exp left in the current level, and never
            // passes the reward total. Example: a 200 exp reward at 0.016 s per frame gives 4.16,
            // truncated to 4; with only 3 exp left in the level, the step becomes 3.
            int targetExp = (int)(_reward.accountExp * Time.deltaTime * 1.3f);

            if (1 > targetExp)
            {
                targetExp = 1;
            }

            if (_remainExp < targetExp)
            {
                targetExp = _remainExp;
            }

            // 획득 경험치가 획득예정 경험치보다 커지지 않도록 한다.
            if (_reward.accountExp < _updateExp + targetExp)
            {
                targetExp = _reward.accountExp - _updateExp;
            }

            _updateExp += targetExp;
            _remainExp -= targetExp;

            GameManager.instance.playerData.AddAccountEXP(targetExp);
        }

        var exp = GameManager.instance.playerData.accountExp;

        float ratio = (float)exp / (float)_curExpTable.accountExp;
        // A gauge value above the new ratio means the exp wrapped into a new level after
        // AddAccountEXP, and a full gauge of 1.0 is excluded from this check. In Unity, setting an
        // already active object active does nothing, so the rank-up effect is turned off first to
        // replay it. The requirement and remaining exp are then reloaded for the new level.
        if (_expSlider.value < 1.0f && _expSlider.value > ratio)
        {
            if (_rankUpFX.activeSelf)
            {
                _rankUpFX.SetActive(false);
            }
            _rankUpFX.SetActive(true);

            var level = GameManager.instance.playerData.accountLevel;
            _curExpTable = TableManager.instance.GetTable<ItemTableList>().GetLvXp(level);
            _remainExp = _curExpTable.accountExp - GameManager.instance.playerData.accountExp;
        }

        // 차이값 보정 시켜주기 -> slider, gained exp
        _expSlider.value = ratio;
        _nextExpLabel.text = string.Format("{0:N0}", _remainExp);
        _addExpLabel.text = string.Format("{0:N0}", _updateExp);
        _rankLabel.text = GameManager.instance.playerData.accountLevel.ToString();
        #endregion
    }

    /// <summary>
    /// Coroutine for the rank stage. It walks the quest's clear rank list and, after a 0.5 second
    /// pause each, shows the next star effect for every cleared entry. Stars fill from the left
    /// whichever entries were cleared. Example: flags 1, 0, 1 light stars 1 and 2 over about 1.5
    /// seconds, counting the final pause. It then advances the stage and clears _isStepStart for
    /// the next stage.
    /// </summary>
    IEnumerator UpdateRank()
    {
        int countIndex = 0;
        List<QuestClearRankData> questClearRankList = GameManager.instance.questManager.processQuestInfo.questClearRankList;

        for (int i = 0; i < questClearRankList.Count; i++)
        {
            if (0 == questClearRankList[i].clear)
            {
                continue;
            }

            yield return new WaitForSeconds(0.5f);

            _rankStarFX[countIndex].SetActive(true);
            SoundManager.instance.PlayUISound("UI_ClearStar", false);
            ++countIndex;
        }
        yield return new WaitForSeconds(0.5f);

        _tickTime = 0f;
        ++_step1;

        _isStepStart = false;
    }

    /// <summary>
    /// Reports whether the boost drop contains this equipment ID and removes the first match from
    /// that shared list. Because of the removal, each boost entry marks only one reward icon even
    /// when the same ID drops more than once.
    /// </summary>
    bool IsBoostRewardEquipItem(int equipId)
    {
        if (null == QuestManager.instance.processQuestRecvItemData.boostRewardDropData)
            return false;

        if (null == QuestManager.instance.processQuestRecvItemData.boostRewardDropData.EquipmentData)
            return false;

        var rewardEquipmentList = QuestManager.instance.processQuestRecvItemData.boostRewardDropData.EquipmentData;

        for (int i = 0; i < rewardEquipmentList.Count; ++i)
        {
            if (rewardEquipmentList[i].EquipmentID != equipId)
                continue;

            rewardEquipmentList.RemoveAt(i);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like IsBoostRewardEquipItem but for regular items, matching by item ID only.
    /// </summary>
    bool IsBoostRewardItem(int itemID)
    {
        if (null == QuestManager.instance.processQuestRecvItemData.boostRewardDropData)
            return false;

        if (null == QuestManager.instance.processQuestRecvItemData.boostRewardDropData.ItemData)
            return false;

        var rewardItemList = QuestManager.instance.processQuestRecvItemData.boostRewardDropData.ItemData;

        for (int i = 0; i < rewardItemList.Count; ++i)
        {
            if (rewardItemList[i].ItemID != itemID)
                continue;

            rewardItemList.RemoveAt(i);

            return true;
        }

        return false;
    }

    // 획득 보상 업데이트
    IEnumerator UpdateRewardItem()
    {
        // Adds reward icons one at a time, equipment first and then items, pausing
        // _updateRewardGap between them. With no reward list, it ends at once and leaves the gap
        // unchanged.
        if(QuestManager.instance.processQuestRecvItemData.IsNullRewardList)
        {
            yield break;
        }

        UIWidget targetWidget = null;
        List<EquipData> rewardEquipList = QuestManager.instance.processQuestRecvItemData.rewardEquipList;
        JsonQuestFirstClearRewardData firstClearRewardData = QuestManager.instance.processQuestRecvItemData.firstClearRewardData;
        int itemCount = 0;

        _itemScrollView.ResetPosition();
        for (int i = 0; i < rewardEquipList.Count; ++i)
        {
            // A drop that is also a first-clear reward is skipped, because the reward window
            // already showed it. The matched first-clear entry is removed, so it hides only one
            // drop.
            if (null != firstClearRewardData)
            {
                // Equipment matches by ID alone, while items below must match both ID and count.
                Predicate<JsonRewardEquipment> match = (JsonRewardEquipment x) => { return null != x && x.EquipmentID == rewardEquipList[i].equipmentId; };
                var firstClearEquipRewardData = firstClearRewardData.EquipmentData.Find(match);
                if (null != firstClearEquipRewardData)
                {
                    firstClearRewardData.EquipmentData.Remove(firstClearEquipRewardData);

                    continue;
                }
            }

            ++itemCount;
            GameObject obj = StaticFunction.AddEquipIcon(_itemGrid.gameObject, rewardEquipList[i], IconDisplayType.RARITY);
            UIEquipIcon equipIcon = obj.GetComponent<UIEquipIcon>();


            if (IsBoostRewardEquipItem(rewardEquipList[i].equipmentId))
            {
                equipIcon.boosterIconObj.SetActive(true);
            }

            // The icon's hold-button component is turned off, and drag forwarding to the reward
            // scroll view is added.
            equipIcon.gameObject.GetComponent<UI_ButtonOnOffDelayByHold>().enabled = false;
            // 드래그로 스크롤뷰 제어 ... 거의 유일한 제어 방식이 되니.
            equipIcon.gameObject.AddComponent<UIDragScrollView>().scrollView = _itemScrollView;


            // The grid is repositioned after each icon so that the scroll offset below uses the
            // new count.
            _itemGrid.Reposition();
            UpdateScrollViewPosition(itemCount);


            GameObject fxObj = NGUITools.AddChild(obj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
            UI_EffectRenderQueue effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();

            // Every get effect's render queue targets the texture of the first icon added. That
            // texture is found once and shared by all later icons.
            if (null == targetWidget)
            {
                targetWidget = obj.transform.Find("IconItem").GetComponent<UITexture>();
            }

            effectRenderQueue.targetWidget = targetWidget;
            fxObj.SetActive(true);
            SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);

            // A touch that sets _updateRewardGap to 0 makes all remaining waits zero-length.
            yield return new WaitForSeconds(_updateRewardGap);
        }

        List<JsonRewardItem> rewardItemList = QuestManager.instance.processQuestRecvItemData.rewardItemList;
        for (int i = 0; i < rewardItemList.Count; ++i)
        {
            if (null != firstClearRewardData)
            {
                Predicate<JsonRewardItem> match = (JsonRewardItem x) => { return null != x && x.ItemID == rewardItemList[i].ItemID && x.ItemCount == rewardItemList[i].ItemCount; };
                var firstClearItemRewardData = firstClearRewardData.ItemData.Find(match);
                if (null != firstClearItemRewardData)
                {
                    firstClearRewardData.ItemData.Remove(firstClearItemRewardData);

                    continue;
                }
            }

            ++itemCount;
            ItemData item = new ItemData(rewardItemList[i].ItemID, rewardItemList[i].ItemCount);
            GameObject obj = StaticFunction.AddEtcIcon(_itemGrid.gameObject, item, IconDisplayType.RARITY);
            UIEtcItemIcon itemIcon = obj.GetComponent<UIEtcItemIcon>();

            if (IsBoostRewardItem(rewardItemList[i].ItemID))
            {
                itemIcon.boosterIconObj.SetActive(true);
            }

            _itemGrid.Reposition(); 
            UpdateScrollViewPosition(itemCount);

            GameObject fxObj = NGUITools.AddChild(obj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
            UI_EffectRenderQueue effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();
            if (null == targetWidget)
            {
                targetWidget = obj.transform.Find("IconItem").GetComponent<UITexture>();
            }

            effectRenderQueue.targetWidget = targetWidget;
            fxObj.SetActive(true);
            SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);

			yield return new WaitForSeconds(_updateRewardGap);
        }

		// Zero tells OnTouchScreen that all icons are shown, so the next touch advances the stage.
		_updateRewardGap = 0f;
    }

    /// <summary>
    /// Scrolls so the newest icon is visible, assuming each icon is 105 units wide. Example: 8
    /// icons span 840; with a 600-wide view and a clip softness of 4, the offset is 244. It is
    /// applied to the panel's clip offset and, negated, to the scroll view position, so the two
    /// stay in step. A list that fits is reset to the start, and nothing moves while the user is
    /// dragging or when there is no panel.
    /// </summary>
    void UpdateScrollViewPosition(int itemCount)
    {
        if( _itemScrollView.isDragging ||
            null == _itemScrollView.panel )
        {
            return;
        }

        float iconWidth = 105f;

        float sumWidth = itemCount * iconWidth;

        if(sumWidth > _itemScrollView.panel.GetViewSize().x)
        {
            float targetOffset = sumWidth - _itemScrollView.panel.GetViewSize().x + _itemScrollView.panel.clipSoftness.x;

            _itemScrollView.panel.clipOffset = new Vector3(targetOffset, 0f, 0f);
            _itemScrollView.gameObject.transform.localPosition = new Vector3(targetOffset * -1f, _itemScrollView.transform.localPosition.y, 0f);
        }
        else
        {
            _itemScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Stage machine called every frame from Update. Most stages wait until _tickTime reaches
    /// _nextSetpTime, then either run their work inline each frame or start it once under
    /// _isStepStart. Each stage ends with ++_step1, usually with _tickTime set to 0, done here, in
    /// a helper, in a coroutine, in a window callback or in OnTouchScreen.
    /// </summary>
    public void UpdateAccountInfo()
    {
        switch (_step1)
        {
            case M4_REWARD_STEP1.START:
                {
                    if (_tickTime < _nextSetpTime)
                    {
                        break;
                    }

                    _tickTime = 0f;
                    ++_step1;
                }
                break;
            // Only main and hard quests play the star coroutine. Any other category skips the
            // stage.
            case M4_REWARD_STEP1.RANK:
                {
                    switch (_questInfo.category)
                    {
                        case QuestCategory.MAIN:
                        case QuestCategory.HARD:
                            {
                                if (_tickTime < _nextSetpTime)
                                {
                                    break;
                                }

                                if (false == _isStepStart)
                                {
                                    _isStepStart = true;
                                    StartCoroutine(UpdateRank());
                                }
                            }
                            break;
                        default:
                            _tickTime = 0f;
                            ++_step1;
                            _isStepStart = false;
                            break;
                    }                    
                }
                break;
            // When first-clear data has any equipment, item, gold or cash, this stage opens the
            // reward window once and waits for its OK callback to advance. Missing or empty data
            // advances immediately.
            case M4_REWARD_STEP1.FIRST_CLEAR_REWARD:
                {
                    if (null == QuestManager.instance.processQuestRecvItemData.firstClearRewardData)
                    {
                        _tickTime = 0f;
                        ++_step1;
                    }
                    else
                    {
                        if (0 == QuestManager.instance.processQuestRecvItemData.firstClearRewardData.EquipmentData.Count &&
                            0 == QuestManager.instance.processQuestRecvItemData.firstClearRewardData.ItemData.Count &&
                            (null == QuestManager.instance.processQuestRecvItemData.firstClearRewardData.Player ||
                            (0 == QuestManager.instance.processQuestRecvItemData.firstClearRewardData.Player.Cash &&
                            0 == QuestManager.instance.processQuestRecvItemData.firstClearRewardData.Player.Gold)))
                        {
                            _tickTime = 0f;
                            ++_step1;
                            break;
                        }

                        if (_tickTime < _nextSetpTime)
                        {
                            break;
                        }

                        // PeekWindow stops the window from being opened again on the later frames
                        // while it is already up.
                        WindowReward windowReward = WindowManager.instance.PeekWindow<WindowReward>();
                        if (null == windowReward)
                        {
                            windowReward = WindowManager.instance.GetWindow<WindowReward>();
                            windowReward.SetFirstRewardData(QuestManager.instance.processQuestRecvItemData.firstClearRewardData);
                            windowReward.SetOkCallback(delegate ()
                            {
                                _tickTime = 0f;
                                ++_step1;
                            });
                            windowReward.SetWindowActive(true);
                        }
                    }
                }
                break;
            // Activates the Step1 panel and runs the clear-time display each frame until
            // UpdateClearTime advances the stage.
            case M4_REWARD_STEP1.CLEAR_TIME:
                {
                    if (_tickTime < _nextSetpTime)
                    {
                        break;
                    }
                    else
                    {
                        _stepObj[0].SetActive(true);
                        UpdateClearTime();
                    }
                }
                break;
            // The exp, gold and cash stages run their counting helpers every frame, and each
            // helper advances the stage itself.
            case M4_REWARD_STEP1.GET_EXP:
                {
                    UpdateExp();
                }
                break;
            case M4_REWARD_STEP1.GET_GOLD:
                {
                    UpdateGold();
                }
                break;
            case M4_REWARD_STEP1.GET_CASH:
                {
                    UpdateCash();
                }
                break;
            // Starts the reward icon coroutine once. This stage never advances from here;
            // OnTouchScreen moves on when the player touches after the icons are shown.
            case M4_REWARD_STEP1.GET_ITEM:
                {
                    if (_tickTime < _nextSetpTime)
                    {
                        break;
                    }

                    if (false == _isStepStart)
                    {
                        _isStepStart = true;
                        _tickTime = 0f;

                        _itemGrid.gameObject.SetActive(true);
                        StartCoroutine(UpdateRewardItem());
                    }
                }
                break;
            // Shows the character panel once. Each frame after that, it waits until every visible
            // character slot reports isEnd and no level-up popup is showing, then decides what
            // comes next.
            case M4_REWARD_STEP1.RESULT_CHARACTER:
                {
                    if (_tickTime < _nextSetpTime)
                    {
                        break;
                    }

                    if (false == _isStepStart)
                    {
                        _isStepStart = true;
                        _stepObj[1].SetActive(true);
                        UpdateCharacterExp();
                        UpdateBoostExpIcon();
                    }

                    if (true == _isStepEnd)
                    {
                        return;
                    }

                    bool possibility = true;
                    for (int i = 0; i < _resultCharacter.Length; ++i)
                    {
                        if (false == _resultCharacter[i].gameObject.activeSelf)
                        {
                            continue;
                        }

                        if (false == _resultCharacter[i].isEnd)
                        {
                            possibility = false;
                            break;
                        }
                    }

                    // Level-up popups are queued as one batch only after every character animation
                    // has ended. The list is then cleared so they are not queued twice.
                    if(0 < levelupPopupParam.Count)
                    {
                        if( possibility )
                        {
                            PopupManager.instance.Enqueue<PopupCharacterLevelUp>(levelupPopupParam);
                            levelupPopupParam.Clear();
                        }
                    }

                    // #11509 [아티팩트/레벨업UI] 미션결과창에서, 캐릭터EXP 획득=> 레벨업 UI 출력 순서 변경
                    var levelUpPopup = PopupManager.instance.GetPopupInQueue<PopupCharacterLevelUp>();
                    // While the queued level-up popup is active, the stage keeps waiting, so the
                    // result buttons or the friend proposal appear after it.
                    if(null != levelUpPopup && levelUpPopup.isActiveAndEnabled)
                    {
                        possibility = false;
                    }

                    if (true == possibility)
                    {
                        // With an accompanying friend and no message popup showing, a recommended
                        // user who is not a friend and has no pending request in either direction
                        // leads to the proposal stage, with Step2 hidden. Otherwise the result
                        // buttons are shown, and without a friend they are shown directly. Every
                        // one of these paths sets _isStepEnd, so the decision runs once.
                        if (null != FriendManager.instance.accompanyFriendInfo)
                        {
                            if(false == PopupManager.instance.IsMsgPopupVisible)
                            {
                                string userID = FriendManager.instance.accompanyFriendInfo.userID;
                                bool friendExist = false;
                                if (false == FriendManager.instance.GetIsMyFriend(userID)
                                    && false == FriendManager.instance.GetIsRecivedFriend(userID)
                                    && false == FriendManager.instance.GetIsSentRequest(userID))
                                {
                                    friendExist = true;
                                }

                                if (FriendManager.INFO_TYPE.RECOMMANDED == FriendManager.instance.accompanyFriendInfo.infoType
                                    && true == friendExist)
                                {
                                    _isStepStart = false;
                                    ++_step1;
                                    _stepObj[1].SetActive(false);
                                    _isStepEnd = true;
                                }
                                else
                                {
                                    ShowResultButton();
                                }
                            }
                        }
                        else
                        {
                            ShowResultButton();
                        }
                    }
                }
                break;
            case M4_REWARD_STEP1.PROPOSAL_FRIEND:
                {
                    // Shows Step3 once with the friend's details. OnProposalEnd, passed as the
                    // callback when a request is sent, hides Step3 and shows the result buttons.
                    if (null != _stepObj[2] &&
                        false == _isStepStart)
                    {
                        _isStepStart = true;
                        _stepObj[2].SetActive(true);
                        UpdateAccompanyFriend();
                    }
                }
                break;
        }
    }

    //---------------------------------------------------------
    public void OnTouchScreen()
    {
        // Screen touches only matter in the reward icon stage. For a story quest, a touch ends the
        // result at once unless a message popup is up. For other quests, the first touch while
        // icons are still being added removes the pause between them and blocks touches for two
        // seconds, and a touch after that advances the stage and hides Step1 and any item tooltip.
        // With no reward list the gap stays at 0.5, so advancing takes two touches at least two
        // seconds apart.
        if (true == _blockTouchScreen)
        {
            return;
        }

        if (M4_REWARD_STEP1.GET_ITEM == _step1)
        {
            if (_questInfo != null && _questInfo.questType == QuestType.STORY)
            {
                if (false == PopupManager.instance.IsMsgPopupVisible)
                {
                    End();
                }
            }
            else
            {
                if (0f < _updateRewardGap)
                {
                    _updateRewardGap = 0f;
                    _blockTouchScreen = true;
                    // Invoke calls SetBlockTouchScreenFalse by name after two seconds.
                    this.Invoke("SetBlockTouchScreenFalse", 2f);
                }
                else
                {
                    _isStepStart = false;
                    ++_step1;

                    _stepObj[0].SetActive(false);

                    PopupManager.instance.TryToHidePopupItemToolTip();
                }
            }
        }
    }

    void SetBlockTouchScreenFalse()
    {
        _blockTouchScreen = false;
    }

    /// <summary>
    /// Marks the character stage as done and shows the result buttons. Next and retry start visible
    /// except in the tutorial mission, exit is always visible, and the retry label shows the AP
    /// cost. Category and quest type then hide the buttons that do not apply. For normal,
    /// middle-boss and boss quests, the next button's icon shows the type of the next quest in the
    /// same chapter.
    /// </summary>
    void ShowResultButton()
    {
        _isStepEnd = true;

        if (null != _resultButtonObj)
        {
            _resultButtonObj.SetActive(true);
        }
        else
        {
            // Without a button object, no buttons are set up. _isStepEnd is already set, so the
            // character stage still stops.
            return;
        }

        var bottomContainer = _resultButtonObj.transform.FindChild("Container");
        var nextBtnObj = bottomContainer.FindChild("NextButton").gameObject;
        var retryBtnObj = bottomContainer.FindChild("RetryButton").gameObject;

        // guide용 모집군 시나리오 중일때는 버튼비활성화
        if (QuestManager.instance.IsTutorialMission())
        {
            nextBtnObj.SetActive(false);
            retryBtnObj.SetActive(false);
        }
        else
        {
            nextBtnObj.SetActive(true);
            retryBtnObj.SetActive(true);
        }

        bottomContainer.FindChild("ExitButton").gameObject.SetActive(true);

        var tEventQuestInfo = QuestManager.instance.processQuestInfo;
        if (null != tEventQuestInfo)
        {
            var labelCount = retryBtnObj.transform.FindChild("LabelCount");
            labelCount.GetComponent<UILabel>().text = string.Format("x {0}", tEventQuestInfo.requireAP);

            switch (tEventQuestInfo.category)
            {
                // For an event quest, retry is hidden when the event entry for this chapter has a
                // play limit and one more play would reach it. Example: PlayCount 4 with PlayMax 5
                // gives 5 >= 5, so retry is hidden. A PlayMax of 0 is skipped and never hides
                // retry.
                case QuestCategory.EVENT:
                    if (true == retryBtnObj.activeSelf)
                    {
                        for (int i = 0; i < GameManager.instance.playerData.eventQuestList.Count; ++i)
                        {
                            var destinationEventQuestInfo = GameManager.instance.playerData.eventQuestList[i];
                            if (destinationEventQuestInfo.ChapterID != tEventQuestInfo.chapterID)
                            {
                                continue;
                            }

                            if( 0 == destinationEventQuestInfo.PlayMax )
                            {
                                continue;
                            }

                            if (destinationEventQuestInfo.PlayCount + 1 >= destinationEventQuestInfo.PlayMax)
                            {
                                retryBtnObj.SetActive(false);
                                break;
                            }
                        }
                    }
                    nextBtnObj.SetActive(false);
                    break;
                case QuestCategory.WEEK:
                    nextBtnObj.SetActive(false);
                    break;
                case QuestCategory.PROMOTION:
                    nextBtnObj.SetActive(false);
                    retryBtnObj.SetActive(false);
                    return;   // next_icon 적용 필요x 리턴.
            }
            // 스토리라면 '다음' 버튼을 끄고 라스트 보스 버튼도 끄기
            switch (tEventQuestInfo.questType)
            {
                case QuestType.STORY :
                    nextBtnObj.SetActive(false);
                    retryBtnObj.SetActive(false);
                    break;
                case QuestType.NORMAL:
                case QuestType.MIDDLEBOSS:
                case QuestType.BOSS:
                    // Next stays visible only when there is a next quest in the same chapter, and
                    // its icon is picked by that quest's type. An unhandled type hides the button,
                    // but the sprite is still set to icon_next.
                    if (tEventQuestInfo.nextQuestID != 0)
                    {
                        QuestInfo nextQuestInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(tEventQuestInfo.nextQuestID);

                        if (tEventQuestInfo.chapterID != nextQuestInfo.chapterID)
                        {
                            nextBtnObj.SetActive(false);
                        }
                        else
                        {
                            string spriteIconName = "icon_next";

                            switch (nextQuestInfo.questType)
                            {
                                case QuestType.STORY:
                                    spriteIconName = "icon_story";
                                    break;

                                case QuestType.NORMAL:
                                    spriteIconName = "icon_next";
                                    break;

                                case QuestType.MIDDLEBOSS:
                                    spriteIconName = "icon_leader";
                                    break;

                                case QuestType.BOSS:
                                    spriteIconName = "icon_boss";
                                    break;

                                default:
                                    nextBtnObj.SetActive(false);
                                    break;
                            }

                            var spriteIcon = nextBtnObj.transform.FindChild("Icon").GetComponent<UISprite>();
                            spriteIcon.spriteName = spriteIconName;
                        }
                    }
                    else
                    {
                        nextBtnObj.SetActive(false);
                    }
                    break;
                case QuestType.CHAPTERNEST:
                    nextBtnObj.SetActive(false);
                    retryBtnObj.SetActive(false);
                    break;
            }
        }
        else
        {
            // Without a quest, a DarkLair mission shows only the exit button.
            if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.DarkLair)
            {
                nextBtnObj.SetActive(false);
                retryBtnObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves the result screen. Story quests hide the window, deactivate the scenario and start
    /// the auto-run quest. Other quests clear hard-mode effect selections and return to the
    /// village, or leave the wait room in simulation mode. With no quest, only a DarkLair mission
    /// moves to the village. In every case the UI sound loop stops, player data is reloaded, quests
    /// are flagged for update and the accompanying friend is cleared.
    /// </summary>
    public void End()
    {
        if (null != QuestManager.instance.processQuestInfo)
        {
            if (QuestType.STORY == GameManager.instance.questManager.processQuestInfo.questType)
            {
                this.gameObject.SetActive(false);

                //! 시나리오 비활성화
                ScenarioControlMgr.Instance.DeactiveScenario();

                //! 가장 최신 룬으로 자동 구동.
                GameManager.instance.questManager.StartAutoRunQuest();
            }
            else
            {
                //Hard 모드 설정 초기화 부분.
                if (QuestCategory.HARD == GameManager.instance.questManager.processQuestInfo.category)
                {
                    // Sets every hard-mode effect's select back to 0, so the next entry starts
                    // with none selected.
                    for (int i = 0; i < GameManager.instance.questManager.processQuestInfo.hardModeEffectTypeList.Count; ++i)
                    {
                        GameManager.instance.questManager.processQuestInfo.hardModeEffectTypeList[i].select = 0;
                    }
                }

                if (GameTestProperty.bSimulationMode)
                {
                    SimulationManager.instance.LeaveWaitRoom();
                }
                else
                {
                    GameManager.instance.questManager.MoveToVillage();
                }
            }
        }
        else if (QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.DarkLair)
        {
            GameManager.instance.questManager.MoveToVillage();
        }

        SoundManager.instance.StopUISoundLoop();

        GameManager.instance.playerData.LoadPlayer();
        GameManager.instance.questManager.isUpdateQuest = true;
        FriendManager.instance.accompanyFriendInfo = null;
    }

    public void OnClickProposal()
    {
        // Sends a friend request to the accompanying friend, passing OnProposalEnd as the
        // completion callback.
        FriendManager.instance.SendRequest(FriendManager.instance.accompanyFriendInfo.userID,
                                           FriendManager.instance.accompanyFriendInfo.accountName,
                                           null,
                                           OnProposalEnd);
    }

    public void OnProposalEnd()
    {
        _stepObj[2].SetActive(false);
        ShowResultButton();
    }

    //---------------------------------------------------------
    public void OnClickNextButton()
    {
        // Only normal, middle-boss and boss quests act here. They disable further clicks and, if
        // the next quest is in the same chapter, flag WindowStage to auto-run and focus that
        // quest, move to the village and do the same cleanup as End. Story, chapter nest and event
        // nest quests do nothing here.
        if( false == _doOnClick )
        {
            return;
        }

        QuestInfo questInfo = QuestManager.instance.processQuestInfo;
        if (null != questInfo)
        {
            switch (GameManager.instance.questManager.processQuestInfo.questType)
            {
                case QuestType.STORY:
                    break;
                case QuestType.NORMAL:
                case QuestType.MIDDLEBOSS:
                case QuestType.BOSS:
                    _doOnClick = false;

                    if (questInfo.nextQuestID != 0)
                    {
                        QuestInfo nextQuestInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questInfo.nextQuestID);

                        if (questInfo.chapterID == nextQuestInfo.chapterID)
                        {
                            WindowStage.AutoRunQuest = true;
                            WindowStage.FocusingQuestID = nextQuestInfo.questID;

                            GameManager.instance.questManager.MoveToVillage();
                            SoundManager.instance.StopUISoundLoop();

                            GameManager.instance.playerData.LoadPlayer();
                            GameManager.instance.questManager.isUpdateQuest = true;
                            FriendManager.instance.accompanyFriendInfo = null;
                        }
                    }
                    break;
                case QuestType.CHAPTERNEST:
                    break;
                case QuestType.EVENTNEST:
                    break;
            }
        }
    }

    public void OnClickRetryButton()
    {
        // Checks for at least one free inventory slot and enough AP for the quest before asking
        // for confirmation; if either check fails, it returns without the confirmation popup.
        // Clicks stay enabled until the player confirms, so the popup can be raised again after
        // No.
        if( false == _doOnClick )
        {
            return;
        }

        // 유저 인벤토리에 공간이 있는지 체크
        if (false == StaticFunction.CheckInventoryRemain(ItemType.All, 1))
            return;

        if (null != QuestManager.instance.processQuestInfo)
        {
            // 유저 AP가 부족한지 체크
            if (false == StaticFunction.CheckKeyItem(QuestManager.instance.processQuestInfo.requireAP))
                return;
        }

        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_CheckRetry", "GameUI_Common_Yes", RestartMission, "GameUI_Common_No");
    }

	/// <summary>
	/// Confirmation callback: stops the UI sound loop, asks the quest manager to restart the
	/// mission and disables further button clicks.
	/// </summary>
	void RestartMission() {
        SoundManager.instance.StopUISoundLoop();
        QuestManager.instance.RestartMission();
        _doOnClick = false;
    }

    public void OnClickExitButton()
    {
        if( false == _doOnClick )
        {
            return;
        }

        // Clicks are disabled after End, so a second exit click does nothing.
        End();
        _doOnClick = false;
    }

    /// <summary>
    /// Called when the result button tween finishes, as set up in Awake. It shows the appraisal
    /// popup only when UIHelper reports that it should appear on this window.
    /// </summary>
    void OnResultBtnTweenFinish()
    {
        if(false == UIHelper.instance.isShowPopupAppraisalAtResultWindow())
        {
            return;
        }

        PopupManager.instance.ShowPopupAppraisal();
    }
}
