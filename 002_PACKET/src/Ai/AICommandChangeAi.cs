/*
 * Switches the actor to another AI set. StartCommand only checks that the node names a set, and
 * ExecuteSuccess stops the current command, loads the named set and executes it.
 */
namespace Ai
{
    /// <summary>
    /// Change command: loads the named AI set on the actor and starts it; fails on an empty name.
    /// </summary>
    public class AICommandChangeAi : AICommand
    {
        ChangeAiData _aiData;

        public AICommandChangeAi()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            // Assigning data of any other type throws InvalidCastException.
            set { _aiData = (ChangeAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.ChangeAiData;
        }

        public override AiState StartCommand()
        {
            base.StartCommand();

            if (string.IsNullOrEmpty(_aiData.aiId))
            {
                aiData.currentAiState = AiState.Failure;
                return aiData.currentAiState;
            }

            aiData.currentAiState = AiState.Success;
            return aiData.currentAiState;
        }

        public override void ExecuteSuccess()
        {
            ActorAi actorAi = _actor.actorAi;
            // The running command is stopped before SetAI replaces the set.
            actorAi.StopCommand();
            actorAi.SetAI(_actor, _aiData.aiId);
            actorAi.Execute(0, true);
        }
    }
}
