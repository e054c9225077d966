namespace Ai
{
	public class AICommandStack : AICommand
	{
		StackAiData _aiData;

		public AICommandStack()
		{
		}

		public override BaseAiData aiData
		{
			get { return _aiData; }
			set { _aiData = (StackAiData)value; }
		}

		public override void InitCommand(Actor actor)
		{
			_actor = actor;
			aiDataType = AiDataType.StackAiData;
		}

		public override AiState StartCommand()
		{
			// Stack command: sets or adds a value on a variable entry and reports Success;
			// a target that is missing or not a variable entry reports Interrupt.
			if (_actor.actorAi.aiDataList.ContainsKey(_aiData.targetVariousId))
			{
				if (_actor.actorAi.aiDataList[_aiData.targetVariousId].dataType == AiDataType.VariableAiData)
				{
					var variableCommand = _actor.actorAi.GetAiCommand<AICommandVariable>(AiDataType.VariableAiData);

					if (_aiData.isSet)
					{
						variableCommand.SetStack(_aiData.targetVariousId, _aiData.value, _aiData.id);
					}
					else
					{
						variableCommand.AddStack(_aiData.targetVariousId, _aiData.value, _aiData.id);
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
