using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drops the server decided at quest start, handed to the monsters as they spawn: zone
/// treasure boxes (separate rewards) and event monsters come per zone and spawn id; each can be
/// taken once.
/// </summary>
public class MonsterDropManager
{
    public class DropInfoDataItem
    {
        public int m_ItemId;
        public int m_ItemCount;
        public int m_ItemGrade;
    }

    public class MonsterDropInfo
    {
        public string m_MonsterId = string.Empty;
        public int m_MonsterGrade;
        public int m_GoldBonus;
        public List<DropInfoDataItem> m_Equipments = new List<DropInfoDataItem>();
        public List<DropInfoDataItem> m_EtcItems = new List<DropInfoDataItem>();
    }

    private static MonsterDropManager _instance;

    // Rewards already handed out, by zone and spawn id.
    private readonly HashSet<string> _popped = new HashSet<string>();

    public static MonsterDropManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new MonsterDropManager();
            return _instance;
        }
    }

    private static string Key(int zoneId, int spawnId)
    {
        return zoneId + ":" + spawnId;
    }

    private static JsonZoneReward FindReward<T>(List<T> list, int zoneId, int spawnId, string monsterId, System.Func<T, string> zoneOf, System.Func<T, List<JsonZoneReward>> rewardsOf)
    {
        if (list == null)
            return null;

        for (int i = 0; i < list.Count; ++i)
        {
            int id;
            if (int.TryParse(zoneOf(list[i]), out id) == false || id != zoneId)
                continue;

            List<JsonZoneReward> rewards = rewardsOf(list[i]);
            if (rewards == null)
                continue;
            for (int j = 0; j < rewards.Count; ++j)
            {
                if (rewards[j].SpawnID == spawnId && (string.IsNullOrEmpty(rewards[j].MonsterID) || rewards[j].MonsterID == monsterId))
                    return rewards[j];
            }
        }
        return null;
    }

    private JsonZoneReward FindTreasure(int zoneId, int spawnId, string monsterId)
    {
        if (QuestManager.instance == null || QuestManager.instance.processQuestRecvItemData == null)
            return null;
        return FindReward(QuestManager.instance.processQuestRecvItemData.rewardDropDataTreasure, zoneId, spawnId, monsterId, x => x.ZoneID, x => x.ZoneReward);
    }

    private JsonZoneReward FindEvent(int zoneId, int spawnId, string monsterId)
    {
        if (QuestManager.instance == null || QuestManager.instance.processQuestRecvItemData == null)
            return null;
        return FindReward(QuestManager.instance.processQuestRecvItemData.eventMonsterRewardDropData, zoneId, spawnId, monsterId, x => x.ZoneID, x => x.ZoneReward);
    }

    public bool HasSeparatedRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        return _popped.Contains(Key(zoneId, spawnId)) == false && FindTreasure(zoneId, spawnId, monsterId) != null;
    }

    /// <summary>
    /// Boss part rewards come with the boss's own reward entry, so a boss part monster is a
    /// treasure entry marked as not a treasure box.
    /// </summary>
    public bool HasBossPartsRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        if (_popped.Contains(Key(zoneId, spawnId)))
            return false;
        JsonZoneReward reward = FindTreasure(zoneId, spawnId, monsterId);
        return reward != null && reward.IsTreasureBox == false;
    }

    public bool HasEventRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        return _popped.Contains(Key(zoneId, spawnId)) == false && FindEvent(zoneId, spawnId, monsterId) != null;
    }

    /// <summary>
    /// Takes the reward of the spawn (treasure first, then event); null once taken.
    /// </summary>
    public MonsterDropInfo PopRandomMonsterDropInfo(int zoneId, int spawnId, string monsterId)
    {
        string key = Key(zoneId, spawnId);
        if (_popped.Contains(key))
            return null;

        JsonZoneReward reward = FindTreasure(zoneId, spawnId, monsterId) ?? FindEvent(zoneId, spawnId, monsterId);
        if (reward == null)
            return null;

        _popped.Add(key);
        return ToDropInfo(reward);
    }

    /// <summary>
    /// Ordinary monsters carry no drop of their own; the quest reward comes with the clear.
    /// </summary>
    public MonsterDropInfo PopMonsterDropInfo(string monsterId)
    {
        return null;
    }

    private static MonsterDropInfo ToDropInfo(JsonZoneReward reward)
    {
        MonsterDropInfo info = new MonsterDropInfo();
        info.m_MonsterId = reward.MonsterID;
        int grade;
        if (int.TryParse(reward.MonsterGrade, out grade) == false)
        {
            try { grade = (int)(MonsterGrade)System.Enum.Parse(typeof(MonsterGrade), reward.MonsterGrade, true); }
            catch (System.Exception) { grade = 0; }
        }
        info.m_MonsterGrade = Mathf.Clamp(grade, 0, UIProperty.DROP_3D_FX_GOLD.Length - 1);

        JsonQuestRewardData data = reward.RewardData;
        if (data == null)
            return info;

        if (data.Player != null)
            info.m_GoldBonus = data.Player.Gold;

        if (data.EquipmentData != null)
        {
            for (int i = 0; i < data.EquipmentData.Count; ++i)
            {
                DropInfoDataItem item = new DropInfoDataItem();
                item.m_ItemId = data.EquipmentData[i].EquipmentID;
                item.m_ItemCount = 1;
                item.m_ItemGrade = Mathf.Clamp(data.EquipmentData[i].Grade, 0, UIProperty.DROP_3D_FX_EQUIPMENT.Length - 1);
                info.m_Equipments.Add(item);
            }
        }

        if (data.ItemData != null)
        {
            for (int i = 0; i < data.ItemData.Count; ++i)
            {
                DropInfoDataItem item = new DropInfoDataItem();
                item.m_ItemId = data.ItemData[i].ItemID;
                item.m_ItemCount = data.ItemData[i].ItemCount;
                item.m_ItemGrade = 0;
                info.m_EtcItems.Add(item);
            }
        }
        return info;
    }

    /// <summary>
    /// Every drop effect a mission may show, for preloading. Asked once as a mission loads, so
    /// the rewards taken in the previous mission are forgotten here.
    /// </summary>
    public List<string> GetUsedFXPathList()
    {
        _popped.Clear();

        List<string> result = new List<string>();
        AddUnique(result, UIProperty.DROP_3D_FX_GOLD);
        AddUnique(result, UIProperty.DROP_3D_FX_EQUIPMENT);
        AddUnique(result, UIProperty.DROP_3D_FX_ETC_ITEM);
        return result;
    }

    private static void AddUnique(List<string> list, string[] names)
    {
        for (int i = 0; i < names.Length; ++i)
        {
            if (list.Contains(names[i]) == false)
                list.Add(names[i]);
        }
    }
}
