namespace Ai
{
    /// <summary>
    /// Attack command: when the cooldown allows and the target is within range, turns to it and
    /// plays the attack animation; success when the animation ends, failure when out of range or
    /// cooling down.
    /// </summary>
    public class AICommandAttack : AICommandPlayAnimation
    {
        AttackAiData _aiData;

        public AICommandAttack()
        {
        }

        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (AttackAiData)value; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.AttackAiData;
        }

        public override AiState StartCommand()
        {
            if (base.StartCommand() != AiState.Running)
                return aiData.currentAiState;

            if (_actor.actorAi.Attack(_aiData) == false)
            {
                aiData.currentAiState = AiState.Failure;
                return aiData.currentAiState;
            }

            if (_actor.HaveTarget())
            {
                float distance = _actor.GetRadiusOffTargetDistanceXZ();
                if (distance < _aiData.rangeMin || distance > _aiData.rangeMax)
                {
                    aiData.currentAiState = AiState.Failure;
                    return aiData.currentAiState;
                }

                if (_aiData.lookTarget)
                    TurnToTarget();
            }

            Play(_aiData.aniKind);

            AICool cool = new AICool();
            cool.attackData = _aiData;
            cool.coolTimeGroup = _aiData.coolTimeGroup;
            cool.coolTime = _aiData.coolTime;
            _actor.actorAi.AddCoolTime(cool);

            StartCommandTransition(_aiData.trList);
            return aiData.currentAiState;
        }
    }
}
