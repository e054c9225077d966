/*
 * Watches one configured condition and, when it holds, executes the command id in connections[0],
 * applies a status effect or fires a custom event. UpdateCommand handles the per-frame conditions:
 * battle time, stay range and HP rate. CheckEndActionTransition returns an id for the stamina and
 * targeted-count conditions, and CheckTransitionCommand reacts to a named command string. Only
 * InitCommand resets _checkTransition, which all three use as a fire-once or re-arm flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ai
{
    public class AICommand_Transition : AICommand
    {
        private TransitionAiData _aiData;

        /// <summary>
        /// Armed flag: BattleTime and EventByHpRate fire once, while MyStaminaRate and
        /// TargetedCount disarm on firing and re-arm when the value recovers.
        /// </summary>
        private bool _checkTransition = true;

        /// <summary>
        /// Accumulates only while the actor has an Enemy-type target and is not reset when the
        /// target is lost.
        /// </summary>
        private float _passedBattleTime;

        /// <summary>
        /// Vector3.zero means not yet resolved, so an area position of exactly zero is looked up
        /// again on every frame.
        /// </summary>
        private Vector3 _stayPosition = Vector3.zero;

        public override BaseAiData aiData
        {
            set { _aiData = (TransitionAiData)value; }
            get { return _aiData; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.TransitionAiData;

            _checkTransition = true;
            _passedBattleTime = 0;
        }

        public override AiState StartCommand()
        {
            // Returns Running without calling the base StartCommand.
            return AiState.Running;
        }

        public override AiState UpdateCommand(float deltaTime)
        {

            switch (_aiData.condition)
            {
                case TransitionCondition.BattleTime:
                    // 타겟 배틀 시간 체크
                    if (_checkTransition == true && _actor.HaveTarget() == true && _actor.GetTargetType() == TargetType.Enemy)
                    {
                        _passedBattleTime += deltaTime;
                        // Strictly greater: with value 10 the transition fires on the first frame
                        // the total exceeds 10 s. A connections[0] of -1 applies the status effect
                        // without changing command.
                        if (_aiData.value < _passedBattleTime)
                        {
                            _checkTransition = false;

                            // SE 부여
                            if (string.IsNullOrEmpty(_aiData.applySEID) == false)
                                _actor.ApplyStatusEffect(_aiData.applySEID, _actor, false);

                            // C Next
                            if (-1 < _aiData.connections[0])
                                _actor.actorAi.ExecuteAndChangeRootToEnemyID(_aiData.connections[0]);
                        }
                    }                    
                    break;

                case TransitionCondition.StayRange:
                    if(Vector3.zero == _stayPosition)
                        _stayPosition = GetGameAreaPosition(_aiData.nValue);

                    // There is no one-shot flag here; skipping when connections[0] is already the
                    // current command's id keeps it from re-executing on every frame while the
                    // actor is farther than value on XZ from the stay position.
                    if (_aiData.connections[0] != _actor.actorAi.currentAiCommand.aiData.id &&
                        _aiData.value < GameUtility.DistanceXZ(_stayPosition, _actor.transform.position))
                        _actor.actorAi.Execute(_aiData.connections[0], true);
                    break;

                case TransitionCondition.EventByHpRate:

                    // Fires the event once, the first time the HP ratio drops below value, and
                    // only when sValue is not an empty string.
                    if (_checkTransition == true && string.Empty != _aiData.sValue && _actor.GetHpRatio() < _aiData.value)
                    {
                        _checkTransition = false;
                        EventManager.Instance.TriggerCustomEvent(_aiData.sValue);
                    }
                    break;
            }

            // Always Running, whatever the condition did.
            return AiState.Running;
        }

        public override void EndCommand()
        {
        }

        /// <summary>
        /// Returns the command id to execute, or -1 when nothing fires.
        /// </summary>
        public int CheckEndActionTransition()
        {
            switch (_aiData.condition)
            {
                case TransitionCondition.MyStaminaRate:
                    // With value 0.3: stamina 0.25 returns connections[0] and disarms, then 0.28
                    // and 0.3 do nothing, 0.35 re-arms, and the next drop below 0.3 fires again.
                    if (_checkTransition == false)
                    {
                        if (_actor.GetStaminaRatio() > _aiData.value)
                        {
                            _checkTransition = true;
                        }
                    }
                    if (_checkTransition == true && _actor.GetStaminaRatio() < _aiData.value)
                    {
                        _checkTransition = false;
                        return _aiData.connections[0];
                    }
                    break;

                case TransitionCondition.TargetedCount:
                    // Counts actors on other teams whose current target is this actor; it fires
                    // when the count reaches nValue and re-arms once it falls below. With nValue
                    // 3, counts of 2, 3, 4, 2 fire at 3 and re-arm at the final 2.
                    int checkCount = 0;
                    List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
                    for (int i = 0; i < actorList.Count; ++i)
                    {
                        if (actorList[i].teamId != _actor.teamId && actorList[i].HaveTarget() == true && actorList[i].DebugGetTarget() == _actor)
                        {
                            ++checkCount;
                        }
                    }

                    if (_checkTransition == true && checkCount >= _aiData.nValue)
                    {
                        _checkTransition = false;
                        return _aiData.connections[0];
                    }
                    else if (_checkTransition == false && checkCount < _aiData.nValue)
                    {
                        _checkTransition = true;
                    }
                    break;
            }

            return -1;
        }

        /// <summary>
        /// Only the TransitionCommand condition reacts: an exact match with sValue executes
        /// connections[0] and returns true, and every other case returns false.
        /// </summary>
        public bool CheckTransitionCommand(string commandString)
        {
            switch (_aiData.condition)
            {
                case TransitionCondition.TransitionCommand:
                    if (commandString == _aiData.sValue)
                    {
                        _actor.actorAi.Execute(_aiData.connections[0], true);
                        return true;
                    }
                    break;
            }

            return false;
        }

        protected override void UpdateRotationToTarget(float deltaTime)
        {}
        
    }
}
