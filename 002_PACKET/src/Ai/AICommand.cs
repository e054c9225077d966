/*
 * Base class for one AI command node of an actor: it starts, updates and ends the command and
 * decides where the actor's AI goes next. StartCommand and UpdateCommand write a state into
 * aiData.currentAiState, and the caller reads that state back. Subclasses call
 * StartCommandTransition once to arm the timer and then UpdateCommandTransition each frame to
 * check the node's transition list. When a check passes, the chosen node id goes into changeId,
 * and ExecuteTransition hands it to actorAi.Execute. Other members choose and share targets, turn
 * the actor, and switch collision and hit flags, which are sent on to the simulation when this
 * side is the host.
 */
using UnityEngine;
using System.Collections.Generic;
using GLog.DebugSystem;

namespace Ai
{
	/// <summary>
	/// Subclasses supply InitCommand and the aiData storage, and every state read and write goes
	/// through that property.
	/// </summary>
	public abstract class AICommand
	{
		/// <summary>
		/// Values 0 to 8 are general commands, and from AICommand_Root on come the kinds of nodes
		/// in the execute graph. Members after AICommand_Root number on by one, so
		/// AICondition_Trigger is 10 and AIExecute_Animation is 15.
		/// </summary>
		public enum EAICommand
		{
			[System.ComponentModel.Description("빈 커멘드")]
			AICommand_None = 0,

            [System.ComponentModel.Description("General, 기본형 : Roam 로밍(정찰형) 커멘드")]
			AICommand_Roam = 1,

			[System.ComponentModel.Description("General, 추적형 : Target 커멘드")]
			AICommand_Target = 2,

			[System.ComponentModel.Description("General, 추격형 : Tracking 커멘드")]
			AICommand_Tracking = 3,

			[System.ComponentModel.Description("General, 공성형 : Siege 커멘드")]
			AICommand_Siege = 4,

			[System.ComponentModel.Description("General, 공격형 : Attack 커멘드")]
			AICommand_Attack = 5,

			[System.ComponentModel.Description("General, 도주형 : FallBack 커멘드")]
			AICommand_FallBack = 6,

			[System.ComponentModel.Description("Return To Spawnpoint. spawn point로 되돌아가는 커멘드")]
			AICommand_BackToSpawn = 7,

			[System.ComponentModel.Description("멈추어있는 동작. Self 조건만 만족하면 동작, ex ) 몬스터 처음 등장시 STAND by. Execute(Animation) < 타임라인 특정 시간때 Transition>를 이용해서 이벤트 발생 가능 ")]
			AICommand_StandBy = 8,
			
			// execute command
			AICommand_Root = 9,
			AICondition_Trigger,
			AICondition_Variable,
			AIExecute_Variable,
			AIExecute_Random,
			AIExecute_Operation,
			AIExecute_Animation,
		}
		
		/// <summary>
		/// Members without values number on from zero: Plus is 1 and Minus is 2.
		/// </summary>
		public enum EAIDataOperation
		{
			[System.ComponentModel.Description("연산 없음")]
			AIDataOperation_None = 0,
			[System.ComponentModel.Description("더하기")]
			AIDataOperation_Plus,
			[System.ComponentModel.Description("빼기")]
			AIDataOperation_Minus,
		}
		
		/// <summary>
		/// Numbering runs in order: More is 1, Less 2, Equal 3, MoreEqual 4 and LessEqual 5.
		/// </summary>
		public enum EAIDataCompare
		{
			[System.ComponentModel.Description("비교연산자 없음")]
			AIDataCompare_None = 0,
			[System.ComponentModel.Description(">")]
			AIDataCompare_More,
			[System.ComponentModel.Description("<")]
			AIDataCompare_Less,
			[System.ComponentModel.Description("==")]
			AIDataCompare_Equal,
			[System.ComponentModel.Description(">=")]
			AIDataCompare_MoreEqual,
			[System.ComponentModel.Description("<=")]
			AIDataCompare_LessEqual,
		}
		
