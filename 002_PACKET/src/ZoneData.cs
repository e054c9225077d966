using System.Collections.Generic;
using UnityEngine;
using Valtevik;

/// <summary>
/// One zone (map) of a mission: its scene, sound and look, its gates to the other zones, and the
/// monster spawn groups played in it.
///
/// MissionData table, one line per zone (ReadData), tab separated:
///   zoneId, sceneName, zoneInfoName, bgm, amb, stageClear (1: open the gates once every monster
///   is dead), gates ("gateId:nextZoneId:arriveGateId" joined with ';', or 0 for none), then
///   optional envEffect, envEffectZone, skyBoxName, fogColor, objectColor.
/// MissionData_SpawnGroup table, per zone (ReadSpawnGroups): a line "zoneId, groupCount", then
///   groupCount spawn groups as SpawnGroup.ReadData reads them.
/// </summary>
public class ZoneData
{
    /// <summary>
    /// A gate of this zone: the GameArea id in the zone's ZoneInfo, the zone it leads to and the
    /// GameArea id the party arrives at there.
    /// </summary>
    public class GateInfo
    {
        public int gateId;
        public int nextZoneId;
        public int arriveGateId;
    }

    private const string PORTAL_OPEN_FX = "FX/FX_Prefab/Environment/fx_env_Portal_01_Open";

    public int missionId;
    public int zoneId;
    public string sceneName = string.Empty;
    public string zoneInfoName = string.Empty;
    public string bgm = string.Empty;
    public string amb = string.Empty;
    public bool isStageClearType;
    public string envEffect = string.Empty;
    public string envEffectZone = string.Empty;
    public string skyBoxName = string.Empty;
    public string fogColor = string.Empty;
    public string objectColor = string.Empty;

    // Set by SpawnGroup.MonsterInfo when a boss row is read.
    public string bossMonsterId = string.Empty;

    public List<GateInfo> gateList = new List<GateInfo>();
    public List<SpawnGroup> spawnGroupList = new List<SpawnGroup>();
    public List<SpawnGroup> defenseSpawnGroupList = new List<SpawnGroup>();

    public bool isPortalOpened { get; private set; }
    public GameArea openedGameArea { get; private set; }

    private List<GameObject> _portalEffects = new List<GameObject>();

    public void ReadData(ByteReader reader, int missionId)
    {
        this.missionId = missionId;

        string line = reader.ReadLine();
        string[] split = line.TrimEnd('\t').Split('\t');
        int column = 0;

        zoneId              = int.Parse(split[column++]);
        sceneName           = split[column++];
        zoneInfoName        = split[column++];
        bgm                 = split[column++];
        amb                 = split[column++];
        isStageClearType    = split[column++].Trim() == "1";

        string gates = split[column++];
        if (gates != "0" && !string.IsNullOrEmpty(gates))
        {
            string[] gateArray = gates.Split(';');
            for (int i = 0; i < gateArray.Length; ++i)
            {
                string[] parts = gateArray[i].Split(':');
                GateInfo gate = new GateInfo();
                gate.gateId = int.Parse(parts[0]);
                gate.nextZoneId = int.Parse(parts[1]);
                gate.arriveGateId = parts.Length > 2 ? int.Parse(parts[2]) : 0;
                gateList.Add(gate);
            }
        }

        envEffect       = column < split.Length ? split[column] : string.Empty; column++;
        envEffectZone   = column < split.Length ? split[column] : string.Empty; column++;
        skyBoxName      = column < split.Length ? split[column] : string.Empty; column++;
        fogColor        = column < split.Length ? split[column] : string.Empty; column++;
        objectColor     = column < split.Length ? split[column] : string.Empty; column++;
    }

    /// <summary>
    /// Reads this zone's spawn groups. Groups with a defense monster go to defenseSpawnGroupList.
    /// In a wave mission each group flagged waveParent opens the next wave.
    /// </summary>
    public void ReadSpawnGroups(ByteReader reader, MissionInfo missionInfo)
    {
        string line = reader.ReadLine();
        if (line == null)
            return;

        string[] split = line.TrimEnd('\t').Split('\t');
        int readZoneId = int.Parse(split[0]);
        int groupCount = int.Parse(split[1]);

        if (readZoneId != zoneId)
        {
            GLog.Debug.LogError(string.Format("MissionData_SpawnGroup: mission {0} expects zone {1} but reads zone {2}", missionInfo.missionId, zoneId, readZoneId));
        }

        spawnGroupList.Clear();
        defenseSpawnGroupList.Clear();

        int waveNumber = -1;
        for (int i = 0; i < groupCount; ++i)
        {
            SpawnGroup spawnGroup = new SpawnGroup(this);
            spawnGroup.ReadData(reader);

            if (missionInfo.missionType == MissionType.WAVE)
            {
                if (spawnGroup.waveParent || waveNumber < 0)
                    ++waveNumber;

                spawnGroup.missionWaveNumber = waveNumber;
            }

            if (spawnGroup.IsDefenseSpawnGroup())
                defenseSpawnGroupList.Add(spawnGroup);
            else
                spawnGroupList.Add(spawnGroup);
        }
    }

