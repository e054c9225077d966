/*
 * Drives an actor toward roaming goals one leg at a time. StartCommand may fix the roam origin,
 * then calls RestartRoaming to choose a goal, a time limit, an arrival threshold and an animation.
 * UpdateCommand steers toward the goal each frame until it is reached, overshot or timed out, and
 * EndCommand stops movement. In Patrol mode the goal steps through the trigger-area list one
 * navmesh corner at a time; other modes pick a random point in a ring. Player-controlled actors
 * instead hold still near live enemies or head for the next zone gate in mission mode.
 */
using UnityEngine;

namespace Ai
{
	public class AICommandRoam : AICommand
	{
		/// <summary>
		/// Set through the aiData setter; also carries the patrol index, which survives restarts
		/// because it lives in the data rather than the command.
		/// </summary>
		RoamAiData _aiData;

		/// <summary>
		/// Seconds left before a non-patrol leg ends in Success even if unfinished: 5 for a random
		/// roam, 10 toward a gate, 1 while holding near an enemy. Patrol legs never decrement it.
		/// </summary>
		float _limitTime;
		/// <summary>
		/// XZ distance under which the goal counts as reached. It defaults to the actor radius, is
		/// 0 while holding near an enemy so that only the timer can end the leg, and is 0.25 for a
		/// direct run at a gate.
		/// </summary>
		float _goalThreshold;

		Vector3 _roamingStartPosition;
		/// <summary>
		/// While positive, UpdateCommand only counts it down and skips steering. It is set to 3
		/// seconds when the actor already stands at the gate.
		/// </summary>
		float _waitTime;

		ActionKind _roamAniKind = ActionKind.WALK_FORWARD;
		/// <summary>
		/// Position from the last patrol frame, used to detect that the actor has moved past its
		/// goal.
		/// </summary>
		Vector3 _prevPos;
		/// <summary>
		/// Compared with destinationPos to tell whether the current leg ends at the patrol area
		/// itself or only at an intermediate path corner.
		/// </summary>
		Vector3 _patrolTargetPosition;

		public AICommandRoam()
		{
		}

		public override BaseAiData aiData
		{
			get { return _aiData; }
			// The cast throws InvalidCastException for any data type other than RoamAiData.
			set { _aiData = (RoamAiData)value; }
		}

		public override void InitCommand(Actor actor)
		{
			_actor = actor;
			aiDataType = AiDataType.RoamAiData;
		}

		public override AiState StartCommand()
		{
			base.StartCommand();

			moveSpeedRate = _aiData.moveSpeedRate;

			// A one-shot flag: the current position becomes the roam origin and the flag is
			// cleared, so later restarts keep that origin until the flag is raised again.
			if (_aiData.changeStartPosition)
			{
				_roamingStartPosition = _actor.transform.position;
				_aiData.changeStartPosition = false;
			}

			RestartRoaming();

			// RestartRoaming sets Interrupt when a player actor in mission mode has no next gate;
			// in that case collision setup and transitions are skipped.
			if (aiData.currentAiState != AiState.Running)
				return aiData.currentAiState;

			_prevPos = _actor.transform.position;

			SetCollisionTriggerNIgnoreHit(_aiData.allCollisionTrigger, _aiData.unitCollisionTrigger, _aiData.ignoreHit);

			StartCommandTransition(_aiData.trList);

			return aiData.currentAiState;
		}

