/*
 * Picks or clears the owning actor's target according to TargetAiData and reports the outcome as
 * an AiState. StartCommand runs one UpdateCommand pass at once, and UpdateCommand dispatches on
 * findCondition. The generic conditions go through targetType to FindEnemyByType or FindPlayer,
 * while MonsterId, CharacterClassType and PartyPosition use the dedicated scans further down. A
 * found actor is stored through SetTargetActor, and IsStatusTargetTeamChanged decides whether the
 * result becomes a Transition via changeId or is handed to IsTargetTeamChanged. The three
 * dedicated scans share one distance rule: they measure the lock-on bone (or root) and every sub
 * lock-on bone, passing both radii to GetDistance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ai
{
    public class AICommandTarget : AICommand
    {
        /// <summary>
        /// Typed copy of the data assigned through aiData; the setter casts, so assigning any other
        /// BaseAiData subtype throws InvalidCastException.
        /// </summary>
        private TargetAiData _aiData;       

        public override BaseAiData aiData
        {
            set { _aiData = (TargetAiData)value; }
            get { return _aiData; }
        }

        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            // Tags the expected data type, which matches the TargetAiData cast in the aiData
            // setter.
            aiDataType = AiDataType.TargetAiData;
        }

        public override AiState StartCommand()
        {
            // When the base start does not yield Running, the state it set is returned unchanged
            // and no search happens.
            if (base.StartCommand() != AiState.Running)
                return aiData.currentAiState;

            // The whole search runs here once with a zero delta, so the target is chosen on the
            // same call that starts the command and the returned state is already final.
            UpdateCommand(0);
            return aiData.currentAiState;
        }

        public override AiState UpdateCommand(float deltaTime)
        {
            // Success is the default result: a branch that finds nothing, or a findCondition with
            // no case below, leaves it as is, so an empty search still ends with Success.
            aiData.currentAiState = AiState.Success;

            //중립은 현재 타겟을 찾지 않는다.
            if (_actor.isAggressive == false) return aiData.currentAiState;

            // Local copy, because the Enemy branch may widen it for a player-controlled actor
            // without touching the data.
            float searchRange = _aiData.searchRange;
            Actor tActor, tPrevActor;
            switch (_aiData.findCondition)
            {
                // Clearing the target ends this path with Interrupt rather than the default
                // Success.
                case FindCondition.Forget: //타겟을 제거
                    _actor.SetTargetActor(null, null, false, true);
                    aiData.currentAiState = AiState.Interrupt;
                    break;

                case FindCondition.Closest:
                case FindCondition.Farthest:
                // ThreatHigh and ThreatLow share this path, but FindEnemyByType has no case for
                // them and returns null, so for Ally, Enemy and TargetSelect they leave the target
                // alone; FindPlayer's default case does return the player for them.
                case FindCondition.ThreatHigh:
                case FindCondition.ThreatLow:
                case FindCondition.Random:
                    // The previous target is captured before any SetTargetActor call, so
                    // IsStatusTargetTeamChanged can compare old and new.
                    tPrevActor = _actor.DebugGetTarget();
                    // Filled by the finders when the chosen point is a sub lock-on bone; it stays
                    // null when the main point was chosen or when the finder does not take it.
                    Transform subLockOnTransform = null;
                    switch (_aiData.targetType)
                    {
                        case TargetType.Ally:
                            tActor = FindEnemyByType(_aiData.findCondition, ref subLockOnTransform, searchRange, TargetType.Ally);
                            if (tActor != null)
                            {
                                IsStatusTargetTeamChanged(tActor, tPrevActor);
                                SetTargetActor(tActor, subLockOnTransform, true);
                            }
                            break;

                        case TargetType.Enemy:
                            // While ET_Confuse is active the search keeps the configured
                            // searchRange; the unlimited range below applies only when the actor
                            // is not confused.
                            if (ET_Confuse.IsEnable(_actor) == true)
                            {
                                tActor = FindEnemyByType(_aiData.findCondition, ref subLockOnTransform, searchRange, TargetType.Enemy);
                                if (tActor != null)
                                {
                                    // The previous target is passed for comparison only when the
                                    // actor's current target type is Enemy; otherwise null is
                                    // passed, as if there were no earlier target.
                                    if (_actor.GetTargetType() == TargetType.Enemy)
                                    {
                                        IsStatusTargetTeamChanged(tActor, tPrevActor);
                                    }
                                    else
                                    {
                                        IsStatusTargetTeamChanged(tActor, null);
                                    }
                                    SetTargetActor(tActor, subLockOnTransform, true);
                                }
                            }
                            else
                            {
                                // A player-controlled actor searches with no distance limit, so
                                // Closest picks the nearest enemy anywhere; other actors keep
                                // searchRange.
                                if (_actor.controllerType == CharacterControllerType.PLAYER)
                                    searchRange = float.MaxValue; //무한대

                                tActor = FindEnemyByType(_aiData.findCondition, ref subLockOnTransform, searchRange, TargetType.Enemy, TriggerType.NONE);
                                if (tActor != null)
                                {
                                    IsStatusTargetTeamChanged(tActor, tPrevActor);
                                    SetTargetActor(tActor, subLockOnTransform, true);
                                }
                            }

                            break;

                        // Self-targeting skips any search, and the actor's own SetTargetActor is
                        // called directly instead of this command's helper.
                        case TargetType.Me:
                            IsStatusTargetTeamChanged(_actor, tPrevActor);
                            _actor.SetTargetActor(_actor, null, false, true);
                            break;

                        case TargetType.Player:
                            // FindPlayer does not take subLockOnTransform, so it is still null
                            // when passed on below.
                            tActor = FindPlayer(_aiData.findCondition, searchRange);
                            if (tActor != null)
                            {
                                IsStatusTargetTeamChanged(tActor, tPrevActor);
                                SetTargetActor(tActor, subLockOnTransform, true);
                            }
                            break;

                        // TargetSelect forwards the configured triggerType to the finder and
                        // reports SelectTarget instead of running the team-change check.
                        case TargetType.TargetSelect:
                            tActor = FindEnemyByType(_aiData.findCondition, ref subLockOnTransform, searchRange, TargetType.TargetSelect, _aiData.triggerType);
                            if (tActor != null)
                            {
                                aiData.currentAiState = AiState.SelectTarget;
                                SetTargetActor(tActor, subLockOnTransform, true);
                            }
                            break;

                        case TargetType.Summoner:
                            // Applies only to summoned actors; a missing, controller-less,
                            // self-referencing or dead summoner leaves the default Success with
                            // the target unchanged.
                            if (_actor.summonActor)
                            {
                                Actor summoner = _actor.summonerActor;
                                if (summoner == null || null == summoner.actorController || summoner == _actor || summoner.dead)
                                    break;

                                // Unlike the other branches, the target is set before the
                                // team-change check runs.
                                SetTargetActor(summoner, subLockOnTransform, true);
                                IsStatusTargetTeamChanged(summoner, tPrevActor);
                            }

                            break;
                    }
                    break;

                case FindCondition.MonsterId: //몬스터 아이디검색
                    // A hit always reports Transition, using statusEffectToAI when a status effect
                    // is configured and monsterIdToAI otherwise.
                    tActor = FindTargetByMonsterId(_actor, searchRange, _aiData.monsterId, _aiData.statusEffectID);
                    if (tActor != null)
                    {
                        if (!string.IsNullOrEmpty(_aiData.statusEffectID))
                        {
                            changeId = _aiData.statusEffectToAI;
                            aiData.currentAiState = AiState.Transition;
                        }
                        else
                        {
                            changeId = _aiData.monsterIdToAI;
                            aiData.currentAiState = AiState.Transition;
                        }

                        SetTargetActor(tActor, null, true);
                    }
                    break;

                case FindCondition.CharacterClassType:
                    CharacterClassType classType = CharacterClassType.NONE;
                    // monsterId is reused here as an enum member name; IsDefined guards Parse and
                    // matches names case-sensitively, so an unknown name leaves NONE and the
                    // search is skipped.
                    if (Enum.IsDefined(typeof(CharacterClassType), _aiData.monsterId) == true)
                        classType = (CharacterClassType)Enum.Parse(typeof(CharacterClassType), _aiData.monsterId);

                    if (classType != CharacterClassType.NONE)
                    {
                        tActor = FindTargetByCharacterClassType(_actor, searchRange, classType, _aiData.statusEffectID);
                        if (tActor != null)
                        {
                            if (!string.IsNullOrEmpty(_aiData.statusEffectID))
                            {
                                changeId = _aiData.statusEffectToAI;
                                aiData.currentAiState = AiState.Transition;
                            }
                            else
                            {
                                changeId = _aiData.monsterIdToAI;
                                aiData.currentAiState = AiState.Transition;
                            }

                            SetTargetActor(tActor, null, true);
                        }
                    }
                    break;

                case FindCondition.PartyPosition:
                    // monsterId again holds an enum name, here of PartyPosition, and its numeric
                    // value becomes the list index used by FindTargetByPartyPosition.
                    if (Enum.IsDefined(typeof(PartyPosition), _aiData.monsterId) == true)
                    {
                        int partyPosition = (int)Enum.Parse(typeof(PartyPosition), _aiData.monsterId);
                        tActor = FindTargetByPartyPosition(_actor, searchRange, partyPosition, _aiData.statusEffectID);
                        if (tActor != null)
                        {
                            // Compared against no previous target, as in the confused Enemy case
                            // when the target type is not Enemy.
                            IsStatusTargetTeamChanged(tActor, null);
                            SetTargetActor(tActor, null, true);
                        }
                    }
                    break;

            }

            return aiData.currentAiState;
        }

        /// <summary>
        /// Left empty, so this command applies no rotation of its own while running.
        /// </summary>
        public override void UpdateRotation(float deltaTime)
        {
        }

        /// <summary>
        /// A configured statusEffectID always forces the statusEffectToAI transition without
        /// looking at either target; only without one is IsTargetTeamChanged consulted with the new
        /// and previous targets.
        /// </summary>
        protected void IsStatusTargetTeamChanged(Actor target, Actor prevTarget)
        {
            if (!string.IsNullOrEmpty(_aiData.statusEffectID))
            {
                changeId = _aiData.statusEffectToAI;
                aiData.currentAiState = AiState.Transition;
            }
            else
            {
                IsTargetTeamChanged(target, prevTarget);
            }
        }

        /// <summary>
        /// Returns the player-controlled actor when it passes the status-effect filter and the
        /// distance test for findCondition; the distance comes from GetDistance with both radii.
        /// </summary>
        protected Actor FindPlayer(FindCondition findCondition, float inDist)
        {
            Actor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();

            // With no player-controlled actor, or a dead or ghost one, there is no target.
            if (actor == null || actor.dead || actor.actorType == ActorType.GHOST)
                return null;

            // actor is already known to be non-null here, so this adds only the controller
            // requirement.
            if (actor != null && null != actor.actorController)
            {
                // An empty statusEffectID turns the filter off; otherwise the player must
                // currently carry that effect.
                if (string.IsNullOrEmpty(_aiData.statusEffectID) || actor.statusEffect.FindStatusEffect(_aiData.statusEffectID))
                {
                    float distance = BattleUtility.GetDistance(_actor.transform, actor.transform, (_actor.radius + actor.radius));
                    // Closest accepts only a player nearer than inDist and Farthest only one
                    // beyond it: with inDist 10 and a GetDistance result of 12, Farthest returns
                    // the player and Closest returns null. Random, ThreatHigh and ThreatLow take
                    // the default case and ignore distance.
                    switch (findCondition)
                    {
                        case FindCondition.Closest:
                            if (distance < inDist)
                                return actor;
                            return null;

                        case FindCondition.Farthest:
                            if (distance > inDist)
                                return actor;
                            return null;

                        default:
                            return actor;
                    }
                }
            }

            // Reached when the controller is missing or the status effect is absent, and returns
            // no target.
            return null;
        }

        /// <summary>
        /// Maps findCondition to the matching BattleUtility search and forwards the data's
        /// status-effect filter; any condition other than Closest, Farthest or Random yields null.
        /// inSubLockOnTransform is passed by ref so the chosen sub lock-on bone reaches the caller.
        /// </summary>
        protected Actor FindEnemyByType(FindCondition findCondition, ref Transform inSubLockOnTransform, float inDist,  TargetType targetType, TriggerType triggerType = TriggerType.NONE)
        {
            switch (findCondition)
            {
                case FindCondition.Closest:
                    return BattleUtility.FindNearTarget(_actor, ref inSubLockOnTransform, inDist, targetType, triggerType, _aiData.statusEffectID);

                case FindCondition.Farthest:
                    return BattleUtility.FindFarthestTarget(_actor, ref inSubLockOnTransform, inDist, targetType, triggerType, _aiData.statusEffectID);

                case FindCondition.Random:
                    return BattleUtility.FindRandomTarget(_actor, ref inSubLockOnTransform, inDist, targetType, triggerType, _aiData.statusEffectID);
            }

            return null;
        }

        /// <summary>
        /// Keeps the nearest living MonsterActor with a matching monsterId among the actors
        /// GetStatusEffectActorList returns. fDist starts at inDist and shrinks to each new best,
        /// so the result is the closest actor within range. Example: inDist 10, actor A with points
        /// at 8 and 6, actor B at 7: A lowers fDist to 8 and then 6, B's 7 fails, and A is
        /// returned. Because the test is &lt;=, a later actor at exactly the same distance replaces
        /// an earlier one.
        /// </summary>
        protected Actor FindTargetByMonsterId(Actor inFrom, float inDist, string monsterId, string statusEffectID)
        {
            float fDist = inDist;
            float distance = 0.0f;
            Actor foundActor = null;

            List<Actor> statusEffectActorlist = BattleUtility.GetStatusEffectActorList(statusEffectID);
            if (statusEffectActorlist != null)
            {
                for (int i = 0; i < statusEffectActorlist.Count; i++)
                {
                    Actor checkActor = statusEffectActorlist[i];
                    // Self is recognised by comparing transforms.
                    if ((null == checkActor.actorController) || (checkActor.transform == inFrom.transform) || (checkActor.dead == true))
                        continue;

                    MonsterActor checkMonsterActor = checkActor as MonsterActor;
                    if (checkMonsterActor == null || checkMonsterActor.monsterId != monsterId)
                        continue;
                    //대상에게 서브포인트가 있다면 검사한다.
                    int bonesTargetMaxCount = 1 + checkActor.actorController.subLockOnBones.Length;
                    // Index 0 is the main point (lock-on bone, else the root) and index n maps to
                    // subLockOnBones[n - 1], so an actor with two sub bones is measured three
                    // times.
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

                        distance = BattleUtility.GetDistance(inFrom.transform, checkTransform, (inFrom.radius + checkActor.radius));
                        if (distance <= fDist)
                        {
                            // Only the actor is recorded, not the winning bone; UpdateCommand sets
                            // these targets with a null sub lock-on transform.
                            foundActor = statusEffectActorlist[i];
                            fDist = distance;
                        }
                    }
                }
            }

            return foundActor;
        }

        /// <summary>
        /// Same nearest-within-range scan as FindTargetByMonsterId, but over PlayerActors that
        /// report IsTargetable rather than merely being alive.
        /// </summary>
        protected Actor FindTargetByCharacterClassType(Actor inFrom, float inDist, CharacterClassType classType, string statusEffectID)
        {
            float fDist = inDist;
            float distance = 0.0f;
            Actor foundActor = null;

            List<Actor> statusEffectActorlist = BattleUtility.GetStatusEffectActorList(statusEffectID);
            if (statusEffectActorlist != null)
            {
                for (int i = 0; i < statusEffectActorlist.Count; i++)
                {
                    Actor checkActor = statusEffectActorlist[i];
                    if ((null == checkActor.actorController) || (checkActor.transform == inFrom.transform) || (checkActor.actorController.IsTargetable() == false))
                        continue;

                    PlayerActor checkPlayerActor = checkActor as PlayerActor;
                    if (checkPlayerActor == null)
                        continue;

                    // A player matches when classType is ALL_CLASS, equals its class exactly, or
                    // equals the main class that StaticFunction.GetMainClassType derives from it.
                    if (classType != CharacterClassType.ALL_CLASS && checkPlayerActor.GetCharacterClass() != classType && StaticFunction.GetMainClassType(checkPlayerActor.GetCharacterClass()) != classType)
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

                        distance = BattleUtility.GetDistance(inFrom.transform, checkTransform, (inFrom.radius + checkActor.radius));
                        if (distance <= fDist)
                        {
                            foundActor = statusEffectActorlist[i];
                            fDist = distance;
                        }
                    }
                }
            }

            return foundActor;            
        }

        /// <summary>
        /// Checks a single slot: the actor at index partyPosition in the list GetTeamActorList(1)
        /// returns. Unlike the two scans above, inDist is never narrowed; the actor is returned if
        /// any of its lock-on points lies within inDist, and null otherwise.
        /// </summary>
        protected Actor FindTargetByPartyPosition(Actor inFrom, float inDist, int partyPosition, string statusEffectID)
        {
            float fDist = inDist;
            float distance = 0.0f;
            Actor foundActor = null;

            List<Actor> lastPartyMember = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(1);
            // The position must be below the list count; a larger one returns null.
            if (lastPartyMember != null && partyPosition < lastPartyMember.Count)
            {
                Actor checkActor = lastPartyMember[partyPosition];

                if ((null == checkActor.actorController) || (checkActor.transform == inFrom.transform) || (checkActor.actorController.IsTargetable() == false))
                    return null;

                PlayerActor checkPlayerActor = checkActor as PlayerActor;
                if (checkPlayerActor == null)
                    return null;

                // Compared with string.Empty rather than IsNullOrEmpty, so only an empty string
                // turns the filter off here.
                if (string.Empty != statusEffectID)
                {
                    if(checkActor.statusEffect.FindStatusEffect(statusEffectID) == false)
                        return null;
                }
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

                    distance = BattleUtility.GetDistance(inFrom.transform, checkTransform, (inFrom.radius + checkActor.radius));
                    if (distance <= inDist)
                    {
                        foundActor = checkActor;
                    }
                }
            }

            return foundActor;
        }
    }
}
