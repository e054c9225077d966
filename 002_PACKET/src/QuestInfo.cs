/*
 * Plain data records describing a quest and its per-rank clear and hard-mode effect state.
 * QuestInfo has two helpers that summarize that state, and its subclasses add fields for promotion
 * and nest quests.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtevik;


public class QuestClearRankData
{
    public QuestRankType type;
    public int rewardCash;
    public int clear;
}

public class HardModeEffectTypeData
{
    public string type;
    public int clear;
    public int select;
}

public class QuestInfo
{
    public QuestCategory category;
    public QuestType questType = QuestType.NORMAL;

    public int chapterID;
    public int questID;
    public int difficultyLevel;
    public int suggestBattlePower;
    public string questNameID;
    public string descriptionID;
    public string questImage;
    public QuestProcess questProcess;
    public string storyID;

    public int missionID;
    public int monsterLevel;
    public ElementalType elementalType;

    public QuestRepeatType repeatType;
    public string rewardID;
    public string repeatRewardID;
    public string[] hardRewardID;
    public string chestRewardID;
    public string gchestRewardID;
    public string[] treasureRewardID;

    public int requireAP;
    public int minAccountLevel;

    public List<int> nextOpenQuestList = new List<int>();
    public QuestOpenType openType;
    public int openTypeValue1;
    public int openTypeValue2;

    public int nextQuestID;
    public int autoRunQuestID;

    public List<QuestClearRankData> questClearRankList = new List<QuestClearRankData>();
    public List<HardModeEffectTypeData> hardModeEffectTypeList = new List<HardModeEffectTypeData>();

    public int areaID;
    public bool needQuestOpen;

    /// <summary>
    /// Comparison for List.Sort that puts higher clear counts first. With clear values 3 and 1, the
    /// 3 entry sorts before the 1; equal counts compare as 0.
    /// </summary>
    public int SortClearRankData(QuestClearRankData clearRankA, QuestClearRankData clearRankB)
    {
        if (clearRankA.clear > clearRankB.clear)
            return -1;
        else if (clearRankA.clear == clearRankB.clear)
            return 0;

        return 1;
    }

    public List<int> GetQuestClearDataList()
    {
        List<int> questClearDataList = new List<int>();

        // Hard quests report one 0/1 flag per effect entry. The flag is 0 only when the rank at
        // the same index has clear <= 0 and the effect has select <= 0, so clear 0 with select 2
        // gives 1. questClearRankList must hold at least as many entries as
        // hardModeEffectTypeList.
        if (category == QuestCategory.HARD)
        {
            for (int i = 0; i < hardModeEffectTypeList.Count; i++)
            {
                questClearDataList.Add((questClearRankList[i].clear <= 0 && hardModeEffectTypeList[i].select <= 0) ? 0 : 1);
            }
        }
        else
        {
            // Other categories copy each rank's raw clear value, in list order.
            for (int i = 0; i < questClearRankList.Count; i++)
            {
                questClearDataList.Add(questClearRankList[i].clear);
            }
        }

        return questClearDataList;
    }

    /// <summary>
    /// Counts hard-mode effects whose select is above 0, so selects 1, 0 and 2 give 2. For any
    /// other category the result is 0.
    /// </summary>
    public int GetSelectEffectCount()
    {
        int selectMaxCount = 0;

        if (category == QuestCategory.HARD)
        {
            for (int i = 0; i < hardModeEffectTypeList.Count; i++)
            {
                if (hardModeEffectTypeList[i].select > 0)
                    selectMaxCount++;
            }
        }

        return selectMaxCount;
    }
}

public class PromoteQuestInfo : QuestInfo
{
    public int enterClassType;
    public int enterClassLevel;
    public int promotionLevelUp;

    public bool isStartingMission;
}

public class NestQuestInfo : QuestInfo
{
    public string explainID;
    public bool hardQuest;
}
