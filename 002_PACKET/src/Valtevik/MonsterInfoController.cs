/*
 * Spawns the monsters of one entry of a spawn group at trigger areas of the current quest mode and
 * tracks how many were spawned and how many died. Spawning runs either from a coroutine that goes
 * through the whole count or from a TimerManager timer that spawns one monster per tick. Spawn
 * picks a random unused trigger point, holds back hard-mode entries by quest category, and creates
 * and places the actor through CreateMonster. It then tags the actor with group, mission and drop
 * data and, on a simulation host, relays the spawn. The owning SpawnGroupController follows kills
 * through MonsterDead and isAllMonsterDead, and Clear resets the counters for a new run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valtevik
{

    public class MonsterInfoController
    {
        private int _groupID = -1;
        private string _linkGroup = string.Empty;
        private int _monsterLevel;
        /// <summary>
        /// All trigger ids usable as spawn points, loaded from the quest mode when first needed;
        /// _activeSpawnObjectIds is the part not yet used in the current cycle.
        /// </summary>
        private List<int> _spawnObjectIds = new List<int>();
        private List<int> _activeSpawnObjectIds = new List<int>();
        private SpawnGroup.MonsterInfo _monsterInfo;
        private List<MonsterActor> _monsterActors = new List<MonsterActor>();
        private SpawnGroupController _spawnGroupController;
        private int _spawnId;

        /// <summary>
        /// Counts spawn attempts, failed ones included; _deadMonsterCount counts monsters reported
        /// through MonsterDead.
        /// </summary>
        private int _totalSpawnedCount;
        private int _deadMonsterCount;
        private int _timerKey;


        public MonsterInfoController(SpawnGroupController spawnGroupController, SpawnGroup.MonsterInfo monsterInfo, int spawnId)
        {
            _spawnGroupController = spawnGroupController;
            _monsterInfo = monsterInfo;
            // The level is read once here, so every monster this controller creates uses the quest
            // level current at construction.
            _monsterLevel = GameManager.instance.questManager.GetCurrentQuestMonsterLevel();
            _spawnId = spawnId;
        }

        public SpawnGroup.MonsterInfo monsterInfo
        {
            get
            {
                return _monsterInfo;
            }
        }

        public SpawnGroupController spawnGroupController
        {
            get
            {
                return _spawnGroupController;
            }
        }

        public bool isAllMonsterDead
        {
            get
            {
                // Counts living actors that aren't needed for clearing: IsHideMob actors, monsters
                // without missionCompleteCondition, and chest, gimmick, treasure or breakable
                // grades. These are subtracted from monsterCount and the test is for equality. For
                // example, monsterCount 5 with one living chest and 4 reported deaths gives 4 == 5
                // - 1, which is true.
                int hideMobCount = 0;
                for (int i=0; i < _monsterActors.Count; i++)
                {
                    if (_monsterActors[i].dead)
                        continue;

                    if(_monsterActors[i].IsHideMob)
                    {
                        ++hideMobCount;
                        continue;
                    }
                    if (!_monsterActors[i].monsterStat.missionCompleteCondition)
                    {
                        ++hideMobCount;
                        continue;
                    }

                    switch ((MonsterGrade)_monsterActors[i].GetMonsterGrade())
                    {
                        case MonsterGrade.CHEST:
                        case MonsterGrade.GCHEST:
                        case MonsterGrade.GIMMICK:
                        case MonsterGrade.GIMMICK_NOHIT:
                        case MonsterGrade.Treasure01:
                        case MonsterGrade.Treasure02:
                        case MonsterGrade.Treasure03:
                        case MonsterGrade.BREAKABLE_OBJECT:
                            ++hideMobCount;
                            break;
                    }
                }

                return _deadMonsterCount == monsterInfo.monsterCount - hideMobCount;
            }
        }

        public bool isAllMonsterSpawn
        {
            get
            {
                // Compares attempts, not living monsters, so it becomes true even if some Spawn
                // calls failed.
                if (_totalSpawnedCount >= _monsterInfo.monsterCount)
                {
                    return true;
                }

                return false;
            }
        }

        public void RecountSpawnMonster()
        {
            // Sets the spawn count back to the dead count, so a later spawn run makes monsterCount
            // minus that many attempts; with monsterCount 5 and 2 dead, three more are made.
            _totalSpawnedCount = _deadMonsterCount;
            GLog.Debug.LogError("RecountSpawnMonster : " + _totalSpawnedCount);
        }

        public void Clear()
        {
            // _spawnObjectIds is kept, so the trigger ids aren't loaded again on the next run.
            TimerManager.instance.RemoveTimer(_timerKey);

            _deadMonsterCount = 0;
            _totalSpawnedCount = 0;
            _activeSpawnObjectIds.Clear();
            _monsterActors.Clear();
        }

        public void StartSpawn(int teamId, int groupID, string linkGroup, bool immediately, bool useWaitForSecond)
        {
            // Spawn writes these values onto each actor it creates.
            _groupID = groupID;
            _linkGroup = linkGroup;
            // 갑자기 몬스터가 많이 등장하는 것은 좋지않음(시작 스폰은 10초 동안 등장하도록 주문이 들어옴)
            if (immediately)
            {
                GameManager.instance.StartCoroutine(coSpawnAllMonsters(teamId, useWaitForSecond));
            }
            else
            {
                // SpawnMonsters runs on each tick with teamId boxed as its object argument and
                // removes the timer itself once the count is reached; the key is kept for
                // StopSpawn and Clear.
                _timerKey = TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER, true, 1.0f, true, SpawnMonsters, teamId);
            }
        }

        private IEnumerator coSpawnAllMonsters(int teamId, bool useWaitForSecond)
        {
            var questMode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
            // Effects show only when the quest mode is already ready to play, so monsters created
            // during setup appear without them.
            var showSpawnEffect = questMode != null && questMode.isReadyToPlay;
            // NOTE
            // 한 프레임에 생성하면 화면이 끊김 모바일 게임
            // wait for second 등의 기능은, 5마리 이하의 몬스터를 가진(보스 등) SpawnGroup에서 사용되지않습니다.
            // 5마리 이상의 몬스터를 가진 SpawnGroup에서, 몬스터의 출현을 skip하여(끊김 현상 보정) 대기할 때 사용됩니다.
            while (_totalSpawnedCount < _monsterInfo.monsterCount)
            {
                // Trigger ids are loaded lazily on the first pass, and both branches then call
                // Spawn the same way. Spawn's result is ignored, so a failed attempt still
                // advances _totalSpawnedCount.
                if (_monsterInfo.triggerType != TriggerType.NONE)
                {
                    if (_spawnObjectIds.Count == 0 && questMode != null)
                    {
                        _spawnObjectIds = questMode.GetTriggerIdsByType(_monsterInfo.triggerType);
                    }
                    Spawn(teamId, showSpawnEffect);
                }
                else
                {
                    Spawn(teamId, showSpawnEffect);
                }

                ++_totalSpawnedCount;
                if (useWaitForSecond)
                {
                    // WaitForSeconds uses scaled time; at 0.2 s per monster, ten monsters take
                    // about two seconds.
                    yield return new WaitForSeconds(0.2f);
                }
            }

            // Only this path reports completion to the spawn group controller; SpawnMonsters
            // doesn't.
            _spawnGroupController.CheckAllMonsterInfoControllerSpawned();
        }

        private void SpawnMonsters(int timerId, object obj)
        {
            int teamId = (int)obj;

            // Makes one attempt per tick and always shows effects; the first tick after the count
            // is reached removes the timer.
            if (_totalSpawnedCount < _monsterInfo.monsterCount)
            {
                if (_monsterInfo.triggerType != TriggerType.NONE)
                {
                    if (_spawnObjectIds.Count == 0)
                    {
                        var questMode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
                        if (questMode != null)
                        {
                            _spawnObjectIds = questMode.GetTriggerIdsByType(_monsterInfo.triggerType);
                        }
                    }
                    Spawn(teamId, true);
                }
                else
                {
                    Spawn(teamId, true);
                }

                ++_totalSpawnedCount;
            }
            else
            {
                TimerManager.instance.RemoveTimer(timerId);
            }
        }

        private bool Spawn(int teamId, bool spawnEffect)
        {
            // The active list is refilled from _spawnObjectIds once every point has been used, so
            // points repeat only after a full cycle. With ids 7, 8, 9 and five monsters, the first
            // three spawns use each point once and a refill serves the last two.
            if (_activeSpawnObjectIds.Count == 0)
            {
                SetActiveAreaInfo();
                if (_activeSpawnObjectIds.Count == 0)
                {
                    GLog.Debug.LogError("No spawn position!");
                    return false;
                }
            }

            // A refusal returns false, but both callers still count the attempt.
            if(!QuestManager.instance.CanSpawnMonster())
            {
                return false;
            }

            // Hard-mode entries are skipped in main, sub, event, week, world and promotion quests,
            // and in nest quests unless the nest quest is marked hard.
            if (_monsterInfo.isHardMode)
            {
                if (QuestManager.instance.GetProcessQuestCategory() == QuestCategory.MAIN
                    || QuestManager.instance.GetProcessQuestCategory() == QuestCategory.SUB
                    || QuestManager.instance.GetProcessQuestCategory() == QuestCategory.EVENT
                    || QuestManager.instance.GetProcessQuestCategory() == QuestCategory.WEEK
                    || QuestManager.instance.GetProcessQuestCategory() == QuestCategory.WORLD
                    || QuestManager.instance.GetProcessQuestCategory() == QuestCategory.PROMOTION)
                {
                    return false;
                }
                else if (QuestManager.instance.processQuestInfo.category == QuestCategory.NEST)
                {
                    NestQuestInfo nestQuestInfo = QuestManager.instance.processQuestInfo as NestQuestInfo;
                    if (nestQuestInfo != null && !nestQuestInfo.hardQuest)
                        return false;
                }
            }

            // With int bounds Random.Range excludes the upper bound, so i is always a valid index
            // into the active list.
            int i = UnityEngine.Random.Range(0, _activeSpawnObjectIds.Count);
            MonsterActor monsterActor = CreateMonster(teamId, _monsterInfo.monsterId, _activeSpawnObjectIds[i], spawnEffect, _monsterInfo.customAi, _monsterInfo.customAnimation);
            if (monsterActor == null)
            {
                GLog.Debug.LogError("MONSTER SPAWN FAILED : MONSTERID[" + _monsterInfo.monsterId + "] [" + _activeSpawnObjectIds[i] + "]");
                return false;
            }

            monsterActor.groupID = _groupID;
            monsterActor.linkGroup = _linkGroup;
            monsterActor.monsterId = _monsterInfo.monsterId;
            monsterActor.triggerId = _activeSpawnObjectIds[i];
            monsterActor.spawnedMissionId = GameManager.instance.questManager.GetCurrentMissionID();

            // Only the first matching branch applies. Tutorial monsters get no drop info here, and
            // defense targets are registered with the quest manager instead of getting drops. The
            // three zone-keyed reward checks are tried in order, so a monster that matches both
            // separated and boss-parts rewards gets only the separated flags. Any other monster
            // pops a drop entry by monster id.
            if (QuestManager.instance.IsTutorialMode())
            {
                //처치갯수 카운트 하지 않음, 튜토리얼의 경우 드랍정보를 다른 곳에서 가져옵니다.
            }
            else if (_monsterInfo.IsDefenseType())
            {
                QuestManager.instance.AddDefenseTarget(monsterActor.actorController);
            }
            else if (spawnGroupController.spawnGroup.zoneData != null && MonsterDropManager.instance.HasSeparatedRewardMonster(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId))
            {
                monsterActor.monsterDropInfo = MonsterDropManager.instance.PopRandomMonsterDropInfo(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId);
                monsterActor._zoneId = spawnGroupController.spawnGroup.zoneData.zoneId.ToString();
                monsterActor._spawnId = _spawnId;
                monsterActor.isSeparatedRewardMonster = true;
            }
            else if (spawnGroupController.spawnGroup.zoneData != null && MonsterDropManager.instance.HasBossPartsRewardMonster(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId))
            {
                monsterActor.monsterDropInfo = MonsterDropManager.instance.PopRandomMonsterDropInfo(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId);
                monsterActor._zoneId = spawnGroupController.spawnGroup.zoneData.zoneId.ToString();
                monsterActor._spawnId = _spawnId;
                monsterActor.isSeparatedRewardMonster = true;
                monsterActor.hasBossPartsMonster = true;
            }
            else if (spawnGroupController.spawnGroup.zoneData != null && MonsterDropManager.instance.HasEventRewardMonster(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId))
            {
                monsterActor.monsterDropInfo = MonsterDropManager.instance.PopRandomMonsterDropInfo(spawnGroupController.spawnGroup.zoneData.zoneId, _spawnId, monsterActor.monsterId);
                monsterActor._zoneId = spawnGroupController.spawnGroup.zoneData.zoneId.ToString();
                monsterActor._spawnId = _spawnId;
                monsterActor.isSeparatedRewardMonster = true;
                monsterActor.isEventRewardMonster = true;
            }
            else
            {
                monsterActor.monsterDropInfo = MonsterDropManager.instance.PopMonsterDropInfo(_monsterInfo.monsterId);
            }

            // On a simulation host the monster gets a relay GUID and is registered and broadcast
            // with the same level, trigger, AI and animation used locally. This must run before
            // the RemoveAt below, because it still reads _activeSpawnObjectIds[i].
            if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost)
            {
                monsterActor._spawnId = _spawnId;
                monsterActor.relayGUID = SimulationManager.instance.GetSpawnMonsterGUID();

                SimulationManager.instance.AddNestManagedActor(monsterActor);

                SimulationManager.instance.SendMonsterSpawn(
                    teamId,
                    _monsterInfo.monsterId,
                    _monsterLevel,
                    monsterActor.relayGUID,
                    _activeSpawnObjectIds[i],
                    spawnEffect,
                    _monsterInfo.customAi,
                    _monsterInfo.customAnimation,
                    monsterActor._spawnId
                    );
            }

            _monsterActors.Add(monsterActor);
            // The point leaves the active list only after a successful creation, so failed
            // attempts keep it available.
            _activeSpawnObjectIds.RemoveAt(i);

            return true;
        }

        private void SetActiveAreaInfo()
        {
            for (var i = 0; i < _spawnObjectIds.Count; ++i)
            {
                _activeSpawnObjectIds.Add(_spawnObjectIds[i]);
            }
        }

        public void StopSpawn()
        {
            TimerManager.instance.RemoveTimer(_timerKey);
        }

        /// <summary>
        /// Matches by reference and counts one death. It returns false for an actor this controller
        /// doesn't hold, so a second report of the same actor isn't counted twice.
        /// </summary>
        public bool MonsterDead(MonsterActor deadMonster)
        {
            for (var i = 0; i < _monsterActors.Count; ++i)
            {
                if (_monsterActors[i] == deadMonster)
                {
                    _monsterActors.RemoveAt(i);
                    ++_deadMonsterCount;

                    return true;
                }
            }

            return false;
        }

        private MonsterActor CreateMonster(int teamId, string monsterId, int triggerId, bool spawnEffect, string customAi, string customAnimation)
        {
            // Needs a MissionClearQuestModeController and a game area for the trigger id;
            // otherwise it returns null and Spawn logs a failure.
            var questMode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
            if (questMode != null)
            {
                var gameArea = questMode.GetGameArea(triggerId);
                if (gameArea != null)
                {
                    MonsterActor monsterActor = MonsterActor.Create(teamId, monsterId, _monsterLevel, true, customAi, customAnimation, gameArea.TriggerType);
                    // An actor created without an actorController is still returned, but without
                    // placement, animation or effect.
                    if (monsterActor != null && monsterActor.actorController != null)
                    {
                        monsterActor.transform.position = gameArea.transform.position;
                        monsterActor.transform.rotation = gameArea.transform.rotation;
                        monsterActor.spawnedTrigger = gameArea.transform;

                        if (GameManager.instance.questManager.currentZoneData != null && monsterId == GameManager.instance.questManager.currentZoneData.bossMonsterId)
                        {
                            // Right after a zone move on the simulation host, the boss is restored
                            // from the synced data: HP, stun values, and each part's HP and break
                            // state. Broken parts get breakTimes 1 and go through OnPartsBreak.
                            // The flag and data are then cleared, so only the first boss created
                            // after the move is restored.
                            if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost && SimulationManager.instance.isZoneMove)
                            {
                                BossMonsterActor bossMonsterActor = monsterActor as BossMonsterActor;
                                if (bossMonsterActor != null)
                                {
                                    bossMonsterActor.SetHp(SimulationManager.instance.syncTargetMonsterData.hp);
                                    bossMonsterActor.SetStun(SimulationManager.instance.syncTargetMonsterData.stunValues);
                                    for (var i = 0; i < SimulationManager.instance.syncTargetMonsterData.partsDatas.Count; i++)
                                    {
                                        var partsInfo = bossMonsterActor.GetPartsInfoByPartsID(SimulationManager.instance.syncTargetMonsterData.partsDatas[i].id);
                                        if (partsInfo != null)
                                        {
                                            partsInfo.hp = SimulationManager.instance.syncTargetMonsterData.partsDatas[i].hp;
                                            partsInfo.partsData.IsBreak = SimulationManager.instance.syncTargetMonsterData.partsDatas[i].isBreak;
                                            if (partsInfo.partsData.IsBreak)
                                            {
                                                partsInfo.breakTimes = 1;
                                                bossMonsterActor.OnPartsBreak(partsInfo);
                                            }
                                            else
                                            {
                                                partsInfo.breakTimes = 0;
                                            }
                                        }
                                    }
                                }

                                SimulationManager.instance.isZoneMove = false;
                                SimulationManager.instance.syncTargetMonsterData.Clear();
                            }


                            if (monsterActor.actorController.GetAction(ActionKind.APPEAR) == null)
                            {
                                GLog.Debug.LogError("ActionKind.APPEAR is not found in action list!");
                                monsterActor.actorController.SetAnimation(ActionKind.IDLE);
                            }
                            else
                            {
                                monsterActor.actorController.SetAnimation(ActionKind.APPEAR);
                            }

                        }
                        else if (monsterActor.hasCustomAnimation)
                        {
                            monsterActor.actorController.RunCustomAniamtion(monsterActor);
                        }
                        else
                        {
                            monsterActor.actorController.SetAnimation(ActionKind.IDLE);
                        }

                        // Monsters with a custom animation never get the spawn effect.
                        if (!monsterActor.hasCustomAnimation)
                        {
                            if (spawnEffect)
                            {
                                CameraController.game3d.CreateSpawnEffect(monsterActor.transform, monsterActor.GetEffectScale());
                            }
                        }


                        if (QuestManager.instance != null)
                        {
                            QuestManager.instance.ApplyHardModeEffect(monsterActor);
                        }
                    }

                    return monsterActor;
                }
            }

            return null;
        }

        /// <summary>
        /// 같이 생성된 몬스터들에게 타겟을 설정합니다.
        /// </summary>
        /// <param name="targetActor"></param>
        public void SetGroupTarget(Actor targetActor)
        {
            // Monsters that already have a target keep it; the others get the group target, and
            // their AI is reset and run once right away.
            for (var i = 0; i < _monsterActors.Count; i++)
            {
                if (_monsterActors[i].HaveTarget()) continue;

                _monsterActors[i].SetGroupTarget(targetActor);
                _monsterActors[i].actorAi.ResetCommandAnimation();
                _monsterActors[i].actorAi.Execute(0);
            }
        }

        public List<Actor> GetAllSpawnedMonster()
        {
            // Returns a new list of living actors, so changing it doesn't change the controller's
            // own list.
            List<Actor> spawnedMonsters = new List<Actor>();
            for (var i = 0; i < _monsterActors.Count; i++)
            {
                if (!_monsterActors[i].dead)
                {
                    spawnedMonsters.Add(_monsterActors[i]);
                }
            }
            return spawnedMonsters;
        }
    }
}
