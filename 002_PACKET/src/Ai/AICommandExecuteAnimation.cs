using UnityEngine;

namespace Ai
{
    /// <summary>
    /// Animation command: plays the node's animation (turning to the target first if asked) and
    /// succeeds when it ends.
    /// </summary>
    public class AICommandExecuteAnimation : AICommand
    {
        AnimationAiData _aiData;
        bool _playing;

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
            base.StartCommand();
            _playing = false;

            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            if (_aiData.lookTarget && _actor.HaveTarget())
            {
                Vector3 direction = GameUtility.DirectionXZ(_actor.GetTargetTransform().position, _actor.transform.position);
                if (direction != Vector3.zero)
                    _actor.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            }

            SetCollisionTriggerNIgnoreHit(_aiData.allCollisionTrigger, _aiData.unitCollisionTrigger, _aiData.ignoreHit);

            _actor.actorController.SetMoveDirection(Vector3.zero);
            _actor.actorController.SetAnimation(_aiData.aniKind, 0, 0.1f, 0, 0);
            _actor.actorAi.SetCommandAnimationKind(_aiData.aniKind);
            _playing = true;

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
            if (_playing && inEndAni == _aiData.aniKind)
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
