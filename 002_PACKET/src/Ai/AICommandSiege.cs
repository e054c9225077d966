/*
 * Keeps an actor strafing or repositioning around its target for a randomized time. StartCommand
 * interrupts when the target fails the other-team check and succeeds at once when the target is
 * beyond failureRange. Otherwise it draws a duration and picks either a random point in a ring
 * around the target (lookForward) or a strafe side. UpdateCommand repeats those checks each frame
 * and ends with Success when time runs out, the target leaves failureRange or, in forward mode,
 * the point is reached.
 */
using UnityEngine;

namespace Ai
{
	public class AICommandSiege : AICommand
	{
		protected enum WALK_DIRECTION
		{
			FORWARD = 0,
			BACK,
			LEFT,
			RIGHT,
		};

		SiegeAiData _aiData;
		float _keepingTime;
		protected WALK_DIRECTION walkDirection = WALK_DIRECTION.FORWARD;

		public AICommandSiege()
		{
		}

		public override BaseAiData aiData
		{
			get { return _aiData; }
			set { _aiData = (SiegeAiData)value; }
		}

		public override void InitCommand(Actor actor)
		{
			_actor = actor;
			aiDataType = AiDataType.SiegeAiData;
		}

		public override AiState StartCommand()
		{
			if (AiState.Running != base.StartCommand())
				return aiData.currentAiState;

			this.CheckTransitionFindTarget(_aiData.trList, false);
			if (aiData.currentAiState != AiState.Running)
				return aiData.currentAiState;

			// A target that fails the other-team check is cleared and the command interrupts.
			if (false == BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor))
			{
				_actor.SetTargetActor(null, null, false, true);
				aiData.currentAiState = AiState.Interrupt;
			}
			else
			{
				var distance = _actor.GetRadiusOffTargetDistanceXZ();
				if (distance > _aiData.failureRange)
				{
					aiData.currentAiState = AiState.Success;
				}
				else
				{
					SetCollisionTriggerNIgnoreHit(_aiData.allCollisionTrigger, _aiData.unitCollisionTrigger, _aiData.ignoreHit);

					// The duration is the base time plus a random share of the extra time. For
					// example, 2 + 0.5*1 gives 2.5 seconds.
					_keepingTime = _aiData.keepingTime + Random.value * _aiData.extraTime;

					SetSiegePosition();
					Move();
				}
			}

			StartCommandTransition(_aiData.trList);

			return aiData.currentAiState;
		}

		public override AiState UpdateCommand(float deltaTime)
		{
			base.UpdateCommand(deltaTime);

			this.CheckTransitionFindTarget(_aiData.trList, false);

			if (aiData.currentAiState != AiState.Running)
				return aiData.currentAiState;

			if (false == BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor))
			{
				_actor.SetTargetActor(null, null, false, true);
				aiData.currentAiState = AiState.Interrupt;
				return aiData.currentAiState;
			}

			var distance = _actor.GetTargetDistanceXZ();
			if (distance > _aiData.failureRange)
			{
				aiData.currentAiState = AiState.Success;
			}

			if (aiData.currentAiState != AiState.Running)
				return aiData.currentAiState;

			_keepingTime -= Time.deltaTime;
			if (0.0f >= _keepingTime)
			{
				aiData.currentAiState = AiState.Success;
			}
			else
			{
				var moveSpeedRate = 1.0f;

				if (_aiData.lookForward)
				{
					if (GameUtility.DistanceXZ(this.destinationPos, _actor.transform.position) <= 0.1f)
					{	// 도착
						aiData.currentAiState = AiState.Success;
					}
				}
				else
				{
					// In strafe mode destinationPos holds a direction, not a point: the actor's
					// left or right vector. Outside [rangeMin, rangeMax] it gets a forward or
					// backward push of insideMoveSpeed, which also scales the speed. For example,
					// with rangeMax 5, distance 6 and speed 0.5, the result is right plus
					// 0.5*forward, normalized and then scaled by 0.5.
					if (WALK_DIRECTION.LEFT == walkDirection)
					{
						destinationPos = -_actor.transform.right;
					}
					else
					{
						destinationPos = _actor.transform.right;
					}

					if (distance > _aiData.rangeMax)
					{
						destinationPos += _actor.transform.forward * _aiData.insideMoveSpeed;
						moveSpeedRate = _aiData.insideMoveSpeed;
					}
					else if (distance < _aiData.rangeMin)
					{
						destinationPos -= _actor.transform.forward * _aiData.insideMoveSpeed;
						moveSpeedRate = _aiData.insideMoveSpeed;
					}
				}

				// Forward mode heads for the siege point at full speed.
				var moveDir = _aiData.lookForward ? GameUtility.DirectionXZ(this.destinationPos, _actor.transform.position) : destinationPos;
				_actor.actorController.SetMoveDirection(moveDir.normalized * moveSpeedRate);
			}

			UpdateCommandTransition(_aiData.trList, deltaTime);

