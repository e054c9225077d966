/*
 * Groups game actors by integer team id. TeamManager owns a dictionary of Team objects and a flat
 * list of every registered actor, and forwards the per-frame update, AI start and stop,
 * activation, lookups and removal to each Team in turn. A Team keeps its ordered actor list and a
 * separate list of boss actors. When an actor is added, the Team reparents its transform under one
 * of two GameManager parents, depending on whether the actor should survive scene loads. On
 * removal, pooled monsters are prepared for reuse and other actors have their controller's
 * GameObject destroyed. TeamManager also tracks the player-controlled actor and a tutorial target
 * monster, and raises a custom event the first time a monster with the target id is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valtevik
{
	////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class Team
	{
		/// <summary>
		/// Well-known team ids; GHOST_ARMY_ID is the team GetGhostActor searches, and
		/// ActivateAllActors checks ghosts against team 1.
		/// </summary>
		public const int SINGLE_QUEST_OUR_ARMY_ID = 1;
		public const int SINGLE_QUEST_MONSTER_ID  = 2;
		public const int GHOST_ARMY_ID            = 3;

		/// <summary>
		/// Insertion order is kept, so Update and every lookup visit actors in the order they were
		/// added.
		/// </summary>
		private List<Actor> _actorList = new List<Actor>();
		/// <summary>
		/// Holds the BossMonsterActor subset of _actorList. AddActor and RemoveActor keep it in
		/// step with _actorList, so GetBossList needs no scan.
		/// </summary>
		private List<BossMonsterActor> _cachedBossList = new List<BossMonsterActor>(); 

		public Team()
		{

		}

		// 팀의 고유 ID
		public int id { get; set; }

		/// <summary>
		/// Returns the live list, not a copy, so callers that change it bypass the boss cache and
		/// transform parenting.
		/// </summary>
		public List<Actor> actorList
		{
			get { return _actorList; }
		}

		public void Update(float deltaTime)
		{
			// Uses Count on each pass, so an actor added during another actor's Update is also
			// updated in the same frame.
			for (int i = 0; i < _actorList.Count; ++i)
			{
				_actorList[i].Update(deltaTime);
			}
		}

		/// <summary>
		/// 팀 멤버를 추가한다
		/// </summary>
		/// <param name="actor"></param>
		public void AddActor(Actor actor)
		{
			// Duplicate adds are ignored entirely, so the boss cache and reparenting also happen
			// only once per actor.
			if (_actorList.Contains(actor) == false)
			{
				_actorList.Add(actor);

                var bossActor = actor as BossMonsterActor;
                if (bossActor != null)
                {
                    // Only non-null bosses are ever stored, which lets RemoveActor pass a failed
                    // cast (null) to Remove as a harmless no-op.
                    _cachedBossList.Add(bossActor);
                }

				// Actors without a controller keep their current transform parent.
				if (actor.actorController != null)
				{
					if (actor.actorType == ActorType.PLAYER_CONTROLLER)
					{
						// The player-controlled actor, and summons flagged dontDestroyOnLoad, go
						// under the persistent parent; every other controlled actor goes under the
						// ordinary actorsParent.
						actor.transform.parent = GameManager.instance.dontDestroyActorsParent;
					}
					else if (actor.summonActor && actor.dontDestroyOnLoad)
					{
						actor.transform.parent = GameManager.instance.dontDestroyActorsParent;
					}
					else
					{
						actor.transform.parent = GameManager.instance.actorsParent;
					}
				}
			}
		}

		/// <summary>
		/// 팀 멤버를 제거한다
		/// </summary>
		/// <param name="actor"></param>
		public void RemoveActor(Actor actor, bool forceRemove = false)
		{
			// The controller's GameObject is handled before the actor leaves the lists; actors
			// without a controller are only unlisted.
			if( actor.actorController != null)
			{
				// A pooled actor is kept for reuse unless forceRemove is set, in which case it is
				// destroyed like any other.
				if (actor.actorController.isInPool && !forceRemove)
				{
					// With zone data, pooled monsters are always prepared for reuse. Without it,
					// they are prepared unless the mode is MISSION_CLEAR_QUEST, in which case the
					// pooled actor is only unlisted.
					if (QuestManager.instance.currentZoneData != null)
					{
						var monsterActor = actor as MonsterActor;
						if (monsterActor != null)
						{
							monsterActor.PrepareForReuse();
						}
					}
					else if ( GameManager.instance.currentGameMode != GameManager.GameMode.MISSION_CLEAR_QUEST )
					{
						var monsterActor = actor as MonsterActor;
						if ( monsterActor != null )
						{
							monsterActor.PrepareForReuse();
						}
					}
				}
				else
				{
					// Unity's Destroy removes the object at the end of the current frame, so the
					// actor can still be referenced briefly after this call.
					GameObject.Destroy(actor.actorController.gameObject);
				}
			}
            
			_actorList.Remove(actor);
            _cachedBossList.Remove(actor as BossMonsterActor);
		}

		/// <summary>
		/// Removes every actor not marked dontDestroyOnLoad and returns them, so TeamManager can
		/// also drop them from its flat list and from their summoners.
		/// </summary>
		public List<Actor> RemoveAllDestroyableObjects()
		{
			List<Actor> destroyedActorObjects = new List<Actor>();

			// Iterates backwards because RemoveActor shrinks _actorList. Going forwards would skip
			// the element after each removal.
			for (int i = _actorList.Count - 1; i >= 0; --i)
			{
				Actor actorObject = _actorList[i];
				if (!actorObject.dontDestroyOnLoad)
				{
					RemoveActor(actorObject);
					destroyedActorObjects.Add(actorObject);
				}
			}

			return destroyedActorObjects;
		}

		/// <summary>
		/// 팀의 모든 멤버를 제거
		/// </summary>
		public void Clear()
		{
			// Backwards for the same reason as above. forceRemove true destroys pooled actors too,
			// instead of returning them to the pool.
			for (int i = _actorList.Count - 1; i >= 0; --i)
			{
				RemoveActor(_actorList[i], true);
			}
		}

		/// <summary>
		/// 플레이어 액터를 가져온다
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public PlayerActor GetPlayerActor(CharacterKeyType id)
		{
			// Linear scan that returns the first PlayerActor with a matching id, or null if there
			// is none.
			for (int i = 0; i < actorList.Count; ++i)
			{
				PlayerActor playerActor = actorList[i] as PlayerActor;
				if (playerActor != null)
				{
					if (playerActor.id == id)
					{
						return playerActor;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// 몬스터 액터를 가져온다
		/// </summary>
		/// <param name="monsterId"></param>
		/// <returns></returns>
		public MonsterActor GetMonsterActor(string monsterId)
		{
			// Returns the first match in insertion order; use GetMonsterActorList when several
			// monsters share an id.
			for (int i = 0; i < _actorList.Count; ++i)
			{
				MonsterActor monsterActor = _actorList[i] as MonsterActor;
				if (monsterActor != null && monsterActor.monsterId == monsterId ) 
				{
					return monsterActor;
				}
			}
			return null;
		}

		/// <summary>
		/// 몬스터 액터를 가져온다
		/// </summary>
		/// <param name="monsterId"></param>
		/// <returns></returns>
		public List<MonsterActor> GetMonsterActorList(string monsterId)
		{
			List<MonsterActor> monsterList = new List<MonsterActor>();

			for (int i = 0; i < _actorList.Count; ++i)
			{
				MonsterActor monsterActor = _actorList[i] as MonsterActor;
				if (monsterActor != null && monsterActor.monsterId == monsterId )
				{
					monsterList.Add(monsterActor);
				}
			}
			return monsterList;
		}

        /// <summary>
        /// Returns the cached list itself, not a copy; it is empty, never null, when the team has
        /// no bosses.
        /// </summary>
        public List<BossMonsterActor> GetBossList()
        {
            return _cachedBossList;
        }

		public void ActivateAllActors(Actor exceptActor, bool active)
		{
			for (int i = 0; i < _actorList.Count; ++i)
			{
				var actor = _actorList[i];

				// A ghost is skipped while a living player actor with the same GUID exists in team
				// 1, so the ghost's visibility is left alone while its original is alive.
				if (actor.actorType == ActorType.GHOST)
				{
					var existActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor( 1, actor.GetGUID() );
					if ( existActor != null && existActor.dead == false )
						continue;
				}

                // Dead actors and exceptActor are not touched, so their current active state is
                // kept.
                if (actor.dead == false && actor != exceptActor)
                {
                    _actorList[i].actorController.gameObject.SetActive(active);
                }
			}
		}

		public void SetTargetActorDead(Actor deadActor)
		{
			for (int i = 0; i < _actorList.Count; ++i)
			{
				// Only living actors are notified that deadActor has died.
				if(_actorList[i].dead == false)
					_actorList[i].SetTargetActorDead(deadActor);
			}
		}

		public void StartAi(Actor actor)
		{
			if (actor == null || actor.dead == true)
				return;
			// Player-controlled actors start AI only when the HUD reports auto mode. This
			// dereferences MissionClearQuestHud.instance, which the batch methods below check for
			// null first.
			if ( actor.controllerType == CharacterControllerType.PLAYER && MissionClearQuestHud.instance.IsAutoActive() == false )
				return;
			if (actor.actorAi != null)
			{
				actor.actorAi.ActiveAI();
			}
		}

		public void StopAi(Actor actor)
		{
			if (actor == null || actor.dead == true)
				return;
			if (actor.actorAi != null)
			{
				// The pause is cleared before deactivating, so a later StartAi is not blocked by a
				// leftover pause.
				actor.actorAi.RemovePause();
				actor.actorAi.DeactiveAI(true);
			}
			// RunEnd is called even for actors without AI, but never for null or dead actors
			// because of the early return.
			actor.actorController.RunEnd();
		}

		public void StartAllAi()
		{
			// Without the HUD, the whole batch is a no-op, which also covers the HUD dereference
			// in StartAi.
			if (MissionClearQuestHud.instance == null)
				return;

			for (int i = 0; i < _actorList.Count; ++i)
			{
				StartAi(_actorList[i]);
			}
		}

		public void StopAllAi()
		{
			if (MissionClearQuestHud.instance == null)
				return;
			for (int i = 0; i < _actorList.Count; ++i)
			{
				StopAi(_actorList[i]);
			}
		}

		public void StartMonsterAi(string monsterID)
		{
			if (MissionClearQuestHud.instance == null)
				return;

			for (int i = 0; i < _actorList.Count; ++i)
			{
				// Compares GetMonsterId for every actor, not just MonsterActor casts, so any actor
				// reporting that id is affected.
				if (_actorList[i].GetMonsterId() == monsterID)
				{
					StartAi(_actorList[i]);
				}
			}
		}

		public void StopMonsterAi(string monsterID)
		{
			if (MissionClearQuestHud.instance == null)
				return;

			for (int i = 0; i < _actorList.Count; ++i)
			{
				if (_actorList[i].GetMonsterId() == monsterID)
				{
					StopAi(_actorList[i]);
				}
			}
		}

		public void StopActorUpdate()
		{
			for (int i = 0; i < _actorList.Count; ++i)
			{
				// Only disables the controller component; the actor stays in the team and its
				// GameObject stays active.
				if( _actorList[i].actorController != null )
					_actorList[i].actorController.enabled = false;
			}
		}
	} // class Team

	////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class TeamManager
	{
		/// <summary>
		/// The player-controlled actor, set by AddActor or SetPlayerControllerActor and read by
		/// GetPlayerControllerActor.
		/// </summary>
		private PlayerActor		_playerActor;
		/// <summary>
		/// Key is the team id. AddActor creates teams on demand, and RemoveTeam and
		/// RemoveAllActorObjects delete them.
		/// </summary>
		public Dictionary<int, Team> _teamList = new Dictionary<int, Team>();
		private List<Actor> _allActorList = new List<Actor>();	// 하이어라키 캐시용임

		public TeamManager()
		{
		}

		public List<Actor> allActorList
		{
			get { return _allActorList; }
		}


		//specific mission의 타겟(튜토리얼)
		string m_TutorialTargetMonsterID;
		/// <summary>
		/// Stored and exposed here through tutorialTargetMonsterAction; nothing in this class reads
		/// it.
		/// </summary>
		ActionKind m_TutorialTargetMonsterAction = ActionKind.LAST;
		/// <summary>
		/// Once true, AddActor stops checking new monsters, so the spawn event fires at most once
		/// per SetTutorialTargetMonster call.
		/// </summary>
		bool m_bTargetSpawned = false;		

		MonsterActor m_TutorialTargetMonster;
		public ActionKind tutorialTargetMonsterAction { get { return m_TutorialTargetMonsterAction; } set { m_TutorialTargetMonsterAction = value; } }
		public MonsterActor tutorialTargetMonster { get { return m_TutorialTargetMonster; } set { m_TutorialTargetMonster = value; } }

		/// <summary>
		/// Resets the target, then checks monsters that are already registered. If none matches,
		/// AddActor will detect the target when it spawns. An existing match uses the latent
		/// trigger, while AddActor uses TriggerCustomEvent directly.
		/// </summary>
		public void SetTutorialTargetMonster(string monsterID)
		{
			m_TutorialTargetMonsterID = monsterID;
			m_bTargetSpawned = false;
			tutorialTargetMonster = null;
			var target = GetMonsterActor(m_TutorialTargetMonsterID);
			if (target != null)
			{
				EventManager.Instance.LatentTriggerCustomEvent("CUSTOMEVENT_TARGET_MONSTER_SPAWNED");
				tutorialTargetMonster = target;
				m_bTargetSpawned = true;
			}
		}

		/// <summary>
		/// Update every frame
		/// </summary>
		public void Update(float deltaTime)
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.Update(deltaTime);
			}
		}

		/// <summary>
		/// Actor를 추가 등록한다
		/// </summary>
		/// <param name="teamId"></param>
		/// <param name="actor"></param>
		public void AddActor(int teamId, Actor actor)
		{
			Team team;

			// Teams are created lazily, so any int id becomes a valid team on first use.
			if (_teamList.TryGetValue(teamId, out team) == false)
			{
				team = new Team();
				team.id = teamId;
				_teamList.Add(teamId, team);
			}

			actor.teamId = teamId;

			team.AddActor(actor);
			// Added without a duplicate check, unlike Team.AddActor.
			_allActorList.Add(actor);

			if (actor.controllerType == CharacterControllerType.PLAYER)
			{
				// The cast yields null if the actor is player-controlled but not a PlayerActor,
				// which clears _playerActor.
				_playerActor = actor as PlayerActor;
			}

			// The tutorial target is checked only for monsters added while no target has been
			// found and tutorial mode is on.
			if (actor.actorType == ActorType.MONSTER && !m_bTargetSpawned && QuestManager.instance.IsTutorialMode())
			{
				var monsterActor = actor as MonsterActor;
				if (monsterActor != null)
				{
					if (monsterActor.monsterId == m_TutorialTargetMonsterID)
					{
						EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TARGET_MONSTER_SPAWNED");
						tutorialTargetMonster = monsterActor;
						m_bTargetSpawned = true;
					}
				}
			}
		}

		public void RemoveActor(Actor actor)
		{
			Team team;

			// An actor whose teamId has no team is left in _allActorList.
			if (_teamList.TryGetValue(actor.teamId, out team) == false)
			{
				return;
			}

			team.RemoveActor(actor);
            _allActorList.Remove(actor);
		}

		public void RemoveTeam(int teamId)
		{
			Team team;

			if (_teamList.TryGetValue(teamId, out team) == false)
			{
				return;
			}

			// Only unlists the team's actors; unlike RemoveAllActorObjects, it neither destroys
			// their GameObjects nor returns them to the pool.
			List<Actor> actors = team.actorList;
			for(int i=0; i<actors.Count; i++)
			{
				_allActorList.Remove(actors[i]);
			}
			
			_teamList.Remove(teamId);
		}

        public void ShowTeam(int teamId, bool show)
        {
            Team team = null;

            if (_teamList.TryGetValue(teamId, out team) == false)
            {
                return;
            }

            List<Actor> actors = team.actorList;
            for (int i = 0; i < actors.Count; i++)
            {
                // Only actors that have an ActorController are shown or hidden.
                ActorController actorController = actors[i].actorController as ActorController;
                if (actorController != null)
                {
                    actorController.gameObject.SetActive(show);
                }
            }
        }
        
		public void RemoveAllActorObjects()
		{
			// Every team is cleared with forced removal first. The dictionary is emptied only
			// after enumeration, because changing it inside the loop would invalidate the
			// enumerator.
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.Clear();
			}

			_teamList.Clear();
			_allActorList.Clear();
		}

		/// <summary>
		/// dontDestroyObject가 켜져 있는 오브젝트는 남겨 놓음
		/// </summary>
		public void RemoveAllDestroyableObjects()
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				List<Actor> destroyedActors = team.RemoveAllDestroyableObjects();

				for (int i = 0; i < destroyedActors.Count; ++i)
				{
					// A summoned actor is also detached from its summoner, so the summoner's list
					// does not keep a removed actor.
					if(destroyedActors[i].summonActor)
						destroyedActors[i].summonerActor.RemoveSummonActor(destroyedActors[i] );

					_allActorList.Remove(destroyedActors[i]);
				}
			}
		}

		/// <summary>
		/// 고스트 액터를 구한다
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public PlayerActor GetGhostActor(CharacterKeyType id)
		{
			Team team = null;

			if (_teamList.TryGetValue(Team.GHOST_ARMY_ID, out team) == false)
			{
				return null;
			}

			// Looks up the ghost by character key only within GHOST_ARMY_ID.
			var ghostActor = team.GetPlayerActor(id);
			// 소환으로 변경된 특정 케릭터 삭제 memory dump에서 쓸림.
			if (ghostActor != null && null == ghostActor.actorController)
			{
				return null;
			}

			return ghostActor;
		}

		/// <summary>
		/// 팀에서 액터리스트를 가져온다
		/// </summary>
		/// <param name="teamId"></param>
		/// <returns></returns>
		public List<Actor> GetTeamActorList(int teamId)
		{
			Team team;

			if (_teamList.TryGetValue(teamId, out team) == false)
			{
				return null;
			}

			// The team's live list, or null when the team id is unknown.
			return team.actorList;
		}

		public Team GetTeam(int teamId)
		{
			Team team = null;

			_teamList.TryGetValue(teamId, out team);

			return team;
		}

		/// <summary>
		/// 팀에서 플레이어 액터를 검색해서 구한다
		/// </summary>
		/// <param name="teamId"></param>
		/// <returns></returns>
		public PlayerActor GetPlayerActor(int teamId, CharacterKeyType id)
		{
			Team team;

			if (_teamList.TryGetValue(teamId, out team) == false)
			{
				return null;
			}

			return team.GetPlayerActor(id);
		}

		public PlayerActor GetPlayerControllerActor()
		{
			// Returns the stored actor, which may be null if none has been set.
			if (_playerActor != null)
			{
				return _playerActor;
			}

			return null;
		}

		public void SetPlayerControllerActor(PlayerActor inActor)
		{
			_playerActor = inActor;
			// The camera is told about the new player actor only when a 3D camera exists.
			if(CameraController.camera3d != null)
				CameraController.camera3d.SetPlayerControllerActor(inActor);
		}

		/// <summary>
		/// 몬스터 액터를 가져온다
		/// </summary>
		/// <param name="monsterId"></param>
		/// <returns></returns>
		public MonsterActor GetMonsterActor(string monsterId)
		{
			// Teams are searched in dictionary enumeration order, and the first team containing
			// the id wins.
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				MonsterActor monsterActor = team.GetMonsterActor(monsterId);
                if (monsterActor != null)
                {
                    return monsterActor;
                }
            }

			return null;
		}

		public List<MonsterActor> GetMonsterActorList(string monsterId)
		{
			List<MonsterActor> monsterList = new List<MonsterActor>();

			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				List<MonsterActor> teamMonsterList = team.GetMonsterActorList(monsterId);
				monsterList.AddRange(teamMonsterList);
			}
			return monsterList;
		}

        public List<BossMonsterActor> GetBossList()
        {
            // Returns the first non-empty boss list in enumeration order. It is the team's own
            // cached list, not a merged copy, and the result is null when no team has a boss.
            Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

            while (item.MoveNext())
            {
                Team team = item.Current.Value;
                var bossList = team.GetBossList();

                if (bossList.Count > 0)
                {
                    return bossList;
                }
            }

            return null;
        }

		/// <summary>
		/// 모든 액터의 게임오브젝트를 활성화 비활성화한다
		/// </summary>
		/// <param name="active"></param>
		public void ActivateAllActors(Actor exceptActor, bool active)
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.ActivateAllActors(exceptActor, active);
			}
		}

		public void SetTargetActorDead(Actor deadActor)
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.SetTargetActorDead(deadActor);
			}
		}

		/// <summary>
		/// 모든팀은 ai를 실행한다
		/// </summary>
		public void StartAllAi()
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.StartAllAi();
			}
		}

        public void StartAllAiExcept( Actor ignoreActor )
        {
            if ( MissionClearQuestHud.instance == null )
                return;

            Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

            while ( item.MoveNext() )
            {
                Team team = item.Current.Value;

                for ( int i = 0; i < team.actorList.Count; i++ )
                {
                    var actor = team.actorList[i] as Actor;
                    // Actors whose AI is paused are skipped. Actors without AI pass this filter,
                    // but StartAi has no AI to start for them.
                    if ( actor != ignoreActor && ( actor.actorAi == null || !actor.actorAi.IsPaused() ) )
                        team.StartAi( actor );
                }
            }
        }

		/// <summary>
		/// 모든팀은 ai를 중지한다
		/// </summary>
		public void StopAllAi()
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.StopAllAi();
			}
		}

		/// <summary>
		/// 지정된 팀은 ai를 실행한다
		/// </summary>
		/// <param name="teamId"></param>
		public void StartAllAiOfTeam(int teamId)
		{
			Team team;

			if (_teamList.TryGetValue(teamId, out team) == true)
			{
				team.StartAllAi();
			}
		}

		/// <summary>
		/// 특정팀만 ai를 중지한다
		/// </summary>
		/// <param name="teamId"></param>
		public void StopAllAiOfTeam(int teamId)
		{
			Team team;

			if (_teamList.TryGetValue(teamId, out team) == true)
			{
				team.StopAllAi();
			}
		}

		/// <summary>
		/// Unlike StartAllAi, this reaches Team.StartMonsterAi, whose own HUD check makes each team
		/// a no-op without the HUD.
		/// </summary>
		public void StartAiOfMonster(string monsterID)
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.StartMonsterAi(monsterID);
			}
		}

		public void StopAiOfMonster(string monsterID)
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.StopMonsterAi(monsterID);
			}
		}

		public void StopActorUpdate()
		{
			Dictionary<int, Team>.Enumerator item = _teamList.GetEnumerator();

			while (item.MoveNext())
			{
				Team team = item.Current.Value;
				team.StopActorUpdate();
			}
		}
	}
}