		public override AiState UpdateCommand(float deltaTime)
		{
			base.UpdateCommand(deltaTime);

			if (aiData.currentAiState != AiState.Running)
				return aiData.currentAiState;

			if (0.0f < _waitTime)
			{
				_waitTime -= deltaTime;
				return aiData.currentAiState;
			}

			var distance = _actor.transform.position.DistanceToXZ(this.destinationPos);

			switch (_aiData.roamType)
			{
				case AiRoamType.Patrol:
					{
						// The goal counts as reached when the actor is inside the threshold, or
						// when it is farther from the goal than last frame. For example, 0.3 away
						// before and 0.4 away now on the far side means it stepped past, so it is
						// snapped onto the point.
						if (_goalThreshold > distance || _prevPos.DistanceToXZ(this.destinationPos) < distance)
						{
							// After the last patrol area, when a change id (0 or above) is
							// configured, the command hands over through Transition. Otherwise the
							// next leg is chosen, and SetDestinationPos wraps the index back to 0.
							if (_aiData.currentPatrolIndex >= _aiData.triggerIDList.Count && -1 < _aiData.changeId)
							{
								_actor.transform.position = this.destinationPos;
								this.changeId = _aiData.changeId;
								aiData.currentAiState = AiState.Transition;
							}
							else
							{
								_actor.transform.position = this.destinationPos;

								RestartRoaming();
								// Resets the overshoot reference so that the next comparison is
								// against the start of the new leg.
								_prevPos = _actor.transform.position;
							}
						}
						else
						{
							var moveDir = (this.destinationPos - _actor.transform.position).normalized;
							moveDir.y = 0.0f;
							_actor.actorController.SetMoveDirection(moveDir);
							_prevPos = _actor.transform.position;
						}
					}
					break;
				default:
					{
						if (_goalThreshold > distance)
						{
							aiData.currentAiState = AiState.Success;
						}
						else
						{
							// The timer runs only while the actor is still outside the threshold.
							_limitTime -= deltaTime;
							if (0.0f > _limitTime)
							{
								aiData.currentAiState = AiState.Success;
							}
							else
							{
								var moveDir = (this.destinationPos - _actor.transform.position).normalized;
								moveDir.y = 0.0f;
								_actor.actorController.SetMoveDirection(moveDir);
							}
						}
					}
					break;
			}

			UpdateCommandTransition(_aiData.trList, deltaTime);

			return aiData.currentAiState;
		}

		public override void EndCommand()
		{
			base.EndCommand();

			// Only a player actor that is not in a hit reaction is put back into IDLE; other
			// actors keep their current mode.
			if (_actor.actorType == ActorType.PLAYER && false == _actor.actorController.playingHitAction)
				_actor.actorController.SetMode(ActionKind.IDLE, 0, 0.1f);

			ResetCollisionTriggerNIgnoreHit();

			_actor.actorController.SetMoveDirection(Vector3.zero);
		}

		public override void UpdateRotation(float deltaTime)
		{
			// The actor turns toward the goal at 720 degrees per second scaled by moveSpeedRate.
			// For example, a rate of 0.5 over 0.016 s gives about 5.8 degrees per frame.
			if (ActionKind.NONE == _actor.actorController.actionKind)
				return;

			var dir = GameUtility.DirectionXZ(this.destinationPos, _actor.transform.position);
			_actor.actorController.smoothRotation = Quaternion.LookRotation(dir, Vector3.up);
			var next = Quaternion.RotateTowards(_actor.transform.rotation, _actor.actorController.smoothRotation, 720.0f * moveSpeedRate * deltaTime);
			_actor.transform.rotation = next;
		}