			return aiData.currentAiState;
		}

		public override void EndCommand()
		{
			base.EndCommand();

			ResetCollisionTriggerNIgnoreHit();
			_actor.actorController.SetMoveDirection(Vector3.zero);
		}

		protected override void UpdateRotationToTarget(float deltaTime)
		{
			var dir = GameUtility.DirectionXZ(_actor.GetTargetTransform().position, _actor.transform.position);
			_actor.actorController.smoothRotation = Quaternion.LookRotation(dir, Vector3.up);

			if (null == _actor.actorController.actionData)
				return;
			// With no action data only the target rotation is stored. Otherwise the actor turns
			// toward the target at 90 degrees per second.
			var next = Quaternion.RotateTowards(_actor.transform.rotation, _actor.actorController.smoothRotation, 90.0f * deltaTime);
			_actor.transform.rotation = next;
		}

		void SetSiegePosition()
		{
			if (_aiData.lookForward)
			{
				// The sphere sample is flattened onto XZ and mapped into the ring between rangeMin
				// and rangeMax around the target.
				var rand = Random.insideUnitSphere;
				rand.y = 0.0f;
				destinationPos = _actor.GetTargetTransform().position + rand * (_aiData.rangeMax - _aiData.rangeMin) + rand.normalized * _aiData.rangeMin;
			}
			else
			{
				//방향을 결정한다.
				//우선 왼쪽 오른쪽에 장애물이 있으면 그쪽 방향으로 방향을 정한다.
				//만약 양쪽에 다 있거나 양쪽에 다 없으면 확률로 방향을 정한다.
				var result = 0;
				NavMeshHit hit;
				// Probes 10 distances (3 to 30) on both sides, each rotated 30 degrees. Navmesh on
				// the left only gives 1, on the right only gives 2, and on both or neither gives 0
				// and keeps probing.
				for (var i = 3.0f; i < 31.0f; i += 3.0f)
				{
					var position = _actor.transform.position + -(Quaternion.AngleAxis(30.0f, Vector3.up) * _actor.transform.right * i);
					if (NavMesh.SamplePosition(position, out hit, 1.0f, NavMesh.AllAreas))
						result = 1;

					position = _actor.transform.position + (Quaternion.AngleAxis(-30.0f, Vector3.up) * _actor.transform.right * i);
					if (NavMesh.SamplePosition(position, out hit, 1.0f, NavMesh.AllAreas))
					{
						if (result == 1)
							result = 0;
						else
							result = 2;
					}

					if (result != 0)
						break;
				}

				switch (result)
				{
					case 0:
						// Random.Range with integers returns 1 to 99, so LEFT is chosen for 49 of
						// the 99 values.
						if (Random.Range(1, 100) < 50)
						{
							walkDirection = WALK_DIRECTION.LEFT;
						}
						else
						{
							walkDirection = WALK_DIRECTION.RIGHT;
						}
						break;

					case 1:
						walkDirection = WALK_DIRECTION.LEFT;
						break;

					case 2:
						walkDirection = WALK_DIRECTION.RIGHT;
						break;
				}
			}
		}

		protected virtual void Move()
		{
			if (_aiData.lookForward)
			{
				_actor.actorController.SetMode(ActionKind.WALK_FORWARD, 0, 0.2f);
			}
			else
			{
				MoveDirection();
			}

			// In forward mode the direction toward the siege position is handed to SetMoveDirection.
			_actor.actorController.SetMoveDirection(_aiData.lookForward ? GameUtility.DirectionXZ(this.destinationPos, _actor.transform.position) : destinationPos);
		}

		protected void MoveDirection()
		{
			// The mode is set only when it differs, so a running walk animation is not restarted;
			// FORWARD sets no mode here.
			if (WALK_DIRECTION.RIGHT == walkDirection)
			{
				if (_actor.actorController.actionKind != ActionKind.WALK_RIGHT)
					_actor.actorController.SetMode(ActionKind.WALK_RIGHT, 0, 0.2f);
			}
			else if (WALK_DIRECTION.LEFT == walkDirection)
			{
				if (_actor.actorController.actionKind != ActionKind.WALK_LEFT)
					_actor.actorController.SetMode(ActionKind.WALK_LEFT, 0, 0.2f);
			}
			else if (WALK_DIRECTION.BACK == walkDirection)
			{
				if (_actor.actorController.actionKind != ActionKind.WALK_BACK)
					_actor.actorController.SetMode(ActionKind.WALK_BACK, 0, 0.2f);
			}
		}

		public override bool IsAbleAICommandProcess()
		{
			if (_actor.actorAi.IsPlayingCommandAnimation())
				return false;

			// An airborne actor cannot process this command.
			if (_actor.actorAi.IsInAbnomalStatus(ActorAi.EAIABNORMAL_STATUS.AIAbStatus_AirBorne))
				return false;

			return base.IsAbleAICommandProcess();
		}
	}
}
