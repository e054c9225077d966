/*
 * Applies the single change named by the node's interactionType through the actor, the
 * EventManager or a boss actor, and always ends in Success. Types not listed in the switch change
 * nothing and still succeed.
 */
namespace Ai
{
    /// <summary>
    /// Interaction command: applies the node's one-off change (custom event, map collision,
    /// hiding, boss part hits) and succeeds.
    /// </summary>
    public class AICommandInteraction : AICommand
    {
        InteractionAiData _aiData;

        public AICommandInteraction()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (InteractionAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.InteractionAIData;
        }

        public override AiState StartCommand()
        {
            base.StartCommand();

            switch (_aiData.interactionType)
            {
                case InteractionType.TriggerCustomEvent:
                    // The event is skipped when there is no EventManager or no event name, and the
                    // command still succeeds.
                    if (EventManager.Instance != null && string.IsNullOrEmpty(_aiData.stringValue) == false)
                        EventManager.Instance.TriggerCustomEvent(_aiData.stringValue);
                    break;
                case InteractionType.IgnoreMapCollider:
                    _actor.SetAllCollisionTrigger(_aiData.boolValue);
                    break;
                case InteractionType.HideMob:
                    _actor.SetHideMob(_aiData.boolValue);
                    break;
                case InteractionType.IgnoreHitParts:
                    // On an actor that is not a BossMonsterActor, this type has no effect.
                    BossMonsterActor boss = _actor as BossMonsterActor;
                    if (boss != null)
                        boss.SetIgnoreHitParts(_aiData.stringValue, _aiData.boolValue);
                    break;
            }

            // Success is reported even when nothing above applied, so the AI moves on in every
            // case.
            aiData.currentAiState = AiState.Success;
            return aiData.currentAiState;
        }
    }
}
