/*
 * Groups every kind of reward received from a quest: item, equipment and avatar lists plus drop,
 * treasure, boost, boss-parts, event-monster and first-clear data.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 퀘스트 보상 전체를 담기 위한 Class
/// </summary>
public class QuestRewardRecvItemData
{
    public List<JsonRewardItem> rewardItemList;
    public List<EquipData> rewardEquipList;
    public List<AvatarData> rewardAvatarList;

    public JsonQuestRewardData rewardDropData;
    public List<JsonQuestTreasureData> rewardDropDataTreasure;

    public JsonQuestBoostRewardData boostRewardDropData;
    public List<JsonBossPartsRewardData> bossPartsRewardDropData;
    public List<JsonEventMonsterData> eventMonsterRewardDropData;
    public JsonQuestFirstClearRewardData firstClearRewardData;

    public bool IsNullRewardList;

    /// <summary>
    /// Sets all nine reward references to null, so readers must null-check each one;
    /// IsNullRewardList keeps its value.
    /// </summary>
    public void ClearRewardRecvItemData()
    {
        rewardItemList = null;
        rewardEquipList = null;
        rewardAvatarList = null;
        rewardDropData = null;
        rewardDropDataTreasure = null;
        boostRewardDropData = null;
        bossPartsRewardDropData = null;
        eventMonsterRewardDropData = null;
        firstClearRewardData = null;
    }
}
