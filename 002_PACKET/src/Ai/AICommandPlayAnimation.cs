using UnityEngine;

namespace Ai
{
    /// <summary>
    /// A command that plays one animation of its node and succeeds when that animation ends; the
    /// node's transitions run meanwhile, and a hit taken stops the animation's claim.
    /// </summary>
    public abstract class AICommandPlayAnimation : AICommand
    {
        ActionKind _aniKind;
        bool _playing;

        public override AiState StartCommand()
        {
            base.StartCommand();
            _playing = false;
            return aiData.currentAiState;
        }

        protected void TurnToTarget()
        {
            Vector3 direction = GameUtility.DirectionXZ(_actor.GetTargetTransform().position, _actor.transform.position);
            if (direction != Vector3.zero)
                _actor.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        /// <summary>
        /// Stands still, sets the node's collision/hit switches and plays aniKind as the command's animation.
        /// </summary>
        protected void Play(ActionKind aniKind)
        {
            BaseActionAiData data = (BaseActionAiData)aiData;
            SetCollisionTriggerNIgnoreHit(data.allCollisionTrigger, data.unitCollisionTrigger, data.ignoreHit);

            _actor.actorController.SetMoveDirection(Vector3.zero);
            _actor.actorController.SetAnimation(aniKind, 0, 0.1f, 0, 0);
            _actor.actorAi.SetCommandAnimationKind(aniKind);
            _aniKind = aniKind;
            _playing = true;
        }

        public override AiState UpdateCommand(float deltaTime)
        {
            base.UpdateCommand(deltaTime);

            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            UpdateCommandTransition(((BaseActionAiData)aiData).trList, deltaTime);
            return aiData.currentAiState;
        }

        public override bool OnAnimationComplete(ActionKind inEndAni)
        {
            if (_playing && inEndAni == _aniKind)
            {
                _playing = false;
                _actor.actorAi.ResetCommandAnimation();
                if (aiData.currentAiState == AiState.Running)
                    aiData.currentAiState = AiState.Success;
            }
            return false;
        }

        public override void SetPlayingHitAction()
        {
            if (_playing)
            {
                _playing = false;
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
