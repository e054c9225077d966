/*
 * Loads spawn-group rows from tab-separated text or from event data, and decides when each group
 * may spawn based on the state of the groups it depends on. A group reads one header line and then
 * one line per monster from the same ByteReader, so the reader must be positioned at a group
 * header. Dependencies are wired separately through the AND/OR lists. CheckCondition combines them
 * with the wave gate. Real play reads finished state from the SpawnGroupController made by
 * CreateController, and simulation mode reads the simulation flags instead.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Valtevik
{
	public class SpawnGroup
	{
		public class MonsterInfo
		{
			/// <summary>
			/// Back-reference used only to write a boss monster id into the owning group's zone
			/// data. It may be null, and then the boss id is simply not recorded.
			/// </summary>
			private SpawnGroup _spawnGroup;
			public bool isHardMode { get; set; }
			public string monsterId { get; set; }
			public TriggerType triggerType { get; set; }
			public int monsterCount { get; set; }		        // 몬스터 개수
			public int percentage { get; set; }			        // 몬스터 등장 확률(%)
			public string customAi { get; set; }			    // 몬스터 AI
			public string customAnimation { get; set; }		    // 희망하는 애니메이션
			public bool isEventSpawn { get; set; }				//이벤트 스폰 몬스터 인지

			public MonsterInfo(SpawnGroup spawnGroup)
			{
				_spawnGroup = spawnGroup;
			}

			/// <summary>
			/// Consumes exactly one line with seven tab-separated fields in fixed order: hard-mode
			/// flag, monster id, trigger type name, count, percentage, AI, animation. bool.Parse
			/// accepts only "true"/"false" in any case, and the trigger name must match a
			/// TriggerType member or Enum.Parse throws.
			/// </summary>
			public void ReadData(ByteReader br)
			{
				string line = br.ReadLine();
				string[] stringArray = line.Split('\t');

				int index = 0;

				isHardMode 		= bool.Parse(stringArray[index++]);
				monsterId 		= stringArray[index++];
				triggerType 	= (TriggerType)System.Enum.Parse(typeof(TriggerType), stringArray[index++]);
				monsterCount 	= int.Parse(stringArray[index++]);
				percentage 		= int.Parse(stringArray[index++]);
				customAi 		= stringArray[index++];
				customAnimation = stringArray[index++];

				// Any boss trigger variant records this monster as the zone's boss, so when
				// several boss rows exist the last one read wins.
				if (triggerType == TriggerType.BOSS || triggerType == TriggerType.BOSS1 || triggerType == TriggerType.BOSS2 ||
						triggerType == TriggerType.BOSS3 || triggerType == TriggerType.BOSS4 || triggerType == TriggerType.BOSS5)
				{
					if (_spawnGroup != null && _spawnGroup._zoneData != null)
						_spawnGroup._zoneData.bossMonsterId = monsterId;
				}
			}

			/// <summary>
			/// Copies an event entry into this info and tags it as an event spawn, so
			/// SpawnGroup.RemoveEventSpawn can strip it later. Hard mode is always off for these.
			/// </summary>
			public void LoadEventMonsterData(EventMonsterData data)
			{
				isEventSpawn = true;
				isHardMode = false;
				monsterId = data.m_MonID;
				triggerType = data.m_TriggerType;
				monsterCount = data.m_Count;
				percentage = data.m_Ratio;
				customAi = data.m_CustomAI;
				customAnimation = data.m_CustomAnimation;

				if (triggerType == TriggerType.BOSS || triggerType == TriggerType.BOSS1 || triggerType == TriggerType.BOSS2 ||
						triggerType == TriggerType.BOSS3 || triggerType == TriggerType.BOSS4 || triggerType == TriggerType.BOSS5)
				{
					if (_spawnGroup != null && _spawnGroup._zoneData != null)
						_spawnGroup._zoneData.bossMonsterId = monsterId;
				}
			}

			/// <summary>
			/// True only for trigger type values 32 through 36 inclusive, compared by their numeric
			/// value rather than by name.
			/// </summary>
			public bool IsDefenseType()
			{
				if ((int)triggerType >= 32 && (int)triggerType <= 36)
					return true;
				else
					return false;
			}
		}

		// internal data
		public List<int> prevRegenIDList = new List<int>();  
		/// <summary>
		/// Trigger ids that spawn this group. When it is non-empty, CheckCondition always refuses
		/// regen-based spawning.
		/// </summary>
		public List<int> triggerList = new List<int>();
		public int localWaveNumber = 0;
		/// <summary>
		/// Compared with QuestManager.currentWave in CheckCondition while wave mode is on. The
		/// group stays blocked until that wave is reached.
		/// </summary>
		public int missionWaveNumber = 0;
		private bool m_useWave = false;
		public List<SpawnGroup> m_PrevIDListAND = new List<SpawnGroup>();
		public List<SpawnGroup> m_PrevIDListOR = new List<SpawnGroup>();

		/// <summary>
		/// Chooses how CheckCondition combines the results when both the AND and OR lists are
		/// non-empty: true requires both, false requires either.
		/// </summary>
		public bool m_bMeetBothCondition = false;

		private List<MonsterInfo> _monsterInfos = new List<MonsterInfo>();
		private ZoneData _zoneData;


		public SpawnGroup(ZoneData zoneData)
		{
			_zoneData = zoneData;
		}

		public int id 				{ get; set; }	      	// 스폰 그룹 ID
		public int regenCondition 	{ get; set; }		    // 리젠 조건 (0:OR, 1:AND) 
		public int delayTime 		{ get; set; }      		// 리젠 딜레이 타임 (단위:초)
		public int timerID 			{ get; set; }			// Timer ID
		public bool isRandomGroup 	{ get; set; }			// 하나의 몬스터리 그룹 중에 1마리만 스폰되는지 확률로 스폰되는지 여부 
		public bool isScriptSpawn 	{ get; set; }			// 스크립트 스폰 여부
		public bool waveParent 		{ get; set; }			// Wave Group
		public string linkGroup 	{ get; set; }			// 링크 그룹

		//이벤트 스폰 몬스터 인지
		public bool isEventSpawn	{ get; set; }

        //wave mode
        public void EnableWave(){ m_useWave = true; }
        public void ResetWave(){ m_useWave = false; }


		// simulation data
		public bool simulationActivated 	{ get; set; }	    // 스폰 여부
		public bool simulationAllMonsterDead { get; set; }		// 스폰 되었던 몬스터가 모두 죽었는지에 대한 여부

		//리젠 조건 체크를 위해 만들었음.
		public void AddPrevSpawnGroupOR(SpawnGroup sg)
		{
			// Duplicates are detected by reference, so adding the same group twice leaves one
			// entry.
			if(!m_PrevIDListOR.Contains(sg))
				m_PrevIDListOR.Add(sg);
		}

		public void AddPrevSpawnGroupAND(SpawnGroup sg)
		{
			if(!m_PrevIDListAND.Contains(sg))
				m_PrevIDListAND.Add(sg);
		}

		//리젠 조건을 충족해서 스폰된 후에는 이걸 호출 해서 초기화 한다.
		public void ResetPrevSpawnGroup_AND_OR()
		{
			m_PrevIDListAND.Clear();
			m_PrevIDListOR.Clear();
		}

		public List<MonsterInfo> monsterInfos 			// 하나의 몬스터리 그룹에는 여러마리의 몬스터가 있음.
		{
			get { return _monsterInfos; }
		}

		public ZoneData zoneData
		{
			get { return _zoneData; }
		}

		/// <summary>
		/// Header field order: id, regen condition, comma list of previous regen ids, delay,
		/// monster count, random flag, comma list of trigger ids, script flag, wave flag, link
		/// group. The monster count field then drives how many further lines are read.
		/// </summary>
		public void ReadData(ByteReader br)
		{
			string line = br.ReadLine();
			string[] stringArray = line.Split('\t');

			int index = 0;

			id 			  = int.Parse(stringArray[index++]);
			regenCondition= int.Parse(stringArray[index++]);

			// Every comma-separated piece must parse as an int. For example, "3,7" adds 3 and 7,
			// while an empty field makes int.Parse throw.
			string[] stringIDArray = stringArray[index].Split(',');
			for (int i = 0; i < stringIDArray.Length; i++)
			{
				prevRegenIDList.Add(int.Parse(stringIDArray[i]));
			}
			index++;

			delayTime   = int.Parse(stringArray[index++]);
			int monsterCnt = int.Parse(stringArray[index++]);
			isRandomGroup   = int.Parse(stringArray[index++]) == 1;	

			string[] stringTriggerID = stringArray[index].Split(',');
			for (int i = 0; i < stringTriggerID.Length; i++)
			{
				// A lone "0" means no triggers. "0,5" still adds both 0 and 5, because the skip
				// applies only when the list has exactly one element.
				if(stringTriggerID.Length == 1 && stringTriggerID[0] == "0")
					continue;
				triggerList.Add(int.Parse(stringTriggerID[i]));
			}
			index++;

			isScriptSpawn	= int.Parse(stringArray[index++]) == 1;
			waveParent		= int.Parse(stringArray[index++]) == 1;
			linkGroup		= stringArray[index++];

			_monsterInfos.Clear();
			for (int i = 0; i < monsterCnt; i++)
			{
				MonsterInfo monsterInfo = new MonsterInfo(this);
				monsterInfo.ReadData(br);
				_monsterInfos.Add(monsterInfo);
			}
		}

		public SpawnGroupController spawnGroupController 	{ get; private set; }

		public void CreateController()
		{
			spawnGroupController = new SpawnGroupController(this);
		}

		public void ClearSpawnDataController()
		{
			if (spawnGroupController != null)
			{
				spawnGroupController.Clear();
				spawnGroupController = null;
			}
		}

		private bool CheckConditionAND()
		{
			bool allMeetCondition = true;
			// Null entries are skipped, so a list holding only nulls counts as satisfied.
			foreach (SpawnGroup sg in m_PrevIDListAND )
			{
				//없을 수 있으니 체크해준다.(삭제된 경우)
				if( sg == null ) continue;

				// The loop stops at the first unfinished group, since one failure is enough to
				// reject.
				if (!sg.IsFinishedSpawnController())
				{
					allMeetCondition = false;
					break;
				}
			}

			return allMeetCondition;
		}

		private bool CheckConditionOR()
		{
			bool oneMeetCondition = false;
			// Null entries are skipped here too, but a list holding only nulls counts as
			// unsatisfied because no entry can set the flag.
			foreach (SpawnGroup sg in m_PrevIDListOR )
			{
				//없을 수 있으니 체크해준다.(삭제된 경우)
				if( sg == null ) continue;

				if (sg.IsFinishedSpawnController())
				{
					oneMeetCondition = true;
					break;
				}
			}

			return oneMeetCondition;
		}

		/// <summary>
		/// 스폰조건 체크 :: Real Play에서는 SpawnGroupController 산출물을 보고 체크한다
		/// </summary>
		/// <returns></returns>
		public bool CheckCondition()
		{
			bool canSpawn = false;

			//트리거에서만 스폰이 된다면 리젠 조건은 단 한번도 체크되지 않해야 한다.
			if (triggerList.Count > 0)
				return canSpawn;

			//트리거에서만 스폰이 된다면 리젠 조건은 단 한번도 체크되지 않해야 한다.
			if (isScriptSpawn)
				return canSpawn;

			// Example: AND = {A finished, B not}, OR = {C finished}, and m_bMeetBothCondition
			// false. Then AND_OK is false and OR_OK is true, so canSpawn becomes true. With
			// m_bMeetBothCondition true the result would be false.
			bool AND_Condition_Count_Zero = m_PrevIDListAND.Count == 0 ? true : false ;
			bool OR_Condition_Count_Zero = m_PrevIDListOR.Count == 0 ? true : false ;

			bool AND_OK = false;
			bool OR_OK = false;

			if( !AND_Condition_Count_Zero )
				AND_OK = CheckConditionAND();

			if( !OR_Condition_Count_Zero )
				OR_OK = CheckConditionOR();

			//모두 있는 경우....(AND, OR)
			if( !AND_Condition_Count_Zero && !OR_Condition_Count_Zero )
			{
				if( m_bMeetBothCondition  )
					canSpawn = (AND_OK && OR_OK);
				else
					canSpawn = (AND_OK || OR_OK);
			}
			//둘다 없는 경우
			else if( AND_Condition_Count_Zero && OR_Condition_Count_Zero )
			{
				canSpawn = true;   //어짜피 다음 스폰 조건이 되지 않으니 항상 리젠 가능 상태가 된다.
			}
			//하나만 있는 경우 & 하나만 1이 된경우...
			else if( !AND_Condition_Count_Zero && OR_Condition_Count_Zero )
			{
				canSpawn = AND_OK;
			}
			//하나만 있는 경우 & 하나만 1이 된경우...
			else if( AND_Condition_Count_Zero && !OR_Condition_Count_Zero )
			{
				canSpawn = OR_OK;
			}

			// The wave gate can only veto. For example, with missionWaveNumber 3 and currentWave
			// 2, a satisfied condition still returns false.
			if (canSpawn && m_useWave && 
					QuestManager.instance != null && QuestManager.instance.currentWave < missionWaveNumber) 
				canSpawn = false;

			return canSpawn;
		}

		/// <summary>
		/// Simulation mode uses simulationActivated as the "already spawned" flag. Real play needs
		/// a controller created by CreateController, and without one this always returns false.
		/// </summary>
		public bool IsReadyToActivateSpawnController()
		{
			if (QuestManager.instance.simulationMode)
			{
				if (simulationActivated)
					return false;

				if (CheckCondition())
					return true;
			}
			else if (spawnGroupController != null) 
			{
				if (spawnGroupController.isActivated)
					return false;

				if (CheckCondition())
					return true;
			}

			return false;
		}

		/// <summary>
		/// A group counts as finished only if it was activated and all its monsters are dead. A
		/// group that never spawned never satisfies a dependent group's condition.
		/// </summary>
		public bool IsFinishedSpawnController()
		{
			if (QuestManager.instance.simulationMode)
			{
				if (!simulationActivated)
					return false;

				return simulationAllMonsterDead;
			}
			else if (spawnGroupController != null)
			{
				if (!spawnGroupController.isActivated)
					return false;

				return spawnGroupController.isAllMonsterDead;
			}

			return false;
		}

		/// <summary>
		/// 스폰조건이 충족되었을 시 호출된다.
		/// </summary>
		/// <param name="team">Team.</param>
		/// <param name="masterMonsterId">Master monster identifier.</param>
		public void ActivateSpawnController(int team, string masterMonsterId)
		{
			if (spawnGroupController != null)
			{
				// Delay is in seconds. In wave mode at wave 0 it is extended by 2, so a delayTime
				// of 3 becomes 5.0. With no controller the call does nothing.
				float delay = delayTime;
				if (m_useWave && QuestManager.instance.currentWave == 0) 
					delay += 2.0f;
				
				spawnGroupController.ActivateSpawnGroupController(team, masterMonsterId, delay);
			}
		}
			
		/// <summary>
		/// True when this group's active controller recognises the dead monster as one of its own.
		/// Callers can use that to find the owning group.
		/// </summary>
		public bool MonsterDead(MonsterActor deadMonster)
		{
			if (spawnGroupController != null && spawnGroupController.isActivated)
			{
				if (spawnGroupController.MonsterDead(deadMonster))
					return true;
			}
			return false;
		}

		public bool IsDefenseSpawnGroup()
		{
			foreach (MonsterInfo info in _monsterInfos)
			{
				if (info.IsDefenseType())
				{
					return true;
				}
			}
			return false;
		}

		public void LoadEventMonsterData(EventMonsterGroupData group)
		{
			isEventSpawn = true;
			id = group.m_GroupID;
			isRandomGroup = group.m_RandomGroup;
			// Event groups always use regen condition 1. m_PrevRegen must be a comma list of
			// integers, or int.Parse throws.
			regenCondition = 1;

			string[] stringIDArray = group.m_PrevRegen.Split(',');

			for (int i = 0; i < stringIDArray.Length; i++)
			{
				prevRegenIDList.Add(int.Parse(stringIDArray[i]));
			}

			delayTime = group.m_DelayTime;
			isScriptSpawn = false;
			waveParent = false;
			linkGroup = "0";
		}

		public void AddEventSpawnMonsterInfo(EventMonsterData data)
		{
			// Rows with trigger value 0, a zero count, an empty id, or the id "NONE" in any case
			// are ignored and add nothing.
			if ((int)data.m_TriggerType == 0 || data.m_Count == 0 || string.IsNullOrEmpty(data.m_MonID)
				|| data.m_MonID.ToUpper() == "NONE")
				return;

			MonsterInfo info = new MonsterInfo(this);
			info.LoadEventMonsterData(data);
			_monsterInfos.Add(info);
		}

		public void RemoveEventSpawn()
		{
			int index = 0;
			// The index advances only when nothing is removed, so adjacent event entries are not
			// skipped after RemoveAt shifts the list.
			while(index < _monsterInfos.Count)
			{
				if (_monsterInfos[index].isEventSpawn)
				{
					_monsterInfos.RemoveAt(index);
				}
				else
				{
					++index;
				}
			}
		}
	}
}
