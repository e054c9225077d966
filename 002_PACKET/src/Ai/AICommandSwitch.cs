namespace Ai
{
	public class AICommandSwitch : AICommand
	{
		SwitchAiData _aiData;

		public AICommandSwitch()
		{
		}

		public override BaseAiData aiData
		{
			get { return _aiData; }
			set { _aiData = (SwitchAiData)value; }
		}

		public override void InitCommand(Actor actor)
		{
			_actor = actor;
			aiDataType = AiDataType.SwitchAIData;
		}

		public override AiState StartCommand()
		{
			// Switch command: sets or adds a switch on a variable entry and reports Success;
			// a target that is missing or not a variable entry reports Interrupt.
			if (_actor.actorAi.aiDataList.ContainsKey(_aiData.targetVariousId))
			{
				if (_actor.actorAi.aiDataList[_aiData.targetVariousId].dataType == AiDataType.VariableAiData)
				{
					var variableCommand = _actor.actorAi.GetAiCommand<AICommandVariable>(AiDataType.VariableAiData);

					if (_aiData.isSet)
					{
						variableCommand.SetSwitch(_aiData.targetVariousId, _aiData.value, _aiData.id);
					}
					else
					{
						variableCommand.AddSwitch(_aiData.targetVariousId, _aiData.value, _aiData.id);
					}

					aiData.currentAiState = AiState.Success;
				}
				else
				{
					aiData.currentAiState = AiState.Interrupt;
				}
			}
			else
			{
				aiData.currentAiState = AiState.Interrupt;
			}

			return aiData.currentAiState;
		}
	}
}
