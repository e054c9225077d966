using UnityEngine;

namespace Ai
{
    /// <summary>
    /// Attack command: when the cooldown allows and the target is within range, turns to it and
    /// plays the attack animation; success when the animation ends, failure when out of range or
    /// cooling down.
    /// </summary>
    public class AICommandAttack : AICommand
    {
        AttackAiData _aiData;
        bool _attackStarted;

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
            base.StartCommand();
            _attackStarted = false;

            if (aiData.currentAiState != AiState.Running)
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
                {
                    Vector3 direction = GameUtility.DirectionXZ(_actor.GetTargetTransform().position, _actor.transform.position);
                    if (direction != Vector3.zero)
                        _actor.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
                }
            }

            SetCollisionTriggerNIgnoreHit(_aiData.allCollisionTrigger, _aiData.unitCollisionTrigger, _aiData.ignoreHit);

            _actor.actorController.SetMoveDirection(Vector3.zero);
            _actor.actorController.SetAnimation(_aiData.aniKind, 0, 0.1f, 0, 0);
            _actor.actorAi.SetCommandAnimationKind(_aiData.aniKind);
            _attackStarted = true;

            AICool cool = new AICool();
            cool.attackData = _aiData;
            cool.coolTimeGroup = _aiData.coolTimeGroup;
            cool.coolTime = _aiData.coolTime;
            _actor.actorAi.AddCoolTime(cool);

            StartCommandTransition(_aiData.trList);
            return aiData.currentAiState;
        }

        public override AiState UpdateCommand(float deltaTime)
        {
            base.UpdateCommand(deltaTime);

            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            UpdateCommandTransition(_aiData.trList, deltaTime);
            return aiData.currentAiState;
        }

        public override bool OnAnimationComplete(ActionKind inEndAni)
        {
            if (_attackStarted && inEndAni == _aiData.aniKind)
            {
                _attackStarted = false;
                _actor.actorAi.ResetCommandAnimation();
                if (aiData.currentAiState == AiState.Running)
                    aiData.currentAiState = AiState.Success;
            }
            return false;
        }

        public override void SetPlayingHitAction()
        {
            if (_attackStarted)
            {
                _attackStarted = false;
                _actor.actorAi.ResetCommandAnimation();
            }
        }

        public override void EndCommand()
        {
            base.EndCommand();
            ResetCollisionTriggerNIgnoreHit();
        }
    }
}