    /// <summary>
    /// Adds the event monster groups the quest start granted to this zone (EventMonsterTable
    /// groups, by spawn id). Earlier event groups are dropped first.
    /// </summary>
    public void AddEventSpawnGroups(List<JsonZoneReward> zoneRewards)
    {
        RemoveEventSpawnGroups();

        EventMonsterTable table = TableManager.instance.GetTable<EventMonsterTable>();
        if (table == null || zoneRewards == null)
            return;

        for (int i = 0; i < zoneRewards.Count; ++i)
        {
            if (FindSpawnGroup(zoneRewards[i].SpawnID) != null)
                continue;

            EventMonsterGroupData group = table.GetEventMonsterGroup(zoneRewards[i].SpawnID);
            if (group == null)
                continue;

            SpawnGroup spawnGroup = new SpawnGroup(this);
            spawnGroup.LoadEventMonsterData(group);
            for (int j = 0; j < group.m_MonsterDataList.Count; ++j)
                spawnGroup.AddEventSpawnMonsterInfo(group.m_MonsterDataList[j]);

            if (spawnGroup.monsterInfos.Count > 0)
                spawnGroupList.Add(spawnGroup);
        }
    }

    public void RemoveEventSpawnGroups()
    {
        spawnGroupList.RemoveAll(x => x.isEventSpawn);
    }

    /// <summary>
    /// The number of waves in this zone (0 when no group is bound to a wave).
    /// </summary>
    public int GetWaveCount()
    {
        int max = -1;
        for (int i = 0; i < spawnGroupList.Count; ++i)
        {
            if (spawnGroupList[i].missionWaveNumber > max)
                max = spawnGroupList[i].missionWaveNumber;
        }

        return max + 1;
    }

    public string GetBossMonsterId(bool allowHard)
    {
        string result = string.Empty;

        for (int i = 0; i < spawnGroupList.Count; ++i)
        {
            List<SpawnGroup.MonsterInfo> infos = spawnGroupList[i].monsterInfos;
            for (int j = 0; j < infos.Count; ++j)
            {
                if (infos[j].isHardMode && !allowHard)
                    continue;

                switch (infos[j].triggerType)
                {
                    case TriggerType.BOSS:
                    case TriggerType.BOSS1:
                    case TriggerType.BOSS2:
                    case TriggerType.BOSS3:
                    case TriggerType.BOSS4:
                    case TriggerType.BOSS5:
                        result = infos[j].monsterId;
                        break;
                }
            }
        }

        return result;
    }

    private IEnumerable<SpawnGroup> AllSpawnGroups()
    {
        for (int i = 0; i < defenseSpawnGroupList.Count; ++i)
            yield return defenseSpawnGroupList[i];

        for (int i = 0; i < spawnGroupList.Count; ++i)
            yield return spawnGroupList[i];
    }

