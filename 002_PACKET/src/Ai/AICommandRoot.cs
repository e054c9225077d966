/*
 * Acts as the entry node of an actor's AI graph. Start and Update turn Running straight into
 * Success, and ExecuteSuccess then chooses the next command. A positive reserved AI id is executed
 * once and cleared. Otherwise the actor's target type, adjusted for confusion and frozen targets,
 * is used as an index into the connections list to choose the command to run.
 */
namespace Ai
{
	public class AICommandRoot : AICommand
	{
		RootAiData _aiData;
		/// <summary>
		/// Only values above 0 are acted on; it is reset to -1 on init and after use.
		/// </summary>
		public int reservationAiID = -1;

		public AICommandRoot()
		{
		}

		public override BaseAiData aiData
		{
			get { return _aiData; }
			set { _aiData = (RootAiData)value; }
		}

		public override void InitCommand(Actor actor)
		{
			_actor = actor;
			aiDataType = AiDataType.RootAiData;

			reservationAiID = -1;

			// On init, slot 1 of connections is replaced by connectionEnemy whenever the list has
			// at least two entries.
			if (null != _aiData && 1 < _aiData.connections.Count)
			{
				_aiData.connections[1] = _aiData.connectionEnemy;
			}
		}

		public override AiState StartCommand()
		{
			base.StartCommand();

			if (aiData.currentAiState == AiState.Running)
				aiData.currentAiState = AiState.Success;

			return aiData.currentAiState;
		}

		public override AiState UpdateCommand(float deltaTime)
		{
			base.UpdateCommand(deltaTime);

			if (aiData.currentAiState == AiState.Running)
				aiData.currentAiState = AiState.Success;

			return aiData.currentAiState;
		}

		public override void ExecuteSuccess()
		{
			TargetType type = _actor.GetTargetType();

			if (0 < reservationAiID)
			{
				_actor.actorAi.Execute(reservationAiID, true);
				reservationAiID = -1;
				return;
			}

			Actor target = _actor.DebugGetTarget();

			switch (type)
			{
				case TargetType.Enemy:
					break;

				// A confused actor, or one whose target is frozen, takes the Enemy branch instead
				// of the Ally branch.
				case TargetType.Ally:
					if (ET_Confuse.IsEnable(_actor))
					{
						type = TargetType.Enemy;
					}
					else if (null != target && ET_Freeze.IsEnable(target))
					{
						type = TargetType.Enemy;
					}
					break;

				case TargetType.Player:
					// When confused, the actor switches to Enemy only if its target is on its own
					// team.
					if (ET_Confuse.IsEnable(_actor))
					{
						if (null != target && _actor.teamId == target.teamId)
						{
							type = TargetType.Enemy;
						}
					}
					else if (null != target && (ET_Freeze.IsEnable(target)))
					{
						type = TargetType.Enemy;
					}
					break;

				case TargetType.Me:
					break;

				case TargetType.TargetSelect:
					break;

				case TargetType.Summoner:
					break;
			}

			switch (type)
			{
				case TargetType.None:
					break;

				case TargetType.Enemy:
					break;

				case TargetType.Ally:
					break;

				case TargetType.Player:
					break;

				case TargetType.Me:
					// Me, and Summoner below, fall back to Ally when their enum value has no
					// connection slot.
					if (type >= (TargetType)_aiData.connections.Count)
					{
						GLog.Debug.LogWarning(_actor.actorAi.id + " : " + "AICommand_RootError :: " + _actor.GetTargetType() + " to Changed Ally.");
						type = TargetType.Ally;
					}
					break;

				case TargetType.TargetSelect:
					break;

				case TargetType.Summoner:
					if (type >= (TargetType)_aiData.connections.Count)
					{
						GLog.Debug.LogWarning(_actor.actorAi.id + " : " + "AICommand_RootError :: " + _actor.GetTargetType() + " to Changed Ally.");
						type = TargetType.Ally;
					}
					break;
			}

			// The enum value is the index into connections. An out-of-range value logs an error
			// and executes nothing.
			if (type < (TargetType)_aiData.connections.Count)
			{
				if (type == TargetType.Enemy)
				{
					// A non-aggressive actor takes the None slot instead of the Enemy slot.
					if (_actor.isAggressive)
					{
						//적을 찾았을 때 로밍의 시작 지점을 새로운 포지션으로 한다.
						_actor.actorAi.SetRoamChangeStartPosition(true);
					}
					else
					{
						type = TargetType.None;
					}
				}

				_actor.actorAi.SetExecuteTargetType(type);
				_actor.actorAi.Execute(_aiData.connections[(int)type], true);
			}
			else
			{
				GLog.Debug.LogError("[" + _actor.actorController.name + "] " + _actor.actorAi.id + " : " + "AICommand_RootError :: " + _actor.GetTargetType() + "  " + (null != _actor.DebugGetTarget() ? _actor.DebugGetTarget().actorController.name : "Target Null"));
			}
		}
	}
}
