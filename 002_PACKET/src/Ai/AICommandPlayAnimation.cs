using UnityEngine;

namespace Ai
{
    /// <summary>
    /// A command that plays one animation of its node and succeeds when that animation ends; the
    /// node's transitions run meanwhile, and a hit taken stops the animation's claim (once the hit is over, the AI goes on
    /// from its hit branch).
    /// </summary>
    public abstract class AICommandPlayAnimation : AICommand
    {
        ActionKind _aniKind;
        bool _playing;
        bool _hitTook;

        public override AiState StartCommand()
        {
            base.StartCommand();
            _playing = false;
            _hitTook = false;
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
            // The hit that took the animation's claim is over: the root's hit branch (or the root) goes on.
            if (_hitTook && aiData.currentAiState == AiState.Running && GameResource.AniKind2AniType(_actor.actorController.actionKind) != ActionType.HIT)
                aiData.currentAiState = AiState.BeHit;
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
                _hitTook = true;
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
