/*
 * Runs one display step of the AI: on start it reads its DisplayAiData, asks MissionClearQuestHud
 * to show the text according to the display type, and reports Success in the same call.
 */
namespace Ai
{
    /// <summary>
    /// Display command: shows the node's text on the battle HUD or as a speech bubble over the
    /// actor (also sent to the other nest players when hosting), then succeeds.
    /// </summary>
    public class AICommandDisplay : AICommand
    {
        DisplayAiData _aiData;

        public AICommandDisplay()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            // The cast throws if the assigned data is not a DisplayAiData, so a node's data must
            // match the aiDataType set in InitCommand.
            set { _aiData = (DisplayAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.DisplayAiData;
        }

        public override AiState StartCommand()
        {
            base.StartCommand();

            // An empty displayId or a missing HUD skips all display, but the command still
            // succeeds below.
            if (string.IsNullOrEmpty(_aiData.displayId) == false && MissionClearQuestHud.instance != null)
            {
                switch (_aiData.displayType)
                {
                    case DisplayAiType.StringID:
                        MissionClearQuestHud.instance.ShowDisplayAi(_aiData.displayId, _aiData.duration);
                        break;
                    case DisplayAiType.SpeechBubbleID:
                        MissionClearQuestHud.instance.ShowDisplaySpeechBubbleID(_actor, _aiData.displayId, _aiData.duration);
                        // Only the simulation host forwards bubbles, tagged with the actor's GUID;
                        // StringID displays are never forwarded.
                        if (GameTestProperty.bSimulationMode && SimulationManager.instance != null && SimulationManager.instance.bHost)
                            SimulationManager.instance.SendDisplayMessage(_aiData.displayId, _aiData.duration, _actor.GetGUID());
                        break;
                }
            }

            // Success is set whatever displayType holds; a type not in the switch shows nothing.
            aiData.currentAiState = AiState.Success;
            return aiData.currentAiState;
        }
    }
}