		public enum EAICondition_Data
		{
			[System.ComponentModel.Description("EAICondition_Data 없음")]
			AIConditionData_None = 0,
			[System.ComponentModel.Description("현재 체력")]
			AIConditionData_HP,
			[System.ComponentModel.Description("타겟 사거리")]
			AIConditionData_Range,
		}
		
		/// <summary>
		/// AIFunction_None is 0 and AIFunction_ForceMove is 1.
		/// </summary>
		public enum EAIFunction
		{
			AIFunction_None,
			AIFunction_ForceMove,
		}

	/// <summary>
	/// Almost every member dereferences this with no null check, so it must be assigned before
	/// StartCommand or UpdateCommand runs; InitCommand receives the actor.
	/// </summary>
	protected Actor _actor = null;
	/// <summary>
	/// UpdateCommandTransition reads this: with RoamAiData, having no target does not by itself
	/// cause a range transition. GetCommand returns it.
	/// </summary>
	public AiDataType aiDataType;
	private Vector3 _destinationPos;
		/// <summary>
		/// UpdateRotationToWayPoint turns the actor toward this point while it has no target.
		/// </summary>
		protected Vector3 destinationPos
		{
			get { return _destinationPos; }
			set {
				_destinationPos = value;
			}
		}

		protected float moveSpeedRate = 1f;
		
		/// <summary>
		/// -1 means no transition has been chosen yet. The transition checks set it, and
		/// ExecuteTransition logs an error and falls back to 0 if it is still -1.
		/// </summary>
		protected int changeId = -1;

		/// <summary>
		/// This layer bitmask is built once per instance from three layer names. It filters the
		/// RaycastAll calls in the range transitions.
		/// </summary>
		protected int targetMask = (1 << LayerMask.NameToLayer("UnitCollision")) | (1 << LayerMask.NameToLayer("HideAble")) | (1 << LayerMask.NameToLayer("Unit"));
		
		/// <summary>
		/// Countdown in seconds for Time transitions. StartCommandTransition sets it and
		/// UpdateCommandTransition lowers it.
		/// </summary>
		private float trTime4calculate = 0f;

		/// <summary>
		/// The checks run in order and a later one overwrites an earlier one. If the AI is inactive
		/// and a hit action is playing at the same time, the result is BeHit, not Interrupt.
		/// </summary>
		public virtual AiState StartCommand() 
		{
			aiData.currentAiState = AiState.Running;

			if(!_actor.actorAi.IsActive())
				aiData.currentAiState = AiState.Interrupt;

			if ( _actor.actorController.playingHitAction )
				aiData.currentAiState = AiState.BeHit;

			return aiData.currentAiState;
		}

		/// <summary>
		/// Resets the timer to 0, then copies the value of every Time entry, so the last one wins.
		/// With Time entries of 3 and then 5 the timer becomes 5.
		/// </summary>
		protected void StartCommandTransition(List<AiTransitionData> trList)
		{
			trTime4calculate = 0f;
			for(int i=0; i<trList.Count; i++)
			{
				AiTransitionData trData = trList[i];
				AiTransitionType trValue = trData.transitionType;
				switch(trValue)
				{
					case AiTransitionType.Time:
						trTime4calculate = trData.value;
						break;
				}
			}
		}

		/// <summary>
		/// The turn-animation check comes after the hit check, so it overrides BeHit with
		/// Interrupt. Rotation still runs whatever the state is.
		/// </summary>
		public virtual AiState UpdateCommand(float deltaTime) 
		{
			if ( _actor.actorController.playingHitAction )
				aiData.currentAiState = AiState.BeHit;

			//(4.1.1) Complete Play Animation
			if ( _actor.actorAi.mbPlayTurnAni == true )
				aiData.currentAiState = AiState.Interrupt;
			
 			UpdateRotation(deltaTime);
			
			return aiData.currentAiState;
		}

