namespace Ai
{
    /// <summary>
    /// Animation command: plays the node's animation (turning to the target first if asked) and
    /// succeeds when it ends.
    /// </summary>
    public class AICommandExecuteAnimation : AICommandPlayAnimation
    {
        AnimationAiData _aiData;

        public AICommandExecuteAnimation()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (AnimationAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.AnimationAiData;
        }

        public override AiState StartCommand()
        {
            if (base.StartCommand() != AiState.Running)
                return aiData.currentAiState;

            if (_aiData.lookTarget && _actor.HaveTarget())
                TurnToTarget();

            Play(_aiData.aniKind);
            StartCommandTransition(_aiData.trList);
            return aiData.currentAiState;
        }
    }
}
