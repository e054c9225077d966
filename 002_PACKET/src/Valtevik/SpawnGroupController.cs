/*
 * Builds one monster controller per kept monster entry of a spawn group, starts them when the
 * group is activated (at once or after a scaled timer), and tracks deaths until the whole group is
 * cleared. SpawnGroup creates it, calls ActivateSpawnGroupController when its condition holds, and
 * forwards deaths through MonsterDead. SpawnGroup.IsFinishedSpawnController then reads isActivated
 * and isAllMonsterDead. The team and master monster id are stored at activation so the delayed
 * timer callback can spawn with them.
 */
using Valtevik;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Valtevik
{
	public class SpawnGroupController
	{
		private List<MonsterInfoController> _monsterInfoController = new List<MonsterInfoController>();
		// Target 관련한 데이터를 저장하고 있는다
		private bool _bActiveGroupTarget = false;
		private SpawnGroup _spawnGroup;
		private bool _bActivated = false;
		private bool _bFinished = false;
		private int _teamId;
		private string _masterMonsterId;

		public SpawnGroupController(SpawnGroup spawnGroup)
		{
			_spawnGroup = spawnGroup;

			// 스폰 될 몬스터 리스트 구성
			for(int i = 0 ; i < _spawnGroup.monsterInfos.Count ; i += 1){
				// 몬스터 종류만큼 객체 생성
				if( _spawnGroup.isRandomGroup  )
				{
					bool find = true;
					if(find && QuestManager.instance.processQuestRecvItemData != null && QuestManager.instance.processQuestRecvItemData.rewardDropDataTreasure != null)
					{
						JsonQuestTreasureData questTreasure = QuestManager.instance.processQuestRecvItemData.rewardDropDataTreasure.Find( x=> int.Parse(x.ZoneID) == _spawnGroup.zoneData.zoneId);
						if(questTreasure != null)
						{
							JsonZoneReward zoneReward = questTreasure.ZoneReward.Find( x => x.SpawnID == _spawnGroup.id && x.MonsterID == _spawnGroup.monsterInfos[i].monsterId);
							if(zoneReward != null)
								find = false;
						}
					}

					if(find && QuestManager.instance.processQuestRecvItemData != null && QuestManager.instance.processQuestRecvItemData.eventMonsterRewardDropData != null)
					{
						JsonEventMonsterData questTreasure = QuestManager.instance.processQuestRecvItemData.eventMonsterRewardDropData.Find( x=> int.Parse(x.ZoneID) == _spawnGroup.zoneData.zoneId);
						if(questTreasure != null)
						{
							JsonZoneReward zoneReward = questTreasure.ZoneReward.Find( x => x.SpawnID == _spawnGroup.id && x.MonsterID == _spawnGroup.monsterInfos[i].monsterId);
							if(zoneReward != null)
								find = false;
						}
					}

					if( find || _spawnGroup.monsterInfos[i].monsterId.CompareTo("-1") == 0 )
						continue;
				}

				_monsterInfoController.Add(
					new MonsterInfoController(this, _spawnGroup.monsterInfos[i], _spawnGroup.id));
			}
		}

		public SpawnGroup spawnGroup 						{ get {return _spawnGroup; } }
		public bool isActivated								{ get {return _bActivated;}}
		public bool isAllMonsterDead
		{
			get 
			{
				// _bFinished latches the cleared state once MonsterDead has seen everything die.
				// With no kept entries the loop passes and the group counts as dead.
				if(_bFinished)
					return true;

				for (int i = 0; i < _monsterInfoController.Count; i++)
				{
					if (!_monsterInfoController[i].isAllMonsterDead)
						return false;
				}
				return true;
			}
		}

		public void ActivateSpawnGroupController(int team, string masterMonsterId, float delay)
		{
			if (_bActivated)
				return;

			// The flag is set before spawning starts, so a second activation is ignored even while
			// the delay timer is still pending.
			_bActivated = true;

			_teamId = team;
			_masterMonsterId = masterMonsterId;

			if (delay <= 0f)
			{
				StartSpawn(_teamId, _masterMonsterId, true);
			}
			else
			{
				TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER, false, delay, false, SpawnDelayedGroup, null);
			}
		}

		void SpawnDelayedGroup(int timerId, object obj)
		{
			StartSpawn(_teamId, _masterMonsterId, true);
			// The timer is one-shot in effect because the callback removes it after starting the
			// spawn.
			TimerManager.instance.RemoveTimer(timerId);
		}


		public void CheckAllMonsterInfoControllerSpawned()
		{
			for (int i = 0; i < _monsterInfoController.Count; i++)
			{
				if(!_monsterInfoController[i].isAllMonsterSpawn)
					return;
			}
		}

		public void RecountSpawnMonster()
		{
			for(int i = 0 ; i < _monsterInfoController.Count ; i++){
				_monsterInfoController[i].RecountSpawnMonster();
			}
		}

		public void StartSpawn(int teamId, string masterMonsterId, bool immediately)
		{
			// The coroutine runs on GameManager because this class cannot run coroutines itself.
			GameManager.instance.StartCoroutine(coStartSpawn(teamId, masterMonsterId, immediately));
		}

		IEnumerator coStartSpawn(int teamId, string masterMonsterId, bool immediately)
		{
			// With a master monster id, every entry starts in the same frame with the last
			// argument false. Without one, entries start with true at 0.2-second intervals, so
			// three entries begin at 0, 0.2 and 0.4 seconds.
			if (!string.IsNullOrEmpty(masterMonsterId))
			{
				for (int i = 0 ; i < _monsterInfoController.Count ; i++)
				{
					_monsterInfoController[i].StartSpawn(
						teamId, _spawnGroup.id, _spawnGroup.linkGroup, immediately, false);
				}
			}
			else
			{

				for (int i = 0 ; i < _monsterInfoController.Count ; i++)
				{
					_monsterInfoController[i].StartSpawn(
						teamId, _spawnGroup.id, _spawnGroup.linkGroup, immediately, true);
					yield return  new WaitForSeconds(0.2f);
				}
			}
		}

		public void StopSpawn()
		{
			for(int i = 0 ; i < _monsterInfoController.Count ; i ++){
				_monsterInfoController[i].StopSpawn();
			}
		}

		public void Clear()
		{
			for(int i = 0 ; i < _monsterInfoController.Count ; i ++){
				_monsterInfoController[i].Clear();
			}
		}

		public bool MonsterDead(MonsterActor deadMonster)
		{
			for(int i =  0 ; i < _monsterInfoController.Count; i ++){
				if(_monsterInfoController[i].MonsterDead(deadMonster))
				{
					// Only the first controller that claims the dead monster is updated, and the
					// group's finished state is refreshed right after.
					_bFinished = isAllMonsterDead;
					return true;
				}
			}
			return false;
		}

		public void SetGroupTarget(Actor targetActor)
		{
			if (_bActiveGroupTarget)
				return;

			// A null target returns without setting the flag, so a later non-null target can still
			// be applied. Once applied, further calls are ignored.
			if (!_bActiveGroupTarget && targetActor == null)
				return;

			for(int i = 0 ; i < _monsterInfoController.Count; i ++){
				if (_monsterInfoController[i].isAllMonsterDead)
					continue;

				_monsterInfoController[i].SetGroupTarget(targetActor);
			}
			_bActiveGroupTarget = true;
		}

		public List<Actor> GetAllSpawnedMonster()
		{
			List<Actor> allActorList = new List<Actor>();
			for (int i = 0; i < _monsterInfoController.Count; i++)
			{
				// A new list is built on each call, so callers may modify it without affecting the
				// controllers.
				allActorList.AddRange(_monsterInfoController[i].GetAllSpawnedMonster().ToArray());
			}
			return allActorList;
		}
	}
}