		/// <summary>
		/// Does nothing unless the state is Running. Entries are checked in list order, and the
		/// first one that changes the state ends the loop, so list order sets priority.
		/// </summary>
		protected void UpdateCommandTransition(List<AiTransitionData> trList, float deltaTime)
		{
			if(aiData.currentAiState != AiState.Running)
				return;
			
			for(int i=0; i<trList.Count; i++)
			{
				AiTransitionData trData = trList[i];
				AiTransitionType trValue = trData.transitionType;
				
				switch(trValue)
				{
					case AiTransitionType.RangeGreaterThan:
						// For commands other than Roam, losing the target triggers this transition
						// at once. The target checks below need a target, so they cannot overwrite
						// that result.
						if(aiDataType != AiDataType.RoamAiData)
						{
							if(!_actor.HaveTarget())
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
							}
						}

						if (_actor.isAggressive && _actor.HaveTarget())
						{
							if (_actor.GetRadiusOffTargetDistanceXZ() > GetTransitionDistance(trData))
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
								// This break leaves only the switch; the state check at the end of
								// the loop then stops the loop.
								break;
							}

							// For LEADER or BOSS targets there is a second test. A ray is cast
							// from the actor's collider center toward the target's center, and the
							// distance is measured to the point where the ray hits the target's
							// collider, minus this actor's radius.
							switch (_actor.DebugGetTarget().GetMonsterGrade())
							{
							case global::MonsterGrade.LEADER:
							case global::MonsterGrade.BOSS:
								Vector3 StartPos = _actor.transform.position + _actor.actorController.characterController.center;
								// Despite its name, this is a direction vector from start to
								// target, and RaycastAll uses it as a direction with a length of
								// 100.
								Vector3 EndPos = _actor.DebugGetTarget().transform.position + _actor.DebugGetTarget().actorController.characterController.center - StartPos;
								RaycastHit[] hits = Physics.RaycastAll(StartPos, EndPos, 100, targetMask);
								if (hits != null)
								{
									for (int hit = 0; hit < hits.Length; hit++)
									{
										ActorController actor = GameUtility.GetComponentInParent<ActorController>(hits[hit].transform);
										if (null == actor)
											continue;

										if (actor.actor == _actor.DebugGetTarget())
										{
											float stayDistance = GameUtility.DistanceXZ(StartPos, hits[hit].point);
											if (stayDistance - _actor.radius > GetTransitionDistance(trData))
											{
												changeId = trData.changeId;
												aiData.currentAiState = AiState.Transition;
												// This break leaves only the loop over ray hits; the
												// break after it leaves the grade switch.
												break;
											}
										}
									}
								}
								break;
							}
						}
						break;
					// Mirrors RangeGreaterThan with the comparisons reversed. It guards on the
					// target and its transform being non-null, where RangeGreaterThan uses
					// HaveTarget.
					case AiTransitionType.RangeLessThan:
						if(aiDataType != AiDataType.RoamAiData)
						{
							if(!_actor.HaveTarget())
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
							}
						}

						if (_actor.isAggressive && _actor.DebugGetTarget() != null && null != _actor.DebugGetTarget().transform)
						{
							if (_actor.GetRadiusOffTargetDistanceXZ() < GetTransitionDistance(trData))
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
								break;
							}

