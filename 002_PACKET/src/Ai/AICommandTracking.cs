/*
 * Moves the owning actor toward its current target every frame and keeps that target under review
 * while the command runs. StartCommand resets counters and timers and checks transitions. It drops
 * a target that is on another team by id but fails the status-effect-aware other-team check, then
 * sets collision options and starts the run animation. UpdateCommand repeats the transition and
 * team checks and runs two throttled retarget probes, one by distance and one by HP ratio, either
 * of which may restart the AI. It then recomputes a navmesh waypoint once per second, which
 * UpdateRotationToTarget turns toward. EndCommand undoes the collision options and stops movement.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ai
{
    public class AICommandTracking : AICommand
    {
        /// <summary>
        /// Typed copy of the data; the setter's cast throws InvalidCastException for any other
        /// BaseAiData subtype.
        /// </summary>
        private TrackingAiData _aiData;

        protected float _preDist = 100.0f;
        protected float _farDist;
        /// <summary>
        /// Retargets made by the range probe in this run; once it reaches checkRangeCount the probe
        /// stops.
        /// </summary>
        protected int _checkRangeCount = 0;
        /// <summary>
        /// Countdown to the next range probe, reloaded from checkRangeTime each time the probe
        /// fires.
        /// </summary>
        protected float _checkRangeTime = 0.0f;
        /// <summary>
        /// Same count and countdown pair for the HP-ratio probe, bounded by checkHpRateCount and
        /// checkHpRateTime.
        /// </summary>
        protected int _checkHpRateCount = 0;
        protected float _checkHpRateTime = 0.0f;

        /// <summary>
        /// Gates the navmesh waypoint path in UpdateCommand; it starts true, and the path also
        /// needs a navMeshAgent.
        /// </summary>
        private bool _bUseNavFindTargetPosition = true;

        /// <summary>
        /// Seconds until the next navmesh path calculation; zero or below means calculate on this
        /// update.
        /// </summary>
        protected float _calculatePathTime;

        public override BaseAiData aiData
        {
            set { _aiData = (TrackingAiData)value; }
            get { return _aiData; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;

            aiDataType = AiDataType.TrackingAiData;
        }

        public override AiState StartCommand()
        {
            if (base.StartCommand() != AiState.Running)
                return aiData.currentAiState;

            // Also scales the turn rate in UpdateRotationToTarget.
            moveSpeedRate = _aiData.moveSpeedRate;

            // Counters and timers are reset on every start, so each run gets its full retarget
            // quota and waits a full interval before the first probe.
            _checkRangeCount = 0;
            _checkRangeTime = _aiData.checkRangeTime;

            _checkHpRateCount = 0;
            _checkHpRateTime = _aiData.checkHpRateTime;

            //시작할때 배틀타임을 확인하는게 메인이므로, FindTarget을 호출하지 않고 바로 트랜지션 체크만 한다.
            CheckTransitionFindTarget(_aiData.trList, false);
            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            //변경할 현재 타겟
            if (BattleUtility.CheckTeamType(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor.teamId) == true && BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor) == false)
            {
                // Reached when the target is on another team by teamId but
                // CheckTeamTypeStatusEffect does not count it as other team; the target is cleared
                // and the command ends with Interrupt before any movement setup.
                _actor.SetTargetActor(null, null, false, true);
                aiData.currentAiState = AiState.Interrupt;
                return aiData.currentAiState;
            }
            
            // Transitions are started and then evaluated once with zero delta, so one that already
            // holds ends the command here, before collision and animation are set up.
            StartCommandTransition(_aiData.trList);
            UpdateCommandTransition(_aiData.trList, 0);
            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            //콜리젼 체크
            SetCollisionTriggerNIgnoreHit(_aiData.allCollisionTrigger, _aiData.unitCollisionTrigger, _aiData.ignoreHit);

            // The initial destination is the target's current position; the first UpdateCommand
            // replaces it with a navmesh waypoint because _calculatePathTime is zeroed below.
            destinationPos = _actor.DebugGetTarget().transform.position;

            //actor default animation setting
            _actor.actorController.SetMode(ActionKind.RUN, 0, 0.2f);

            _calculatePathTime = 0.0f;

            return aiData.currentAiState;
        }

        public override AiState UpdateCommand(float deltaTime)
        {
            if (base.UpdateCommand(deltaTime) != AiState.Running)
                return aiData.currentAiState;

            // Each update first repeats the transition check and the team check from StartCommand,
            // so a target that fails the team check mid-chase ends the command with Interrupt.
            CheckTransitionFindTarget(_aiData.trList, false);
            if (aiData.currentAiState != AiState.Running)
                return aiData.currentAiState;

            //변경할 현재 타겟
            if (BattleUtility.CheckTeamType(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor.teamId) == true && BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor) == false)
            {           
                _actor.SetTargetActor(null, null, false, true);
                aiData.currentAiState = AiState.Interrupt;
                return aiData.currentAiState;
            }               

            //타겟 확인 (타겟이 의도치 않게 변경될 가능성을 대비 하기위함)
            if (CheckRangeTargetType.None != _aiData.checkRangeTargetType && _checkRangeCount < _aiData.checkRangeCount)
            {
                // The probe runs only while a type is configured and the quota is not used up. The
                // countdown must go below zero: with checkRangeTime 0.5 and 0.2 s frames it reads
                // 0.3, 0.1 and then -0.1, so the probe fires on the third frame and reloads 0.5.
                _checkRangeTime -= deltaTime;
                if (0.0f > _checkRangeTime)
                {
                    _checkRangeTime = _aiData.checkRangeTime;

                    Actor currentTargetActor = _actor.DebugGetTarget();
                    Transform subLockOnTransform = null;
                    // The current target is passed as the exclusion, so the probe can only return
                    // a different actor.
                    Actor nextTargetActor = FindTargetCheckRange(_actor, ref subLockOnTransform, _aiData.checkRangeTargetType, _aiData.checkRangeComparison, _aiData.checkRange, _aiData.checkRangeDistance, currentTargetActor);

                    if (nextTargetActor != null)
                    {
                        // Counted as soon as a candidate is found, so a quota of 2 allows two
                        // switches per run.
                        ++_checkRangeCount;
                        SetTargetActor(nextTargetActor, subLockOnTransform, true);
                        // Empty branch: when the new target is on the old target's team and the
                        // AI's executeTargetType still equals the actor's target type, the chase
                        // simply continues toward the new target. Any other case restarts the AI
                        // through Execute(0, true) and leaves this update at once, skipping
                        // navigation.
                        if (currentTargetActor != null && (true == BattleUtility.CheckTeamType(nextTargetActor, TeamCheckType.SameTeam, currentTargetActor.teamId)) &&
                            _actor.actorAi.executeTargetType == _actor.GetTargetType())
                            ;
                        else
                        {
                            //다른타겟 또는 이전에 설정되어 있던 타겟팅가 다르면 재실행 시켜준다.
                            _actor.actorAi.Execute(0, true);
                            return AiState.Running;
                        }
                    }
                }
            }

            // Same throttled probe, but the candidate is judged by HP ratio; it runs after the
            // range probe, so on a frame where that probe restarted the AI this one is not
            // reached.
            if (CheckHpRateTargetType.None != _aiData.checkHpRateTargetType && _checkHpRateCount < _aiData.checkHpRateCount)
            {
                _checkHpRateTime -= deltaTime;
                if (0.0f > _checkHpRateTime)
                {
                    _checkHpRateTime = _aiData.checkHpRateTime;

                    Actor currentTargetActor = _actor.DebugGetTarget();
                    Transform subLockOnTransform = null;
                    Actor nextTargetActor = FindTargetCheckHpRate(_actor, ref subLockOnTransform, _aiData.checkHpRateTargetType, _aiData.checkHpRateComparison, _aiData.checkHpRate, _aiData.checkHpRateDistance, currentTargetActor);

                    if (nextTargetActor != null)
                    {
                        ++_checkHpRateCount;
                        SetTargetActor(nextTargetActor, subLockOnTransform, true);
                        if (currentTargetActor != null && (true == BattleUtility.CheckTeamType(nextTargetActor, TeamCheckType.SameTeam, currentTargetActor.teamId)) &&
                        _actor.actorAi.executeTargetType == _actor.GetTargetType())
                            ;
                        else
                        {
                            _actor.actorAi.Execute(0, true);
                            return AiState.Running;
                        }
                    }
                }
            }

            // Counts down only while positive; the next test recalculates once it is at zero or
            // below.
            if (0.0f < _calculatePathTime)
            {
                _calculatePathTime -= deltaTime;
            }

            // Without a navMeshAgent the else branch runs on every update and the destination is
            // always the target itself.
            if (0.0f >= _calculatePathTime && true == _bUseNavFindTargetPosition && null != _actor.actorController.navMeshAgent)
            {
                // Paths are recalculated at most once per second.
                _calculatePathTime = 1.0f;

                // The agent is switched on only for the CalculatePath call and switched off again
                // right after, leaving movement to SetMoveDirection.
                _actor.actorController.navMeshAgent.enabled = true;

                NavMeshPath path = new NavMeshPath();
                _actor.actorController.navMeshAgent.CalculatePath(_actor.DebugGetTarget().transform.position, path);

                // corners[0] is the path start. With more than two corners the path bends, so the
                // actor heads for the first turn point, corners[1]; with two or fewer (a straight
                // line, or no path found) it heads straight for the target.
                if (2 < path.corners.Length)
                {
                    destinationPos = path.corners[1];
                }
                else
                    destinationPos = _actor.DebugGetTarget().transform.position;

                _actor.actorController.navMeshAgent.enabled = false;

                Vector3 direction = (destinationPos - _actor.transform.position).normalized;
                direction.y = 0;
                _actor.actorController.SetMoveDirection(direction);
            }
            else
            {
                // Between recalculations destinationPos follows the target itself, and
                // UpdateRotationToTarget faces that point, while the move direction from the last
                // recalculation stays in effect.
                destinationPos = _actor.DebugGetTarget().transform.position;
            }

            // Transitions are evaluated last, after target and movement have been updated for this
            // frame.
            UpdateCommandTransition(_aiData.trList, deltaTime);

            return aiData.currentAiState;
        }

        public override void EndCommand()
        {
            base.EndCommand();

            //몬스터는 magicArray에 기술이 추가되기 때문에 기술마지막이 달릴때 모드를 변경해주어야 한다.
            if (_actor.actorType == ActorType.MONSTER)
            {
                _actor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f, 0, 0);
            }

            ResetCollisionTriggerNIgnoreHit();

            // Clearing the move direction stops the movement that UpdateCommand set.
            _actor.actorController.SetMoveDirection(Vector3.zero);
        }

        /// <summary>
        /// Turns toward destinationPos on the XZ plane. smoothRotation is updated whenever the
        /// actor and its transform exist, but the actor is rotated only when actionData is set. The
        /// step is capped at 360 * moveSpeedRate degrees per second: moveSpeedRate 0.5 at deltaTime
        /// 0.1 allows 18 degrees this frame.
        /// </summary>
        protected override void UpdateRotationToTarget(float deltaTime)
        {
            if (_actor == null || null == _actor.transform)
                return;

            Vector3 direction = GameUtility.DirectionXZ(destinationPos, _actor.transform.position);
            _actor.actorController.smoothRotation = Quaternion.LookRotation(direction, Vector3.up);

            if (_actor.actorController.actionData == null)
                return;

            Quaternion actorRot = Quaternion.RotateTowards(_actor.transform.rotation, _actor.actorController.smoothRotation, 360f * moveSpeedRate * deltaTime);
            _actor.transform.rotation = actorRot;
        }

        private void FindInvokeTarget()
        {
            if (_actor.actorAi.mbPlayTurnAni == true)
                return;

            if (_actor.actorController.playingHitAction == true)
                return;
        }

        public override void TargetDied()
        {
            base.TargetDied();
        }

        /// <summary>
        /// After a hit reaction ends, the run animation is restored; the method always returns
        /// false.
        /// </summary>
        public override bool OnAnimationComplete(ActionKind inEndAni)
        {
            if (GameResource.AniKind2AniType(inEndAni) == ActionType.HIT)
                _actor.actorController.SetMode(ActionKind.RUN, 0, 0.2f);

            return false;
        }

        /// <summary>
        /// Returns the first actor in list order, not the nearest, that passes the filters and has
        /// a lock-on point meeting compare against range. Both range and limitRange are widened by
        /// this actor's radius. Example: radius 0.5, range 3, limitRange 10, LessThan: a point at
        /// 2.8 qualifies (below 3.5), and one at 10.6 is skipped (beyond 10.5).
        /// </summary>
        private Actor FindTargetCheckRange(Actor inFrom, ref Transform inSubLockOnTransform, CheckRangeTargetType targetType, ComparisonOperators compare, float range, float limitRange, Actor except)
        {
            float arm = _actor.radius;
            float fRange = range + arm;

            // Player mode measures only the root position, never lock-on bones, and leaves
            // inSubLockOnTransform untouched; its outer bound is strict, while list mode below
            // accepts a point exactly on limitRange + arm.
            if (targetType == CheckRangeTargetType.Player)
            {
                Actor playableActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                if (playableActor != null && null != playableActor.actorController &&
                    playableActor.transform != inFrom.transform && except != playableActor)
                {
                    float distance = GameUtility.DistanceXZ(inFrom.transform.position, playableActor.transform.position);
                    if (distance < limitRange + arm)
                    {
                        switch (compare)
                        {
                            case ComparisonOperators.GreaterThan:
                                if (distance > fRange) return playableActor;
                                break;
                            case ComparisonOperators.LessThan:
                                if (distance < fRange) return playableActor;
                                break;
                        }
                    }
                }
            }
            else
            {
                List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
                if (actorList != null)
                {
                    for (int i = 0; i < actorList.Count; i++)
                    {
                        Actor checkActor = actorList[i];
                        // The exclusion keeps the current target out, and only actors whose
                        // controller reports IsHittable are considered.
                        if ((null == checkActor.actorController) || (checkActor.transform == inFrom.transform) || (checkActor.actorController.IsHittable() == false) || except == checkActor)
                            continue;                        

                        Actor checkTeam = checkActor;
                        // Enemy selects an other-team check and any other type a same-team check,
                        // both through the status-effect-aware test relative to this actor.
                        int checkType = (targetType == CheckRangeTargetType.Enemy) ? (int)TeamCheckType.OtherTeam : (int)TeamCheckType.SameTeam;
                        if (BattleUtility.CheckTeamTypeStatusEffect(checkTeam, (TeamCheckType)checkType, _actor) == false)
                            continue;

                        //대상에게 서브포인트가 있다면 검사한다.
                        int bonesTargetMaxCount = 1 + checkActor.actorController.subLockOnBones.Length;
                        for (int nCheckBoneCount = 0; nCheckBoneCount < bonesTargetMaxCount; ++nCheckBoneCount)
                        {
                            Transform checkTransform;
                            if (nCheckBoneCount == 0)
                            {
                                //락온본이 있다면 거리를 체크
                                if (null != checkActor.actorController.lockOnBone)
                                    checkTransform = checkActor.actorController.lockOnBone.transform;
                                else
                                    checkTransform = checkActor.transform;
                            }
                            else
                                checkTransform = checkActor.actorController.subLockOnBones[nCheckBoneCount - 1];

                            // Only this actor's radius takes part, through arm; the candidate's
                            // radius is not added to the distance.
                            float distance = GameUtility.DistanceXZ(inFrom.transform.position, checkTransform.position);
                            if (distance > limitRange + arm)
                                continue;

                            switch (compare)
                            {
                                case ComparisonOperators.GreaterThan:
                                    if (distance > fRange)
                                    {
                                        // The sub lock-on transform is reported only when a sub
                                        // bone matched; a match on the main point reports null.
                                        if (nCheckBoneCount == 0)
                                            inSubLockOnTransform = null;
                                        else
                                            inSubLockOnTransform = checkTransform;

                                        return actorList[i];
                                    }
                                    break;
                                case ComparisonOperators.LessThan:
                                    if (distance < fRange)
                                    {
                                        if (nCheckBoneCount == 0)
                                            inSubLockOnTransform = null;
                                        else
                                            inSubLockOnTransform = checkTransform;

                                        return actorList[i];
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mirror of FindTargetCheckRange, except that compare is applied to the candidate's
        /// GetHpRatio against hpRate and distance serves only as the limitRange + arm bound.
        /// Example: LessThan with hpRate 0.3 returns the first hittable candidate in range whose
        /// ratio is below 0.3.
        /// </summary>
        private Actor FindTargetCheckHpRate(Actor inFrom, ref Transform inSubLockOnTransform, CheckHpRateTargetType targetType, ComparisonOperators compare, float hpRate, float limitRange, Actor except)
        {
            float arm = _actor.radius;

            if (targetType == CheckHpRateTargetType.Player)
            {
                Actor playableActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                if (playableActor != null && null != playableActor.actorController &&
                    playableActor.transform != inFrom.transform && except != playableActor)
                {
                    float distance = GameUtility.DistanceXZ(inFrom.transform.position, playableActor.transform.position);
                    if (distance < limitRange + arm)
                    {
                        switch (compare)
                        {
                            case ComparisonOperators.GreaterThan:
                                if (playableActor.GetHpRatio() > hpRate) return playableActor;
                                break;
                            case ComparisonOperators.LessThan:
                                if (playableActor.GetHpRatio() < hpRate) return playableActor;
                                break;
                        }
                    }
                }
            }
            else
            {
                List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
                if (actorList != null)
                {
                    for (int i = 0; i < actorList.Count; i++)
                    {
                        Actor checkActor = actorList[i];
                        if ((null == checkActor.actorController) || (checkActor.transform == inFrom.transform) || (checkActor.actorController.IsHittable() == false) || except == checkActor)
                            continue;


                        Actor checkTeam = checkActor;
                        int checkType = (targetType == CheckHpRateTargetType.Enemy) ? (int)TeamCheckType.OtherTeam : (int)TeamCheckType.SameTeam;
                        if (BattleUtility.CheckTeamTypeStatusEffect(checkTeam, (TeamCheckType)checkType, _actor) == false)
                            continue;
                       

                        //대상에게 서브포인트가 있다면 검사한다.
                        int bonesTargetMaxCount = 1 + checkActor.actorController.subLockOnBones.Length;
                        // Every lock-on point is tried, but the HP test does not depend on the
                        // point, so the first point within limitRange decides both the match and
                        // whether a sub bone is reported.
                        for (int nCheckBoneCount = 0; nCheckBoneCount < bonesTargetMaxCount; ++nCheckBoneCount)
                        {
                            Transform checkTransform;
                            if (nCheckBoneCount == 0)
                            {
                                //락온본이 있다면 거리를 체크
                                if (null != checkActor.actorController.lockOnBone)
                                    checkTransform = checkActor.actorController.lockOnBone.transform;
                                else
                                    checkTransform = checkActor.transform;
                            }
                            else
                                checkTransform = checkActor.actorController.subLockOnBones[nCheckBoneCount - 1];

                            float distance = GameUtility.DistanceXZ(inFrom.transform.position, checkTransform.position);
                            if (distance > limitRange + arm)
                                continue;

                            switch (compare)
                            {
                                case ComparisonOperators.GreaterThan:
                                    if (checkActor.GetHpRatio() > hpRate)
                                    {
                                        if (nCheckBoneCount == 0)
                                            inSubLockOnTransform = null;
                                        else
                                            inSubLockOnTransform = checkTransform;

                                        return actorList[i];
                                    }
                                    break;
                                case ComparisonOperators.LessThan:
                                    if (checkActor.GetHpRatio() < hpRate)
                                    {
                                        if (nCheckBoneCount == 0)
                                            inSubLockOnTransform = null;
                                        else
                                            inSubLockOnTransform = checkTransform;

                                        return actorList[i];
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