		/// <summary>
		/// Each special branch returns as soon as it has chosen a leg. Only actors that reach the
		/// end fall through to the generic five-second walk.
		/// </summary>
		void RestartRoaming()
		{
			_waitTime = 0.0f;
			_goalThreshold = _actor.radius;

			bool isEnemy = false;

			// The enemy and gate logic applies only to player-controlled actors that are neither
			// confused nor under the screen-brightness effect.
			if (CharacterControllerType.PLAYER == _actor.controllerType)
			{
				if (false == ET_Confuse.IsEnable(_actor) && false == ET_SetScreenBrightness.IsEnable(_actor))
				{
					var allActors = GameManager.instance.currentGameModeController.teamManager.allActorList;
					var questManager = GameManager.instance.questManager;
					if (null != questManager && null != questManager.currentZoneData && false == questManager.currentZoneData.isAllMonsterDead && null != allActors)
					{
						for (int i = 0; i < allActors.Count; ++i)
						{
							var item = allActors[i];
							if (item == null)
								continue;

							if (false == item.actorController.gameObject.activeSelf)
								continue;

							if (item.teamId == _actor.teamId)
								continue;

							// An unhittable actor is skipped unless it is dead, summoning or under
							// ignore-hit.
							if (false == item.actorController.IsHittable() && false == item.dead && item.actorController.actionType != ActionType.SUMMON && false == ET_IgnoreHit.IsEnable(item))
								continue;

							var monster = item as MonsterActor;
							if (null != monster)
							{
								// Only monsters of the listed grades count as enemies; any other
								// actor leaves isEnemy unchanged and the scan goes on.
								switch (monster.GetMonsterGrade())
								{
									case MonsterGrade.WEAK:
									case MonsterGrade.NORMAL:
									case MonsterGrade.ELITE:
									case MonsterGrade.ELITE_NORMAL:
									case MonsterGrade.LEADER:
									case MonsterGrade.BOSS_PC:
									case MonsterGrade.BOSS:
									case MonsterGrade.Defence_Object:
										isEnemy = true;
										break;
								}
							}

							if (isEnemy)
							{
								// With a threshold of 0, only the one-second timer ends this leg,
								// which it does with Success.
								_limitTime = 1.0f;
								_goalThreshold = 0.0f;
								_actor.actorController.SetMode(ActionKind.IDLE, 0, 0.2f);
								return;
							}
						}
					}

					var nextGateId = -1;
					var missionModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;

					if (null != missionModeController && null != questManager)
					{
						if (null != questManager.currentZoneData)
						{
							nextGateId = questManager.currentZoneData.GetNextGateId(questManager.prevZoneId);
						}

						// A gate id of 0 or below means there is no next zone, so roaming ends
						// with Interrupt.
						if (0 >= nextGateId)
						{
							if (false == isEnemy)
							{
								aiData.currentAiState = AiState.Interrupt;
								return;
							}
						}
						else
						{
							// Gate travel is skipped in the mission's last zone; with no mission
							// info it is still attempted.
							if (null == questManager.processMissionInfo || false == questManager.processMissionInfo.GetIsLastZone(questManager.currentZoneData))
							{
								var isAbleToNextGate = false;
								var gate = missionModeController.GetGameArea(nextGateId);

								// 현재 존 다음에 이동할 수잇는 존을 찾아 그 문앞으로 가도록 한다.
								if (null != gate)
								{
									if (false == isEnemy)
									{
										isAbleToNextGate = true;
									}
									else if (gate.gateState == GameArea.GateState.OPEN)
									{
										// 문이 열려잇을 떄만 진입가능하도록
										isAbleToNextGate = true;
									}
								}
								else
								{
									GLog.Debug.LogWarning(string.Format("ERROR in SetRoamingPosition(), Not found Game Area of id = {0} ", nextGateId));
								}

								if (isAbleToNextGate)
								{
									_limitTime = 10.0f;
									var isPathCornersValid = false;

									// The agent is enabled only for the path query and is disabled
									// right after, so movement stays with SetMoveDirection.
									if (null != _actor.actorController.navMeshAgent)
									{
										_actor.actorController.navMeshAgent.enabled = true;
										var path = new NavMeshPath();
										_actor.actorController.navMeshAgent.CalculatePath(gate.transform.position, path);

										// Corner 0 is the start point, so with more than two
										// corners the next corner becomes the goal. A path with
										// two corners or fewer goes straight at the gate.
										if (2 < path.corners.Length)
										{
											isPathCornersValid = true;
											destinationPos = path.corners[1];
										}
										else
										{
											destinationPos = gate.transform.position;
										}

										_actor.actorController.navMeshAgent.enabled = false;
									}
									else
									{
										destinationPos = gate.transform.position;
									}

									// A corner goal runs with the radius threshold. A direct gate
									// goal more than 0.2 away runs with a threshold of 0.25.
									// Anything closer idles with a 3-second wait.
									if (isPathCornersValid)
									{
										_roamAniKind = ActionKind.RUN;
										SetRoamAnimationMode();
									}
									else if (0.2f < GameUtility.DistanceXZ(_actor.transform.position, this.destinationPos))
									{
										_goalThreshold = 0.25f;
										_roamAniKind = ActionKind.RUN;
										SetRoamAnimationMode();
									}
									else
									{
										// 더이상 전투도 하지 않고 이동할 이유도 없다면 IDLE.
										_actor.actorController.SetMode(ActionKind.IDLE, 0, 0.2f);
										_waitTime = 3.0f;
									}

									return;
								}
							}
						}
					}
				}
			}

			_limitTime = 5.0f;

			SetDestinationPos();
			_roamAniKind = ActionKind.WALK_FORWARD;
			SetRoamAnimationMode();
		}

