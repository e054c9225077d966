using System.Collections.Generic;

/// <summary>
/// One mission of the MissionData table: its type, objectives (normal and hard mode), limits and
/// zones. The zones' spawn groups come from the MissionData_SpawnGroup table (ReadSpawnGroup).
/// </summary>
public class MissionInfo
{
    public int missionId;
    public MissionType missionType = MissionType.NONE;
    public string rewardId;
    public string stringKeyID;
    public string visualScriptID;

    public List<MissionTypeData> missionTypeDataList = new List<MissionTypeData>();
    public List<MissionTypeData> missionHardTypeDataList = new List<MissionTypeData>();
    public List<MissionOptionData> missionOptionDataList = new List<MissionOptionData>();
    public List<ZoneData> zoneDataList = new List<ZoneData>();

    /// <summary>
    /// Reads this mission's block of the spawn group table: one block per zone, in zone order
    /// (see ZoneData.ReadSpawnGroups).
    /// </summary>
    public void ReadSpawnGroup(ByteReader reader)
    {
        for (int i = 0; i < zoneDataList.Count; ++i)
        {
            zoneDataList[i].ReadSpawnGroups(reader, this);
        }
    }

    /// <summary>
    /// Drops every zone's spawn state and builds fresh controllers, for a new run of the mission.
    /// </summary>
    public void ResetAllSpawnData()
    {
        for (int i = 0; i < zoneDataList.Count; ++i)
        {
            zoneDataList[i].ResetSpawnData(missionType == MissionType.WAVE);
        }

        for (int i = 0; i < missionTypeDataList.Count; ++i)
        {
            if (missionTypeDataList[i] != null)
                missionTypeDataList[i].ResetCount();
        }

        for (int i = 0; i < missionHardTypeDataList.Count; ++i)
        {
            if (missionHardTypeDataList[i] != null)
                missionHardTypeDataList[i].ResetCount();
        }
    }

    public ZoneData GetStartZoneData()
    {
        return zoneDataList.Count > 0 ? zoneDataList[0] : null;
    }

    public ZoneData GetZoneData(int zoneId)
    {
        for (int i = 0; i < zoneDataList.Count; ++i)
        {
            if (zoneDataList[i].zoneId == zoneId)
                return zoneDataList[i];
        }

        return null;
    }

    public bool GetIsLastZone(ZoneData zoneData)
    {
        return zoneData != null && zoneDataList.Count > 0 && zoneDataList[zoneDataList.Count - 1] == zoneData;
    }

    /// <summary>
    /// Hard quests use the hard-mode objectives when the mission has any.
    /// </summary>
    public List<MissionTypeData> GetMissionTypeDataList(QuestCategory category)
    {
        if (category == QuestCategory.HARD && missionHardTypeDataList.Count > 0)
            return missionHardTypeDataList;

        return missionTypeDataList;
    }

    public MissionTypeData GetMissionTypeData(QuestCategory category, int index)
    {
        List<MissionTypeData> list = GetMissionTypeDataList(category);
        if (index < 0 || index >= list.Count)
            return null;

        return list[index];
    }

    /// <summary>
    /// True when a kill objective (of either list) names this monster.
    /// </summary>
    public bool IsExistKillMonsterOfId(string monsterId)
    {
        if (string.IsNullOrEmpty(monsterId))
            return false;

        for (int i = 0; i < missionTypeDataList.Count; ++i)
        {
            if (missionTypeDataList[i] is MissionTypeDataNormal && missionTypeDataList[i].targetId == monsterId)
                return true;
        }

        for (int i = 0; i < missionHardTypeDataList.Count; ++i)
        {
            if (missionHardTypeDataList[i] is MissionTypeDataNormal && missionHardTypeDataList[i].targetId == monsterId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// The mission's boss: the boss of the last zone that has one. Hard-mode bosses only count for
    /// hard and nest quests; empty when the mission has no boss.
    /// </summary>
    public string GetBossMonsterID(QuestCategory category)
    {
        bool allowHard = category == QuestCategory.HARD || category == QuestCategory.NEST;

        for (int i = zoneDataList.Count - 1; i >= 0; --i)
        {
            string bossId = zoneDataList[i].GetBossMonsterId(allowHard);
            if (!string.IsNullOrEmpty(bossId))
                return bossId;
        }

        return string.Empty;
    }

    public bool IsUseLimitMissionBy(MISSION_OPTION option)
    {
        return GetMissionOption(option) != null;
    }

    public MissionOptionData GetMissionOption(MISSION_OPTION option)
    {
        for (int i = 0; i < missionOptionDataList.Count; ++i)
        {
            if (missionOptionDataList[i].option == option)
                return missionOptionDataList[i];
        }

        return null;
    }
}
