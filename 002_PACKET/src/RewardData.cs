/*
 * Accumulates one reward: currency and experience totals, a colosseum result, per-character
 * experience and item entries. Callers fill it from JSON with MakeRewardItemFromJsonRewardItem,
 * merge another reward with AddReward, and reset it with Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardData
{
    public struct RewardItem
    {
        public int itemId;
        public int minLevel;
        public int maxLevel;
        public int minGrade;
        public int maxGrade;
        public int minTier;
        public int maxTier;
        public int minCount;
        public int maxCount;
        public int ratio;
        public int recvCount;
    }

    public class RewardExp
    {
        public CharacterKeyType _characterGUID;
        public int _characterPromotionLevel;
        public int _characterLevel;
        public int _characterExp;
    }

    /// <summary>
    /// This struct holds a list reference, so copying the struct copies the reference and both
    /// copies share one RewardRawData list.
    /// </summary>
    public struct RewardColosseum
    {
        public int Ranking;
        public int Score;
        public int GetScore;
        public int Grade;
        public List<PvpRewardRawData> RewardRawData;
    }

    public string rewardId;
    public int gold;
    public int cash;
    public int accountExp;
    public int adventurePoint;
    public int characterExp;
    public int characterSP;
    public int equipExp;
    public RewardColosseum rewardColosseum;
    public List<string> equipGroupList = new List<string>();
    public List<int> etcItemIdList = new List<int>();
    public List<RewardExp> rewardExpList = new List<RewardExp>();
    public List<RewardItem> rewardItemList = new List<RewardItem>();

    /// <summary>
    /// Linear search that returns the first entry whose guid matches, or null when none matches or
    /// the list is null.
    /// </summary>
    public RewardExp GetRewardExp(CharacterKeyType guid)
    {
        if (rewardExpList == null)
        {
            return null;
        }

        for (int i = 0; i < rewardExpList.Count; i++)
        {
            if (rewardExpList[i]._characterGUID == guid)
            {
                return rewardExpList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Replaces the item list. Only ItemID and ItemCount are copied, and the other fields stay 0
    /// from default. Entries with a count of 0 or less are dropped, so counts 3, 0 and -1 leave one
    /// item.
    /// </summary>
    public void MakeRewardItemFromJsonRewardItem(List<JsonRewardItem> jsonRewards)
    {
        rewardItemList.Clear();
        for (int i = 0; i < jsonRewards.Count; ++i)
        {
            RewardItem rewardItem = default(RewardItem);

            rewardItem.itemId = jsonRewards[i].ItemID;
            rewardItem.recvCount = jsonRewards[i].ItemCount;

            if (rewardItem.recvCount > 0)
                rewardItemList.Add(rewardItem);
        }
    }

    /// <summary>
    /// Adds only gold, cash, accountExp, characterExp and equipExp. Every item of the other reward
    /// is appended without merging equal item ids, so the same id can then appear twice.
    /// </summary>
    public void AddReward(RewardData rewardData)
    {
        gold += rewardData.gold;
        cash += rewardData.cash;
        accountExp += rewardData.accountExp;
        characterExp += rewardData.characterExp;
        equipExp += rewardData.equipExp;

        for (int i = 0; i < rewardData.rewardItemList.Count; i++)
        {
            RewardItem rewardItem;
            rewardItem.itemId = rewardData.rewardItemList[i].itemId;
            rewardItem.minLevel = rewardData.rewardItemList[i].minLevel;
            rewardItem.maxLevel = rewardData.rewardItemList[i].maxLevel;
            rewardItem.minGrade = rewardData.rewardItemList[i].minGrade;
            rewardItem.maxGrade = rewardData.rewardItemList[i].maxGrade;
            rewardItem.minTier = rewardData.rewardItemList[i].minTier;
            rewardItem.maxTier = rewardData.rewardItemList[i].maxTier;
            rewardItem.minCount = rewardData.rewardItemList[i].minCount;
            rewardItem.maxCount = rewardData.rewardItemList[i].maxCount;
            rewardItem.ratio = rewardData.rewardItemList[i].ratio;
            rewardItem.recvCount = rewardData.rewardItemList[i].recvCount;

            rewardItemList.Add(rewardItem);
        }
    }

    /// <summary>
    /// Zeroes the five totals that AddReward sums and empties the item and experience lists; other
    /// fields keep their values.
    /// </summary>
    public void Init()
    {
        gold = 0;
        cash = 0;
        accountExp = 0;
        characterExp = 0;
        equipExp = 0;

        rewardItemList.Clear();
        rewardExpList.Clear();
    }
}
