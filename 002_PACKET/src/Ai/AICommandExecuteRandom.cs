/*
 * Chooses one of the node's connections with a random number in StartCommand, keeps the index, and
 * runs that connection in ExecuteSuccess, so the two calls must come in that order.
 */
using UnityEngine;

namespace Ai
{
    /// <summary>
    /// Random command: picks one connection, weighted by the node's weights (equal when none), and
    /// runs it.
    /// </summary>
    public class AICommandExecuteRandom : AICommand
    {
        RandomAiData _aiData;
        int _selected = -1;

        public AICommandExecuteRandom()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (RandomAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.RandomAiData;
        }

        public override AiState StartCommand()
        {
            base.StartCommand();

            // A negative index from SelectConnection fails the command and selects no connection.
            _selected = _aiData.SelectConnection(Random.value);
            aiData.currentAiState = _selected >= 0 ? AiState.Success : AiState.Failure;
            return aiData.currentAiState;
        }

        public override void ExecuteSuccess()
        {
            // The index comes from the last StartCommand.
            _actor.actorAi.Execute(_aiData.connections[_selected]);
        }
    }
}