		void SetDestinationPos()
		{
			switch (_aiData.roamType)
			{
				case AiRoamType.Patrol:
					{
						// Wraps past the end of the list back to the first area.
						if (_aiData.currentPatrolIndex >= _aiData.triggerIDList.Count)
						{
							_aiData.currentPatrolIndex = 0;
						}

						_patrolTargetPosition = GetGameAreaPosition(_aiData.triggerIDList[_aiData.currentPatrolIndex]);

						if (null != _actor.actorController.navMeshAgent)
						{
							_actor.actorController.navMeshAgent.enabled = true;
							var path = new NavMeshPath();
							_actor.actorController.navMeshAgent.CalculatePath(_patrolTargetPosition, path);

							if (2 < path.corners.Length)
							{
								destinationPos = path.corners[1];
							}
							else
							{
								destinationPos = _patrolTargetPosition;
							}
							_actor.actorController.navMeshAgent.enabled = false;
						}
						else
						{
							destinationPos = _patrolTargetPosition;
						}

						// The index advances only when the leg ends at the area itself, so corner
						// legs keep the same target. Unity's Vector3 == compares approximately.
						if (destinationPos == _patrolTargetPosition)
							_aiData.currentPatrolIndex++;
					}
					break;

				default:
					{
						var isInSight = false;
						var roamRangeTryCount = 0;
						var bestPosition = Vector3.zero;
						var bestBlockCount = 0;

						// Monsters try up to 10 candidates and keep the one with the most navmesh
						// around it; other actors take the first candidate.
						if (ActorType.MONSTER == _actor.actorType)
						{
							while (false == isInSight && 10 > roamRangeTryCount)
							{
								isInSight = true;

								// The unit-circle sample is moved onto XZ and mapped into the
								// ring: a sample of radius r lands at minRange +
								// r*(maxRange-minRange). For example, min 2, max 6 and r 0.5 give
								// 4.
								Vector3 rand = Random.insideUnitCircle;
								rand.z = rand.y;
								rand.y = 0.0f;
								destinationPos = rand * (_aiData.maxRange - _aiData.minRange) + rand.normalized * _aiData.minRange;

								if (_aiData.roamFromSpawn)
								{
									destinationPos = this._roamingStartPosition + destinationPos;
								}
								else
								{
									destinationPos = _actor.transform.position + destinationPos;
								}

								var range = 0.0f;
								var blockCount = 0;
								// Probes 13 headings (0 to 360 in steps of 30, where 360 repeats
								// 0) at 10.5 units out. Any probe that misses the navmesh rejects
								// the candidate, and the number of hits ranks it.
								while (361.0f > range)
								{
									var direvtion = destinationPos + Quaternion.AngleAxis(range, Vector3.up) * Vector3.forward * 10.5f;

									NavMeshHit hit;
									if (false == NavMesh.SamplePosition(direvtion, out hit, 1.0f, NavMesh.AllAreas))
									{
										isInSight = false;
									}
									else
									{
										++blockCount;
									}
									range += 30.0f;
								}

								// The strict comparison keeps the earliest of equally ranked
								// candidates.
								if (bestBlockCount < blockCount)
								{
									bestBlockCount = blockCount;
									bestPosition = destinationPos;
								}

								++roamRangeTryCount;
							}

							// A count of exactly 10 means no candidate passed every probe, so the
							// best-ranked one is used instead of the last one tried.
							if (10 == roamRangeTryCount)
							{
								destinationPos = bestPosition;
							}
						}
						else
						{
							Vector3 rand = Random.insideUnitCircle;
							rand.z = rand.y;
							rand.y = 0.0f;
							destinationPos = rand * (_aiData.maxRange - _aiData.minRange) + rand.normalized * _aiData.minRange;

							if (_aiData.roamFromSpawn)
							{
								destinationPos = this._roamingStartPosition + destinationPos;
							}
							else
							{
								destinationPos = _actor.transform.position + destinationPos;
							}
						}

						// 마지막으로 NavMesh 위에 있지 않으면 NavMesh 위로 이동
						var nearestPoint = new NavMeshHit();
						// A goal with no navmesh within 5 units is left unchanged.
						if (NavMesh.SamplePosition(destinationPos, out nearestPoint, 5.0f, NavMesh.AllAreas))
						{
							destinationPos = nearestPoint.position;
						}
					}
					break;
			}
		}

		void SetRoamAnimationMode()
		{
			// Ghost actors always use RUN_F, whatever animation was chosen.
			_actor.actorController.SetMode((ActorType.GHOST == _actor.actorType ? ActionKind.RUN_F : _roamAniKind), 0, 0.2f);

			var moveDir = (this.destinationPos - _actor.transform.position).normalized;
			moveDir.y = 0.0f;
			_actor.actorController.SetMoveDirection(moveDir);
		}

		public override bool IsAbleAICommandProcess()
		{
			if (_actor.actorAi.IsPlayingCommandAnimation())
				return false;

			return base.IsAbleAICommandProcess();
		}

		public override bool OnAnimationComplete(ActionKind inEndAni)
		{
			if (false == IsAbleAICommandProcess())
				return true;

			// Replays the walk animation when it ends so that it loops. The method returns true
			// here and when processing is blocked, and false for every other ending animation.
			if (ActionKind.WALK_FORWARD == inEndAni)
			{
				_actor.actorController.SetMode(inEndAni, 0, 0.2f);

				return true;
			}

			return false;
		}
	}
}