							switch (_actor.DebugGetTarget().GetMonsterGrade())
							{
							case global::MonsterGrade.LEADER:
							case global::MonsterGrade.BOSS:
								Vector3 StartPos = _actor.transform.position + _actor.actorController.characterController.center;
								Vector3 EndPos = _actor.DebugGetTarget().transform.position + _actor.DebugGetTarget().actorController.characterController.center - StartPos;
								RaycastHit[] hits = Physics.RaycastAll(StartPos, EndPos, 100, targetMask);
								if (hits != null)
								{
									for (int hit = 0; hit < hits.Length; hit++)
									{
										ActorController actor = GameUtility.GetComponentInParent<ActorController>(hits[hit].transform);
										if (null == actor)
											continue;
										
										if (actor.actor == _actor.DebugGetTarget())
										{
											float stayDistance = GameUtility.DistanceXZ(StartPos, hits[hit].point);
											if (stayDistance - _actor.radius < GetTransitionDistance(trData))
											{
												changeId = trData.changeId;
												aiData.currentAiState = AiState.Transition;
												break;
											}
										}
									}
								}
								break;
							}
						}
						break;
					// Every Time entry in the list lowers the same shared timer, so two Time
					// entries drain it twice as fast. With a value of 2 and deltaTime 0.5 the
					// timer goes 1.5, 1.0, 0.5, 0.0, -0.5, and the transition fires on the fifth
					// update, because 0 is not below 0.
					case AiTransitionType.Time:
						trTime4calculate -= deltaTime;
						if(trTime4calculate < 0)
						{
							changeId = trData.changeId;
							aiData.currentAiState = AiState.Transition;
						}
						break;
					// Fires when any hostile is within value plus this actor's radius. It does not
					// set that hostile as the target.
					case AiTransitionType.Target:
						if (_actor.isAggressive)
						{
							Actor targetActor = FindTargetEnemy(_actor, trData.value);
							if (null != targetActor)
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
							}
						}

						break;
				}
				
				if(aiData.currentAiState != AiState.Running)
					break;
			}
		}

		/// <summary>
		/// Non-monsters always use the configured value. A monster can replace it with its melee or
		/// ranged range from its stats, chosen by the entry's transitionRange.
		/// </summary>
		private float GetTransitionDistance(AiTransitionData trData)
		{
			if (_actor.actorType != ActorType.MONSTER)
				return trData.value;

			switch (trData.transitionRange)
			{
				case AiTransitionRange.MeleeRange:
					return (_actor as MonsterActor).monsterStat.meleeRange;
				case AiTransitionRange.RangedRange:
					return (_actor as MonsterActor).monsterStat.rangedRange;
				default:
					return trData.value;
			}
		}

		/// <summary>
		/// Spaces are removed only from the configured name, then both sides are lowercased. "Heavy
		/// Hit" becomes "heavyhit", which matches a hitName of "HeavyHit" but not "heavy hit".
		/// There is no Running guard and no early exit, so the last matching entry sets changeId.
		/// </summary>
		public void CheckTransitionHit(List<AiTransitionData> trList, string hitName) 
		{ 
			for(int i=0; i<trList.Count; i++)
			{
				AiTransitionData trData = trList[i];
				AiTransitionData transitionData = trList[i];
				switch(transitionData.transitionType)
				{
					case AiTransitionType.Hit:
						if(trList[i].sValue.Replace(" ", string.Empty).ToLower() == hitName.ToLower())
						{
							changeId = trData.changeId;
							aiData.currentAiState = AiState.Transition;
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// Runs only when there is no target, or when checkAttackble is set and the current target
		/// is not attackable. The first FindTarget entry that finds a hostile sets the target and
		/// shares it with the team. It transitions only if its changeId is 0 or more; otherwise the
		/// state is left unchanged.
		/// </summary>
		public void CheckTransitionFindTarget(List<AiTransitionData> trList, bool checkAttackble) 
		{ 
			if(!_actor.HaveTarget() || (checkAttackble && !BattleUtility.IsAttackable(_actor.DebugGetTarget(), _actor)))
			{
				bool bFind = false;
				for(int i=0; i<trList.Count; i++)
				{
					AiTransitionData trData = trList[i];
					if(trList[i].transitionType == AiTransitionType.FindTarget)
					{
						Actor hostileActor = FindTargetEnemy(_actor, trData.value);
						
						if(hostileActor != null)
						{
							bFind = true;
							
							SetTargetActor(hostileActor, null, true);
							
							if(0 <= trData.changeId)
							{
								changeId = trData.changeId;
								aiData.currentAiState = AiState.Transition;
							}
							break;
						}
					}
				}
				
				// This also runs when the list has no FindTarget entries: the target is cleared
				// and the command is interrupted.
				if(!bFind)
				{
					_actor.SetTargetActor(null, null, false, true);
					aiData.currentAiState = AiState.Interrupt;
				}
			}
		}
		
		public virtual void EndCommand() { }
		
		/// <summary>
		/// Success follows the first connection; a node with no connections only logs an error.
		/// </summary>
		public virtual void ExecuteSuccess() 
		{
			if(aiData.connections.Count > 0)
				_actor.actorAi.Execute(aiData.connections[0]);
			else
				GLog.Debug.LogError("Caller : "+_actor.actorController.gameObject.name+" "+aiData.id
					+" AINode는 반드시 1이상의 커넥션을 가지고있어야합니다.");
		}
		
		/// <summary>
		/// Failure follows the second connection, so a node that can fail needs at least two.
		/// </summary>
		public virtual void ExecuteFailure() 
		{ 
			if(aiData.connections.Count > 1)
				_actor.actorAi.Execute(aiData.connections[1]);
			else
				GLog.Debug.LogError("Caller : "+_actor.actorController.gameObject.name+" "+aiData.id
					+" AINode성공 실패 판단여부시 커넥션은 반드시 2개 이상이여야 합니다.");
		}

		/// <summary>
		/// Calls Execute with true as its second argument; if changeId was never set, it falls back
		/// to node 0 after logging the error.
		/// </summary>
		public virtual void ExecuteTransition() 
		{ 
			if(changeId == -1)
			{
				GLog.Debug.LogError("Caller : "+_actor.actorController.gameObject.name+" "+aiData.id+" transitionId가 세팅되지 않았습니다.");
				changeId = 0;
			}
			_actor.actorAi.Execute(changeId, true);
		}
		
		public virtual void UpdateRotation(float deltaTime)
		{
			if (_actor.HaveTarget() == true)
				UpdateRotationToTarget(deltaTime);
			else
				UpdateRotationToWayPoint(deltaTime);
		}
		
		/// <summary>
		/// The step uses Time.deltaTime rather than the deltaTime parameter, so rotateSpeed acts as
		/// degrees per second.
		/// </summary>
		protected virtual void UpdateRotationToWayPoint(float deltaTime)
		{
			Vector3 direction = Vector3Extensions.DirectionToXZ(_actor.transform.position, destinationPos);

			_actor.actorController.smoothRotation = Quaternion.LookRotation(direction, Vector3.up);

			Quaternion cof = Quaternion.RotateTowards(_actor.transform.rotation, _actor.actorController.smoothRotation, _actor.actorController.actionData.rotateSpeed * Time.deltaTime);
			_actor.transform.rotation = cof;
		}
		
		/// <summary>
		/// smoothRotation is set before the actionData null check. The step rotateSpeedToTarget is
		/// not scaled by time, so it acts as degrees per call.
		/// </summary>
		protected virtual void UpdateRotationToTarget(float deltaTime)
		{
			var direction = GameUtility.DirectionXZ(_actor.GetTargetTransform().position, _actor.transform.position);
			_actor.actorController.smoothRotation = Quaternion.LookRotation(direction, Vector3.up);
			if (_actor.actorController.actionData == null)
				return;
			Quaternion cof = Quaternion.RotateTowards(_actor.transform.rotation, _actor.actorController.smoothRotation, _actor.actorController.actionData.rotateSpeedToTarget);
			_actor.transform.rotation = cof;
		}

		/// <summary>
		/// _actor.SetTargetActor is called only when there was no target before (FINDTARGET icon)
		/// or when the target changes (CHANGETARGET icon). Choosing the same target again makes no
		/// call and shows no icon. The icon appears only for monsters that have an emotion bone and
		/// are not hidden.
		/// </summary>
		public void SetTargetActor(Actor target, Transform subLockOnBone, bool shareTarget = true)
		{
			Actor lockOnTargetActor = _actor.DebugGetTarget();
			if(null == lockOnTargetActor)
			{
				_actor.SetTargetActor(target, subLockOnBone, false, true);
				if (_actor.actorController.emotionBone != null && _actor.actorType == ActorType.MONSTER && _actor.IsHideMob == false)
					_actor.actorController.GetComponent<AP_EmotionIcon>().ShowEmotion((_actor as MonsterActor).GetMonsterGrade(), AP_EmotionIcon.EEMOTION_TYPE.FINDTARGET, 2f);
			}
			else if(lockOnTargetActor != target)
			{
				_actor.SetTargetActor(target, subLockOnBone, false, true);
				if (_actor.actorController.emotionBone != null && _actor.actorType == ActorType.MONSTER && _actor.IsHideMob == false)
					_actor.actorController.GetComponent<AP_EmotionIcon>().ShowEmotion((_actor as MonsterActor).GetMonsterGrade(), AP_EmotionIcon.EEMOTION_TYPE.CHANGETARGET, 2f);
			}

			// For a player, the camera locks onto the target only if it is on another team, can be
			// locked on, and is not dead. target is dereferenced here, so player callers must pass
			// a non-null target.
			if (_actor.controllerType == CharacterControllerType.PLAYER)
			{
				if(_actor.teamId != target.teamId && !target.actorController.actor.noLockOn && !target.actorController.actor.dead)
					CameraController.camera3d.SetLockOn(target.actorController, subLockOnBone);
			}

			// 공유 로직
			if(shareTarget)
			{
				// Only player and comrade controllers share a target, and only when it is on
				// another team. The target goes to each teammate that is alive, is not this actor,
				// is not a player, has opted in, has no enemy target already, and has an active
				// command. Sharing is passed on with shareTarget set to false, so it never spreads
				// a second step.
				switch(_actor.controllerType)
				{
					case CharacterControllerType.PLAYER:
					case CharacterControllerType.COMRADE:
						if(BattleUtility.CheckTeamType(target, TeamCheckType.OtherTeam, _actor.teamId))
						{
							List<Actor> teamActor = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(_actor.teamId);

							for (int i = 0; i < teamActor.Count; i++)
							{
								if (teamActor[i].actorController == null)
									continue;

								if (teamActor[i].dead == true)
									continue;

								if (teamActor[i].transform == _actor.transform)
									continue;

								if (teamActor[i].controllerType == CharacterControllerType.PLAYER)
									continue;

								if(teamActor[i].shareTeamTarget == false)
									continue;
								
								if (teamActor[i].HaveTarget() == true && BattleUtility.CheckTeamType(teamActor[i].DebugGetTarget(), TeamCheckType.OtherTeam, teamActor[i].teamId) == true)
									continue;

								if(teamActor[i].actorAi.IsActive() && teamActor[i].actorAi.currentAiCommand != null)
								{
									teamActor[i].actorAi.currentAiCommand.SetTargetActor(target, subLockOnBone, false);
									// prevTarget is null here, so IsTargetTeamChanged always takes
									// its else branch and restarts the teammate's AI at node 0.
									teamActor[i].actorAi.currentAiCommand.IsTargetTeamChanged(target, null);
								}
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Success is returned only when there was a previous target on the same team as the new
		/// one and the execute target type is unchanged. Any other case restarts the AI at node 0.
		/// </summary>
		public void IsTargetTeamChanged(Actor target, Actor prevTarget)
		{
			if(prevTarget != null && BattleUtility.CheckTeamType(target, TeamCheckType.SameTeam, prevTarget.teamId) && _actor.actorAi.executeTargetType == _actor.GetTargetType())
			{
				// 루트에서 Success로 빠져나가 공격 입력을 하도록한다.
				aiData.currentAiState = AiState.Success;
			}
			else
				_actor.actorAi.Execute(0, true);
		}

		public virtual bool OnAnimationComplete(ActionKind inEndAni)  { return false; }

		/// <summary>
		/// Command processing is blocked while a command animation plays.
		/// </summary>
		public virtual bool IsAbleAICommandProcess()
		{
			if (_actor.actorAi.IsPlayingCommandAnimation() == true)
			{
				return false;
			}
			
			return true;
		}

		public virtual void SetPlayingHitAction() { }
		public virtual void TargetDied() {}

		/// <summary>
		/// Casts a ray from the actor's height toward the target at the same height offset; the
		/// ray's length is only the horizontal distance. Any hit on a layer other than the target's
		/// layer counts as blocked, and no hits at all counts as visible.
		/// </summary>
		protected virtual bool CanSee(Actor inTarget)
		{
			float height = _actor.actorController.characterController.height;
			Vector3 From = _actor.transform.position+Vector3.up*height;
			Vector3 Direction = Vector3.Normalize(inTarget.transform.position+Vector3.up*height-From);
			
			float range = GameUtility.DistanceXZ(From, inTarget.transform.position);
			RaycastHit[] hits = Physics.RaycastAll(From, Direction, range);
			
			if(hits.Length > 0 )
			{
				for(int i=0; i<hits.Length; i++)
				{
					if(hits[i].transform.gameObject.layer != inTarget.actorController.gameObject.layer)
						return false;
				}
			}
			
			return true;
		}
		
		public float GetMoveSpeedRate()
		{
			return moveSpeedRate;
		}

		public abstract void InitCommand(Actor actor);

		public AiDataType GetCommand()
		{
			return aiDataType;
		}
		
		public abstract BaseAiData aiData { get; set; }
		
		public AiState GetState()
		{
			return aiData.currentAiState;
		}

		/// <summary>
		/// Returns the first matching actor in list order, not the nearest. With distance 5 and
		/// radius 0.5, the first hittable actor of another team within 5.5 on the XZ plane is
		/// returned, or null if there is none.
		/// </summary>
		private Actor FindTargetEnemy(Actor inFrom, float distance)
		{
			float DistanceToCheck = distance + _actor.radius;
			
			float Distance;
			Actor HostileActor = null;

			List<Actor> actors = BattleUtility.GetStatusEffectActorList("");
			if (null != actors && actors != null)
			{
				for (int i = 0; i < actors.Count; ++i)
				{
					Actor actor = actors[i];
					if (actor.actorController == null || actor.transform == inFrom.transform)
						continue;
					
					if (!actor.actorController.IsHittable())
						continue;

					if (!BattleUtility.CheckTeamTypeStatusEffect(actor, TeamCheckType.OtherTeam, _actor))
						continue;

					Distance = GameUtility.DistanceXZ(inFrom.transform.position, actor.transform.position);
					
					if(Distance <= DistanceToCheck)
					{
						HostileActor = actor;
						break;
					}
				}
			}
			return HostileActor;
		}

		/// <summary>
		/// Mission-clear-quest mode has its own controller, and every other mode is cast to
		/// VillageModeController. A missing area logs a warning and returns Vector3.zero, which
		/// looks the same as a real area at the origin.
		/// </summary>
		protected Vector3 GetGameAreaPosition(int gameAreaID)
		{
			GameArea area = null;

			switch (GameManager.instance.currentGameMode)
			{
				case GameManager.GameMode.MISSION_CLEAR_QUEST:
					MissionClearQuestModeController missionController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
					area = missionController.GetGameArea(gameAreaID);
					break;

				default:
					VillageModeController villageController = GameManager.instance.currentGameModeController as VillageModeController;
					area = villageController.GetGameArea(gameAreaID);
					break;
			}

			if (null != area)
				return area.transform.position;

			GLog.Debug.LogWarning(string.Format("ERROR in Patrol SetDestinationPos(), Not found Game Area of id = {0} ", gameAreaID));
			return Vector3.zero;
		}

		/// <summary>
		/// The parts trigger and the sent UNIT_COLLISION value are allCollisionTrigger OR
		/// unitCollisionTrigger. With all false, unit true and ignoreHit false, the host sends
		/// UNIT_COLLISION 1, ALL_COLLISION 0 and IGNORE_HIT 0. The event goes out only when at
		/// least one setter reports a change.
		/// </summary>
		protected void SetCollisionTriggerNIgnoreHit(bool allCollisionTrigger, bool unitCollisionTrigger, bool ignoreHit)
		{
			bool isChangedParts = false;
			bool isChangedCollision = false;
			bool isChangedIgnoreHit = false;
			SimulationManager.InteractionData data;
			List<SimulationManager.InteractionData> datas;
			BossMonsterActor bossActor = _actor as BossMonsterActor;
			if (null != bossActor)
			{
				isChangedParts = bossActor.SetOnPartsTrigger((allCollisionTrigger ? allCollisionTrigger : unitCollisionTrigger));
			}
			isChangedCollision = _actor.SetAllCollisionTrigger(allCollisionTrigger);
			isChangedIgnoreHit = _actor.SetIgnoreHit(ignoreHit);
			if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost == true)
			{
				if (isChangedParts || isChangedCollision || isChangedIgnoreHit)
				{
					datas = new List<SimulationManager.InteractionData>();
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.UNIT_COLLISION.ToString();
					var onTrigger = (allCollisionTrigger ? allCollisionTrigger : unitCollisionTrigger);
					data.value = onTrigger ? 1 : 0;
					datas.Add(data);
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.ALL_COLLISION.ToString();
					data.value = (allCollisionTrigger ? 1 : 0);
					datas.Add(data);
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.IGNORE_HIT.ToString();
					data.value = (ignoreHit ? 1 : 0);
					datas.Add(data);
					SimulationManager.instance.SendInteractionEvent(_actor.GetGUID(), SimulationManager.NEST_INTERACTION_EVENT.TRIGGER_HIT_AND_COLLISION, false, datas);
				}
			}
		}

		/// <summary>
		/// Switches all three flags off and, on the simulation host, sends zeros for all three
		/// keys, again only when something changed.
		/// </summary>
		protected void ResetCollisionTriggerNIgnoreHit()
		{
			bool isChangedParts = false;
			bool isChangedCollision = false;
			bool isChangedIgnoreHit = false;
			SimulationManager.InteractionData data;
			List<SimulationManager.InteractionData> datas;
			BossMonsterActor bossActor = _actor as BossMonsterActor;
			if (null != bossActor)
			{
				isChangedParts = bossActor.SetOnPartsTrigger(false);
			}
			isChangedCollision = _actor.SetAllCollisionTrigger(false);
			isChangedIgnoreHit = _actor.SetIgnoreHit(false);
			if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost == true)
			{
				if (isChangedParts || isChangedCollision || isChangedIgnoreHit)
				{
					datas = new List<SimulationManager.InteractionData>();
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.ALL_COLLISION.ToString();
					data.value = 0;
					datas.Add(data);
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.UNIT_COLLISION.ToString();
					data.value = 0;
					datas.Add(data);
					data = new SimulationManager.InteractionData();
					data.key = SimulationManager.NEST_INTERACTION_EVENT_HIT_AND_COLLISION_TYPE.IGNORE_HIT.ToString();
					data.value = 0;
					datas.Add(data);
					SimulationManager.instance.SendInteractionEvent(_actor.GetGUID(), SimulationManager.NEST_INTERACTION_EVENT.TRIGGER_HIT_AND_COLLISION, false, datas);
				}
			}
		}
	}
}