    private SpawnGroup FindSpawnGroup(int id)
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.id == id)
                return spawnGroup;
        }

        return null;
    }

    /// <summary>
    /// Fresh controllers for every group, prerequisites linked again (regenCondition 1: all of
    /// prevRegenIDList, otherwise any of it; id 0 means none), gates closed.
    /// </summary>
    public void ResetSpawnData(bool useWave)
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            spawnGroup.ClearSpawnDataController();
            spawnGroup.ResetPrevSpawnGroup_AND_OR();
            spawnGroup.simulationActivated = false;
            spawnGroup.simulationAllMonsterDead = false;

            if (useWave)
                spawnGroup.EnableWave();
            else
                spawnGroup.ResetWave();
        }

        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            for (int i = 0; i < spawnGroup.prevRegenIDList.Count; ++i)
            {
                int prevId = spawnGroup.prevRegenIDList[i];
                if (prevId == 0 || prevId == spawnGroup.id)
                    continue;

                SpawnGroup prev = FindSpawnGroup(prevId);
                if (prev == null)
                    continue;

                if (spawnGroup.regenCondition == 1)
                    spawnGroup.AddPrevSpawnGroupAND(prev);
                else
                    spawnGroup.AddPrevSpawnGroupOR(prev);
            }

            spawnGroup.CreateController();
        }

        ClosePortal();
    }

    /// <summary>
    /// After a zone load: spawned counts fall back to the kills, so only the living monsters spawn
    /// again.
    /// </summary>
    public void RecountSpawnData()
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.spawnGroupController != null)
                spawnGroup.spawnGroupController.RecountSpawnMonster();
        }
    }

    /// <summary>
    /// Starts every group whose conditions are met (groups already running are left alone).
    /// Returns how many were started.
    /// </summary>
    public int StartZoneSpawn()
    {
        int started = 0;

        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.spawnGroupController == null)
                continue;

            if (spawnGroup.IsReadyToActivateSpawnController())
            {
                spawnGroup.ActivateSpawnController((int)TeamID.ENEMY, string.Empty);
                ++started;
            }
        }

        return started;
    }

    /// <summary>
    /// Plays the zone's spawns on paper (QuestManager.simulationMode on) to list every monster the
    /// zone can bring, and registers them with the monster pool. Waves are stepped through by
    /// raising QuestManager.currentWave; the caller restores it.
    /// </summary>
    public void StartSimulateZoneSpawn()
    {
        int monsterLevel = QuestManager.instance.GetCurrentQuestMonsterLevel();
        int waveCount = GetWaveCount();
        QuestManager.instance.currentWave = 0;

        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            spawnGroup.simulationActivated = false;
            spawnGroup.simulationAllMonsterDead = false;
        }

        bool progressed = true;
        while (progressed)
        {
            progressed = false;

            foreach (SpawnGroup spawnGroup in AllSpawnGroups())
            {
                if (!spawnGroup.IsReadyToActivateSpawnController())
                    continue;

                spawnGroup.simulationActivated = true;
                spawnGroup.simulationAllMonsterDead = true;
                progressed = true;

                RegisterPoolMonsters(spawnGroup, monsterLevel);
            }

            if (!progressed && QuestManager.instance.currentWave + 1 < waveCount)
            {
                QuestManager.instance.currentWave++;
                progressed = true;
            }
        }

        // Groups only reached by triggers or scripts are pooled as well.
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (!spawnGroup.simulationActivated)
                RegisterPoolMonsters(spawnGroup, monsterLevel);

            spawnGroup.simulationActivated = false;
            spawnGroup.simulationAllMonsterDead = false;
        }
    }

    private void RegisterPoolMonsters(SpawnGroup spawnGroup, int monsterLevel)
    {
        if (MonsterSpawnManager.instance == null)
            return;

        List<SpawnGroup.MonsterInfo> infos = spawnGroup.monsterInfos;
        for (int i = 0; i < infos.Count; ++i)
        {
            if (string.IsNullOrEmpty(infos[i].monsterId) || infos[i].monsterId == "-1" || infos[i].monsterCount <= 0)
                continue;

            MonsterSpawnManager.instance.AddSpawnNPCData(infos[i].monsterId, monsterLevel, infos[i].customAi, infos[i].customAnimation, infos[i].monsterCount);
        }
    }

    /// <summary>
    /// Counts the death for the group that spawned the monster; true when one did.
    /// </summary>
    public bool MonsterDead(MonsterActor deadMonster)
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.MonsterDead(deadMonster))
                return true;
        }

        return false;
    }

    /// <summary>
    /// A dead monster's body is gone: groups waiting on it may start now.
    /// </summary>
    public void OnEndMonsterDead()
    {
        if (QuestManager.instance == null || QuestManager.instance.isMissionEnd)
            return;

        if (GameTestProperty.bSimulationMode && !SimulationManager.instance.bHost)
            return;

        StartZoneSpawn();
    }

    /// <summary>
    /// Every group that spawns on its own (not only by trigger or script) has spawned and lost all
    /// its counted monsters. Defense targets are not counted.
    /// </summary>
    public bool isAllMonsterDead
    {
        get
        {
            for (int i = 0; i < spawnGroupList.Count; ++i)
            {
                SpawnGroup spawnGroup = spawnGroupList[i];
                if (spawnGroup.triggerList.Count > 0 || spawnGroup.isScriptSpawn)
                {
                    // Trigger groups count only once they were started.
                    if (spawnGroup.spawnGroupController == null || !spawnGroup.spawnGroupController.isActivated)
                        continue;
                }

                if (!spawnGroup.IsFinishedSpawnController())
                    return false;
            }

            return true;
        }
    }

    public SpawnGroup GetActiveSpawnGroupOfID(int groupId)
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.id == groupId && spawnGroup.spawnGroupController != null && spawnGroup.spawnGroupController.isActivated)
                return spawnGroup;
        }

        return null;
    }

    public List<SpawnGroup> GetActiveSpawnGroupOfLinkGroup(int linkGroupId)
    {
        List<SpawnGroup> result = new List<SpawnGroup>();

        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.id == linkGroupId && spawnGroup.spawnGroupController != null && spawnGroup.spawnGroupController.isActivated)
                result.Add(spawnGroup);
        }

        return result;
    }

    /// <summary>
    /// Every monster still alive in the zone's running groups.
    /// </summary>
    public List<Actor> GetAllSpawnedMonster()
    {
        List<Actor> result = new List<Actor>();

        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.spawnGroupController != null && spawnGroup.spawnGroupController.isActivated)
                result.AddRange(spawnGroup.spawnGroupController.GetAllSpawnedMonster());
        }

        return result;
    }

    /// <summary>
    /// QA cheat: every living spawned monster dies at once.
    /// </summary>
    public void KillAllActiveMonster()
    {
        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        List<Actor> monsters = GetAllSpawnedMonster();

        for (int i = 0; i < monsters.Count; ++i)
        {
            Actor monster = monsters[i];
            if (monster == null || monster.dead)
                continue;

            monster.SetHp(0);
            if (monster.actorController != null)
                monster.EnterDeadAnimation();

            if (mode != null)
                mode.ActorDead(monster);
        }
    }

    public void StopSpawn()
    {
        foreach (SpawnGroup spawnGroup in AllSpawnGroups())
        {
            if (spawnGroup.spawnGroupController != null)
                spawnGroup.spawnGroupController.StopSpawn();
        }
    }

    public GateInfo GetGateInfo(int gateId)
    {
        for (int i = 0; i < gateList.Count; ++i)
        {
            if (gateList[i].gateId == gateId)
                return gateList[i];
        }

        return null;
    }

    /// <summary>
    /// The gate leading on from this zone: the first one that does not lead back to the zone the
    /// party came from. -1 when there is none.
    /// </summary>
    public int GetNextGateId(int prevZoneId)
    {
        for (int i = 0; i < gateList.Count; ++i)
        {
            if (gateList[i].nextZoneId != 0 && gateList[i].nextZoneId != prevZoneId)
                return gateList[i].gateId;
        }

        return -1;
    }

    /// <summary>
    /// Opens (or closes) the zone's gates: their GameAreas change state and an open gate gets the
    /// portal effect. openedGameArea is the gate leading on.
    /// </summary>
    public void CreatePortal(bool open)
    {
        if (!open)
        {
            ClosePortal();
            return;
        }

        if (isPortalOpened)
            return;

        isPortalOpened = true;
        openedGameArea = null;

        MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (mode == null)
            return;

        int prevZoneId = QuestManager.instance != null ? QuestManager.instance.prevZoneId : 0;
        int nextGateId = GetNextGateId(prevZoneId);

        for (int i = 0; i < gateList.Count; ++i)
        {
            GameArea area = mode.GetGameArea(gateList[i].gateId);
            if (area == null)
                continue;

            area.gateState = GameArea.GateState.OPEN;

            if (gateList[i].gateId == nextGateId || openedGameArea == null)
                openedGameArea = area;

            GameObject prefab = jRes.LoadData_FX<GameObject>(PORTAL_OPEN_FX);
            if (prefab != null)
            {
                GameObject effect = Object.Instantiate(prefab) as GameObject;
                if (effect != null)
                {
                    effect.transform.position = area.transform.position;
                    effect.transform.rotation = area.transform.rotation;
                    _portalEffects.Add(effect);
                }
            }
        }
    }

    private void ClosePortal()
    {
        isPortalOpened = false;
        openedGameArea = null;

        for (int i = 0; i < _portalEffects.Count; ++i)
        {
            if (_portalEffects[i] != null)
                Object.Destroy(_portalEffects[i]);
        }
        _portalEffects.Clear();

        MissionClearQuestModeController mode = GameManager.instance != null ? GameManager.instance.currentGameModeController as MissionClearQuestModeController : null;
        if (mode == null)
            return;

        for (int i = 0; i < gateList.Count; ++i)
        {
            GameArea area = mode.GetGameArea(gateList[i].gateId);
            if (area != null)
                area.gateState = GameArea.GateState.CLOSE;
        }
    }
}
