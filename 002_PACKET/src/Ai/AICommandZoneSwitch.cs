/*
 * Command node that writes a per-actor zone switch through AICommandVariable: it sets the value
 * when isSet is true, adds to it otherwise, and finishes at once.
 */
namespace Ai
{

    /// <summary>
    /// Zone 단위 SWITCH를 켜고 끄는 명령
    /// </summary>
    public class AICommandZoneSwitch : AICommand
    {
        private ZoneSwitchAiData _aiData;

        public override BaseAiData aiData
        {
            get { return _aiData; }
            // The cast throws InvalidCastException for data of any other type.
            set { _aiData = (ZoneSwitchAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;

            aiDataType = AiDataType.ZoneSwitchAiData;
        }

        public override AiState StartCommand()
        {
            if (_aiData.isSet)
            {
                AICommandVariable.SetZoneSwitch(_actor.GetGUID(), _aiData.valueName, _aiData.value, _aiData.id);
            }
            else
            {
                AICommandVariable.AddZoneSwitch(_actor.GetGUID(), _aiData.valueName, _aiData.value, _aiData.id);
            }

            // Returning Success lets ExecuteCheck call ExecuteSuccess within the same Update.
            aiData.currentAiState = AiState.Success;
            return aiData.currentAiState;
        }

    }

}
