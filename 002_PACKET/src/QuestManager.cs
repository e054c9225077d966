/*
 * Holds the state of the mission being played and drives it from start to end, reached by other
 * code through the static instance. A start reply (OnRecvQuestStart) resets the per-run state,
 * keeps the quest key and reward data, sets up a quest, a dark lair floor or PVP, and switches the
 * game mode. ZoneMoveCompleted then marks the mission started and spawns the zone, and Update
 * accumulates play time, shows the HUD once it has loaded, checks the time limit and moves the
 * player through open gates. Kills flow from MonsterDead into the objective check and on to
 * StartMissionSuccessSequence. Time-outs, defense-target deaths and aborts take the failure or
 * quit paths, and every end path sets isMissionEnd first so that later triggers return early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtevik;

/// <summary>
/// Keeps the quest being played (quest, mission, zone, dark lair, rewards, revivals) and runs the
/// mission: starting it from the /quest/start reply, spawning each zone, counting kills toward the
/// objectives, opening the gates to the next zone, and ending it in success (/quest/clear and the
/// result window) or failure (/quest/quit), then back to the village.
/// Lives on the GameManager object (GameManager.questManager).
/// </summary>
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Each setup method picks one value: SetupQuest sets Quest, SetupDarkLair DarkLair, SetupPVP
    /// UserPVP, MoveToTrainingArea Training and GotoBattleCutScene CutScene. The value then decides
    /// which report, result window and early-return branch the end sequences take.
    /// </summary>
    public enum EMissionMode
    {
        Quest,
        DarkLair,
        UserPVP,
        Training,
        CutScene,
    }

    /// <summary>
    /// The end paths store this in missionCloseTypeForVillage: SUCCESS from
    /// StartMissionSuccessSequence, FAILED from StartMissionFailedSequence or an abort with the
    /// party dead, and ABORT from a plain abort. ResetMissionState does not clear it, so it keeps
    /// the last run's value until another end path writes it.
    /// </summary>
    public enum MissionCloseType
    {
        NONE,
        SUCCESS,
        FAILED,
        ABORT,
    }

    // Fake quest ids of dark lair floors start here (see WindowTeam.DarkLairGameStart).
    private const long DARK_LAIR_QUEST_ID_BASE = 900000000000L;
    // Distance (xz) at which a player standing at an open gate moves to the next zone.
    private const float GATE_ENTER_DISTANCE = 2.5f;
    // Time between the last kill and the clear sequence, for the finishing camera.
    private const float CLEAR_SEQUENCE_DELAY = 2.0f;
    /// <summary>
    /// This is the first number CoPVPCount shows. The loop counts down to and including 0 at one
    /// real second per step, so from 3 it shows 3, 2, 1, 0, and the battle starts about four
    /// seconds after StartPVPCount.
    /// </summary>
    private const int PVP_COUNT_FROM = 3;

    /// <summary>
    /// Awake sets this, and OnDestroy clears it only while it still points at this component, so
    /// destroying another copy leaves the live reference in place.
    /// </summary>
    public static QuestManager instance;

    #region State
    /// <summary>
    /// This is null for PVP, training, cut scenes and dark lair floors, because SetupDarkLair
    /// leaves it null. The report paths test it, or the dark lair mode, before sending anything,
    /// and go to the village when neither applies.
    /// </summary>
    public QuestInfo processQuestInfo;
    /// <summary>
    /// This is the mission table row of the run. Its objective list, its options (time limit,
    /// revive limit) and its zone list drive spawning, gate opening and clearing. It is null in PVP
    /// and training and for a story quest without a mission.
    /// </summary>
    public MissionInfo processMissionInfo;
    /// <summary>
    /// This is the zone being played. MoveToZone replaces it, and StopZone halts its spawns and
    /// closes its gates. Its all-dead state decides gate opening, wave changes and the last-zone
    /// clear.
    /// </summary>
    public ZoneData currentZoneData;
    public DarkLairInfo processDarkLairInfo = new DarkLairInfo();
    /// <summary>
    /// Holds the reward lists from the start reply, which the clear reply later replaces with the
    /// lists actually granted. The result windows read the final lists.
    /// </summary>
    public QuestRewardRecvItemData processQuestRecvItemData = new QuestRewardRecvItemData();
    /// <summary>
    /// MakeRewardData rebuilds this on every start reply. The clear reply fills its rewardExpList,
    /// and a PVP end replaces it with a record that holds only the colosseum result.
    /// </summary>
    public RewardData rewardData;
    /// <summary>
    /// This is the session key from the start reply, sent back with every clear, quit and dark lair
    /// report. SetupPVP empties it, and an offline run keeps whatever value it had before.
    /// </summary>
    public string questKey = string.Empty;

    public QuestCategory currentQuestCategory = QuestCategory.MAIN;
    public QuestSeason currQuestSeason = QuestSeason.SEASON_1;

    public QuestInfo selectedNestInfo;
    public QuestInfo selectedChapterNestInfo;
    public QuestInfo selectedEventNestInfo;

    /// <summary>
    /// This is the party of the run. The class and party-size ranks, restarts and the dark lair
    /// HP/SP carry-over read it. When it is empty, GetPartyCount counts one member and
    /// RestartMission rebuilds the party from the placed positions.
    /// </summary>
    public List<CharacterKeyType> selectedCharacterGuidList = new List<CharacterKeyType>();
    public List<ItemKeyType> selectedBoostItemGuidList = new List<ItemKeyType>();
    public List<ItemKeyType> selectedBattlePotionItemList = new List<ItemKeyType>();

    public bool isUpdateQuest;
    public bool isUpdateChapter;
    public bool isUpdateChapterImg;
    public bool IsAutoPlayMode { get; set; }

    // The spawn simulation (monster pool) runs the spawn groups on paper while this is on.
    public bool simulationMode;

    /// <summary>
    /// This is the gate the party arrives at in the new zone, copied from the entered gate's
    /// arriveGateId. It is 0 in the mission's start zone.
    /// </summary>
    public int gateId;
    /// <summary>
    /// This is the zone just left, and UpdateGateEnter skips any gate that leads back to it. It is
    /// 0 in the first zone, and gates with a next zone of 0 are skipped anyway.
    /// </summary>
    public int prevZoneId;
    /// <summary>
    /// This is the zero-based wave index within the current zone. ShowWave displays it plus one,
    /// MoveToZone sets it back to 0, and RestoreWaveNumber puts it back after the spawn simulation.
    /// </summary>
    public int currentWave;

    /// <summary>
    /// Every end path sets this before anything else. MonsterDead, PlayerDead and both end
    /// sequences then return early, so a second end trigger in the same run is ignored.
    /// </summary>
    public bool isMissionEnd { get; private set; }
    public MissionCloseType missionCloseTypeForVillage = MissionCloseType.NONE;
    /// <summary>
    /// Counts seconds of actual play. Update adds Time.deltaTime only while
    /// CanAccumulateMissionTime allows it, so pauses, loading, boss entrances, the PVP countdown
    /// and the time after the clear are left out. The time limit and the PVP play time are both
    /// read from it.
    /// </summary>
    public float missionElapsedTime { get; private set; }
    /// <summary>
    /// Holds the monster whose death cleared the mission or, for a survive mission that ran out its
    /// clock, the last monster hit. It stays empty until the clear.
    /// </summary>
    public string clearMissionTargetMonsterId { get; private set; }

    // -1: no limit.
    public int missionRevivalCount { get; private set; }
    /// <summary>
    /// Counts the revivals still allowed. ConsumeRevivalCount lowers it only while it is above 0,
    /// so -1 stays unlimited and 0 makes CanPlayerRevive false. For example, a limit of 2 allows
    /// two revivals and then blocks the third.
    /// </summary>
    public int missionRevivalCountLeft { get; private set; }
    public int nestRevivalCount { get; private set; }
    public int usingFatalSkillCount { get; set; }

    private EMissionMode _missionMode = EMissionMode.Quest;
    private bool _isTutorialMode;
    private bool _isMissionClear;
    private bool _isMissionFailed;
    private bool _missionStarted;
    private bool _missionUiShown;
    /// <summary>
    /// MonsterHit updates this until the mission clears. It becomes clearMissionTargetMonsterId
    /// when a survive mission's time limit runs out.
    /// </summary>
    private string _lastHitMonsterId = string.Empty;
    /// <summary>
    /// This guard lets a co-op player standing at a gate send one zone-move request rather than one
    /// per frame. MoveToZone clears it on arrival.
    /// </summary>
    private bool _zoneMoveRequested;
    /// <summary>
    /// SetQuestStartInfo sets this. Ids at or above DARK_LAIR_QUEST_ID_BASE send the start reply
    /// down the dark lair path, and the dark lair clear and quit reports send the id back.
    /// </summary>
    private long _startQuestID;
    private GameObject _startDialog;
    private float _cutSceneDuration;
    /// <summary>
    /// OnEndStoryMissionCutScene sets this when a cut scene returns to the village, so that
    /// VillageSenarioReady unpauses the scenario once and then clears the flag.
    /// </summary>
    private bool _returnFromCutScene;

    /// <summary>
    /// AddAllRevialCount and AddMemberRevialCount add to these totals, and ResetMissionState sets
    /// them back to 0 at each start.
    /// </summary>
    private int _allRevivalCount;
    private int _memberRevivalCount;

    /// <summary>
    /// Holds rank types reported during the run through CompleteQuestRankType, with duplicates
    /// ignored. IsRankReached reads it for ranks it cannot work out itself. For DoNotDie, the
    /// presence of the type means the rank is lost.
    /// </summary>
    private readonly HashSet<QuestRankType> _rankEvents = new HashSet<QuestRankType>();
    /// <summary>
    /// Holds the GUIDs of allied characters who died, each GUID once. RemoveDieCharacter drops a
    /// revived one, an empty list reaches the AllSurvive rank, and the list goes with every clear
    /// and quit report.
    /// </summary>
    private readonly List<CharacterKeyType> _dieCharacterList = new List<CharacterKeyType>();
    /// <summary>
    /// Keeps one kill count per monster id. The random, boss-parts and event lists instead keep one
    /// entry per qualifying kill or destroyed part, with its zone and spawn ids.
    /// </summary>
    private readonly List<KillMonsterInfo> _killList = new List<KillMonsterInfo>();
    private readonly List<KillRandomMonsterInfo> _randomKillList = new List<KillRandomMonsterInfo>();
    private readonly List<KillBossPartsInfo> _bossPartsKillList = new List<KillBossPartsInfo>();
    private readonly List<KillEventMonsterInfo> _eventMonsterKillList = new List<KillEventMonsterInfo>();
    private readonly List<MissionTypeDataGetItem> _getItemList = new List<MissionTypeDataGetItem>();
    /// <summary>
    /// Holds actors that must survive. When MonsterDead gets one of them, the mission fails at
    /// once. MoveToZone clears the list, so defense targets belong to a single zone.
    /// </summary>
    private readonly List<ActorController> _defenseTargets = new List<ActorController>();
    // Co-op reports a death more than once (relay and local); each monster counts once.
    private readonly HashSet<MonsterActor> _countedDeadMonsters = new HashSet<MonsterActor>();

    /// <summary>
    /// Each team window type gets a party list filled on first use. GetSelectedPartyCharacter adds
    /// an empty list on the first request and returns that same list afterwards, so callers edit
    /// the stored list in place.
    /// </summary>
    private readonly Dictionary<WindowTeam.TeamSelectType, List<CharacterKeyType>> _selectedPartyByType = new Dictionary<WindowTeam.TeamSelectType, List<CharacterKeyType>>();
    #endregion

    #region Unity
    /// <summary>
    /// Sets the instance and the defaults (-1 revivals meaning no limit, no clear target) before
    /// any run. ResetMissionState sets the same values again at every start.
    /// </summary>
    private void Awake()
    {
        instance = this;
        missionRevivalCount = -1;
        missionRevivalCountLeft = -1;
        clearMissionTargetMonsterId = string.Empty;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Runs every frame but stays idle unless the mission controller exists and a started mission
    /// has not ended, so time, labels and gates are touched only during play.
    /// </summary>
    private void Update()
    {
        MissionClearQuestModeController mode = GetMissionController();
        if (mode == null || !_missionStarted || isMissionEnd)
            return;

        if (CanAccumulateMissionTime())
        {
            missionElapsedTime += Time.deltaTime;
        }

        // The HUD counts only once its UI has loaded. Until then the begin UI and the labels are
        // skipped, while the time limit still runs with a null HUD.
        MissionClearQuestHud hud = MissionClearQuestHud.instance;
        if (hud != null && !hud.uiLoaded)
            hud = null;

        // Runs once per run, because ResetMissionState clears _missionUiShown at each start.
        if (hud != null && !_missionUiShown)
        {
            _missionUiShown = true;
            ShowMissionBeginUi(hud);
        }

        // A time-attack quest uses the elapsed label for its own countdown.
        if (hud != null && _missionMode != EMissionMode.Training && GetTimeAttack() == QuestRankType.None)
        {
            hud.SetMissionTimeElapsed(missionElapsedTime);
        }

        // Runs with or without a HUD, so a time limit can fail or clear the mission even while the
        // HUD is still loading.
        UpdateTimeLimit(hud);
        UpdateGateEnter(mode);
    }
    #endregion

    #region Mode and queries
    public EMissionMode GetMissionMode()
    {
        return _missionMode;
    }

    public bool IsTutorialMode()
    {
        return _isTutorialMode;
    }

    /// <summary>
    /// The mission is played under a tutorial guide (the intro battle or a tutorial widget).
    /// </summary>
    public bool IsTutorialMission()
    {
        return _isTutorialMode || GameManager.instance.IsTutorialWidgetActive(false);
    }

    public bool IsPromotionQuest()
    {
        // The quest counts as a promotion when the object is the promotion type or its category
        // says so. This decides whether CoShowResult opens the promotion result window.
        return processQuestInfo != null && (processQuestInfo is PromoteQuestInfo || processQuestInfo.category == QuestCategory.PROMOTION);
    }

    public bool IsClearMission()
    {
        return _isMissionClear;
    }

    public bool IsFailedMission()
    {
        return _isMissionFailed;
    }

    public QuestCategory GetProcessQuestCategory()
    {
        return processQuestInfo != null ? processQuestInfo.category : QuestCategory.NONE;
    }

    public void GetProcessQuestCategoryAndDataCount(out QuestCategory category, out int count)
    {
        category = GetProcessQuestCategory();
        // The count covers the objectives listed for the current quest category, and is 0 when no
        // mission is set.
        count = processMissionInfo != null ? processMissionInfo.GetMissionTypeDataList(category).Count : 0;
    }

    public List<string> GetProcessMissionObjectiveTargetMonsterIDs()
    {
        // Collects the distinct kill-objective targets in list order. Non-kill objectives and
        // empty targets are skipped, and a target named twice appears once.
        List<string> result = new List<string>();
        if (processMissionInfo == null)
            return result;

        List<MissionTypeData> list = processMissionInfo.GetMissionTypeDataList(GetProcessQuestCategory());
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] is MissionTypeDataNormal && !string.IsNullOrEmpty(list[i].targetId) && !result.Contains(list[i].targetId))
                result.Add(list[i].targetId);
        }

        return result;
    }

    public int GetCurrentMissionID()
    {
        return processMissionInfo != null ? processMissionInfo.missionId : 0;
    }

    public int GetCurrentZoneID()
    {
        return currentZoneData != null ? currentZoneData.zoneId : 0;
    }

    public int GetCurrentQuestMonsterLevel()
    {
        // A dark lair floor sets its own monster level. Otherwise the quest's level is used if it
        // is positive, else 1; for example, a quest with monsterLevel 0 returns 1.
        if (_missionMode == EMissionMode.DarkLair)
        {
            DarkLairMissionData floor = processDarkLairInfo.GetCurrentMissionData();
            if (floor != null)
                return floor.m_MonsterLevel;
        }

        if (processQuestInfo != null && processQuestInfo.monsterLevel > 0)
            return processQuestInfo.monsterLevel;

        return 1;
    }

    /// <summary>
    /// The time-attack rank of the quest, if it has one.
    /// </summary>
    public QuestRankType GetTimeAttack()
    {
        // Returns the first time-attack rank in the quest's rank list. Update uses a None result
        // to show plain elapsed time on the label.
        if (processQuestInfo == null)
            return QuestRankType.None;

        for (int i = 0; i < processQuestInfo.questClearRankList.Count; ++i)
        {
            switch (processQuestInfo.questClearRankList[i].type)
            {
                case QuestRankType.TimeAttack2:
                case QuestRankType.TimeAttack3:
                case QuestRankType.TimeAttack5:
                    return processQuestInfo.questClearRankList[i].type;
            }
        }

        return QuestRankType.None;
    }

    public bool CanSpawnMonster()
    {
        // Spawning stops as soon as the objectives are met, during the delay before the success
        // sequence sets isMissionEnd. Cut scenes do not spawn.
        return !isMissionEnd && !_isMissionClear && _missionMode != EMissionMode.CutScene;
    }

    public bool CanAccumulateMissionTime()
    {
        // The clock stops at the clear, so the clear delay and the result screen add nothing to
        // missionElapsedTime.
        if (!_missionStarted || isMissionEnd || _isMissionClear)
            return false;

        if (TimerManager.instance.pauseTime)
            return false;

        MissionClearQuestModeController mode = GetMissionController();
        if (mode == null || !mode.isReadyToPlay || mode.isPlayingBossAppearDirecting)
            return false;

        // In PVP the clock starts only once the battle itself has started, after the countdown.
        if (_missionMode == EMissionMode.UserPVP && !mode.IsPVPStarted())
            return false;

        return true;
    }

    public QuestTable.ChapterData GetCurrentChapterDataFromChapterID(int chapterID)
    {
        return GetCurrentChapterDataFromChapterID(chapterID, currentQuestCategory);
    }

    public QuestTable.ChapterData GetCurrentChapterDataFromChapterID(int chapterID, QuestCategory category)
    {
        QuestTable table = TableManager.instance.GetTable<QuestTable>();

        // Any category not listed, MAIN and NONE included, falls back to the main chapter table.
        switch (category)
        {
            case QuestCategory.HARD:
                return table.GetHardChapterData(chapterID);
            case QuestCategory.SUB:
                return table.GetSubChapterData(chapterID);
            case QuestCategory.WEEK:
                return table.GetweekChapterData(chapterID);
            case QuestCategory.NEST:
                return table.GetNestChapterData(chapterID);
            case QuestCategory.EVENT:
                return table.GetEventChapterData(chapterID);
            case QuestCategory.PROMOTION:
                return table.GetPromoteChapterData(chapterID);
            default:
                return table.GetMainChapterData(chapterID);
        }
    }

    /// <summary>
    /// Season 2 holds chapters 13 and later.
    /// </summary>
    public bool isSeason2Chapter(int chapterID)
    {
        return chapterID >= 13;
    }

    /// <summary>
    /// Season 1 and the hard chapters show chapters 1 to 12, season 2 chapters 13 and later.
    /// </summary>
    public bool IsCurrentSeasonChapter(int chapterID)
    {
        // Any season other than SEASON_2 shows chapters below 13. For example, chapter 12 shows in
        // season 1, and chapter 13 shows only in season 2.
        if (currQuestSeason == QuestSeason.SEASON_2)
            return isSeason2Chapter(chapterID);

        return !isSeason2Chapter(chapterID);
    }

    public List<CharacterKeyType> GetSelectedPartyCharacter(WindowTeam.TeamSelectType selectType)
    {
        List<CharacterKeyType> list;
        if (!_selectedPartyByType.TryGetValue(selectType, out list))
        {
            list = new List<CharacterKeyType>();
            _selectedPartyByType.Add(selectType, list);
        }

        return list;
    }

    /// <summary>
    /// A story quest's scenario has ended: the quest is reported cleared. True when this was the
    /// story quest being played.
    /// </summary>
    public bool StoryQuestCompleted()
    {
        // Only a story quest that is still running counts. Any other case returns false and
        // changes nothing.
        if (processQuestInfo == null || processQuestInfo.questType != QuestType.STORY || isMissionEnd)
            return false;

        // When offline, the clear goes straight into the quest table, and the run ends without the
        // success sequence or a result window.
        if (!ApiClient.instance.loggedIn)
        {
            TableManager.instance.GetTable<QuestTable>().SetQuestProcessInfo(processQuestInfo.chapterID, processQuestInfo.questID, processQuestInfo.questClearRankList, QuestProcess.CLEARED, true);
            isMissionEnd = true;
            return true;
        }

        // When online, the normal success path sends /quest/clear. _isMissionClear is set first so
        // that the rank checks see a cleared mission.
        _isMissionClear = true;
        StartMissionSuccessSequence();
        return true;
    }
    #endregion

    #region Starting a quest
    /// <summary>
    /// Remembers which quest /quest/start is being sent for and the dialog that asked.
    /// </summary>
    public void SetQuestStartInfo(long questID, GameObject curDlg)
    {
        // Must be called before the start request is sent, because OnRecvQuestStart reads
        // _startQuestID to pick the dark lair or quest path and hides _startDialog when it
        // succeeds.
        _startQuestID = questID;
        _startDialog = curDlg;
    }

    /// <summary>
    /// Reply of /quest/start (also of the PVP starts): the quest's key and rewards are kept and the
    /// game moves to the quest (a story quest plays its scenario instead).
    /// </summary>
    public void OnRecvQuestStart(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        // The loading indicator is released on every reply, whether it is an error or not.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        APIRequest request = req as APIRequest;
        // On an error only the touch lock is lifted. The state of the previous run is neither
        // reset nor replaced.
        if (request == null || request.IsError())
        {
            GLog.Debug.LogError("OnRecvQuestStart: quest start failed");
            GameUtility.LockTouch(false);
            return;
        }

        // Per-run counters and flags are reset before anything from the reply is stored, so kills,
        // deaths and ranks from an earlier run do not carry into this one.
        ResetMissionState();
        processQuestRecvItemData.ClearRewardRecvItemData();
        processQuestRecvItemData.IsNullRewardList = false;
        rewardData = new RewardData();

        // PVP start replies carry no quest data, so only the mode is set and the battle loads
        // directly.
        if (req is PktPvpStart || req is PktPvpTierTestStart)
        {
            SetupPVP();
            MoveToQuestArea();
            return;
        }

        // A reply of any other type stops here, after the reset, without changing mode.
        PktQuestStart pkt = req as PktQuestStart;
        if (pkt == null || pkt.response == null)
            return;

        JsonQuestStart response = pkt.response;
        questKey = response.QuestKey ?? string.Empty;
        processQuestRecvItemData.rewardDropData = response.RewardData;
        processQuestRecvItemData.boostRewardDropData = response.BoostRewardData;
        processQuestRecvItemData.firstClearRewardData = response.FirstClearRewardData;
        processQuestRecvItemData.rewardDropDataTreasure = response.TreasureData;
        processQuestRecvItemData.bossPartsRewardDropData = response.BossPartsData;
        processQuestRecvItemData.eventMonsterRewardDropData = response.EventMonsterData;
        processQuestRecvItemData.rewardItemList = response.RewardData != null ? response.RewardData.ItemData : null;
        rewardData = MakeRewardData(response);

        // The remembered id picks the path. An id at or above DARK_LAIR_QUEST_ID_BASE is a dark
        // lair floor, and any other id is cast to int and looked up as a quest; for example,
        // DARK_LAIR_QUEST_ID_BASE + 5 goes to SetupDarkLair.
        bool ready;
        if (_startQuestID >= DARK_LAIR_QUEST_ID_BASE)
            ready = SetupDarkLair();
        else
            ready = SetupQuest((int)_startQuestID);

        // When the quest or mission is unknown, the start dialog stays open and the game does not
        // change mode.
        if (!ready)
            return;

        // Runs after setup because it edits the zones of processMissionInfo. Each zone either gets
        // the reply's event spawns or has any earlier ones removed.
        ApplyEventMonsters(response.EventMonsterData);

        if (_startDialog != null)
            _startDialog.SetActive(false);

        // A story quest hands play to the scenario system, and its clear comes back through
        // StoryQuestCompleted.
        if (processQuestInfo != null && processQuestInfo.questType == QuestType.STORY)
        {
            ScenarioControlMgr.Instance.PlayScenarioByQuest(processQuestInfo.storyID);
            return;
        }

        MoveToQuestArea();
    }

    /// <summary>
    /// Offline start: the quest saved in the player data becomes the one played.
    /// </summary>
    public bool SetProcessQuest()
    {
        ResetMissionState();
        return SetupQuest(GameManager.instance.playerData.processQuestId);
    }

    private bool SetupQuest(int questID)
    {
        QuestTable table = TableManager.instance.GetTable<QuestTable>();

        // Looks in the quest table first, then the nest quests, then the promotion quests, and the
        // first match wins.
        QuestInfo questInfo = table.GetQuestInfo(questID);
        if (questInfo == null)
            questInfo = table.GetNestQuestInfo(questID);
        if (questInfo == null)
            questInfo = table.GetPromoteQuest(questID);

        if (questInfo == null)
        {
            GLog.Debug.LogError("QuestManager: unknown quest " + questID);
            return false;
        }

        _missionMode = EMissionMode.Quest;
        processQuestInfo = questInfo;
        currentQuestCategory = questInfo.category;
        // Every quest plays in tutorial mode until the intro tutorial is completed.
        _isTutorialMode = !EventManager.IsCompletedIntroTutorial();

        // A story quest with mission id 0 has no battle. Mission and zone are cleared, and setup
        // still succeeds so that the scenario can play.
        if (questInfo.questType == QuestType.STORY && questInfo.missionID == 0)
        {
            processMissionInfo = null;
            currentZoneData = null;
            return true;
        }

        return SetupMission(questInfo.missionID);
    }

    private bool SetupDarkLair()
    {
        // The floor must already be chosen in processDarkLairInfo (see SetProcessDarkLair).
        // Without a floor, the start reply ends here.
        DarkLairMissionData floor = processDarkLairInfo.GetCurrentMissionData();
        if (floor == null)
        {
            GLog.Debug.LogError("QuestManager: no dark lair floor selected");
            return false;
        }

        _missionMode = EMissionMode.DarkLair;
        _isTutorialMode = false;

        // The floor plays as a quest of its own, made from the floor data.
        QuestInfo questInfo = new QuestInfo();
        questInfo.category = QuestCategory.NONE;
        questInfo.questType = QuestType.NORMAL;
        questInfo.chapterID = 999;
        questInfo.questID = 0;
        questInfo.missionID = int.Parse(floor.m_DarkLairMissionID);
        questInfo.monsterLevel = floor.m_MonsterLevel;
        questInfo.questNameID = floor.m_DarkLairMissionName;
        questInfo.rewardID = floor.m_DarkLairRewardID;
        questInfo.elementalType = floor.m_DarkLairElementalType;
        // With processQuestInfo null, the rank lists come out empty, CoShowResult returns to the
        // village instead of opening a result window, and the end paths test the DarkLair mode
        // instead of the quest.
        processQuestInfo = null;

        return SetupMission(questInfo.missionID);
    }

    private void SetupPVP()
    {
        _missionMode = EMissionMode.UserPVP;
        _isTutorialMode = false;
        processQuestInfo = null;
        processMissionInfo = null;
        currentZoneData = null;
        questKey = string.Empty;
    }

    private bool SetupMission(int missionID)
    {
        // A failed lookup leaves processMissionInfo null and clears the zone, and returns false so
        // the caller stops before moving.
        processMissionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(missionID);
        if (processMissionInfo == null)
        {
            GLog.Debug.LogError("QuestManager: unknown mission " + missionID);
            currentZoneData = null;
            return false;
        }

        // Play begins at the mission's start zone, with the gate, previous zone and wave counters
        // at 0.
        currentZoneData = processMissionInfo.GetStartZoneData();
        gateId = 0;
        prevZoneId = 0;
        currentWave = 0;

        // Without a REVIVE_LIMIT option, both counts keep the -1 from ResetMissionState, which
        // means unlimited. For example, a targetValue of 3 allows three revivals.
        MissionOptionData reviveLimit = processMissionInfo.GetMissionOption(MISSION_OPTION.REVIVE_LIMIT);
        if (reviveLimit != null)
        {
            missionRevivalCount = reviveLimit.targetValue;
            missionRevivalCountLeft = reviveLimit.targetValue;
        }

        return true;
    }

    // Event monsters granted by the start reply join their zones' spawns.
    private void ApplyEventMonsters(List<JsonEventMonsterData> eventMonsters)
    {
        if (processMissionInfo == null)
            return;

        // Zone ids in the reply are strings, so each zone id is turned into text for the match. A
        // zone with no match has its event spawn groups removed, so event spawns added for an
        // earlier run do not remain.
        for (int i = 0; i < processMissionInfo.zoneDataList.Count; ++i)
        {
            ZoneData zone = processMissionInfo.zoneDataList[i];
            JsonEventMonsterData data = null;
            if (eventMonsters != null)
                data = eventMonsters.Find(x => x.ZoneID == zone.zoneId.ToString());

            if (data != null)
                zone.AddEventSpawnGroups(data.ZoneReward);
            else
                zone.RemoveEventSpawnGroups();
        }
    }

    private RewardData MakeRewardData(JsonQuestStart response)
    {
        RewardData data = new RewardData();
        if (response.RewardData != null && response.RewardData.Player != null)
        {
            data.gold = response.RewardData.Player.Gold;
            data.cash = response.RewardData.Player.Cash;
            data.accountExp = response.RewardData.Player.AccountExp;
            data.characterExp = response.RewardData.Player.CharacterExp;
            data.characterSP = response.RewardData.Player.CharacterSP;
        }

        // The first clear bonus is part of what the player gets; the result window shows it apart.
        if (response.FirstClearRewardData != null && response.FirstClearRewardData.Player != null)
        {
            // Only the gold and cash of the first clear bonus are added, not its experience. For
            // example, 100 gold plus a 50-gold first clear bonus gives 150.
            data.gold += response.FirstClearRewardData.Player.Gold;
            data.cash += response.FirstClearRewardData.Player.Cash;
        }

        return data;
    }

    private void ResetMissionState()
    {
        // Every start path calls this. It leaves alone the mode, quest, mission, zone, questKey,
        // missionCloseTypeForVillage and the party lists, which each start path sets for itself.
        isMissionEnd = false;
        _isMissionClear = false;
        _isMissionFailed = false;
        _missionStarted = false;
        _missionUiShown = false;
        missionElapsedTime = 0f;
        clearMissionTargetMonsterId = string.Empty;
        _lastHitMonsterId = string.Empty;
        _zoneMoveRequested = false;
        missionRevivalCount = -1;
        missionRevivalCountLeft = -1;
        usingFatalSkillCount = 0;
        currentWave = 0;
        gateId = 0;
        prevZoneId = 0;
        _allRevivalCount = 0;
        _memberRevivalCount = 0;
        _rankEvents.Clear();
        _dieCharacterList.Clear();
        _killList.Clear();
        _randomKillList.Clear();
        _bossPartsKillList.Clear();
        _eventMonsterKillList.Clear();
        _getItemList.Clear();
        _defenseTargets.Clear();
        _countedDeadMonsters.Clear();
    }

    /// <summary>
    /// Goes to the battle of the quest that is set up.
    /// </summary>
    public void MoveToQuestArea()
    {
        // Time scale is restored first so that a slowed or paused earlier run does not carry into
        // the new battle.
        Time.timeScale = 1f;
        TimerManager.instance.ResetTimeScale();
        GameManager.instance.ChangeMode(GameManager.GameMode.MISSION_CLEAR_QUEST);
    }

    /// <summary>
    /// The training ground: a mission mode with no quest and no zones.
    /// </summary>
    public void MoveToTrainingArea()
    {
        ResetMissionState();
        _missionMode = EMissionMode.Training;
        _isTutorialMode = false;
        processQuestInfo = null;
        processMissionInfo = null;
        currentZoneData = null;
        MoveToQuestArea();
    }

    /// <summary>
    /// A story scenario shows a mission's map as a cut scene for 'duration' seconds.
    /// </summary>
    public void GotoBattleCutScene(int missionID, float duration)
    {
        ResetMissionState();
        _missionMode = EMissionMode.CutScene;
        _isTutorialMode = false;
        _cutSceneDuration = duration;

        // With an unknown mission there is no zone, and the cut scene mode still loads.
        processMissionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(missionID);
        currentZoneData = processMissionInfo != null ? processMissionInfo.GetStartZoneData() : null;

        MoveToQuestArea();
    }

    public void StartCutSceneCount()
    {
        // A duration of zero or less starts no timer, and the cut scene then ends only through a
        // direct call to OnEndStoryMissionCutScene.
        if (_cutSceneDuration > 0f)
            StartCoroutine(CoCutSceneCount(_cutSceneDuration));
    }

    private IEnumerator CoCutSceneCount(float duration)
    {
        yield return new WaitForSeconds(duration);

        // The mode is checked again after the wait. MoveToVillage stops this coroutine through
        // StopAllCoroutines if the game leaves first.
        if (_missionMode == EMissionMode.CutScene && GetMissionController() != null)
            OnEndStoryMissionCutScene();
    }

    public void OnEndStoryMissionCutScene()
    {
        if (_missionMode != EMissionMode.CutScene || isMissionEnd)
            return;

        // Marking _returnFromCutScene makes VillageSenarioReady unpause the scenario once the
        // village is ready.
        isMissionEnd = true;
        _returnFromCutScene = true;
        MoveToVillage();
    }

    /// <summary>
    /// The village scenario UI is ready: a scenario paused by a cut scene goes on.
    /// </summary>
    public void VillageSenarioReady()
    {
        if (!_returnFromCutScene)
            return;

        _returnFromCutScene = false;
        ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
    }

    /// <summary>
    /// Plays the quest again with the same party (after a failure, or from the restart menu).
    /// </summary>
    public void RestartMission(bool fromRecover = false)
    {
        // Recover popups are closed first so that none stays open over the new run.
        HideRecoverAllPopup();

        // Dark lair floors, and modes without a quest, cannot be restarted; they are aborted
        // instead.
        if (_missionMode == EMissionMode.DarkLair || processQuestInfo == null)
        {
            OnAbortMission();
            return;
        }

        QuestInfo questInfo = processQuestInfo;
        // The party is copied into a new list, so the start request holds its own list rather than
        // the shared one.
        List<CharacterKeyType> party = new List<CharacterKeyType>(selectedCharacterGuidList);
        if (party.Count == 0)
        {
            // Started without a team window: the party as placed.
            for (int i = 0; i <= GameManager.instance.gameSetupTable.MaxComradeCount; ++i)
            {
                CharacterKeyType guid = GameManager.instance.playerData.GetGuidByPartyPosition(i);
                if (guid.IsValid())
                    party.Add(guid);
            }
        }
        List<ItemKeyType> boostItems = selectedBoostItemGuidList != null ? new List<ItemKeyType>(selectedBoostItemGuidList) : null;

        if (!isMissionEnd && ApiClient.instance.loggedIn)
        {
            // The run being left is reported as quit before the new start.
            isMissionEnd = true;
            SendQuit(OnRecvQuitIgnored);
        }

        // Set again for the offline path and for a run that had already ended, so no kill or death
        // from the old battle counts while the new start is pending.
        isMissionEnd = true;
        StopZone();

        // When online, the new run begins from the /quest/start reply, which resets state. When
        // offline, it is rebuilt here at once from the kept quest.
        if (ApiClient.instance.loggedIn)
        {
            MetaNetworkManager.SendQuestStart(questInfo.chapterID, questInfo.questID, party, null, boostItems, false);
        }
        else
        {
            ResetMissionState();
            processQuestInfo = questInfo;
            SetupMission(questInfo.missionID);
            MoveToQuestArea();
        }
    }

    private void OnRecvQuitIgnored(object req, ApiClient client)
    {
        // The quit sent for a restart only releases the indicator, and its reply is not applied to
        // the player data.
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    /// <summary>
    /// After a clear: the next quest of the chain is started from the stage window in the village.
    /// </summary>
    public void StartAutoRunQuest()
    {
        if (processQuestInfo != null)
        {
            // autoRunQuestID takes precedence over nextQuestID. For example, autoRunQuestID 0 with
            // nextQuestID 1205 focuses quest 1205, and with both at 0 nothing is focused.
            int nextQuestID = processQuestInfo.autoRunQuestID != 0 ? processQuestInfo.autoRunQuestID : processQuestInfo.nextQuestID;
            if (nextQuestID != 0)
            {
                WindowStage.AutoRunQuest = true;
                WindowStage.FocusingQuestID = nextQuestID;
            }
        }

        // The village move happens only from inside the mission mode. Elsewhere only the stage
        // window flags are set.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
            MoveToVillage();
    }

    /// <summary>
    /// Leaves the mission for the village.
    /// </summary>
    public void MoveToVillage()
    {
        // The floor's HP and SP are saved before the mode change.
        if (_missionMode == EMissionMode.DarkLair)
            SaveDarkLairPartyState();

        // Stops this component's coroutines: the clear delay, cut scene timer, PVP count and
        // result display. The level load runs on the mode controller and is not affected.
        StopAllCoroutines();
        StopZone();

        isMissionEnd = true;
        _missionStarted = false;
        _isTutorialMode = false;

        // Time scale and the timer pause are undone so the village runs at normal speed.
        Time.timeScale = 1f;
        TimerManager.instance.ResetTimeScale();
        TimerManager.instance.pauseTime = false;

        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.ShowRestartUI(false);

        HideRecoverAllPopup();

        GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
    }
    #endregion

    #region Dark lair
    public void SetProcessDarkLair(int darkLairID, bool open, string savedState)
    {
        if (open)
            processDarkLairInfo.OpenDarkLair(darkLairID, savedState);
        else
            processDarkLairInfo.CloseDarkLair();
    }

    public void UpdateDarkLairValues()
    {
        processDarkLairInfo.UpdateCharacterList();
    }

    // The party enters a floor with the HP and SP it left the last one with.
    private void ApplyDarkLairPartyState()
    {
        ForEachDarkLairMember((data, actor) =>
        {
            // FULL_VALUE marks a stat to leave as spawned, so only stats lowered on an earlier
            // floor are written to the actor.
            if (data.m_HP != DarkLairInfo.FULL_VALUE)
                actor.SetHp(data.m_HP);
            if (data.m_SP != DarkLairInfo.FULL_VALUE)
                actor.SetSp(data.m_SP);
        });
    }

    // The party's HP and SP at the end of a floor carry over to the next one.
    private void SaveDarkLairPartyState()
    {
        if (ForEachDarkLairMember((data, actor) =>
        {
            // A dead member saves 0 HP, and SP is saved as it is. The state is saved only when a
            // team was found to read.
            data.m_HP = actor.dead ? 0 : actor.GetHp();
            data.m_SP = actor.GetSp();
        }))
            processDarkLairInfo.SaveDarkLairState();
    }

    // Calls the action with each selected character's dark lair data and its actor; false with no team to look in.
    private bool ForEachDarkLairMember(System.Action<DarkLairInfo.DarkLairCharacterData, PlayerActor> action)
    {
        BaseModeController mode = GameManager.instance.currentGameModeController;
        if (mode == null || mode.teamManager == null)
            return false;

        // Members without dark lair data, or without an actor, are skipped, and the result is
        // still true.
        for (int i = 0; i < selectedCharacterGuidList.Count; ++i)
        {
            DarkLairInfo.DarkLairCharacterData data = processDarkLairInfo.GetCharacterData(selectedCharacterGuidList[i]);
            PlayerActor actor = mode.teamManager.GetPlayerActor((int)TeamID.ALLY, selectedCharacterGuidList[i]);
            if (data != null && actor != null)
                action(data, actor);
        }
        return true;
    }
    #endregion

    #region Zones and spawning
    private MissionClearQuestModeController GetMissionController()
    {
        if (GameManager.instance == null)
            return null;

        return GameManager.instance.missionController;
    }

    /// <summary>
    /// Starts the mission's event script (its visual script id), which drives the mission's
    /// scripted events.
    /// </summary>
    public void StartMissionEventScript()
    {
        if (processMissionInfo == null)
            return;

        string scriptName = processMissionInfo.visualScriptID;
        // An empty name, NONE in any letter case and 0 all mean the mission has no script.
        if (string.IsNullOrEmpty(scriptName) || scriptName.ToUpper() == "NONE" || scriptName == "0")
            return;

        EventManager.Instance.PushEventScript(scriptName, false);
    }

    /// <summary>
    /// Starts the spawn groups of the current zone (the host does it in co-op).
    /// </summary>
    public void StartSpawnZoneMonster()
    {
        // Called on zone entry and by UpdateWave for each new wave, and blocked once the
        // objectives are met. MonsterDead also calls StartZoneSpawn directly after each kill.
        if (currentZoneData == null || !CanSpawnMonster())
            return;

        currentZoneData.StartZoneSpawn();
        ShowWave();

        // A zone that is not cleared by killing everything has its gates open from the start.
        if (!currentZoneData.isStageClearType)
            currentZoneData.CreatePortal(true);
    }

    /// <summary>
    /// The zone's level has loaded: the mission starts (first zone) and the zone spawns.
    /// </summary>
    public void ZoneMoveCompleted()
    {
        // The carry-over is applied only while _missionStarted is still false, which means the
        // first zone of a floor. Later zones keep the actors' current stats.
        if (!_missionStarted && _missionMode == EMissionMode.DarkLair)
            ApplyDarkLairPartyState();

        _missionStarted = true;

        // With simulation mode on, nothing spawns here.
        if (!GameTestProperty.bSimulationMode)
            StartSpawnZoneMonster();
    }

    // Once the HUD is up: time labels, revivals left and the mission title.
    private void ShowMissionBeginUi(MissionClearQuestHud hud)
    {
        if (processMissionInfo == null)
            return;

        // The HUD shows either the countdown or the elapsed label, depending on whether a
        // TIME_LIMIT option exists, but not both.
        MissionOptionData timeLimit = processMissionInfo.GetMissionOption(MISSION_OPTION.TIME_LIMIT);
        hud.ShowMissionTimeLimit(timeLimit != null);
        hud.ShowMissionTimeElapsed(timeLimit == null);

        // With -1 (unlimited) the revival counter is not shown.
        if (missionRevivalCountLeft > -1)
            hud.SetMissionRevival(missionRevivalCountLeft);

        if (!string.IsNullOrEmpty(processMissionInfo.stringKeyID))
            hud.ShowMissionTypeEffect(processMissionInfo.missionType, processMissionInfo.stringKeyID);

        ShowWave();
    }

    /// <summary>
    /// Co-op: the host sends everyone to the zone at this index of the mission.
    /// </summary>
    public void ZoneMoveByHost(int zoneIndex)
    {
        // Indexes outside the zone list are ignored.
        if (processMissionInfo == null || zoneIndex < 0 || zoneIndex >= processMissionInfo.zoneDataList.Count)
            return;

        ZoneData next = processMissionInfo.zoneDataList[zoneIndex];
        // The arrival gate is taken from the current zone's gate that leads to the target zone. If
        // there is no such gate, or no current zone, the party arrives at gate 0.
        int arriveGate = 0;
        if (currentZoneData != null)
        {
            for (int i = 0; i < currentZoneData.gateList.Count; ++i)
            {
                if (currentZoneData.gateList[i].nextZoneId == next.zoneId)
                {
                    arriveGate = currentZoneData.gateList[i].arriveGateId;
                    break;
                }
            }
        }

        MoveToZone(next, arriveGate);
    }

    private void UpdateGateEnter(MissionClearQuestModeController mode)
    {
        // Nothing happens until the zone's portal is open and the mode is ready. A dead controlled
        // player does not change zones.
        if (currentZoneData == null || !currentZoneData.isPortalOpened || !mode.isReadyToPlay)
            return;

        PlayerActor player = mode.teamManager.GetPlayerControllerActor();
        if (player == null || player.actorController == null || player.dead)
            return;

        Vector3 playerPos = player.actorController.transform.position;
        for (int i = 0; i < currentZoneData.gateList.Count; ++i)
        {
            // The gate back to the zone just left is not taken.
            ZoneData.GateInfo gate = currentZoneData.gateList[i];
            if (gate.nextZoneId == 0 || gate.nextZoneId == prevZoneId)
                continue;

            // Each gate also needs its own game area in the OPEN state, beyond the zone-wide
            // portal flag.
            GameArea area = mode.GetGameArea(gate.gateId);
            if (area == null || area.gateState != GameArea.GateState.OPEN)
                continue;

            // Height is ignored, so distance is measured on the ground plane. For example, a gate
            // 2 units ahead and 3 units higher is 2 away, within GATE_ENTER_DISTANCE.
            Vector3 delta = area.transform.position - playerPos;
            delta.y = 0f;
            if (delta.magnitude > GATE_ENTER_DISTANCE)
                continue;

            if (GameTestProperty.bSimulationMode)
            {
                // In co-op the host moves the party; the gate is reported once.
                if (!_zoneMoveRequested)
                {
                    _zoneMoveRequested = true;
                    SimulationManager.instance.SendZoneMove();
                }
                return;
            }

            // Only the first gate in list order that qualifies is taken, and the method returns
            // after it even if the next zone is not found.
            ZoneData next = processMissionInfo != null ? processMissionInfo.GetZoneData(gate.nextZoneId) : null;
            if (next != null)
                MoveToZone(next, gate.arriveGateId);
            return;
        }
    }

    private void MoveToZone(ZoneData next, int arriveGateId)
    {
        MissionClearQuestModeController mode = GetMissionController();
        if (mode == null || next == null)
            return;

        // The old zone is stopped before currentZoneData changes, because StopZone acts on the
        // current zone.
        StopZone();

        // prevZoneId is recorded before the switch, so the new zone's gate back is skipped by
        // UpdateGateEnter.
        prevZoneId = currentZoneData != null ? currentZoneData.zoneId : 0;
        gateId = arriveGateId;
        _zoneMoveRequested = false;
        currentZoneData = next;
        currentWave = 0;
        _defenseTargets.Clear();

        // The level loads in a coroutine on the mode controller, so StopAllCoroutines on this
        // component does not stop it.
        mode.StartCoroutine(mode.LoadLevel(next.sceneName));
    }

    private void StopZone()
    {
        if (currentZoneData != null)
        {
            currentZoneData.StopSpawn();
            currentZoneData.CreatePortal(false);
        }
    }

    /// <summary>
    /// The spawn simulation moved the wave; the real one is put back.
    /// </summary>
    public void RestoreWaveNumber(int wave)
    {
        currentWave = wave;
    }

    private void ShowWave()
    {
        if (processMissionInfo == null || processMissionInfo.missionType != MissionType.WAVE || currentZoneData == null)
            return;

        // The wave is shown one-based; for example, wave index 0 of 3 reads as 1 of 3.
        int waveCount = currentZoneData.GetWaveCount();
        if (waveCount > 0 && MissionClearQuestHud.instance != null && MissionClearQuestHud.instance.uiLoaded)
            MissionClearQuestHud.instance.ShowMissionWave(currentWave + 1, waveCount);
    }

    // Groups of the current wave are done: the next wave starts.
    private void UpdateWave()
    {
        if (processMissionInfo == null || processMissionInfo.missionType != MissionType.WAVE || currentZoneData == null)
            return;

        // The wave advances when every monster in the zone is dead or when all of this wave's
        // plain spawn groups have finished.
        if (!currentZoneData.isAllMonsterDead && !IsCurrentWaveDone())
            return;

        int waveCount = currentZoneData.GetWaveCount();
        // The last wave does not advance; with 3 waves, index 2 stays put, and ending the zone is
        // left to CheckMissionObjectives.
        if (currentWave + 1 < waveCount)
        {
            currentWave++;
            StartSpawnZoneMonster();
        }
    }

    private bool IsCurrentWaveDone()
    {
        for (int i = 0; i < currentZoneData.spawnGroupList.Count; ++i)
        {
            SpawnGroup spawnGroup = currentZoneData.spawnGroupList[i];
            if (spawnGroup.missionWaveNumber != currentWave)
                continue;

            // Groups driven by triggers or scripts are not waited for, so they do not hold a wave
            // back.
            if (spawnGroup.triggerList.Count > 0 || spawnGroup.isScriptSpawn)
                continue;

            if (!spawnGroup.IsFinishedSpawnController())
                return false;
        }

        // A wave with no plain spawn groups counts as done.
        return true;
    }
    #endregion

    #region Kills, objectives and clear
    /// <summary>
    /// A monster died: its spawn group, the objectives and the kill lists count it, the next
    /// spawns start, and the mission may be cleared or the zone's gates open.
    /// </summary>
    public void MonsterDead(MonsterActor deadMonster, Actor attacker = null)
    {
        if (deadMonster == null || isMissionEnd)
            return;

        // A defense target dying fails the mission at once, and it is not counted as a kill.
        if (_defenseTargets.Contains(deadMonster.actorController))
        {
            _defenseTargets.Remove(deadMonster.actorController);
            StartMissionFailedSequence();
            return;
        }

        // The zone counts the death first, so its all-dead state is current when the objectives
        // are checked.
        if (currentZoneData != null)
            currentZoneData.MonsterDead(deadMonster);

        UpdateMissionObjectives_MonsterDead(deadMonster);

        // In co-op the host tells the party of each death (and whether it cleared the mission): the others' copies of
        // the monster die only so (SimulationManager.OnDead).
        if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost)
        {
            SimulationManager.instance.SendDeadInfo(false, deadMonster.relayGUID, attacker != null ? attacker.GetGUID() : CharacterKeyType.DefaultValue,
                deadMonster.spawnedMissionId, _isMissionClear);
        }

        // After the clear, no new wave or spawn starts, though the co-op report above has already
        // gone out.
        if (_isMissionClear || currentZoneData == null)
            return;

        // Only offline play or the co-op host advances waves and starts spawns.
        if (!GameTestProperty.bSimulationMode || SimulationManager.instance.bHost)
        {
            UpdateWave();
            currentZoneData.StartZoneSpawn();
        }
    }

    private void AddKillList(MonsterActor monster)
    {
        // An empty monsterId falls back to GetMonsterId, the same rule the objective check uses,
        // so both count kills under one key.
        string monsterId = monster.monsterId;
        if (string.IsNullOrEmpty(monsterId))
            monsterId = monster.GetMonsterId();

        KillMonsterInfo kill = _killList.Find(x => x.monsterId == monsterId);
        if (kill == null)
        {
            kill = new KillMonsterInfo();
            kill.monsterId = monsterId;
            _killList.Add(kill);
        }
        kill.killCnt++;

        // Only separated-reward monsters get a per-kill entry. Event ones go to the event list,
        // others to the random list, and those with boss parts get none here.
        if (!monster.isSeparatedRewardMonster)
            return;

        if (monster.isEventRewardMonster)
        {
            KillEventMonsterInfo info = new KillEventMonsterInfo();
            info.zoneId = monster._zoneId;
            info.spawnId = monster._spawnId;
            info.monsterId = monsterId;
            _eventMonsterKillList.Add(info);
        }
        else if (!monster.hasBossPartsMonster)
        {
            KillRandomMonsterInfo info = new KillRandomMonsterInfo();
            info.zoneId = monster._zoneId;
            info.spawnId = monster._spawnId;
            info.monsterId = monsterId;
            _randomKillList.Add(info);
        }
    }

    /// <summary>
    /// Counts a kill toward the mission's objectives and checks whether the mission is cleared
    /// (also used by co-op guests, who see the host's kills).
    /// </summary>
    public void UpdateMissionObjectives_MonsterDead(MonsterActor deadMonster)
    {
        // HashSet.Add returns false for a monster already counted, so a death reported by both the
        // relay and the local game counts once.
        if (deadMonster == null || isMissionEnd || !_countedDeadMonsters.Add(deadMonster))
            return;

        AddKillList(deadMonster);

        // Kill lists keep filling during the clear delay, but objectives stop counting once the
        // mission is cleared.
        if (processMissionInfo == null || _isMissionClear)
            return;

        string monsterId = deadMonster.monsterId;
        if (string.IsNullOrEmpty(monsterId))
            monsterId = deadMonster.GetMonsterId();

        List<MissionTypeData> objectives = processMissionInfo.GetMissionTypeDataList(GetProcessQuestCategory());
        for (int i = 0; i < objectives.Count; ++i)
        {
            MissionTypeDataNormal kill = objectives[i] as MissionTypeDataNormal;
            // AddKill returns true when this id advanced that objective, and the objective text is
            // refreshed for each such objective.
            if (kill != null && kill.AddKill(monsterId))
                ShowMissionTypeMsg();
        }

        // Checked after every counted kill. The first true result records the killing monster and
        // starts the clear.
        if (CheckMissionObjectives())
        {
            clearMissionTargetMonsterId = monsterId;
            OnMissionObjectivesDone();
        }
        else if (currentZoneData != null && currentZoneData.isStageClearType && currentZoneData.isAllMonsterDead
                 && !processMissionInfo.GetIsLastZone(currentZoneData))
        {
            // For a kill-everything zone that is not the last, the gates open when its last
            // monster dies.
            currentZoneData.CreatePortal(true);

            // In co-op the host starts the timed move of the whole party to the next zone.
            if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost)
            {
                MissionClearQuestModeController mode = GetMissionController();
                if (mode != null)
                    mode.CheckZoneMoveTimeComplete();
            }
        }
    }

    private bool CheckMissionObjectives()
    {
        if (processMissionInfo == null)
            return false;

        switch (processMissionInfo.missionType)
        {
            case MissionType.SURVIVE:
                // Cleared when the time limit runs out (UpdateTimeLimit).
                return false;

            case MissionType.WAVE:
                // A wave mission clears only in its last zone, on its last wave, with every
                // monster dead. For example, with 3 waves and currentWave 2, 2 + 1 >= 3, so an
                // all-dead zone clears.
                if (!processMissionInfo.GetIsLastZone(currentZoneData))
                    return false;
                return currentWave + 1 >= currentZoneData.GetWaveCount() && currentZoneData.isAllMonsterDead;
        }

        List<MissionTypeData> objectives = processMissionInfo.GetMissionTypeDataList(GetProcessQuestCategory());
        bool hasObjective = false;
        for (int i = 0; i < objectives.Count; ++i)
        {
            // Null entries are skipped, and any other objective not yet clear keeps the mission
            // going.
            if (objectives[i] == null)
                continue;

            hasObjective = true;
            if (!objectives[i].IsClear())
                return false;
        }

        if (hasObjective)
            return true;

        // No objective listed: clearing the last zone clears the mission.
        return currentZoneData != null && processMissionInfo.GetIsLastZone(currentZoneData) && currentZoneData.isAllMonsterDead;
    }

    private void OnMissionObjectivesDone()
    {
        _isMissionClear = true;

        List<MissionTypeData> objectives = processMissionInfo.GetMissionTypeDataList(GetProcessQuestCategory());
        for (int i = 0; i < objectives.Count; ++i)
        {
            // Wave and survive objectives are filled to their target so they read as complete.
            if (objectives[i] is MissionTypeDataWave || objectives[i] is MissionTypeDataSurvive)
                objectives[i].currentCount = objectives[i].targetCount;
        }

        // Spawns stop at once. isMissionEnd stays false until the success sequence, so deaths
        // during the delay still reach the kill lists.
        if (currentZoneData != null)
            currentZoneData.StopSpawn();

        // In co-op every member reports its own clear (guests count the host's relayed kills).
        StartCoroutine(CoDelayedSuccess());
    }

    private IEnumerator CoDelayedSuccess()
    {
        // A real-time wait, so the delay lasts CLEAR_SEQUENCE_DELAY seconds whatever
        // Time.timeScale is.
        yield return new WaitForSecondsRealtime(CLEAR_SEQUENCE_DELAY);
        StartMissionSuccessSequence();
    }

    private void UpdateTimeLimit(MissionClearQuestHud hud)
    {
        if (processMissionInfo == null || _isMissionClear)
            return;

        MissionOptionData timeLimit = processMissionInfo.GetMissionOption(MISSION_OPTION.TIME_LIMIT);
        if (timeLimit == null)
            return;

        // Remaining time is clamped at 0. For example, a 120-second limit after 119.5 seconds
        // leaves 0.5, and from 120 seconds on it is 0 and the mission ends.
        float remain = Mathf.Max(0f, timeLimit.targetValue - missionElapsedTime);
        if (hud != null)
            hud.SetMissionTimeLimit(remain);

        if (remain > 0f)
            return;

        // Running out the clock wins a survive mission and loses any other mission;
        // _isMissionClear stops further checks during the clear delay.
        if (processMissionInfo.missionType == MissionType.SURVIVE)
        {
            clearMissionTargetMonsterId = _lastHitMonsterId;
            OnMissionObjectivesDone();
        }
        else
            StartMissionFailedSequence();
    }

    /// <summary>
    /// Shows the mission's objective text with the progress of its first objective.
    /// </summary>
    public void ShowMissionTypeMsg()
    {
        MissionClearQuestHud hud = MissionClearQuestHud.instance;
        if (hud == null || !hud.uiLoaded || processMissionInfo == null || string.IsNullOrEmpty(processMissionInfo.stringKeyID))
            return;

        // Only objective 0's progress is shown. Without one, the text is shown alone.
        MissionTypeData first = processMissionInfo.GetMissionTypeData(GetProcessQuestCategory(), 0);
        if (first != null)
            hud.ShowMissionTypeMsg(processMissionInfo.stringKeyID, false, first.currentCount, first.targetCount);
        else
            hud.ShowMissionTypeMsg(processMissionInfo.stringKeyID, false);
    }

    /// <summary>
    /// Remembers the monster last hit: when the mission clears without a kill (survive), its drop
    /// is the one allowed.
    /// </summary>
    public void MonsterHit(MonsterActor monster)
    {
        if (monster != null && !_isMissionClear)
            _lastHitMonsterId = monster.monsterId;
    }

    public void AddDefenseTarget(ActorController actorController)
    {
        // Each actor is added once, and the HUD is given each new one.
        if (actorController == null || _defenseTargets.Contains(actorController))
            return;

        _defenseTargets.Add(actorController);
        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.SetDefenseTargetController(actorController);
    }

    public void CompleteQuestRankType(QuestRankType rankType, bool completed = false)
    {
        // The set ignores duplicates. IsRankReached decides what each recorded type means.
        _rankEvents.Add(rankType);
    }

    public void AddBossPartsKillList(string zoneId, int spawnId, string monsterId, int partId)
    {
        // Adds one entry per reported part, with duplicates kept, and the list is sent with the
        // clear and quit reports.
        KillBossPartsInfo info = new KillBossPartsInfo();
        info.zoneId = zoneId;
        info.spawnId = spawnId;
        info.monsterId = monsterId;
        info.partId = partId;
        _bossPartsKillList.Add(info);
    }

    /// <summary>
    /// Selected hard-mode effects go on every living enemy.
    /// </summary>
    public void ApplyHardModeEffect()
    {
        BaseModeController mode = GameManager.instance.currentGameModeController;
        if (mode == null || mode.teamManager == null)
            return;

        // Enemies that are not monsters become null in the cast and are skipped by the overload.
        List<Actor> enemies = mode.teamManager.GetTeamActorList((int)TeamID.ENEMY);
        if (enemies == null)
            return;

        for (int i = 0; i < enemies.Count; ++i)
            ApplyHardModeEffect(enemies[i] as MonsterActor);
    }

    public void ApplyHardModeEffect(MonsterActor monster)
    {
        // Applies only in HARD quests. Each selected effect that has a type is applied with the
        // monster as its own source.
        if (monster == null || processQuestInfo == null || processQuestInfo.category != QuestCategory.HARD)
            return;

        for (int i = 0; i < processQuestInfo.hardModeEffectTypeList.Count; ++i)
        {
            HardModeEffectTypeData effect = processQuestInfo.hardModeEffectTypeList[i];
            if (effect.select > 0 && !string.IsNullOrEmpty(effect.type))
                monster.ApplyStatusEffect(effect.type, monster);
        }
    }

    /// <summary>
    /// The camera looks at the open gate when the player attacks with nothing left to fight.
    /// </summary>
    public void SetForceCamera()
    {
        if (currentZoneData == null || currentZoneData.openedGameArea == null)
            return;

        MissionClearQuestModeController mode = GetMissionController();
        if (mode != null)
            mode.ShowAreaDirection();
    }

    /// <summary>
    /// The last-played quest's clear: rank results, kills and items go to /quest/clear; the
    /// reply's rewards go to the player and the result window opens.
    /// </summary>
    public void StartMissionSuccessSequence()
    {
        // The first end path wins, so a second success, or a later failure, returns early.
        if (isMissionEnd)
            return;

        isMissionEnd = true;
        _isMissionClear = true;
        missionCloseTypeForVillage = MissionCloseType.SUCCESS;

        // Spawns stop and gates close before anything is reported.
        StopZone();
        HideRecoverAllPopup();

        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.ShowRestartUI(false);

        if (_missionMode == EMissionMode.UserPVP)
        {
            SendPvpResult(true);
            return;
        }

        // When offline, the clear goes straight into the quest table, and the game returns to the
        // village without a result window.
        if (!ApiClient.instance.loggedIn)
        {
            if (processQuestInfo != null)
                TableManager.instance.GetTable<QuestTable>().SetQuestProcessInfo(processQuestInfo.chapterID, processQuestInfo.questID, GetQuestClearRankList(), QuestProcess.CLEARED, true);
            MoveToVillage();
            return;
        }

        // A dark lair floor reports through its own request, with the floor's quest id from
        // _startQuestID.
        if (_missionMode == EMissionMode.DarkLair)
        {
            MetaNetworkManager.SendQuestClear_DarkLair(OnRecvQuestClear, 999, _startQuestID, GetQuestClearRankList(), questKey, GetMissionKillList(),
                _getItemList, _killList, _randomKillList, _bossPartsKillList, _eventMonsterKillList, _dieCharacterList);
            return;
        }

        if (processQuestInfo == null)
        {
            MoveToVillage();
            return;
        }

        MetaNetworkManager.SendQuestClear(OnRecvQuestClear, processQuestInfo.chapterID, processQuestInfo.questID, GetQuestClearRankList(), questKey, GetMissionKillList(),
            _getItemList, _killList, _randomKillList, _bossPartsKillList, _eventMonsterKillList, _dieCharacterList);
    }

    private void OnRecvQuestClear(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktQuestClear pkt = req as PktQuestClear;
        // On a rejected clear, the player sees an error notice and then returns to the village,
        // and no rewards or progress are applied.
        if (pkt == null || pkt.IsError() || pkt.response == null)
        {
            GLog.Debug.LogError("OnRecvQuestClear: the clear was not accepted");
            PopupManager.instance.ShowOnebuttonPopupLocalized("GameUI_Common_Notice", "GameUI_Common_Error", "GameUI_Common_Ok", MoveToVillage);
            return;
        }

        QuestResult result = pkt.response;
        PlayerData playerData = GameManager.instance.playerData;
        // The values before the update are read first so that co-op can report the gains. The
        // leader is party position 0.
        CharacterData leader = playerData.GetCharacterDataByPartyPosition(0);
        int preGold = playerData.gold;
        int preCash = playerData.cash;
        int preAccountExp = playerData.accountExp;
        int preLevel = leader != null ? leader.level : 0;
        int preExp = leader != null ? leader.exp : 0;

        playerData.UpdateAchievementData(result);

        if (GameTestProperty.bSimulationMode)
        {
            // The party sees each member's rewards on its result window.
            JsonQuestBoostRewardData boost = processQuestRecvItemData.boostRewardDropData;
            // The boost flags are true only when the start reply's boost granted character
            // experience or gold.
            SimulationManager.instance.SendRewardInfo(playerData.gold, preGold, playerData.cash, preCash, playerData.accountExp, preAccountExp,
                leader != null ? leader.level : 0, preLevel, leader != null ? leader.exp : 0, preExp,
                boost != null && boost.Player != null && boost.Player.CharacterExp > 0, boost != null && boost.Player != null && boost.Player.Gold > 0,
                result.RewardData, boost != null ? boost.ItemData : null, result.EquipmentData, boost != null ? boost.EquipmentData : null);
        }

        // Each party member's level and experience after the clear, which the result window shows against the
        // character's own (updated when the player is loaded again).
        rewardData.rewardExpList.Clear();
        for (int i = 0; result.CharacterData != null && i < result.CharacterData.Count; ++i)
        {
            JsonCharacter c = result.CharacterData[i];
            rewardData.rewardExpList.Add(new RewardData.RewardExp { _characterGUID = c.GUID, _characterPromotionLevel = c.PromotionLevel, _characterLevel = c.Level, _characterExp = c.EXP });
        }

        processQuestRecvItemData.rewardItemList = result.RewardData;
        processQuestRecvItemData.rewardEquipList = result.EquipmentData;
        processQuestRecvItemData.rewardAvatarList = result.AvatarData;
        // True when neither items nor equipment came back, so avatars alone still count as no
        // reward.
        processQuestRecvItemData.IsNullRewardList = (result.RewardData == null || result.RewardData.Count == 0)
            && (result.EquipmentData == null || result.EquipmentData.Count == 0);

        // A dark lair clear moves the floor forward and saves the party's HP and SP before the
        // floor save request.
        if (_missionMode == EMissionMode.DarkLair)
        {
            processDarkLairInfo.ClearCurrentFloor();
            SaveDarkLairPartyState();
            MetaNetworkManager.SendDarkLairSaveFloor(processDarkLairInfo.m_OpenDarkLairID, processDarkLairInfo.m_LastFloorIndex, OnRecvDarkLairSaveFloor);
        }
        else if (processQuestInfo != null)
        {
            TableManager.instance.GetTable<QuestTable>().SetQuestProcessInfo(processQuestInfo.chapterID, processQuestInfo.questID, GetQuestClearRankList(), QuestProcess.CLEARED, true);
            // The clear opens the quests that wait for it and counts the chapter's stars.
            TableManager.instance.GetTable<QuestTable>().UpdateQuestProcess(true);
        }

        StartCoroutine(CoShowResult());
    }

    private IEnumerator CoShowResult()
    {
        MissionClearQuestHud hud = MissionClearQuestHud.instance;
        if (hud != null)
        {
            // The clear banner shows for 1.5 real seconds with the game UI hidden.
            hud.ShowGameUI(false);
            hud.screenMissionClearUi.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(1.5f);
            hud.screenMissionClearUi.gameObject.SetActive(false);
        }

        // The checks run in order: co-op, then promotion, then no quest (dark lair), then a normal
        // quest. For example, a co-op promotion quest opens the nest window.
        if (GameTestProperty.bSimulationMode)
        {
            WindowResultNest nestWindow = RotationManager.Instance.isLandscape
                ? WindowManager.instance.PushWindow<WindowResultNest>()
                : WindowManager.instance.PushWindow<WindowResultNestPotrait>();
            if (nestWindow != null)
                nestWindow.SetResultInfo();
            yield break;
        }

        if (IsPromotionQuest())
        {
            WindowResultPromote promote = WindowManager.instance.PushWindow<WindowResultPromote>();
            if (promote != null)
                promote.SetResultInfo();
            yield break;
        }

        if (processQuestInfo == null)
        {
            // A dark lair floor has no quest of its own: back to the lair.
            MoveToVillage();
            yield break;
        }

        WindowResult window = RotationManager.Instance.isLandscape
            ? (WindowResult)WindowManager.instance.PushWindow<WindowResultMission>()
            : WindowManager.instance.PushWindow<WindowResultMissionPotrait>();
        if (window != null)
            window.SetResultInfo();
    }

    private void OnRecvDarkLairSaveFloor(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

    // Kill objectives with the number killed, for /quest/clear.
    private List<MissionTypeDataNormal> GetMissionKillList()
    {
        List<MissionTypeDataNormal> result = new List<MissionTypeDataNormal>();
        if (processMissionInfo == null)
            return result;

        List<MissionTypeData> objectives = processMissionInfo.GetMissionTypeDataList(GetProcessQuestCategory());
        for (int i = 0; i < objectives.Count; ++i)
        {
            MissionTypeDataNormal kill = objectives[i] as MissionTypeDataNormal;
            if (kill == null)
                continue;

            // Each entry is a new object carrying the kill count in targetCount, so the table's
            // objectives stay as they are. For example, an objective of 10 with 7 kills is sent
            // with 7.
            MissionTypeDataNormal entry = new MissionTypeDataNormal();
            entry.targetId = kill.targetId;
            entry.targetCount = kill.currentCount;
            result.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// One value per clear rank of the quest: 1 when reached now or before.
    /// </summary>
    private List<int> GetQuestClearRankList()
    {
        List<int> result = new List<int>();
        if (processQuestInfo == null)
            return result;

        for (int i = 0; i < processQuestInfo.questClearRankList.Count; ++i)
        {
            QuestClearRankData rank = processQuestInfo.questClearRankList[i];
            // A rank cleared on an earlier run stays reached, so the report does not lose it.
            bool reached = rank.clear > 0 || IsRankReached(rank.type);

            // In HARD quests, a selected effect marks the rank at the same index as reached. For
            // example, effects selected as 0, 1, 0 mark rank 1 reached whatever the play.
            if (processQuestInfo.category == QuestCategory.HARD && i < processQuestInfo.hardModeEffectTypeList.Count
                && processQuestInfo.hardModeEffectTypeList[i].select > 0)
            {
                reached = true;
            }

            result.Add(reached ? 1 : 0);
        }

        return result;
    }

    private bool IsRankReached(QuestRankType rankType)
    {
        // Nothing counts as reached before the clear, so failed and quit runs report only earlier
        // clears and selected hard-mode effects.
        if (!_isMissionClear)
            return false;

        switch (rankType)
        {
            case QuestRankType.StageClear:
                return true;
            case QuestRankType.DoNotDie:
                // Recorded when a party member died.
                return !_rankEvents.Contains(QuestRankType.DoNotDie);
            case QuestRankType.AllSurvive:
                return _dieCharacterList.Count == 0;
            // Combo ranks compare the best combo from the battle record. For example, a best combo
            // of 12 reaches Combo5 and Combo10 but not Combo15.
            case QuestRankType.Combo5:
                return GetMaxCombo() >= 5;
            case QuestRankType.Combo10:
                return GetMaxCombo() >= 10;
            case QuestRankType.Combo15:
                return GetMaxCombo() >= 15;
            case QuestRankType.Combo30:
                return GetMaxCombo() >= 30;
            // Party-size ranks mean at most that many members. A party of two reaches ClearPerson2
            // and ClearPerson3 but not ClearPerson1.
            case QuestRankType.ClearPerson1:
                return GetPartyCount() <= 1;
            case QuestRankType.ClearPerson2:
                return GetPartyCount() <= 2;
            case QuestRankType.ClearPerson3:
                return GetPartyCount() <= 3;
            // A class rank needs a member whose main class equals the given class value.
            case QuestRankType.NeedWarrior:
                return IsClassInParty(CharacterClassType.WARRIOR_ALL);
            case QuestRankType.NeedArcher:
                return IsClassInParty(CharacterClassType.ARCHER_ALL);
            case QuestRankType.NeedCleric:
                return IsClassInParty(CharacterClassType.CLERIC_ALL);
            case QuestRankType.NeedSorceress:
                return IsClassInParty(CharacterClassType.SORCERESS_ALL);
            case QuestRankType.NeedAcademic:
                return IsClassInParty(CharacterClassType.ACADEMIC_ALL);
            default:
                // Time attacks, parts destruction, hidden cards: recorded when they happen.
                return _rankEvents.Contains(rankType);
        }
    }

    private int GetMaxCombo()
    {
        MissionClearQuestModeController mode = GetMissionController();
        return mode != null ? mode.actionAnalysisManager.GetBattleRecordCount(ActionAnalysisManager.eBattleRecordType.Combo) : 0;
    }

    private int GetPartyCount()
    {
        // An empty party list counts as one, the player alone.
        return selectedCharacterGuidList.Count > 0 ? selectedCharacterGuidList.Count : 1;
    }

    private bool IsClassInParty(CharacterClassType classType)
    {
        for (int i = 0; i < selectedCharacterGuidList.Count; ++i)
        {
            CharacterData data = GameManager.instance.playerData.GetCharacterData(selectedCharacterGuidList[i]);
            if (data != null && data.mainClassType == classType)
                return true;
        }

        return false;
    }
    #endregion

    #region Failure, abort, PVP
    /// <summary>
    /// The mission is lost: the failure banner shows, the run is reported as quit, and the player
    /// is offered the way back to the village.
    /// </summary>
    public void StartMissionFailedSequence()
    {
        // Does nothing after a clear, even while the success delay is still pending.
        if (isMissionEnd || _isMissionClear)
            return;

        isMissionEnd = true;
        _isMissionFailed = true;
        missionCloseTypeForVillage = MissionCloseType.FAILED;

        StopZone();
        HideRecoverAllPopup();

        MissionClearQuestHud hud = MissionClearQuestHud.instance;
        if (hud != null)
        {
            hud.ShowRestartUI(false);
            hud.ShowMissionFailed();
        }

        if (_missionMode == EMissionMode.UserPVP)
        {
            SendPvpResult(false);
            return;
        }

        // Online quests and dark lair floors report a quit first and show the failure rewards when
        // it comes back. Offline, the failure reward screen shows at once, or the game goes to the
        // village with no HUD.
        if (ApiClient.instance.loggedIn && (processQuestInfo != null || _missionMode == EMissionMode.DarkLair))
        {
            SendQuit(OnRecvQuestFailed);
        }
        else if (hud != null)
        {
            hud.ShowRewardMissionFailed(true);
        }
        else
        {
            MoveToVillage();
        }
    }

    private void OnRecvQuestFailed(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        // Applies the quit reply's account data only when the reply is a clear-type packet without
        // error.
        ApplyQuitReply(req);

        // The floor's party state is saved on failure too, so HP and SP carry over.
        if (_missionMode == EMissionMode.DarkLair)
            SaveDarkLairPartyState();

        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.ShowRewardMissionFailed(true);
        else
            MoveToVillage();
    }

    // The quit's reply (a QuestResult, as a clear's) carries the account totals after it, the energy among them.
    private void ApplyQuitReply(object req)
    {
        // Nothing is applied when the reply is another type or an error.
        PktQuestClear pkt = req as PktQuestClear;
        if (pkt != null && !pkt.IsError())
            GameManager.instance.playerData.UpdateAchievementData(pkt.response);
    }

    private void SendQuit(ApiClient.OnRecvHandler onReceive)
    {
        // A dark lair floor's quit goes through the same dark lair clear request as its success,
        // with the lists gathered so far.
        if (_missionMode == EMissionMode.DarkLair)
        {
            MetaNetworkManager.SendQuestClear_DarkLair(onReceive, 999, _startQuestID, GetQuestClearRankList(), questKey, GetMissionKillList(),
                _getItemList, _killList, _randomKillList, _bossPartsKillList, _eventMonsterKillList, _dieCharacterList);
            return;
        }

        // Needs processQuestInfo, and every caller checks it or the DarkLair mode before calling.
        MetaNetworkManager.SendQuestQuit(onReceive, processQuestInfo.chapterID, processQuestInfo.questID, GetQuestClearRankList(), questKey, GetMissionKillList(),
            _getItemList, _killList, _randomKillList, _bossPartsKillList, _eventMonsterKillList, _dieCharacterList);
    }

    /// <summary>
    /// The player leaves the mission: the run is reported as quit, then back to the village.
    /// </summary>
    public void OnAbortMission()
    {
        // In co-op, aborting only leaves the wait room, and no quit is sent from here.
        if (GameTestProperty.bSimulationMode)
        {
            SimulationManager.instance.LeaveWaitRoom();
            return;
        }

        // If the run has already ended, the game is offline, or there is nothing to report, the
        // game goes straight to the village.
        if (isMissionEnd || !ApiClient.instance.loggedIn || (processQuestInfo == null && _missionMode != EMissionMode.DarkLair))
        {
            MoveToVillage();
            return;
        }

        isMissionEnd = true;
        // Giving up after the party fell counts as a failure.
        MissionClearQuestModeController mode = GetMissionController();
        missionCloseTypeForVillage = (mode != null && mode.IsPlayerDead()) ? MissionCloseType.FAILED : MissionCloseType.ABORT;
        StopZone();
        SendQuit(OnRecvAbort);
    }

    private void OnRecvAbort(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        ApplyQuitReply(req);
        MoveToVillage();
    }

    public IEnumerator OnDeleyAbortMission()
    {
        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.ShowMissionFailed();

        // This coroutine waits in real time, so the failure banner stays for 3 seconds whatever
        // the time scale, and then the abort path runs.
        yield return new WaitForSecondsRealtime(3.0f);
        OnAbortMission();
    }

    /// <summary>
    /// The player forced the game out (long press of the exit button).
    /// </summary>
    public void OnForcedGameOut()
    {
        HideRecoverAllPopup();
        OnAbortMission();
    }

    /// <summary>
    /// PVP starts with a 3-2-1 count; then both sides fight.
    /// </summary>
    public void StartPVPCount()
    {
        StartCoroutine(CoPVPCount());
    }

    private IEnumerator CoPVPCount()
    {
        MissionClearQuestHud hud = MissionClearQuestHud.instance;
        // Shows each number for one real second, down to and including 0, before the battle
        // starts.
        for (int count = PVP_COUNT_FROM; count >= 0; --count)
        {
            if (hud != null)
                hud.ShowPVPCount(count);
            yield return new WaitForSecondsRealtime(1f);
        }

        if (hud != null)
            hud.HidePVPCount();

        MissionClearQuestModeController mode = GetMissionController();
        if (mode != null)
            mode.StartBattle_UserPVP();
    }

    private void SendPvpResult(bool isWin)
    {
        WindowResultColosseum.isWin = isWin;
        // Play time is truncated to whole seconds; for example, 93.8 becomes 93.
        int playTime = (int)missionElapsedTime;

        // A colosseum match reports against the chosen opponent with the match key, and any other
        // PVP start is reported as a tier test.
        if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match && ColosseumManager.Instance.selectTargetPlayerData != null)
        {
            MetaNetworkManager.SendPvpEnd(OnRecvPvpEnd, ColosseumManager.Instance.selectTargetPlayerData.PlayerData.userId, ColosseumManager.Instance.pvpKey, isWin, playTime);
        }
        else
        {
            MetaNetworkManager.SendPvpTierTestClear(OnRecvPvpEnd, isWin);
        }
    }

    private void OnRecvPvpEnd(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The result window opens even on an error reply, with empty colosseum data and no
        // rewards.
        rewardData = new RewardData();
        RewardData.RewardColosseum colosseum = new RewardData.RewardColosseum();
        colosseum.RewardRawData = new List<PvpRewardRawData>();
        processQuestRecvItemData.IsNullRewardList = true;

        PktPvpEnd pvpEnd = req as PktPvpEnd;
        if (pvpEnd != null && !pvpEnd.IsError() && pvpEnd.response != null)
        {
            GameManager.instance.playerData.UpdateAchievementData(pvpEnd.response);
            colosseum.Ranking = pvpEnd.response.Ranking;
            colosseum.Score = pvpEnd.response.Score;
            colosseum.Grade = pvpEnd.response.Grade;
            if (pvpEnd.response.RewardRawData != null)
                colosseum.RewardRawData = pvpEnd.response.RewardRawData;

            processQuestRecvItemData.rewardEquipList = pvpEnd.response.EquipmentData;
            // Equipment is the only PVP reward checked for the no-reward flag.
            processQuestRecvItemData.IsNullRewardList = pvpEnd.response.EquipmentData == null || pvpEnd.response.EquipmentData.Count == 0;
        }

        rewardData.rewardColosseum = colosseum;

        WindowResultColosseum window = RotationManager.Instance.isLandscape
            ? WindowManager.instance.PushWindow<WindowResultColosseum>()
            : WindowManager.instance.PushWindow<WindowResultColosseumPotrait>();
        if (window != null)
            window.SetResultInfo();
    }
    #endregion

    #region Party deaths and revivals
    /// <summary>
    /// A party member (or, in PVP, anyone) died.
    /// </summary>
    public void PlayerDead(PlayerActor deadPlayer, Actor attacker = null)
    {
        if (deadPlayer == null || isMissionEnd)
            return;

        if (deadPlayer.teamId == (int)TeamID.ALLY)
        {
            // Each allied GUID is recorded once, for the AllSurvive rank and the reports.
            CharacterKeyType guid = deadPlayer.GetGUID();
            if (!_dieCharacterList.Contains(guid))
                _dieCharacterList.Add(guid);
        }

        // Outside PVP, a death decides nothing here.
        if (_missionMode != EMissionMode.UserPVP)
            return;

        // The enemy team is checked first, so if both sides fall together the match counts as a
        // win.
        if (IsTeamAllDead((int)TeamID.ENEMY))
        {
            _isMissionClear = true;
            StartMissionSuccessSequence();
        }
        else if (IsTeamAllDead((int)TeamID.ALLY))
        {
            StartMissionFailedSequence();
        }
    }

    private bool IsTeamAllDead(int team)
    {
        BaseModeController mode = GameManager.instance.currentGameModeController;
        if (mode == null || mode.teamManager == null)
            return false;

        List<Actor> actors = mode.teamManager.GetTeamActorList(team);
        // An empty or missing team is not counted as all dead.
        if (actors == null || actors.Count == 0)
            return false;

        for (int i = 0; i < actors.Count; ++i)
        {
            // Only player actors count, and any other actor on the team is ignored.
            if (actors[i] is PlayerActor && !actors[i].dead)
                return false;
        }

        return true;
    }

    /// <summary>
    /// A revived character is no longer counted as dead.
    /// </summary>
    public void RemoveDieCharacter(CharacterKeyType guid)
    {
        _dieCharacterList.Remove(guid);
    }

    public bool CanPlayerRevive()
    {
        // True for -1 (no limit) and for any positive count, and false only at 0.
        return missionRevivalCountLeft != 0;
    }

    public void ConsumeRevivalCount()
    {
        if (missionRevivalCountLeft > 0)
        {
            missionRevivalCountLeft--;
            if (MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.SetMissionRevival(missionRevivalCountLeft);
        }
    }

    public void AddAllRevialCount(int count)
    {
        _allRevivalCount += count;
    }

    public void AddMemberRevialCount(int count)
    {
        _memberRevivalCount += count;
    }

    public void SetNestRevivalCount(int count)
    {
        nestRevivalCount = count;
    }

    public bool IsActiveAnyRecoverPopup()
    {
        return IsPopupActive<Popup_MergedRecover>() || IsPopupActive<Popup_CharacterRecover>()
            || IsPopupActive<Popup_CharacterAllRecover>() || IsPopupActive<Popup_CharacterAllRecover_Nest>();
    }

    /// <summary>
    /// Closes the single-character revive popup.
    /// </summary>
    public void HideRecoverPopup()
    {
        if (IsPopupActive<Popup_CharacterRecover>())
            PopupManager.instance.Dequeue();
    }

    /// <summary>
    /// Closes the whole-party revive popups.
    /// </summary>
    public void HideRecoverAllPopup()
    {
        if (PopupManager.instance == null)
            return;

        // The merged popup is closed directly, whether or not it is at the front of the queue.
        Popup_MergedRecover merged = PopupManager.instance.GetPopupInQueue<Popup_MergedRecover>();
        if (merged != null && merged.gameObject.activeInHierarchy)
            merged.ForceClose();

        // Only the front popup can be dequeued, so at most one of the party popups closes here
        // before the single one is checked.
        if (IsPopupActive<Popup_CharacterAllRecover>() || IsPopupActive<Popup_CharacterAllRecover_Nest>())
            PopupManager.instance.Dequeue();

        HideRecoverPopup();
    }

    // Only the front popup of the queue is open.
    private bool IsPopupActive<T>() where T : BasePopup
    {
        if (PopupManager.instance == null)
            return false;

        T popup = PopupManager.instance.GetPopupInQueue<T>();
        return popup != null && popup.gameObject.activeInHierarchy;
    }
    #endregion

    #region QA
    /// <summary>
    /// QA cheat: the quest is cleared at once.
    /// </summary>
    public void Cheat4QAClearQuest()
    {
        // Monsters are killed first, and _isMissionClear is set so that IsRankReached treats the
        // run as cleared.
        if (currentZoneData != null)
            currentZoneData.KillAllActiveMonster();

        if (!isMissionEnd)
        {
            _isMissionClear = true;
            StartMissionSuccessSequence();
        }
    }
    #endregion
}
