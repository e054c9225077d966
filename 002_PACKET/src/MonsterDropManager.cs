using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drops the server decided at quest start, handed to the monsters as they spawn: zone
/// treasure boxes (separate rewards), boss parts and event monsters come per zone and spawn id,
/// each taken once; the quest's own reward is shared out over the mission's other monsters.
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

    // What is left of the quest reward for the plain monsters still to spawn.
    private JsonQuestRewardData _plainSource;
    private int _plainShares;
    private int _plainGold;
    private readonly Queue<DropInfoDataItem> _plainEquipments = new Queue<DropInfoDataItem>();
    private readonly Queue<DropInfoDataItem> _plainEtcItems = new Queue<DropInfoDataItem>();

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

    private JsonZoneReward FindBossParts(int zoneId, int spawnId, string monsterId)
    {
        if (QuestManager.instance == null || QuestManager.instance.processQuestRecvItemData == null)
            return null;
        return FindReward(QuestManager.instance.processQuestRecvItemData.bossPartsRewardDropData, zoneId, spawnId, monsterId, x => x.ZoneID, x => x.ZoneBossReward);
    }

    private JsonZoneReward FindEvent(int zoneId, int spawnId, string monsterId)
    {
        if (QuestManager.instance == null || QuestManager.instance.processQuestRecvItemData == null)
            return null;
        return FindReward(QuestManager.instance.processQuestRecvItemData.eventMonsterRewardDropData, zoneId, spawnId, monsterId, x => x.ZoneID, x => x.ZoneReward);
    }

    private JsonZoneReward FindSpawnReward(int zoneId, int spawnId, string monsterId)
    {
        return FindTreasure(zoneId, spawnId, monsterId) ?? FindBossParts(zoneId, spawnId, monsterId) ?? FindEvent(zoneId, spawnId, monsterId);
    }

    public bool HasSeparatedRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        return _popped.Contains(Key(zoneId, spawnId)) == false && FindTreasure(zoneId, spawnId, monsterId) != null;
    }

    public bool HasBossPartsRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        return _popped.Contains(Key(zoneId, spawnId)) == false && FindBossParts(zoneId, spawnId, monsterId) != null;
    }

    public bool HasEventRewardMonster(int zoneId, int spawnId, string monsterId)
    {
        return _popped.Contains(Key(zoneId, spawnId)) == false && FindEvent(zoneId, spawnId, monsterId) != null;
    }

    /// <summary>
    /// Takes the reward of the spawn (treasure first, then boss parts, then event); null once taken.
    /// </summary>
    public MonsterDropInfo PopRandomMonsterDropInfo(int zoneId, int spawnId, string monsterId)
    {
        string key = Key(zoneId, spawnId);
        if (_popped.Contains(key))
            return null;

        JsonZoneReward reward = FindSpawnReward(zoneId, spawnId, monsterId);
        if (reward == null)
            return null;

        _popped.Add(key);
        return ToDropInfo(reward);
    }

    /// <summary>
    /// A plain monster's share of the quest reward: the gold split evenly over the mission's plain
    /// monsters (the last share takes the remainder), one equipment and one item each while they
    /// last. Null when the mission's shares are all taken or the share holds nothing.
    /// </summary>
    public MonsterDropInfo PopMonsterDropInfo(string monsterId)
    {
        QuestRewardRecvItemData recv = QuestManager.instance != null ? QuestManager.instance.processQuestRecvItemData : null;
        if (recv == null || recv.rewardDropData == null)
            return null;
        if (_plainSource != recv.rewardDropData)
            FillPlainShares(recv.rewardDropData);
        if (_plainShares <= 0)
            return null;

        MonsterDropInfo info = new MonsterDropInfo();
        info.m_MonsterId = monsterId;
        MonsterStat stat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, 1);
        info.m_MonsterGrade = stat == null ? 0 : Mathf.Clamp((int)stat.monsterGrade, 0, UIProperty.DROP_3D_FX_GOLD.Length - 1);
        info.m_GoldBonus = _plainGold / _plainShares;
        _plainGold -= info.m_GoldBonus;
        --_plainShares;
        if (_plainEquipments.Count > 0)
            info.m_Equipments.Add(_plainEquipments.Dequeue());
        if (_plainEtcItems.Count > 0)
            info.m_EtcItems.Add(_plainEtcItems.Dequeue());

        if (info.m_GoldBonus <= 0 && info.m_Equipments.Count == 0 && info.m_EtcItems.Count == 0)
            return null;
        return info;
    }

    private void FillPlainShares(JsonQuestRewardData reward)
    {
        _plainSource = reward;
        MonsterDropInfo all = ToDropInfo(new JsonZoneReward { RewardData = reward, MonsterGrade = "0" });
        _plainGold = all.m_GoldBonus;
        _plainEquipments.Clear();
        _plainEtcItems.Clear();
        for (int i = 0; i < all.m_Equipments.Count; ++i)
            _plainEquipments.Enqueue(all.m_Equipments[i]);
        for (int i = 0; i < all.m_EtcItems.Count; ++i)
            _plainEtcItems.Enqueue(all.m_EtcItems[i]);
        _plainShares = CountPlainMonsters(QuestManager.instance.processMissionInfo);
    }

    /// <summary>
    /// Monsters of the mission's fixed spawn groups that take the plain branch of the spawn: not
    /// defense targets or hard-mode monsters left out, and not the one per spawn that carries a
    /// spawn reward.
    /// </summary>
    private int CountPlainMonsters(MissionInfo mission)
    {
        int count = 0;
        if (mission == null)
            return count;

        for (int z = 0; z < mission.zoneDataList.Count; ++z)
        {
            ZoneData zone = mission.zoneDataList[z];
            for (int g = 0; g < zone.spawnGroupList.Count; ++g)
            {
                Valtevik.SpawnGroup group = zone.spawnGroupList[g];
                if (group.isRandomGroup)
                    continue;
                for (int m = 0; m < group.monsterInfos.Count; ++m)
                {
                    Valtevik.SpawnGroup.MonsterInfo monster = group.monsterInfos[m];
                    if ((monster.isHardMode && HardModeMonstersSpawn() == false) || monster.IsDefenseType())
                        continue;
                    count += monster.monsterCount;
                    if (monster.monsterCount > 0 && FindSpawnReward(zone.zoneId, group.id, monster.monsterId) != null)
                        --count;
                }
            }
        }
        return count;
    }

    // As MonsterInfoController.Spawn: hard-mode monsters stay out of the story categories and of
    // nest quests that are not hard.
    private static bool HardModeMonstersSpawn()
    {
        QuestManager quests = QuestManager.instance;
        switch (quests.GetProcessQuestCategory())
        {
            case QuestCategory.MAIN:
            case QuestCategory.SUB:
            case QuestCategory.EVENT:
            case QuestCategory.WEEK:
            case QuestCategory.WORLD:
            case QuestCategory.PROMOTION:
                return false;
        }
        if (quests.processQuestInfo == null || quests.processQuestInfo.category != QuestCategory.NEST)
            return true;
        NestQuestInfo nest = quests.processQuestInfo as NestQuestInfo;
        return nest == null || nest.hardQuest;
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
    /// the rewards taken in the previous mission (and its reward shares) are forgotten here.
    /// </summary>
    public List<string> GetUsedFXPathList()
    {
        _popped.Clear();
        _plainSource = null;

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
