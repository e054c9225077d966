/*
 * Writes the data's value into the shared zone store under valueName, replacing the stored value
 * when isSet and adding to it otherwise, and always reports Success.
 */
using UnityEngine;

namespace Ai
{
    public class AICommandZoneStack : AICommand
    {
        ZoneStackAiData _aiData;

        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (ZoneStackAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.ZoneStackAiData;
        }

        public override AiState StartCommand()
        {
            if (_aiData.isSet)
            {
                AICommandVariable.SetZoneStack((string)_actor.GetGUID(), _aiData.valueName, _aiData.value, _aiData.id);
            }
            else
            {
                AICommandVariable.AddZoneStack((string)_actor.GetGUID(), _aiData.valueName, _aiData.value, _aiData.id);
            }
            // No condition is checked, so the command completes on its first call.
            aiData.currentAiState = AiState.Success;
            return aiData.currentAiState;
        }
    }
}
