/*
 * Loads quest, chapter and mission definitions from tab-separated text assets and keeps the
 * player's per-quest progress on top of them. LoadTable or LoadTableAsync reads each chapter file
 * before its quest file, because every quest parser attaches its rows to chapters already stored
 * in the per-category dictionaries. Each parsed quest also goes into one flat list that the
 * lookup, unlock and save methods scan. The chapter dictionaries and the flat list hold the same
 * QuestInfo objects, so a process change made through either one shows in both. UpdateQuestProcess
 * recomputes ABLE and CLEARED states and star totals, and pending chapter open and clear effects
 * are kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Xml;

/// <summary>
/// Overrides LoadTable and LoadTableAsync from Table. All other state lives in the dictionaries and
/// lists below and is only filled by the parse methods, which add to what is already there.
/// </summary>
public class QuestTable : Table
{
    /// <summary>
    /// Resource paths given without an extension, the form that both Resources.Load and the bundle
    /// loader receive here. All three chapter files go through ParseChapterTable, which sorts each
    /// row into a dictionary by its category cell rather than by which file it came from.
    /// </summary>
    private const string CHAPTER_TABLE_FILE_NAME = "Xmls/Tables/ChapterTable";
    private const string PROMOTE_CHAPTER_TABLE_FILE_NAME = "Xmls/Tables/PromotionChapterTable";
    private const string NEST_CHAPTER_TABLE_FILE_NAME = "Xmls/Tables/NestInfoTable";

    /// <summary>
    /// Each quest file has its own parser and its own column layout. Only the main quest file is
    /// read through QuestInfoDataManifest indices; the other two use fixed column order.
    /// </summary>
    private const string QUEST_TABLE_FILE_NAME = "Xmls/Tables/QuestTable";
    private const string PROMOTE_QUEST_TABLE_FILE_NAME = "Xmls/Tables/PromotionQuestTable";
    private const string NEST_QUEST_TABLE_FILE_NAME = "Xmls/Tables/NestQuestTable";

    /// <summary>
    /// The spawn-group file must be loaded after MissionData, because its parser walks the already
    /// loaded mission list in order.
    /// </summary>
    private const string MISSION_SPAWN_GROUP_TABLE_fILE_NAME = "Xmls/Tables/MissionData_SpawnGroup";
    private const string MISSION_DATA_TABLE_FILE_NAME = "Xmls/Tables/MissionData";

    /// <summary>
    /// One chapter row plus the quests attached to it while loading. questList keeps file order, so
    /// index 0 is the first quest read for that chapter, and UpdateChapterProcess opens the chapter
    /// when that first quest leaves LOCKED.
    /// </summary>
    public class ChapterData
    {
        public QuestCategory           category;
        public int                     chapterID;
        public string                  chapterNameID;
        public string                  chapterDescID;
        public string                  chapterImageSprite;
        
        public bool                    needchapteropen;

        /// <summary>
        /// Starts at the QuestProcess default and is only raised to ABLE or CLEARED by
        /// UpdateChapterProcess and UpdateHardChapterProcess; no code here lowers it again.
        /// </summary>
        public QuestProcess            chapterProcess;
        public List<QuestInfo>         questList = new List<QuestInfo>();

        /// <summary>
        /// Linear scan in file order that returns the first quest with this area, so when two
        /// quests share an area only the earlier one is found. Returns null when none match.
        /// </summary>
        public QuestInfo GetQuestInfoFromAreaID(int areaId)
        {
            for (int i = 0; i < this.questList.Count; i++)
            {
                if (this.questList[i].areaID == areaId)
                    return this.questList[i];
            }

            return null;
        }

        public QuestInfo GetQuestInfoFromQuestID(int questId)
        {
            for (int i = 0; i < this.questList.Count; i++)
            {
                if (this.questList[i].questID == questId)
                    return this.questList[i];
            }

            return null;
        }

        /// <summary>
        /// Returns 0 rather than null when the quest is not in this chapter, so a caller cannot
        /// tell a miss from a quest stored with area 0.
        /// </summary>
        public int GetAreaIDFromQuestID(int questID)
        {
            for(int i =0; i < this.questList.Count; i++)
            {
                if (this.questList[i].questID == questID)
                    return this.questList[i].areaID;
            }
            return 0;
        }

        /// <summary>
        /// Returns the first CHAPTERNEST quest in file order, or null when the chapter has none.
        /// </summary>
        public QuestInfo GetChapterNestQuestInfo()
        {
            for (int i = 0; i < this.questList.Count; i++)
            {
                if (this.questList[i].questType == QuestType.CHAPTERNEST)
                    return this.questList[i];
            }

            return null;
        }
        public bool IsHaveQuestInfo(QuestType checkQuestType)
        {
            for (int i = 0; i < this.questList.Count; i++)
            {
                if (this.questList[i].questType == checkQuestType)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Main
    /// </summary>
    private Dictionary<int, ChapterData> _mainChapterList = new Dictionary<int, ChapterData>();
    /// <summary>
    /// Keyed by chapterID as read from the chapter files. This getter and the ones for the other
    /// six categories return the live dictionary, so a caller that adds or removes entries changes
    /// this table's state directly.
    /// </summary>
    public Dictionary<int, ChapterData> mainChapterList { get { return this._mainChapterList; } }

    /// <summary>
    /// Sub
    /// </summary>
    private Dictionary<int, ChapterData> _subChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> subChapterList { get { return this._subChapterList; } }

    /// <summary>
    /// Week
    /// </summary>
    private Dictionary<int, ChapterData> _weekChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> weekChapterList { get { return this._weekChapterList; } }

    /// <summary>
    /// Nest
    /// </summary>
    private Dictionary<int, ChapterData> _nestChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> nestChapterList { get { return this._nestChapterList; } }

    /// <summary>
    /// Event
    /// </summary>
    private Dictionary<int, ChapterData> _eventChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> eventChapterList { get { return this._eventChapterList; } }

    /// <summary>
    /// Promote
    /// </summary>
    private Dictionary<int, ChapterData> _promoteChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> promoteChapterList { get { return this._promoteChapterList; } }

    /// <summary>
    /// Hard
    /// </summary>
    private Dictionary<int, ChapterData> _hardChapterList = new Dictionary<int, ChapterData>();
    public Dictionary<int, ChapterData> hardChapterList { get { return this._hardChapterList; } }

    /******************************************************/

    private List<QuestInfo>         _questInfoList      = new List<QuestInfo>();
    /// <summary>
    /// Kept in MissionData file order, which ParseMissionSpawnGroupTable relies on to pair each
    /// spawn-group block with its mission.
    /// </summary>
    private List<MissionInfo>       _missionInfoList    = new List<MissionInfo>();
    /// <summary>
    /// Subsets of _questInfoList filled by ParseQuestTable according to openType, so the
    /// item-pickup unlock checks only scan candidate quests.
    /// </summary>
    private List<QuestInfo>         _EtcItemGetList     = new List<QuestInfo>();
    private List<QuestInfo>         _EquipItemGetList   = new List<QuestInfo>();
    /// <summary>
    /// Every row of the promotion quest file; the same objects are also in _questInfoList and in
    /// their promotion chapter.
    /// </summary>
    private List<PromoteQuestInfo>  _PromoteList        = new List<PromoteQuestInfo>();

    public List<QuestInfo> questInfoList { get { return this._questInfoList; } }
    public List<MissionInfo> missionInfoList { get { return this._missionInfoList; } }

    // 메인 퀘스트 활성화 여부 - 알림 표시 용도
    public bool enabledMainChapter { get; set; }

    // 서브 퀘스트 활성화 여부 - 알림 표시 용도
    public bool enabledSubChapter { get; set; }

    // 이벤트 퀘스트 활성화 여부 - 알림 표시 용도
    public bool enabledEventChapter { get; set; }

    /// <summary>
    /// Every row of the nest quest file, added whether or not its chapter was found.
    /// </summary>
    private List<NestQuestInfo> _nestQuestList = new List<NestQuestInfo>();

    public List<PromoteQuestInfo> promoteQuestList{ get { return this._PromoteList; } }

    /// <summary>
    /// Returns the first promotion quest with this questID through List.Find, or null when the list
    /// is empty or holds no match.
    /// </summary>
    public PromoteQuestInfo GetPromoteQuest(int questId)
    {
        for (int i = 0; i < _PromoteList.Count; i++)
        {
            PromoteQuestInfo promoteQuestInfo = _PromoteList.Find(x => x.questID == questId);

            if (promoteQuestInfo != null)
            {
                return promoteQuestInfo;
            }
        }

        return null;
    }

    // Nest Quest
    public List<NestQuestInfo> nestQuestList {
        get { return _nestQuestList; }
    }

    /// <summary>
    /// 챕터 데이터 가져오기
    /// </summary>
    public ChapterData GetMainChapterData(int chapterId)
    {
        // Returns null rather than throwing for an unknown chapterId; the other per-category
        // chapter getters follow the same rule.
        if (this._mainChapterList.ContainsKey(chapterId))
            return this._mainChapterList[chapterId];
        return null;
    }

    public ChapterData GetSubChapterData(int chapterId)
    {
        if (this._subChapterList.ContainsKey(chapterId))
            return this._subChapterList[chapterId];
        return null;
    }

    public ChapterData GetweekChapterData(int chapterId)
    {
        if (this._weekChapterList.ContainsKey(chapterId))
            return this._weekChapterList[chapterId];
        return null;
    }

    public ChapterData GetNestChapterData(int chapterId)
    {
        // In CHAPTER_NEST simulation mode the lookup goes to QuestManager and _nestChapterList is
        // bypassed. ParseQuestTable and ParseNestQuestTable attach nest quests through this
        // method, so the mode at load time decides which chapter object receives them.
        if(SimulationManager.instance.nestType == NEST_TYPE.CHAPTER_NEST)
        {
            return QuestManager.instance.GetCurrentChapterDataFromChapterID(chapterId);
        }

        if (this._nestChapterList.ContainsKey(chapterId))
            return this._nestChapterList[chapterId];
        return null;
    }

    // 퀘스트 진행 상황 가져오기
    public QuestProcess GetMainQuestProcess(int questId)
    {
        // Searches every main chapter's quest list. An unknown questID reports LOCKED, the same
        // result as a known quest that is still locked.
        foreach (ChapterData chapterData in this._mainChapterList.Values)
        {
            QuestInfo questInfo = chapterData.questList.Find(x => x.questID == questId);
            if (questInfo != null)
                return questInfo.questProcess;
        }
        return QuestProcess.LOCKED;
    }

    public QuestProcess GetHardQuestProcess(int questId)
    {
        // Same lookup over the hard chapters, again reporting LOCKED for an unknown questID.
        foreach (ChapterData chapterData in this._hardChapterList.Values)
        {
            QuestInfo questInfo = chapterData.questList.Find(x => x.questID == questId);
            if (questInfo != null)
                return questInfo.questProcess;
        }
        return QuestProcess.LOCKED;
    }

    public QuestProcess GetNestQuestProcess(int questId)
    {
        // Same lookup over the nest chapter dictionary; it does not consult the CHAPTER_NEST
        // redirect used by GetNestChapterData.
        foreach (ChapterData chapterData in this._nestChapterList.Values)
        {
            QuestInfo questInfo = chapterData.questList.Find(x => x.questID == questId);
            if (questInfo != null)
                return questInfo.questProcess;
        }
        return QuestProcess.LOCKED;
    }

    public QuestInfo GetNestQuest(int questId)
    {
        // Searches the nest chapters' quest lists rather than _nestQuestList, so it also finds
        // NEST and WORLD rows that came from the main quest file.
        foreach (ChapterData chapterData in this._nestChapterList.Values)
        {
            QuestInfo questInfo = chapterData.questList.Find(x => x.questID == questId);
            if (questInfo != null)
                return questInfo;
        }
        return null;
    }

    public NestQuestInfo GetNestQuestInfo(int questID)
    {
        // Searches only rows from the nest quest file and returns them as the NestQuestInfo
        // subtype, or null.
        for (int i = 0; i < this.nestQuestList.Count; i++)
        {
            if (this.nestQuestList[i].questID == questID)
            {
                return this.nestQuestList[i];
            }
        }
        
        return null;
    }
    #region Promote

    public ChapterData GetEventChapterData(int chapterId)
    {
        if (this._eventChapterList.ContainsKey(chapterId))
            return this._eventChapterList[chapterId];
        return null;
    }

    public ChapterData GetPromoteChapterData(int chapterId)
    {
        if (this._promoteChapterList.ContainsKey(chapterId))
            return this._promoteChapterList[chapterId];
        return null;
    }

    public ChapterData GetHardChapterData(int chapterId)
    {
        if (this._hardChapterList.ContainsKey(chapterId))
            return this._hardChapterList[chapterId];
        return null;
    }

    /// <summary>
    /// 퀘스트 정보 가져오기
    /// </summary>
    public QuestInfo GetQuestInfo(int questId)
    {
        // Linear search over every quest from all three quest files. If one questID occurs in more
        // than one file, the row loaded first wins, and the load order is main quest file, then
        // promotion, then nest.
        for (int i = 0; i < this._questInfoList.Count; i++)
        {
            if (this._questInfoList[i].questID == questId)
                return this._questInfoList[i];
        }

        return null;
    }

    public bool GetIsAbleQuest(int questId)
    {
        // False both for an unknown questID and for any state other than ABLE.
        QuestInfo questInfo = this.GetQuestInfo(questId);
        if (questInfo != null && questInfo.questProcess == QuestProcess.ABLE)
            return true;

        return false;
    }

    public bool GetPromoteChapterIsProcessable(int promoteChapterId)
    {
        // Walks the promotion chapter's quests in order and returns true at the first one the
        // player can act on. Locked quests are skipped. An ABLE quest counts when the player data
        // yields a character for it. Otherwise any owned character whose class number equals
        // enterClassType and whose promotionLevel is below promotionLevelUp also counts. Example:
        // enterClassType 2, promotionLevelUp 3 and an owned class-2 character at promotion level 1
        // give true even when the quest is already CLEARED. An unknown chapter gives false.
        ChapterData chapterData = this.GetPromoteChapterData(promoteChapterId);

        if (chapterData != null)
        {
            for (int i = 0; i < chapterData.questList.Count; i++)
            {
                PromoteQuestInfo pPromoteQuestInfo = chapterData.questList[i] as PromoteQuestInfo;
                CharacterData characterData = GameManager.instance.playerData.GetCharacterDataByPromotionQuest(pPromoteQuestInfo, false);

                if (chapterData.questList[i].questProcess == QuestProcess.LOCKED)
                    continue;

                if (chapterData.questList[i].questProcess == QuestProcess.ABLE && characterData != null)
                    return true;

                // This class match does not look at the quest's process, so any quest that is not
                // LOCKED can make the chapter processable through it.
                characterData = GameManager.instance.playerData.characterDataList.Find(x => (int)x.classType == pPromoteQuestInfo.enterClassType);

                if (characterData != null)
                {
                    if (characterData.promotionLevel < pPromoteQuestInfo.promotionLevelUp)
                        return true;
                }
            }
        }

        return false;
    }

    public bool GetIsPromoteProcessable()
    {
        // True as soon as any promotion chapter reports a processable quest; false for an empty
        // promotion dictionary.
        foreach (ChapterData chapterList in _promoteChapterList.Values)
        {
            if (GetPromoteChapterIsProcessable(chapterList.chapterID))
            {
                return true;
            }
        }

        return false;
    }

    #endregion // #region Promote

    /// <summary>
    /// 미션 정보 가져오기
    /// </summary>
    public MissionInfo GetMissionInfo(int missionId)
    {
        // Linear search by missionId over missions in file order; null for an unknown ID.
        for (int i = 0; i < this._missionInfoList.Count; i++)
        {
            if (this._missionInfoList[i].missionId == missionId)
                return this._missionInfoList[i];
        }

        return null;
    }

    public void SetQuestProcessInfo(int chapterIs, int questId, List<QuestClearRankData> questClearRankList, QuestProcess process,bool forceUpdateUi = false)
    {
        // Reduces each QuestClearRankData to its clear value and forwards to the int-list
        // overload. A null list becomes an empty list, so the copy loop there runs zero times
        // instead of being skipped.
        List<int> questClearRanks = new List<int>();
        if(questClearRankList != null)
        {
            for (int i = 0; i < questClearRankList.Count; i++)
            {
                questClearRanks.Add(questClearRankList[i].clear);
            }
        }

        SetQuestProcessInfo(chapterIs, questId, questClearRanks, process, forceUpdateUi);
    }

    public void SetQuestProcessInfo(int chapterIs, int questId, List<int> questClearRankList, QuestProcess process, bool forceUpdateUi = false)
    {
        // Sets one quest's process and copies clear values into its rank entries by position. The
        // chapter used for the clear check below comes from questInfo.chapterID. An unknown
        // questID logs a warning and changes nothing.
        QuestInfo questInfo = this.GetQuestInfo(questId);

        if (questInfo == null)
        {
            GLog.Debug.LogWarning("[SetQuestProcessInfo] Quest in Null [" + questId + "]");
            return;
        }

        // True whenever the new process differs from the stored one in either direction; ABLE to
        // CLEARED and CLEARED to ABLE both count. This change, not the new value itself, gates the
        // chapter-clear save further down.
        bool isMainQuestCleared = (questInfo.questProcess == process) ? false : true;

        questInfo.questProcess = process;

        // Values are written by index into lists built at parse time, so the incoming list may not
        // be longer than questClearRankList: ClearRank_COUNT entries for main-file quests and
        // three for promotion and nest quests. Categories other than MAIN and HARD keep their old
        // clear values.
        if (questClearRankList != null)
        {

    switch (questInfo.category)
    {
        case QuestCategory.MAIN:
            {
                for (int i = 0; i < questClearRankList.Count; i++)
                {
                    questInfo.questClearRankList[i].clear = questClearRankList[i];
                }
            }
            break;

        case QuestCategory.HARD:
            {
                for (int i = 0; i < questClearRankList.Count; i++)
                {
                    questInfo.questClearRankList[i].clear = questClearRankList[i];
                    // Hard quests mirror each clear value into the matching hardModeEffectTypeList
                    // entry. For main-file quests that list was built in the same loop as the rank
                    // list, so the two have equal length.
                    questInfo.hardModeEffectTypeList[i].clear = questClearRankList[i];                    
                }
            }
            break;
    }
        }

        // Only with forceUpdateUi and a changed process does the call check whether the quest's
        // main or hard chapter is now complete and, if so, record a pending clear effect.
        if (forceUpdateUi == true)
        {
            if (isMainQuestCleared == true)
            {
                ChapterData chapterdata = null;
                switch (questInfo.category)
                {
                    case QuestCategory.MAIN:
                        chapterdata = GetMainChapterData(questInfo.chapterID);
                        break;
                    case QuestCategory.HARD:
                        chapterdata = GetHardChapterData(questInfo.chapterID);
                        break;
                }

                // Quests of any other category have no chapter picked in the switch and end here
                // without a clear check.
                if(chapterdata == null)
                {
                    return;
                }

                int clearNum = 0;
                int totalSize = 0;

                // clearNum counts every CLEARED quest while totalSize leaves CHAPTERNEST quests
                // out. Example: four normal quests all cleared plus an unopened nest quest give 4
                // == 4 and the effect is saved; once the nest quest is also cleared the counts
                // become 5 and 4 and no save happens.
                for (int i = 0; i < chapterdata.questList.Count; i++)
                {
                    if (chapterdata.questList[i].questProcess == QuestProcess.CLEARED)
                        clearNum++;

                    if (chapterdata.questList[i].questType != QuestType.CHAPTERNEST)
                        totalSize++;
                }

                // Saved with isShowed false, so LoadClearChapterEffectData will report it as
                // pending.
                if (clearNum == totalSize)
                    SaveClearChapterEffectData(chapterdata, false);
            }
        }
    }

    public void SetHardModeEffectList(JsonHardModeEffectList hardModeEffectList)
    {
        // Copies each entry's EffectIDs into its quest's hardModeEffectTypeList by position, so an
        // entry may hold at most as many IDs as that list. An unknown QuestID logs a warning and
        // ends the whole call, leaving any later entries unapplied.
        for (int i = 0; i < hardModeEffectList.EffectList.Count; i++)
        {
            HardMadeEffectData hardMadeEffectData = hardModeEffectList.EffectList[i];
           
            ChapterData chapterData =  GetHardChapterData(hardMadeEffectData.ChapterID);

            QuestInfo questInfo = GetQuestInfo(hardMadeEffectData.QuestID);
            
            if (questInfo == null)
            {
                GLog.Debug.LogWarning("[SetHardModeEffectList] Quest in Null [" + hardMadeEffectData.QuestID + "]");
                return;
            }
            for (int j = 0; j < hardMadeEffectData.EffectIDs.Count; j++)
            {
                questInfo.hardModeEffectTypeList[j].type = hardMadeEffectData.EffectIDs[j];
            }

        }
    }

    /// <summary>
    /// 스타 보상 법위 업뎃 용도
    /// </summary>
    public void UpdateQuestProcess(bool forceUpdateUi = false)
    {
        // One pass over every quest sets the MAIN and HARD chapter-nest quests aside, tallies
        // per-chapter quest counts and summed clear values for the other MAIN and HARD quests, and
        // opens locked quests whose open rule is met. Nest quests are then opened from chapter
        // contents, chapter states follow from their quests, and the clear totals go to
        // StarRewardTable.
        List<QuestInfo> chapterNestQuests = new List<QuestInfo>();
        List<QuestInfo> chapterNestHardQuests = new List<QuestInfo>();
        // 챕터별 클리어 갯수
        Dictionary<int, int> dicMainChapterQuestCount = new Dictionary<int, int>();
        // 챕터별 보상 갯수
        Dictionary<int, int> dicMainChapterRankClearCount = new Dictionary<int, int>();

        Dictionary<int, int> dicHardChapterQuestCount = new Dictionary<int, int>();
        Dictionary<int, int> dicHardChapterRankClearCount = new Dictionary<int, int>();


        // The loop only ever sets ABLE and a PreClearedQuestID prerequisite must already be
        // CLEARED, so opening a quest never cascades to further quests within a single call.
        for (int i = 0; i < this._questInfoList.Count; i++)
        {
            // Both halves of this test require CHAPTERNEST, so the inner branches only separate
            // MAIN from HARD.
            if (_questInfoList[i].category == QuestCategory.MAIN && _questInfoList[i].questType == QuestType.CHAPTERNEST ||
                _questInfoList[i].category == QuestCategory.HARD && _questInfoList[i].questType == QuestType.CHAPTERNEST)
            {
                if (_questInfoList[i].category == QuestCategory.MAIN)
                    chapterNestQuests.Add(this._questInfoList[i]);
                else if(_questInfoList[i].category == QuestCategory.HARD)
                    chapterNestHardQuests.Add(this._questInfoList[i]);
            }

            // The counting branch takes the non-nest MAIN and HARD quests, whatever their process,
            // so locked quests add to the chapter counts too.
            if(_questInfoList[i].category == QuestCategory.MAIN && _questInfoList[i].questType != QuestType.CHAPTERNEST ||
                _questInfoList[i].category == QuestCategory.HARD && _questInfoList[i].questType != QuestType.CHAPTERNEST)
            {
                if (_questInfoList[i].category == QuestCategory.MAIN)
                    CheckClearRankCount(_questInfoList[i], ref dicMainChapterQuestCount, ref dicMainChapterRankClearCount);
                else if (_questInfoList[i].category == QuestCategory.HARD)
                    CheckClearRankCount(_questInfoList[i], ref dicHardChapterQuestCount, ref dicHardChapterRankClearCount);
            }

            // Only LOCKED quests are examined and they can only move to ABLE; this method never
            // sets a quest to CLEARED.
            if (this._questInfoList[i].questProcess == QuestProcess.LOCKED)
            {
                // open 된 퀘스트 체크
                if(GetIsQuestProcessAbleByOpenType(this._questInfoList[i]))
                    this._questInfoList[i].questProcess = QuestProcess.ABLE;
            }
        }

        // Runs after the scan so each chapter's normal quests already carry any state opened
        // above. Main and hard nest quests are handled as two separate lists.
        UpdateChapterNestQuest(chapterNestQuests, dicMainChapterQuestCount, dicMainChapterRankClearCount, forceUpdateUi);
        UpdateChapterNestQuest(chapterNestHardQuests, dicHardChapterQuestCount, dicHardChapterRankClearCount, forceUpdateUi);

        // Chapter states are updated after quest states because a chapter opens when its first
        // quest is no longer LOCKED.
        UpdateChapterProcess(QuestCategory.MAIN, forceUpdateUi);
        UpdateChapterProcess(QuestCategory.SUB, forceUpdateUi);
        // Runs after the main chapters because hard chapters open only when every current-season
        // main chapter is CLEARED, a state the line above may have just set.
        UpdateHardChapterProcess(forceUpdateUi);

        // 별 보상처리.
        UpdateClearRankReward(QuestCategory.MAIN, dicMainChapterRankClearCount);
        // The main and hard totals are kept in separate dictionaries, so a chapter ID used in both
        // categories is reported to StarRewardTable once per category.
        UpdateClearRankReward(QuestCategory.HARD, dicHardChapterRankClearCount); 

    }

    void UpdateClearRankReward(QuestCategory category, Dictionary<int, int> dicRankClearCount)
    {
        // Pushes each chapter's summed clear value to StarRewardTable. A chapter with no counted
        // quests is absent from the dictionary and gets no call.
        foreach (KeyValuePair<int, int> cIndex in dicRankClearCount)
        {
            TableManager.instance.GetTable<StarRewardTable>().UpdateStarRewardData(category, cIndex.Key, cIndex.Value);
        }
    }

    /// <summary>
    /// Decides unlocks that depend only on other quests. NONE always opens and ChapterNest never
    /// opens here. PreClearedQuestID opens once the quest named by openTypeValue1 is CLEARED.
    /// AccountLv, ClassLv and the item-pickup types all reach the final false, and the
    /// UpdateQuestBy methods further down open those.
    /// </summary>
    bool GetIsQuestProcessAbleByOpenType(QuestInfo inQuestInfo)
    {
        // 돌면서 확인하는 부분.
        switch (inQuestInfo.openType)
        {
            case QuestOpenType.NONE:
                return true;
            case QuestOpenType.ChapterNest:
                return false;
            case QuestOpenType.PreClearedQuestID:
                // A missing prerequisite is logged as an error and keeps the quest locked.
                QuestInfo tInQuestInfo = GetQuestInfo(inQuestInfo.openTypeValue1);
                if (tInQuestInfo == null)
                {
                    GLog.Debug.LogError("[" + inQuestInfo.questID + "] PreClearedQuestID Quest in Null [" + inQuestInfo.openTypeValue1 + "]");
                    return false;
                }

                if(tInQuestInfo.questProcess == QuestProcess.CLEARED)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Adds one to the chapter's quest count and adds the sum of the quest's clear values to the
    /// chapter's total. Example: a chapter-3 quest with clear values 1, 1, 0 after an earlier
    /// chapter-3 quest with 1, 0, 0 leaves count 2 and total 3.
    /// </summary>
    void CheckClearRankCount(QuestInfo quest, ref Dictionary<int, int> dicQuestCount, ref Dictionary<int, int> dicRankClearCount)
    {
        // Quests of type NONE are left out of both tallies.
        if (quest.questType == QuestType.NONE) return;

        // 사건 클리어 횟수
        int totQuestCount = 0;
        if(!dicQuestCount.TryGetValue(quest.chapterID, out totQuestCount))
        {
            dicQuestCount.Add(quest.chapterID, 1);
        }
        else
        {
            dicQuestCount[quest.chapterID] = totQuestCount + 1;
        }

        // 보상 달성 횟수
        int tmpClearQuestCount = 0;
        for (int i = 0; i < quest.questClearRankList.Count; i++)
        {
            tmpClearQuestCount += quest.questClearRankList[i].clear;
        }
        totQuestCount = 0;
        if (!dicRankClearCount.TryGetValue(quest.chapterID, out totQuestCount))
        {
            dicRankClearCount.Add(quest.chapterID, tmpClearQuestCount);
        }
        else
        {
            dicRankClearCount[quest.chapterID] = totQuestCount + tmpClearQuestCount;
        }
    }

    /// <summary>
    /// Opens each locked chapter-nest quest once every non-CHAPTERNEST quest in its chapter is
    /// CLEARED. A chapter with no other quests keeps canChapterOpen true, so its nest quest opens
    /// at once. The count dictionaries are passed along without being read here.
    /// </summary>
    void UpdateChapterNestQuest(List<QuestInfo> chapterNestQuestList, Dictionary<int, int> questCount, Dictionary<int, int> rankClearCount, bool forceUpdateUi = false)
    {
        ChapterData chapterData = null;

        for (int i = 0; i < chapterNestQuestList.Count; i++)
        {
            // locked일 때만 체크
            if (chapterNestQuestList[i].questProcess != QuestProcess.LOCKED) continue;

            bool canChapterOpen = true;

            switch(chapterNestQuestList[i].category)
            {
                case QuestCategory.MAIN:
                    chapterData = GetMainChapterData(chapterNestQuestList[i].chapterID);
                    break;
                case QuestCategory.HARD:
                    chapterData = GetHardChapterData(chapterNestQuestList[i].chapterID);
                    break;
            }
  
            // 이번 챕터 데이터가 없으면 나가 노!
            if (chapterData == null) return;

            for (int j = 0; j < chapterData.questList.Count; j++)
            {
                // Other nest quests in the same chapter never block the opening.
                if (chapterData.questList[j].questType == QuestType.CHAPTERNEST) continue;

                if (chapterData.questList[j].questProcess != QuestProcess.CLEARED)
                {
                    canChapterOpen = false;
                    break;
                }
            }

            if (canChapterOpen)
            {
                // With forceUpdateUi the quest is also flagged needQuestOpen, and
                // WindowWorldMap.isAllChapterClear is set when IsAllChapterCleared holds; without
                // it only questProcess changes.
                if(forceUpdateUi)
                {
                    chapterNestQuestList[i].needQuestOpen = true;

                    if (IsAllChapterCleared())
                    {
                        WindowWorldMap.isAllChapterClear = true;
                    }
                }
                chapterNestQuestList[i].questProcess = QuestProcess.ABLE;
            }
        }
    }

    /// <summary>
    /// Sets ABLE on every nest quest whose chapterID maps to true in chapterInfo without checking
    /// its current state, so a CLEARED quest in such a chapter also becomes ABLE. Chapters mapped
    /// to false leave their quests untouched.
    /// </summary>
    void UpdateChapterNestQuest(List<QuestInfo> chapterNestQuestList, Dictionary<int, bool> chapterInfo)
    {
        foreach (var cPair in chapterInfo)
        {
            int chapterId = cPair.Key;
            bool cleared = cPair.Value;

            for (int i = 0; i < chapterNestQuestList.Count; i++)
            {
                if (cleared && chapterNestQuestList[i].chapterID == chapterId)
                {
                    chapterNestQuestList[i].questProcess = QuestProcess.ABLE;
                }
            }
        }
    }
    void UpdateChapterProcess(QuestCategory chapterType, bool forceUpdateUi = false)
    {
        // Only MAIN and SUB map to a dictionary; any other category leaves chapterList null, so
        // callers must pass one of those two.
        Dictionary<int, ChapterData> chapterList = null;

        switch (chapterType)
        {
            case QuestCategory.MAIN:
                chapterList = this._mainChapterList;
                break;
            case QuestCategory.SUB:
                chapterList = this._subChapterList;
                break;
        }

        foreach (KeyValuePair<int, ChapterData> cPair in chapterList)
        {
            // Chapters with no attached quests are never opened or cleared.
            if (cPair.Value.questList.Count > 0)
            {
                // 챕터 활성화
                if (cPair.Value.chapterProcess == QuestProcess.LOCKED && cPair.Value.questList[0].questProcess != QuestProcess.LOCKED)
                {
                    // 알림 표시
                    if (forceUpdateUi == true)
                        this.SaveChapterOpenEffectData(cPair.Value, false);

                    // A chapter can pass both steps in one call: with every quest already cleared
                    // it goes from LOCKED to ABLE here and to CLEARED just below. The enabled flag
                    // is raised in this step only, alongside the optional open effect.
                    cPair.Value.chapterProcess = QuestProcess.ABLE;

                    switch (chapterType)
                    {
                        case QuestCategory.MAIN:
                            this.enabledMainChapter = true;
                            break;
                        case QuestCategory.SUB:
                            this.enabledSubChapter = true;
                            break;
                    }
                }

                // 챕터 모든 퀘스트 클리어 
                if (cPair.Value.chapterProcess != QuestProcess.CLEARED && this.IsChapterClear(cPair.Value.questList) == true)
                {
                    cPair.Value.chapterProcess = QuestProcess.CLEARED;
                }
            }
        }
    }

    void UpdateHardChapterProcess(bool forceUpdateUi = false)
    {
        // Both season checks below need QuestManager, so without it no hard chapter state changes.
        if (null == QuestManager.instance)
        {
            return;
        }

        int totalSeasonChapterNum = 0;
        int clearChapterNum = 0;

        // Only current-season main chapters are counted. Example: 12 such chapters with 12 cleared
        // pass, while 11 of 12 returns before any hard chapter is touched. With no current-season
        // main chapter both counts stay 0 and the check passes.
        foreach (KeyValuePair<int, ChapterData> cPair in _mainChapterList)
        {
            if (!QuestManager.instance.IsCurrentSeasonChapter(cPair.Value.chapterID))
                continue;
            
            totalSeasonChapterNum++;

            if (cPair.Value.chapterProcess != QuestProcess.CLEARED)
                continue;

            clearChapterNum++;
        }

        if (clearChapterNum != totalSeasonChapterNum)
        {
            return;
        }

        // Same open and clear rules as UpdateChapterProcess, limited to current-season hard
        // chapters and without raising an enabled flag.
        foreach (KeyValuePair<int, ChapterData> cPair in _hardChapterList)
        {
            if (!QuestManager.instance.IsCurrentSeasonChapter(cPair.Value.chapterID))
                continue;

            if (cPair.Value.questList.Count > 0)
            {
                // 챕터 활성화
                if (cPair.Value.chapterProcess == QuestProcess.LOCKED && cPair.Value.questList[0].questProcess != QuestProcess.LOCKED)
                {
                    // 알림 표시
                    if (forceUpdateUi == true)
                        this.SaveChapterOpenEffectData(cPair.Value, false);

                    cPair.Value.chapterProcess = QuestProcess.ABLE;
                }

                // 챕터 모든 퀘스트 클리어 
                if (cPair.Value.chapterProcess != QuestProcess.CLEARED && this.IsChapterClear(cPair.Value.questList) == true)
                {
                    cPair.Value.chapterProcess = QuestProcess.CLEARED;
                }
            }

        }

    }

    public bool IsSeason2ChapterOpen()
    {
        // Fewer than 13 main chapters gives false; otherwise the main chapter stored under key 13
        // counts as open in any state except LOCKED.
        if (_mainChapterList.Count < 13)
        {
            return false;
        }
        return (QuestProcess.LOCKED == _mainChapterList[13].chapterProcess) ? false : true;
    }

    public bool IsHardChapterOpen()
    {
        // Checks the hard chapter keyed 1, or the one keyed 13 when the current season is SEASON_2
        // and at least 13 hard chapters are loaded. An empty hard table, or a SEASON_2 table with
        // fewer than 13, gives false.
        if (_hardChapterList.Count == 0)
        {
            return false;
        }
        int tryIndex = 1;
        if (QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2)
        {
            if (_hardChapterList.Count >= 13)
            {
                tryIndex = 13;
            }
            else
            {
                return false;
            }
        }

        return (QuestProcess.LOCKED == _hardChapterList[tryIndex].chapterProcess) ? false : true;
    }

    public int GetLastOpenChapter(QuestCategory questCategory)
    {
        // Only MAIN and HARD select a dictionary. The result is the highest key among
        // current-season chapters that are not LOCKED, or 0 when none qualify. Example:
        // current-season keys 1 to 5 with 1 to 3 open give 3.
        Dictionary<int, ChapterData> chapterList = null;
        if (questCategory == QuestCategory.MAIN)
        {
            chapterList = _mainChapterList;
        }
        if (questCategory == QuestCategory.HARD)
        {
            chapterList = _hardChapterList;
        }

        int lastOpenChapter = 0;

        foreach (KeyValuePair<int, ChapterData> cPair in chapterList)
        {
            if(!QuestManager.instance.IsCurrentSeasonChapter(cPair.Value.chapterID))
            {
                continue;
            }

            if (cPair.Value.chapterProcess != QuestProcess.LOCKED)
            {
                if (cPair.Key > lastOpenChapter)
                {
                    lastOpenChapter = cPair.Key;
                }
            }
        }

        return lastOpenChapter;
    }

    bool IsChapterClear(List<QuestInfo> chapterlist)
    {
        // CHAPTERNEST quests are ignored, so an empty list or a list holding only nest quests
        // counts as cleared.
        for (int i = 0; i < chapterlist.Count; i++)
        {
            if (chapterlist[i].questType == QuestType.CHAPTERNEST)
                continue;

            if (chapterlist[i].questProcess != QuestProcess.CLEARED)
                return false;
        }
        return true;
    }

    #region Open Quest
    /// <summary>
    /// 계정 레벨업하면 체크
    /// </summary>
    public void UpdateQuestByAccountLevelUp(int inAccountLevel)
    {
        // Opens locked AccountLv quests whose required level in openTypeValue1 is at most the new
        // level; a requirement of 10 opens at level 10 or above. Quests already ABLE or CLEARED
        // are left as they are.
        for (int i = 0; i < this._questInfoList.Count; i++)
        {
            if (this._questInfoList[i].questProcess != QuestProcess.LOCKED) continue;

            if (this._questInfoList[i].openType != QuestOpenType.AccountLv) continue;

            if (this._questInfoList[i].openTypeValue1 > inAccountLevel) continue;

            this._questInfoList[i].questProcess = QuestProcess.ABLE;
        }
    }

    /// <summary>
    /// 캐릭터 레벨업하면 체크
    /// </summary>
    public void UpdateQuestByCharacterLevelUp(CharacterClassType inClassType, int inLevel)
    {
        // For ClassLv quests openTypeValue1 holds the class type as a number and openTypeValue2
        // the required level. Example: a quest needing class 3 at level 20 opens on a class-3
        // level-up to 20 or more, and never on another class's level-up.
        for (int i = 0; i < this._questInfoList.Count; i++)
        {
            if (this._questInfoList[i].questProcess != QuestProcess.LOCKED) continue;

            if (this._questInfoList[i].openType != QuestOpenType.ClassLv) continue;

            if (this._questInfoList[i].openTypeValue1 != (int)inClassType) continue;

            if (this._questInfoList[i].openTypeValue2 > inLevel) continue;

            this._questInfoList[i].questProcess = QuestProcess.ABLE;
        }
    }

    /// <summary>
    /// 재료 아이템 획득 체크
    /// </summary>
    public void UpdateQuestByEtcItemGet(int inItemID)
    {
        // Scans only _EtcItemGetList, which ParseQuestTable fills, so EtcItemGet quests from the
        // promotion or nest files never open here. The quest opens when openTypeValue1 equals the
        // picked-up item ID.
        for (int i = 0; i < this._EtcItemGetList.Count; i++)
        {
            if (this._EtcItemGetList[i].questProcess != QuestProcess.LOCKED) continue;

            if (this._EtcItemGetList[i].openType != QuestOpenType.EtcItemGet) continue;

            if (this._EtcItemGetList[i].openTypeValue1 != inItemID) continue;

            this._EtcItemGetList[i].questProcess = QuestProcess.ABLE;
        }
    }

    /// <summary>
    /// 장비 아이템 획득 체크
    /// </summary>
    public void UpdateQuestByEquipItemGet(int inItemID)
    {
        // Same rule for equipment pickups, over the list ParseQuestTable filled with EquipItemGet
        // quests.
        for (int i = 0; i < this._EquipItemGetList.Count; i++)
        {
            if (this._EquipItemGetList[i].questProcess != QuestProcess.LOCKED) continue;

            if (this._EquipItemGetList[i].openType != QuestOpenType.EquipItemGet) continue;

            if (this._EquipItemGetList[i].openTypeValue1 != inItemID) continue;

            this._EquipItemGetList[i].questProcess = QuestProcess.ABLE;
        }
    }
    #endregion

    #region Save Quest Proces Info
    /// <summary>
    /// 퀘스트 진행 상황 저장
    /// </summary>
    public void SaveQuestProcessInfo(XmlDocument xmlDoc, XmlNode xmlNode)
    {
        // Appends one QuestData element under xmlNode for each quest that is not LOCKED, carrying
        // ChapterID, QuestID and the process as its integer value. Locked quests write nothing at
        // all, and rows from all three quest files are included.
        for (int i = 0; i < this._questInfoList.Count; i++)
        {
            if (this._questInfoList[i].questProcess != QuestProcess.LOCKED)
            {
                XmlNode merchandiseNode = xmlDoc.CreateNode(XmlNodeType.Element, "QuestData", string.Empty);
                xmlNode.AppendChild(merchandiseNode);

                XmlAttribute chapterIDAttribute = xmlDoc.CreateAttribute("ChapterID");
                chapterIDAttribute.Value = this._questInfoList[i].chapterID.ToString();
                merchandiseNode.Attributes.Append(chapterIDAttribute);

                XmlAttribute questIDAttribute = xmlDoc.CreateAttribute("QuestID");
                questIDAttribute.Value = this._questInfoList[i].questID.ToString();
                merchandiseNode.Attributes.Append(questIDAttribute);

                XmlAttribute processAttribute = xmlDoc.CreateAttribute("Process");
                processAttribute.Value = ((int)this._questInfoList[i].questProcess).ToString();
                merchandiseNode.Attributes.Append(processAttribute);
            }
        }
    }
    #endregion

    #region Load Table
    public override void LoadTable()
    {
        // Each chapter file must be parsed before its quest file, since the quest parsers attach
        // rows to chapters already in the dictionaries and log an error for a chapter not yet
        // present. Missions precede spawn groups for the same reason. A second call adds the same
        // chapter keys again, which Dictionary.Add rejects with an exception.
        LoadChapterTable(CHAPTER_TABLE_FILE_NAME);
        LoadQuestTable();

        LoadChapterTable(PROMOTE_CHAPTER_TABLE_FILE_NAME);
        LoadPromoteQuestTable();

        LoadChapterTable(NEST_CHAPTER_TABLE_FILE_NAME);
        LoadNestQuestTable();

        LoadMissionTable();
        LoadMissionSpawnGroupTable();
    }

    public override IEnumerator LoadTableAsync()
    {
        // Same order as LoadTable, each step started through GameManager's coroutine runner and
        // waited on before the next begins. Without a GameManager nothing is loaded.
        if (GameManager.instance != null)
        {
            yield return GameManager.instance.StartCoroutine(LoadChapterTableAsync(CHAPTER_TABLE_FILE_NAME));
            yield return GameManager.instance.StartCoroutine(LoadQuestTableAsync());

            yield return GameManager.instance.StartCoroutine(LoadChapterTableAsync(PROMOTE_CHAPTER_TABLE_FILE_NAME));
            yield return GameManager.instance.StartCoroutine(LoadPromoteQuestTableAsync());

            yield return GameManager.instance.StartCoroutine(LoadChapterTableAsync(NEST_CHAPTER_TABLE_FILE_NAME));
            yield return GameManager.instance.StartCoroutine(LoadNestQuestTableAsync());
            
            yield return GameManager.instance.StartCoroutine(LoadMissionTableAsync());
            yield return GameManager.instance.StartCoroutine(LoadMissionSpawnGroupTableAsync());
        }
    }
    #endregion

    #region Load ChapterTable
    //챕터 데이터 로딩
    void LoadChapterTable(string filePath)
    {
        // Resources.Load gives null for a missing asset and the as cast gives null for a non-text
        // asset; either value is handed straight to ParseChapterTable.
        TextAsset ta = Resources.Load(filePath) as TextAsset;
        ParseChapterTable(ta);
    }

    public IEnumerator LoadChapterTableAsync(string filePath)
    {
        // Loads from an asset bundle when useBundleData is set, otherwise from Resources. Both
        // paths hand the result to the same parser once the load completes, and the other Async
        // loaders below follow this pattern.
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(filePath, false);
            yield return operation;

            this.ParseChapterTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(filePath);
            yield return request;

            this.ParseChapterTable(request.asset as TextAsset);
        }
    }

    void ParseChapterTable(TextAsset ta)
    {
        // Reads rows until one whose first cell equals the whole first line followed by " END", or
        // until the reader has no more data. Example: a first line X makes X END the terminating
        // cell. The first line is used only to build that marker.
        ByteReader reader = new ByteReader(ta);
        string tempLine = reader.ReadLine();

        StringBuilder sb = new StringBuilder(tempLine);
        sb.Append(" END");

        string buffer = string.Empty;
        int column = 0;

        // do-while reads at least one row after the first line even if canRead is already false.
        do
        {
            buffer = reader.ReadLine();
            string[] split = buffer.Split('\t');

            column = 0;
            if (string.Compare(split[column++], sb.ToString()) == 0)
            {
                break;
            }

            column = 0;
            ChapterData chapterData = new ChapterData();

            string tryCategory = split[column];
            // Nest and World cells both file the chapter under NEST. Any other cell is upper-cased
            // and must name a QuestCategory member, or Enum.Parse throws.
            if (tryCategory == "Nest" || tryCategory == "World")
            {
                chapterData.category = QuestCategory.NEST;
            }
            else
            {
                chapterData.category = (QuestCategory)Enum.Parse(typeof(QuestCategory), split[column].ToUpper());
            }

            // The leading column++ steps past the category cell. Cells after the image sprite are
            // not read.
            column++; chapterData.chapterID = int.Parse(split[column++]);
            chapterData.chapterNameID = split[column++];
            chapterData.chapterDescID = split[column++];
            chapterData.chapterImageSprite = split[column++];

            // Each category keeps its own dictionary, so one chapterID may appear in several
            // categories, but a repeat within one category throws. A category without a case here
            // is dropped.
            switch (chapterData.category)
            {
                case QuestCategory.MAIN:
                    this._mainChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.SUB:
                    this._subChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.WEEK:
                    this._weekChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.NEST:
                    this._nestChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.EVENT:
                    this._eventChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.PROMOTION:
                    this._promoteChapterList.Add(chapterData.chapterID, chapterData);
                    break;
                case QuestCategory.HARD:
                    this._hardChapterList.Add(chapterData.chapterID, chapterData);
                    break;
            }

        } while (reader.canRead);
    }
    #endregion

    #region Parse Quest Table
    //퀘스트 데이터 로딩
    void LoadQuestTable()
    {
        TextAsset ta = Resources.Load(QUEST_TABLE_FILE_NAME) as TextAsset;
        ParseQuestTable(ta);
    }

    public IEnumerator LoadQuestTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(QUEST_TABLE_FILE_NAME, false);
            yield return operation;

            this.ParseQuestTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(QUEST_TABLE_FILE_NAME);
            yield return request;

            this.ParseQuestTable(request.asset as TextAsset);
        }
    }

    void ParseQuestTable(TextAsset ta)
    {
        // Same end-marker loop as ParseChapterTable, but every column is read through
        // QuestInfoDataManifest indices, and the GetDataColumnIndices call is made before any row
        // is read.
        ByteReader reader = new ByteReader(ta);
        string tempLine = reader.ReadLine();

        StringBuilder sb = new StringBuilder(tempLine);
        sb.Append(" END");

        string buffer = string.Empty;
        TableManager.instance.GetDataColumnIndices<QuestInfoDataManifest>("QuestInfoData");

        do
        {
            buffer = reader.ReadLine();
            string[] split = buffer.Split('\t');

            if (string.Compare(split[0], sb.ToString()) == 0)
            {
                break;
            }
            
            QuestInfo questInfo = new QuestInfo();
            questInfo.category                      = (QuestCategory)Enum.Parse(typeof(QuestCategory), split[QuestInfoDataManifest.Category].ToUpper());
            questInfo.chapterID                     = int.Parse(split[QuestInfoDataManifest.ChapterID]);
            questInfo.questID                       = int.Parse(split[QuestInfoDataManifest.QuestID]);
            questInfo.difficultyLevel               = int.Parse(split[QuestInfoDataManifest.DifficultyLevel]);
            // TryParse leaves suggestBattlePower at 0 for an empty or non-numeric cell, while the
            // neighbouring int.Parse calls throw on such cells.
            int.TryParse(split[QuestInfoDataManifest.SuggestBattlePower], out questInfo.suggestBattlePower);
            questInfo.questType                     = (QuestType)Enum.Parse(typeof(QuestType), split[QuestInfoDataManifest.Type].ToUpper());
            questInfo.questImage                    = split[QuestInfoDataManifest.QuestImage];
            questInfo.storyID                       = split[QuestInfoDataManifest.StoryID];
            questInfo.missionID                     = int.Parse(split[QuestInfoDataManifest.MissionID]);
            questInfo.monsterLevel                  = int.Parse(split[QuestInfoDataManifest.MonLevel]);
            // ElementalType names are matched ignoring case, so no ToUpper is applied to this
            // cell.
            questInfo.elementalType                 = (ElementalType)(int)Enum.Parse(typeof(ElementalType), split[QuestInfoDataManifest.QuestElemental], true);
            questInfo.repeatType                    = (QuestRepeatType)Enum.Parse(typeof(QuestRepeatType), split[QuestInfoDataManifest.Repeat].ToUpper());
            questInfo.questNameID                   = split[QuestInfoDataManifest.SubjectID];
            questInfo.descriptionID                 = split[QuestInfoDataManifest.DescriptionID];

            questInfo.rewardID                      = split[QuestInfoDataManifest.RewardID];

            questInfo.repeatRewardID                = split[QuestInfoDataManifest.RepeatRewardID];

            // HardRewardID_COUNT consecutive columns starting at HardRewardID1, one reward ID per
            // rank.
            questInfo.hardRewardID                  = new string[QuestInfoDataManifest.HardRewardID_COUNT];
            for (int rank = 0; rank < QuestInfoDataManifest.HardRewardID_COUNT; ++rank)
            {
                questInfo.hardRewardID[rank] = split[QuestInfoDataManifest.HardRewardID1 + rank];
            }


            questInfo.chestRewardID                 = split[QuestInfoDataManifest.Chest_RewardID];

            questInfo.gchestRewardID                = split[QuestInfoDataManifest.Gchest_RewardID];

            // TreasureReward0_COUNT consecutive columns starting at TreasureReward01, read the
            // same way as the hard rewards.
            questInfo.treasureRewardID              = new string[QuestInfoDataManifest.TreasureReward0_COUNT];
            for (int treasure = 0; treasure < QuestInfoDataManifest.TreasureReward0_COUNT; ++treasure)
            {
                questInfo.treasureRewardID[treasure] = split[QuestInfoDataManifest.TreasureReward01 + treasure];
            }

            questInfo.requireAP                     = int.Parse(split[QuestInfoDataManifest.AdventurePoint]);
            questInfo.minAccountLevel               = int.Parse(split[QuestInfoDataManifest.MinAccountLevel]);
            questInfo.openType                      = (QuestOpenType)Enum.Parse(typeof(QuestOpenType), split[QuestInfoDataManifest.OpenQuest_Type], true);
            questInfo.openTypeValue1                = int.Parse(split[QuestInfoDataManifest.OpenQuest_Vol1]);
            questInfo.openTypeValue2                = int.Parse(split[QuestInfoDataManifest.OpenQuest_Vol2]);

            // The cell is split on commas and each part must parse as an integer, so an empty cell
            // makes int.Parse throw.
            string[] nextOpenQuestList              = split[QuestInfoDataManifest.NextOpenQuestList].Split(',');
            for (int i = 0; i < nextOpenQuestList.Length; i++)
            {
                questInfo.nextOpenQuestList.Add(int.Parse(nextOpenQuestList[i]));
            }

            questInfo.nextQuestID                   = int.Parse(split[QuestInfoDataManifest.NextQuestID]);
            questInfo.autoRunQuestID                = int.Parse(split[QuestInfoDataManifest.AutoRunQuestID]);
            questInfo.areaID                        = int.Parse(split[QuestInfoDataManifest.AreaID]);
            
            // Rank and cash columns alternate, so rank i comes from ClearRank1 + 2i and its cash
            // from RewardCash1 + 2i; with ClearRank_COUNT 3 the offsets are 0, 2 and 4. A blank
            // hard-mode entry is added per rank so both lists keep equal length for the positional
            // writes in SetQuestProcessInfo and SetHardModeEffectList.
            for (int i = 0; i < QuestInfoDataManifest.ClearRank_COUNT; i++)
            {
                int inc                             = i * 2;
                QuestClearRankData questClearRank   = new QuestClearRankData();

                // The rank type name is matched case-sensitively here, unlike the upper-cased or
                // case-ignoring enum cells around it.
                questClearRank.type                 = (QuestRankType)Enum.Parse(typeof(QuestRankType), split[QuestInfoDataManifest.ClearRank1 + inc]);
                questClearRank.rewardCash           = int.Parse(split[QuestInfoDataManifest.RewardCash1 + inc]);
                questInfo.questClearRankList.Add(questClearRank);
                
                HardModeEffectTypeData hardModeEffectType = new HardModeEffectTypeData();

                questInfo.hardModeEffectTypeList.Add(hardModeEffectType);
            }

            // Every row joins the flat list even when its chapter is missing, so GetQuestInfo and
            // the unlock passes still see it.
            this._questInfoList.Add(questInfo);

            // 챕터별 구분
            switch (questInfo.category)
            {
                case QuestCategory.MAIN:
                    {
                        ChapterData chapterData = this.GetMainChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Main Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
                case QuestCategory.SUB:
                    {
                        ChapterData chapterData = this.GetSubChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Sub Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
                case QuestCategory.WEEK:
                    {
                        ChapterData chapterData = this.GetweekChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Week Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
                case QuestCategory.NEST:
                // WORLD rows join the nest chapters, matching ParseChapterTable, which files World
                // chapters under NEST.
                case QuestCategory.WORLD:
                    {
                        ChapterData chapterData = this.GetNestChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Nest Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
                case QuestCategory.EVENT:
                    {
                        ChapterData chapterData = this.GetEventChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Event Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
                case QuestCategory.HARD:
                    {
                        ChapterData chapterData = this.GetHardChapterData(questInfo.chapterID);
                        if (chapterData == null)
                            GLog.Debug.LogError("Hard Quest Chapter is None [" + questInfo.chapterID + "]");
                        else
                            chapterData.questList.Add(questInfo);
                    }
                    break;
            }


            // Quests that open on an item pickup are also indexed for UpdateQuestByEtcItemGet and
            // UpdateQuestByEquipItemGet.
            switch (questInfo.openType)
            {
                case QuestOpenType.EtcItemGet:      this._EtcItemGetList.Add(questInfo); break;
                case QuestOpenType.EquipItemGet:    this._EquipItemGetList.Add(questInfo); break;
            }
           
        } while (reader.canRead);
    }
    #endregion

    #region Parse Promote Quest Table
    void LoadPromoteQuestTable()
    {
        TextAsset ta = Resources.Load(PROMOTE_QUEST_TABLE_FILE_NAME) as TextAsset;
        ParsePromoteQuestTable(ta);
    }

    public IEnumerator LoadPromoteQuestTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(PROMOTE_QUEST_TABLE_FILE_NAME, false);
            yield return operation;

            this.ParsePromoteQuestTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(PROMOTE_QUEST_TABLE_FILE_NAME);
            yield return request;

            this.ParsePromoteQuestTable(request.asset as TextAsset);
        }
    }

    void ParsePromoteQuestTable(TextAsset ta)
    {
        // Reads promotion rows in fixed column order and fills fields this file lacks with fixed
        // values: empty repeat and chest rewards, account level 1, area 1 and three rank entries,
        // the first of type StageClear. Each row goes into the flat quest list, its promotion
        // chapter and _PromoteList.
        ByteReader reader = new ByteReader(ta);
        string tempLine = reader.ReadLine();
        
        StringBuilder sb = new StringBuilder(tempLine);
        sb.Append(" END");

        string buffer = string.Empty;
        int column = 0;

        do
        {
            buffer = reader.ReadLine();
            string[] split = buffer.Split('\t');

            column = 0;
            if (string.Compare(split[column++], sb.ToString()) == 0)
            {
                break;
            }
            
            column = 0;
            PromoteQuestInfo promotionQuestInfo = new PromoteQuestInfo();

            // Cells are read strictly left to right, so inserting a column in the file shifts
            // every field after it.
            promotionQuestInfo.category             = (QuestCategory)Enum.Parse(typeof(QuestCategory), split[column++].ToUpper());
            promotionQuestInfo.chapterID            = int.Parse(split[column++]);
            promotionQuestInfo.questID              = int.Parse(split[column++]);
            promotionQuestInfo.questType            = (QuestType)Enum.Parse(typeof(QuestType), split[column++].ToUpper());
            promotionQuestInfo.questImage           = split[column++];
            promotionQuestInfo.questNameID          = split[column++];
            promotionQuestInfo.descriptionID        = split[column++];
            promotionQuestInfo.storyID              = split[column++];
            promotionQuestInfo.missionID            = int.Parse(split[column++]);
            promotionQuestInfo.monsterLevel         = int.Parse(split[column++]);
            promotionQuestInfo.elementalType        = (ElementalType)(int)Enum.Parse(typeof(ElementalType), split[column++], true);
            promotionQuestInfo.repeatType           = (QuestRepeatType)Enum.Parse(typeof(QuestRepeatType), split[column++].ToUpper());
            promotionQuestInfo.openType             = (QuestOpenType)Enum.Parse(typeof(QuestOpenType), split[column++], true);
            promotionQuestInfo.openTypeValue1       = int.Parse(split[column++]);
            promotionQuestInfo.openTypeValue2       = int.Parse(split[column++]);

            string[] nextOpenQuestList              = split[column++].Split(',');
            for (int i = 0; i < nextOpenQuestList.Length; i++)
            {
                promotionQuestInfo.nextOpenQuestList.Add(int.Parse(nextOpenQuestList[i]));
            }

            promotionQuestInfo.enterClassType       = int.Parse(split[column++]);
            promotionQuestInfo.enterClassLevel      = int.Parse(split[column++]);
            promotionQuestInfo.requireAP            = int.Parse(split[column++]);

            // reward data
            promotionQuestInfo.rewardID             = split[column++];

            // bool.Parse accepts true or false in any letter case and throws on anything else.
            promotionQuestInfo.isStartingMission    = bool.Parse(split[column++]);
            promotionQuestInfo.promotionLevelUp     = int.Parse(split[column++]);

            promotionQuestInfo.repeatRewardID       = string.Empty;
            promotionQuestInfo.chestRewardID        = string.Empty;
            promotionQuestInfo.gchestRewardID       = string.Empty;

            promotionQuestInfo.minAccountLevel      = 1;
            promotionQuestInfo.autoRunQuestID       = 0;
            // Every promotion quest sits in area 1, so GetQuestInfoFromAreaID(1) on a promotion
            // chapter returns its first quest.
            promotionQuestInfo.areaID               = 1;

            // Three rank entries, so SetQuestProcessInfo can copy up to three clear values into
            // them.
            QuestClearRankData questClearRank       = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.StageClear;
            questClearRank.rewardCash               = 0;
            promotionQuestInfo.questClearRankList.Add(questClearRank);

            questClearRank                          = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.None;
            questClearRank.rewardCash               = 0;
            promotionQuestInfo.questClearRankList.Add(questClearRank);
            questClearRank                          = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.None;
            questClearRank.rewardCash               = 0;
            promotionQuestInfo.questClearRankList.Add(questClearRank);
            
            this._questInfoList.Add(promotionQuestInfo);
            
            ChapterData chapterData = this.GetPromoteChapterData(promotionQuestInfo.chapterID);
            if (chapterData == null)
            {
                GLog.Debug.LogError("Promotion Quest Chapter is None [" + promotionQuestInfo.chapterID + "]");
            }
            else
            {
                chapterData.questList.Add(promotionQuestInfo);
            }

            // Added to _PromoteList even when its chapter was not found, so GetPromoteQuest still
            // finds it.
            _PromoteList.Add(promotionQuestInfo);

        } while (reader.canRead);

    }
    #endregion

    #region Parse Nest Quest Table

    void LoadNestQuestTable()
    {
        TextAsset ta = Resources.Load(NEST_QUEST_TABLE_FILE_NAME) as TextAsset;
        ParseNestQuestTable(ta);
    }

    public IEnumerator LoadNestQuestTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(NEST_QUEST_TABLE_FILE_NAME, false);
            yield return operation;

            this.ParseNestQuestTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(NEST_QUEST_TABLE_FILE_NAME);
            yield return request;

            this.ParseNestQuestTable(request.asset as TextAsset);
        }
    }

    void ParseNestQuestTable(TextAsset ta)
    {
        // Same loop shape as the other parsers, with the nest file's own column order. Whatever
        // else a row says, it becomes category NEST, type NORMAL and repeat REPEAT.
        ByteReader reader = new ByteReader(ta);
        string tempLine = reader.ReadLine();

        StringBuilder sb = new StringBuilder(tempLine);
        sb.Append(" END");

        string buffer = string.Empty;
        int column = 0;

        do
        {
            buffer = reader.ReadLine();
            string[] split = buffer.Split('\t');

            column = 0;

            if (string.Compare(split[column++], sb.ToString()) == 0)
            {
                break;
            }

            column = 0;
            NestQuestInfo nestQuestInfo = new NestQuestInfo();

            nestQuestInfo.chapterID                 = int.Parse(split[column++]);
            nestQuestInfo.questID                   = int.Parse(split[column++]);

            // Even questIDs are flagged hardQuest; 5002 would be hard and 5001 not.
            if (nestQuestInfo.questID % 2 == 0)
            {
                nestQuestInfo.hardQuest = true;
            }

            nestQuestInfo.difficultyLevel           = int.Parse(split[column++]);
            nestQuestInfo.suggestBattlePower        = int.Parse(split[column++]);
            nestQuestInfo.elementalType             = (ElementalType)Enum.Parse(typeof(ElementalType), split[column++], true);
            nestQuestInfo.questNameID               = split[column++];
            nestQuestInfo.descriptionID             = split[column++];
            nestQuestInfo.explainID                 = split[column++];
            nestQuestInfo.missionID                 = int.Parse(split[column++]);
            nestQuestInfo.monsterLevel              = int.Parse(split[column++]);
            nestQuestInfo.requireAP                 = int.Parse(split[column++]);
            nestQuestInfo.openType                  = (QuestOpenType)Enum.Parse(typeof(QuestOpenType), split[column++], true);
            nestQuestInfo.openTypeValue1            = int.Parse(split[column++]);
            nestQuestInfo.openTypeValue2            = int.Parse(split[column++]);

            // The list is parsed here, so each entry must still be an integer, and then cleared
            // further down.
            string[] nextOpenQuestList              = split[column++].Split(',');
            for (int i = 0; i < nextOpenQuestList.Length; i++)
            {
                nestQuestInfo.nextOpenQuestList.Add(int.Parse(nextOpenQuestList[i]));
            }
            nestQuestInfo.rewardID                  = split[column++];
            nestQuestInfo.repeatRewardID            = split[column++];
            
            nestQuestInfo.category                  = QuestCategory.NEST;
            nestQuestInfo.questType                 = QuestType.NORMAL;
            nestQuestInfo.storyID                   = string.Empty;
            nestQuestInfo.repeatType                = QuestRepeatType.REPEAT;
            nestQuestInfo.nextOpenQuestList.Clear(); // 1회차만 오픈된 것을 보여주고 싶으니 다음의 열린 퀘스트는 억제
            nestQuestInfo.chestRewardID             = string.Empty;
            nestQuestInfo.gchestRewardID            = string.Empty;
            nestQuestInfo.minAccountLevel           = 1;
            nestQuestInfo.autoRunQuestID            = 0;
            // Like promotion quests, every nest quest sits in area 1 with account level 1 and no
            // auto-run quest.
            nestQuestInfo.areaID                    = 1;

            QuestClearRankData questClearRank       = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.StageClear;
            questClearRank.rewardCash               = 0;
            nestQuestInfo.questClearRankList.Add(questClearRank);

            questClearRank                          = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.None;
            questClearRank.rewardCash               = 0;
            nestQuestInfo.questClearRankList.Add(questClearRank);
            questClearRank                          = new QuestClearRankData();
            questClearRank.type                     = QuestRankType.None;
            questClearRank.rewardCash               = 0;
            nestQuestInfo.questClearRankList.Add(questClearRank);

            this._questInfoList.Add(nestQuestInfo);
            
            ChapterData chapterData = GetNestChapterData(nestQuestInfo.chapterID);
            if (chapterData == null)
            {
                GLog.Debug.LogError("Nest Quest Chapter is None [" + nestQuestInfo.chapterID + "]");
            }
            else
            {
                chapterData.questList.Add(nestQuestInfo);
            }


            // Added to _nestQuestList even when its chapter was missing.
            this._nestQuestList.Add(nestQuestInfo);
        } while (reader.canRead);
    }
    #endregion

    #region Parse Mission Table
    /// <summary>
    /// 미션 스폰 그룹 데이터 로드
    /// </summary>
    void LoadMissionSpawnGroupTable()
    {
        TextAsset ta = Resources.Load(MISSION_SPAWN_GROUP_TABLE_fILE_NAME) as TextAsset;
        ParseMissionSpawnGroupTable(ta);
    }

    public IEnumerator LoadMissionSpawnGroupTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(MISSION_SPAWN_GROUP_TABLE_fILE_NAME, false);
            yield return operation;

            this.ParseMissionSpawnGroupTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(MISSION_SPAWN_GROUP_TABLE_fILE_NAME);
            yield return request;

            this.ParseMissionSpawnGroupTable(request.asset as TextAsset);
        }
    }

    void ParseMissionSpawnGroupTable(TextAsset ta)
    {
        // Hands one shared reader to each mission in list order, so every ReadSpawnGroup call
        // continues where the previous one left the reader. The spawn-group blocks must therefore
        // appear in the same order as the missions in MissionData. A missing asset leaves every
        // mission without spawn groups.
        if (ta != null)
        {
            ByteReader reader = new ByteReader(ta);

            for (int i = 0; i < this._missionInfoList.Count; ++i)
            {
                this._missionInfoList[i].ReadSpawnGroup(reader);
            }
        }
    }

    /// <summary>
    /// 미션 데이터 로드
    /// </summary>
    void LoadMissionTable()
    {
        TextAsset ta = Resources.Load(MISSION_DATA_TABLE_FILE_NAME) as TextAsset;
        ParseMissionTable(ta);
    }

    public IEnumerator LoadMissionTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(MISSION_DATA_TABLE_FILE_NAME, false);
            yield return operation;

            this.ParseMissionTable(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(MISSION_DATA_TABLE_FILE_NAME);
            yield return request;

            this.ParseMissionTable(request.asset as TextAsset);
        }
    }

    /// <summary>
    /// 미션 데이터 파싱
    /// </summary>
    void ParseMissionTable(TextAsset ta)
    {
        // Each mission is a header row followed by variable-length blocks: missionTypeDataCount
        // target rows, hardModeMissionTypeDataCount hard target rows, one option row, then
        // zoneDataCount zone blocks read by ZoneData.ReadData. The header counts decide how many
        // following lines belong to the mission, so a wrong count shifts every later mission.
        ByteReader reader = new ByteReader(ta);
        string tempLine = reader.ReadLine();

        // Unlike the other parsers, tabs are stripped from the first line before building the end
        // marker; a first line of A, tab, B gives the marker AB END.
        tempLine = tempLine.Replace("\t", string.Empty);
        StringBuilder sb = new StringBuilder(tempLine);
        sb.Append(" END");

        string buffer = string.Empty;
        int column = 0;

        int missionTypeDataCount = 0;
        int hardModeMissionTypeDataCount = 0;
        int zoneDataCountDataCount = 0;

        do
        {
            buffer = reader.ReadLine();

            // Counts trailing tab characters so they can be cut off; a row ending in two tabs
            // loses both, and Split then yields no empty trailing cells.
            int tabCount = 0;
            for (int i = buffer.Length - 1; i >= 0; --i)
            {
                if (buffer[i] == 0x09)
                {
                    ++tabCount;
                }
                else
                {
                    break;
                }
            }

            if (tabCount > 0)
            {
                buffer = buffer.Substring(0, buffer.Length - tabCount);
            }

            string[] split = buffer.Split('\t');
            
            column = 0;
            if (string.Compare(split[column++], sb.ToString()) == 0)
            {
                break;
            }

            column = 0;
            MissionInfo missionInfo = new MissionInfo();

            // Header row cells: ID, numeric mission type, reward ID, the three block counts,
            // string key and visual script ID.
            missionInfo.missionId                       = int.Parse(split[column++]);
            missionInfo.missionType                     = (MissionType)(int.Parse(split[column++]));
            missionInfo.rewardId                        = split[column++];
            missionTypeDataCount                        = int.Parse(split[column++]);
            hardModeMissionTypeDataCount                = int.Parse(split[column++]);
            zoneDataCountDataCount                      = int.Parse(split[column++]);
            missionInfo.stringKeyID                     = split[column++];
            missionInfo.visualScriptID                  = split[column++];

            for (int i = 0; i < missionTypeDataCount; ++i)
            {
                MissionTypeData missionTypeData = null;

                // NORMAL and NEST missions share the normal target data class; DEFENSE uses its
                // own.
                switch (missionInfo.missionType)
                {
                    case MissionType.NORMAL:
                    case MissionType.NEST:
                        missionTypeData = new MissionTypeDataNormal();
                        break;
                    case MissionType.DEFENSE:
                        missionTypeData = new MissionTypeDataDefense();
                        break;
                }

                buffer = reader.ReadLine();
                split = buffer.Split('\t');

                // Each target row holds the hard-mode flag, the target ID and the target count;
                // further cells are not read.
                missionTypeData.isHardMode              = bool.Parse(split[0]);
                missionTypeData.targetId                = split[1];
                missionTypeData.targetCount             = int.Parse(split[2]);

                missionInfo.missionTypeDataList.Add(missionTypeData);
            }

            for (int i = 0; i < hardModeMissionTypeDataCount; ++i)
            {
                MissionTypeData missionHardTypeData = null;

                // The hard target rows use the same class choice and row layout as the normal
                // targets above.
                switch (missionInfo.missionType)
                {
                    case MissionType.NORMAL:
                    case MissionType.NEST:
                        missionHardTypeData = new MissionTypeDataNormal();
                        break;
                    case MissionType.DEFENSE:
                        missionHardTypeData = new MissionTypeDataDefense();
                        break;
                }

                buffer = reader.ReadLine();
                split = buffer.Split('\t');

                missionHardTypeData.isHardMode          = bool.Parse(split[0]);
                missionHardTypeData.targetId            = split[1];
                missionHardTypeData.targetCount         = int.Parse(split[2]);

                missionInfo.missionHardTypeDataList.Add(missionHardTypeData);
            }

            // WAVE and SURVIVE missions get one extra target that is not read from the file, with
            // an empty ID and a count of 1, appended after any targets read above.
            MissionTypeData missionTypeData2 = null;

            if (missionInfo.missionType == MissionType.WAVE)
            {
                missionTypeData2 = new MissionTypeDataWave();
            }

            else if (missionInfo.missionType == MissionType.SURVIVE)
            {
                missionTypeData2 = new MissionTypeDataSurvive();
            }

            if (missionTypeData2 != null)
            {
                missionTypeData2.targetId               = string.Empty;
                missionTypeData2.targetCount            = 1;

                missionInfo.missionTypeDataList.Add(missionTypeData2);
            }

            // The option row is always present and is either HAS_NO_OPTION or pairs of option
            // number and target value. Cells 3, 50, 7, 2 give option 3 with 50 and option 7 with
            // 2, so the row needs an even number of cells.
            buffer = reader.ReadLine();
            
            tabCount = 0;
            for (int i = buffer.Length - 1; i >= 0; --i)
            {
                if (buffer[i] == 0x09)
                {
                    ++tabCount;
                }
                else
                {
                    break;
                }
            }

            if (tabCount > 0)
            {
                buffer = buffer.Substring(0, buffer.Length - tabCount);
            }
            // Trailing tabs were trimmed first, so HAS_NO_OPTION followed by tabs still matches.
            if (string.Compare(buffer, "HAS_NO_OPTION") != 0 )
            {
                split = buffer.Split('\t');

                for (int i = 0; i < split.Length; i += 2)
                {
                    MISSION_OPTION missionOption = (MISSION_OPTION)(int.Parse(split[i]));
                    MissionOptionData missionOptionData = new MissionOptionData(missionOption);

                    missionOptionData.targetValue = int.Parse(split[i + 1]);
                    missionInfo.missionOptionDataList.Add(missionOptionData);
                }
            }

            // ZoneData.ReadData reads from the same reader, so the next mission's header row
            // starts after the last zone block.
            for (int i = 0; i < zoneDataCountDataCount; ++i)
            {
                ZoneData zoneData = new ZoneData();
                zoneData.ReadData(reader, missionInfo.missionId);

                missionInfo.zoneDataList.Add(zoneData);
            }

            this._missionInfoList.Add(missionInfo);

        } while (reader.canRead);
    }
    #endregion

    #region 챕터 클리어 연출

    //챕터 클리어 연출 데이터 저장
    public void SaveClearChapterEffectData(ChapterData clearChapterData, bool isShowed)
    {
        // Stores one PlayerPrefs string of player key, category number, chapter ID and shown flag
        // joined by semicolons. There is one key per season family, so a newer save replaces an
        // older pending one; chapter 4 not yet shown ends in ;4;0.
        string playerKey = (string)GameManager.instance.playerData.guid;
        string chapterClearEffectKey = "CHAPTER_CLEAR_EFFECT";

        // The key is chosen from the chapter's own season here, while LoadClearChapterEffectData
        // chooses it from the current season.
        if (QuestManager.instance.isSeason2Chapter(clearChapterData.chapterID))
        {
            chapterClearEffectKey = "CHAPTER_CLEAR_EFFECT_SEASON2";
        }

        PlayerPrefs.SetString(chapterClearEffectKey, string.Format("{0};{1};{2};{3}", playerKey, (int)clearChapterData.category, clearChapterData.chapterID, (isShowed == true) ? 1 : 0));
    }

    //챕터 클리어 연출 데이터 불러오기
    public ChapterData LoadClearChapterEffectData()
    {
        // Returns the pending cleared chapter only when the stored key matches the current
        // player's guid, the stored category equals QuestManager's current category and the shown
        // flag is not 1. Another player's entry is deleted; a category mismatch or an already
        // shown entry is kept. Only MAIN and HARD resolve to a chapter.
        string chapterClearEffectKey = "CHAPTER_CLEAR_EFFECT";
        if (QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2)
        {
            chapterClearEffectKey = "CHAPTER_CLEAR_EFFECT_SEASON2";
        }

        if (PlayerPrefs.HasKey(chapterClearEffectKey))
        {
            // Expects the four semicolon-separated parts written by SaveClearChapterEffectData.
            string[] data = PlayerPrefs.GetString(chapterClearEffectKey).Split(';');
            string dataPlayerKey = data[0];                          // playerKey;chapterCategory;chapterID;isShowed;
            QuestCategory dataChapterCategory = (QuestCategory)int.Parse(data[1]);
            int dataChapterID = int.Parse(data[2]);

            if ((PlayerKeyType)dataPlayerKey == GameManager.instance.playerData.guid)
            {
                if (dataChapterCategory != QuestManager.instance.currentQuestCategory)
                    return null;

                if (data[3] == "1")     // isShowed
                    return null;

                ChapterData retData = null;

                switch (dataChapterCategory)
                {
                    case QuestCategory.MAIN:
                        retData = GetMainChapterData(dataChapterID);
                        break;
                    case QuestCategory.HARD:
                        retData = GetHardChapterData(dataChapterID);
                        break;
                    default:
                        break;
                }

                return retData;
            }
            else
            {
                PlayerPrefs.DeleteKey(chapterClearEffectKey);
            }
        }

        return null;
    }
    #endregion

    #region 챕터 오픈 연출

    //챕터 오픈 연출 데이터 저장
    public void SaveChapterOpenEffectData(ChapterData chapterData, bool isShowed)
    {
        // Same storage format as the clear effect, under separate keys so a pending open effect
        // and a pending clear effect can coexist.
        string playerKey = (string)GameManager.instance.playerData.guid;

        string chapterOpenEffectKey = "CHAPTER_OPEN_EFFECT";
        if (QuestManager.instance.isSeason2Chapter(chapterData.chapterID))
        {
            chapterOpenEffectKey = "CHAPTER_OPEN_EFFECT_SEASON2";
        }

        PlayerPrefs.SetString(chapterOpenEffectKey, string.Format("{0};{1};{2};{3}", playerKey, (int)chapterData.category, chapterData.chapterID, (isShowed == true) ? 1 : 0));
    }

    //챕터 오픈 연출 데이터 불러오기
    public ChapterData LoadChapterOpenEffectData()
    {
        // Finds the last opened chapter, hard first then main, and decides whether its open effect
        // should play. Main chapter 1 never plays. A stored entry for this player and chapter
        // returns null when shown, or the chapter when unshown and its area-1 quest is ABLE. Any
        // other stored entry is deleted and the method calls itself once more.
        ChapterData retData = GetLastChapterData();

        if (retData != null && retData.chapterID == 1 && retData.category == QuestCategory.MAIN)
            return null;  // 1챕터 오픈은 체크 하지 않는다

        string chapterOpenEffectKey = "CHAPTER_OPEN_EFFECT";
        if (QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2)
        {
            chapterOpenEffectKey = "CHAPTER_OPEN_EFFECT_SEASON2";
        }

        if (PlayerPrefs.HasKey(chapterOpenEffectKey))
        {
            // With no opened chapter the stored entry is left alone and null is returned.
            if (retData != null)    //해금할 챕터가 없을 수도 있으므로
            {
                string[] data = PlayerPrefs.GetString(chapterOpenEffectKey).Split(';');
                string dataPlayerKey = data[0];                    // playerKey;chapterCategory;chapterID;isShowed;
                int dataChapterCategory = int.Parse(data[1]);
                int dataChapterID = int.Parse(data[2]);

                if ((PlayerKeyType)dataPlayerKey == GameManager.instance.playerData.guid &&
                    dataChapterCategory == (int)retData.category && dataChapterID == retData.chapterID)
                {
                    if (data[3] == "1")     // isShowed
                        return null;

                    //연출
                    //오픈되는 챕터에 '아지트'가 있으면 연출 한다
                    QuestInfo agitQuest = retData.questList.Find(x => x.areaID == 1);
                    if (agitQuest != null)
                    {
                        if (agitQuest.questProcess == QuestProcess.ABLE)
                            return retData;
                    }
                }

                // Reached for another player's entry, another chapter's entry, or an unshown entry
                // whose area-1 quest is missing or not ABLE. After the delete, the recursive call
                // finds no key and takes the branch below.
                PlayerPrefs.DeleteKey(chapterOpenEffectKey);

                //추가 검사
                return LoadChapterOpenEffectData();
            }
        }
        else
        {
            // 개편을 대비한 마이그레이션 코드

            //오픈되는 챕터에 '아지트'가 있으면 연출 한다
            QuestInfo agitQuest = null;
            if (retData != null)
            {
                // A chapter with no area-1 quest is returned without writing an entry. Otherwise
                // an entry is written as shown when that quest is not ABLE, so later calls return
                // null until another chapter becomes the last opened one.
                agitQuest = retData.questList.Find(x => x.areaID == 1);
            }

            if (agitQuest != null)
            {
                SaveChapterOpenEffectData(retData, (agitQuest.questProcess == QuestProcess.ABLE ? false : true));

                if (agitQuest.questProcess != QuestProcess.ABLE)
                    retData = null;
            }
        }

        return retData;
    }

    // 마지막 시즌의 마지막 챕터 데이터를 가져온다. (메인 끝나면 하드로 넘어가서)
    ChapterData GetLastChapterData()
    {
        // Prefers the highest open current-season hard chapter and falls back to main when none is
        // open. If neither has one, key 0 is looked up, which gives null unless a main chapter
        // uses ID 0.
        var category = QuestCategory.HARD;
        int chapterID = GetLastOpenChapter(category);
        if (chapterID == 0)
        {
            category = QuestCategory.MAIN;
            chapterID = GetLastOpenChapter(category);
        }

        return category == QuestCategory.MAIN ? GetMainChapterData(chapterID) : GetHardChapterData(chapterID);
    }
    #endregion

    public bool IsAllChapterCleared()
    {
        // Checks only the chapter with the highest ID: among hard chapters when the season is
        // HARD, among main chapters for SEASON_2, and false for any other season or an empty
        // dictionary. Example: main chapters 1 to 20 in SEASON_2 reduce to whether chapter 20
        // passes IsChapterClear.
        ChapterData lastChapter = null;
        if(QuestManager.instance.currQuestSeason == QuestSeason.HARD)
        {
            foreach(ChapterData tData in this._hardChapterList.Values)
            {
                if(lastChapter == null || lastChapter.chapterID < tData.chapterID)
                {
                    lastChapter = tData;
                }
            }
        }
        else if(QuestManager.instance.currQuestSeason == QuestSeason.SEASON_2)
        {
            foreach (ChapterData tData in this._mainChapterList.Values)
            {
                if (lastChapter == null || lastChapter.chapterID < tData.chapterID)
                {
                    lastChapter = tData;
                }
            }
        }
        else
        {
            return false;
        }

        if (lastChapter == null)
        {
            return false;
        }

        return IsChapterClear(lastChapter.questList);
    }
}
