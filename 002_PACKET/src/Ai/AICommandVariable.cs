/*
 * Evaluates one data-driven condition per call and turns the result into an AiState. The condition
 * is the VariableCondition in the command's VariableAiData. Plain tests give Success or Failure, a
 * missing current target gives Interrupt, and branching tests give Transition with changeId set to
 * one of the data's connections. StartCommand resolves the target type first, then runs the
 * matching branch against the actor, its target, summoner or summons, the team manager's actor
 * lists, or the quest state. Counters live in three per-instance dictionaries keyed by AI data id,
 * created lazily and cleared by InitCommand. A static name-keyed dictionary is shared by every
 * instance and by AICommandZoneStack, and in simulation mode its writes can be forwarded through
 * SimulationManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Ai
{
    /// <summary>
    /// 직접 변수를 세팅/비교하는 Condition
    /// </summary>
    public class AICommandVariable : AICommand
    {
        /// <summary>
        /// The per-instance dictionaries below are keyed by AI data id, while the static zone
        /// dictionary is keyed by a name string and shared by every instance of this class.
        /// </summary>
        VariableAiData _aiData;
        /// <summary>
        /// 원래 개체별로 사용되는 Data <ID, Count>
        /// </summary>
        Dictionary<int, int> _storedData = new Dictionary<int, int>();
        /// <summary>
        /// 원래 개체별로 사용되는 UseCount(n회 동안만 실행되는 command)
        /// </summary>
        Dictionary<int, int> _useCountData = new Dictionary<int, int>();
        /// <summary>
        /// 원래 개체별로 사용되는 Switch
        /// </summary>
        Dictionary<int, int> _switchData = new Dictionary<int, int>();
        /// <summary>
        /// Stack 등 GameMode가 공유하는 값
        /// </summary>
        static private Dictionary<string, int> _zoneStoredData = new Dictionary<string, int>();

        /// <summary>
        /// The setter casts to VariableAiData, so assigning any other non-null BaseAiData subtype
        /// throws InvalidCastException.
        /// </summary>
        public override BaseAiData aiData
        {
            get { return _aiData; }
            set { _aiData = (VariableAiData)value; }
        }

        /// <summary>
        /// Replaces all three per-instance dictionaries, so every stack, switch and use count
        /// starts over; the static zone values are not touched here, only ResetZoneStoredData
        /// clears them.
        /// </summary>
        public override void InitCommand(Actor actor)
        {
            _actor = actor;
            aiDataType = AiDataType.VariableAiData;

            _storedData = new Dictionary<int, int>();
            _useCountData = new Dictionary<int, int>();
            _switchData = new Dictionary<int, int>();
        }

        public override AiState StartCommand()
        {
            // Unless the base command reports Running or BeHit, the state already stored in the
            // data is returned without evaluating any condition.
            if (base.StartCommand() != AiState.Running && base.StartCommand() != AiState.BeHit)
                return aiData.currentAiState;

            // targetType stays None for the conditions listed below, which read their own target
            // string or none. Every other condition parses the data's targetType string as a
            // TargetType name, so Enum.Parse throws if that string is null or not a member name.
            TargetType targetType = TargetType.None;
            switch (_aiData.valueCondition)
            {
                case VariableCondition.Range:
                    // For Range the string equal to ConditionRangeTargetType.Target is mapped to
                    // Enemy, meaning the actor's current target; any other string must be a
                    // TargetType name.
                    if ( ConditionRangeTargetType.Target.ToString() == _aiData.targetType )
                    {
                        targetType = TargetType.Enemy;
                    }
                    else
                    {
                        targetType = (TargetType)Enum.Parse(typeof(TargetType), _aiData.targetType);
                    }
                    break;
                case VariableCondition.HpRate:
                    // Same mapping as Range, using the Target name of the HpRate target enum.
                    if ( ConditionHpRateTargetType.Target.ToString() == _aiData.targetType )
                    {
                        targetType = TargetType.Enemy;
                    }
                    else
                    {
                        targetType = (TargetType)Enum.Parse(typeof(TargetType), _aiData.targetType);
                    }
                    break;
                case VariableCondition.StatusEffect:
                case VariableCondition.CountInRange:
                case VariableCondition.Stack:
                case VariableCondition.Switch:
                case VariableCondition.ZoneStack:
                case VariableCondition.ZoneSwitch:
                    break;
                default:
                    targetType = (TargetType)Enum.Parse(typeof(TargetType), _aiData.targetType);
                    break;
            }

            // Each branch writes aiData.currentAiState; a branch whose inner switch or checks
            // match nothing leaves the state as it was on entry, and that is what the method
            // returns.
            switch (_aiData.valueCondition)
            {
                case VariableCondition.Range:
                    switch (targetType)     // 수정할 때 아래 사용하는 targetType 타입 캐스팅하지 않도록 주의
                    {
                        case TargetType.Enemy:// interrupt를 제외하고 Failure, Success
                            if (_actor.HaveTarget() == false)
                            {
                                aiData.currentAiState = AiState.Interrupt;
                            }
                            else
                            {
                                // The distance comes from the actor itself and is compared with
                                // the data's value by the strict IsPassDataCompare; a passing
                                // distance must also lie inside the sector tested by
                                // CheckTargetAngle, otherwise the result is Failure.
                                float dist = _actor.GetRadiusOffTargetDistanceXZ();
                                if (dist < 0)
                                    aiData.currentAiState = AiState.Failure;
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, dist, _aiData.value);
                                if (aiData.currentAiState == AiState.Success)
                                {
                                    // angle : 부채꼴 각도
                                    if (!CheckTargetAngle(_actor.GetTargetTransform().position, _aiData.angle, _aiData.angleOffset))
                                        aiData.currentAiState = AiState.Failure;
                                }
                            }
                            break;
                        case TargetType.Player:
                            // The player is the actor the team manager reports as
                            // player-controlled; a missing player, missing controller or dead
                            // player gives Failure.
                            PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                            ActorController player = null != playerActor ? playerActor.actorController : null;
                            if (player == null || player.actor.dead)
                                aiData.currentAiState = AiState.Failure;
                            else
                            {
                                // Gap between the two bodies on the XZ plane: centre distance
                                // minus both radii. Example: centres 5 apart with radii 1 and 0.5
                                // give 3.5, which passes GreaterThan 3 but not LessThan 3.
                                float dist = GameUtility.DistanceXZ(player.transform.position, _actor.transform.position) - player.actor.radius - _actor.radius;
                                if (dist < 0)
                                    aiData.currentAiState = AiState.Failure;
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, dist, _aiData.value);
                                if (aiData.currentAiState == AiState.Success)
                                {
                                    // angle : 부채꼴 각도
                                    if (!CheckTargetAngle(player.transform.position, _aiData.angle, _aiData.angleOffset))
                                        aiData.currentAiState = AiState.Failure;
                                }
                            }
                            break;
                        case TargetType.Summoner:
                            // Mirrors the player path, but measures to the actor that summoned
                            // this one, rejected when absent, without a controller or dead.
                            Actor summoner = _actor.summonerActor;
                            if (summoner == null || null == summoner.actorController || summoner.dead)
                                aiData.currentAiState = AiState.Failure;
                            else
                            {
                                float dist = GameUtility.DistanceXZ(summoner.transform.position, _actor.transform.position) - summoner.radius - _actor.radius;
                                if (dist < 0)
                                    aiData.currentAiState = AiState.Failure;
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, dist, _aiData.value);
                                if (aiData.currentAiState == AiState.Success)
                                {
                                    // angle : 부채꼴 각도
                                    if (!CheckTargetAngle(summoner.transform.position, _aiData.angle, _aiData.angleOffset))
                                        aiData.currentAiState = AiState.Failure;
                                }
                            }
                            break;
                    }
                    break;
                case VariableCondition.HpRate:
                    switch (targetType)     // 수정할 때 아래 사용하는 targetType 타입 캐스팅하지 않도록 주의
                    {
                        case TargetType.Enemy:// interrupt를 제외하고 Failure, Success
                            if (_actor.HaveTarget() == false)
                            {
                                aiData.currentAiState = AiState.Interrupt;
                            }
                            else
                            {
                                // The target's HP ratio is compared with value on whatever scale
                                // GetHpRatio returns, so the data's value must use that same
                                // scale.
                                float hpRatio = _actor.DebugGetTarget().GetHpRatio();
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, hpRatio, _aiData.value);
                            }
                            break;
                        case TargetType.Player:
                            PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                            if (player == null || player.dead)
                                aiData.currentAiState = AiState.Failure;
                            else
                            {
                                float hpRatio = player.GetHpRatio();
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, hpRatio, _aiData.value);
                            }
                            break;
                        case TargetType.Me:
                            // Me needs no presence check and tests the actor's own HP ratio.
                            float hpRatio2 = _actor.GetHpRatio();
                            aiData.currentAiState = IsPassDataCompare(_aiData.comparison, hpRatio2, _aiData.value);
                            break;
                        case TargetType.Summoner:
                            Actor summoner = _actor.summonerActor;
                            if (summoner == null || null == summoner.actorController || summoner.dead)
                                aiData.currentAiState = AiState.Failure;
                            else
                            {
                                float hpRatio = summoner.GetHpRatio();
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, hpRatio, _aiData.value);
                            }
                            break;
                    }
                    break;
                case VariableCondition.Stack:
                    // Stack adds stackAdd on every evaluation, then tests the total; the first use
                    // seeds the entry from the angleOffset of the data with this id. Example: seed
                    // 0, stackAdd 1 and GreaterThan 2 fail on calls one and two, succeed on call
                    // three with total 3, and the total is then set to countInRange.
                    AddStack(_aiData.id, _aiData.stackAdd, _aiData.id);
                    aiData.currentAiState = IsPassDataCompare(_aiData.comparison, _storedData[_aiData.id], _aiData.value);
                    if (aiData.currentAiState == AiState.Success)
                    {
                        _storedData[_aiData.id] = _aiData.countInRange;     // reset stack count
                    }
                    break;
                case VariableCondition.Switch:
                    // Adding zero only makes sure the switch entry exists, starting at 0; its
                    // value is changed through SetSwitch or AddSwitch on this instance.
                    AddSwitch(_aiData.id, 0, _aiData.id);
                    // A switch value n above 0 selects connections[n + 1] when that index exists;
                    // 0 or an index past the list gives Failure. Example: n = 2 with four
                    // connections moves the graph to connections[3].
                    if (0 < _switchData[_aiData.id] && _switchData[_aiData.id] + 1 < _aiData.connections.Count)
                    {
                        changeId = _aiData.connections[_switchData[_aiData.id] + 1];   // graph connection change
                        aiData.currentAiState = AiState.Transition;
                    }
                    else
                        aiData.currentAiState = AiState.Failure;
                    break;
                case VariableCondition.ZoneStack:
                    // The zero add creates the named entry at 0 if needed and sends nothing; the
                    // value is shared by all instances, so writes from other actors' commands are
                    // seen here.
                    AddZoneStack((string)_actor.GetGUID(), _aiData.valueStr, 0, _aiData.id);
                    aiData.currentAiState = IsPassDataCompare(_aiData.comparison, _zoneStoredData[_aiData.valueStr], _aiData.value);
                    if (aiData.currentAiState == AiState.Success)
                    {
                        // In simulation mode this reset is forwarded as an absolute value.
                        SetZoneStack((string)_actor.GetGUID(), _aiData.valueStr, _aiData.countInRange, _aiData.id);     // reset stack count
                    }
                    break;
                case VariableCondition.ZoneSwitch:
                    AddZoneSwitch((string)_actor.GetGUID(), _aiData.valueStr, 0, _aiData.id);
                    aiData.currentAiState = AiState.Failure;
                    // The first index i whose intList entry equals the current zone value wins:
                    // the zone value becomes intList2[i] and the graph moves to connections[i +
                    // 2]. Example: intList {1, 3}, intList2 {3, 0} and a zone value of 3 match i =
                    // 1, set the value to 0 and pick connections[3]. No match leaves Failure;
                    // intList2 and connections must be long enough for the matched index or the
                    // indexer throws.
                    for (int i = 0; i < _aiData.intList.Count; ++i)
                    {
                        if (_aiData.intList[i] == _zoneStoredData[_aiData.valueStr])
                        {
                            SetZoneSwitch((string)_actor.GetGUID(), _aiData.valueStr, _aiData.intList2[i], _aiData.id);  // set switch count
                            changeId = _aiData.connections[i + 2];   // graph connection change
                            aiData.currentAiState = AiState.Transition;
                            break;
                        }
                    }
                    break;
                case VariableCondition.CountInRange:
                    // value serves as the search radius, countInRange as the count threshold, and
                    // targetType is parsed as a ConditionCountInRangeTargetType name.
                    aiData.currentAiState = IsPassCountInRangeCompare(_actor.transform, _aiData.value, _aiData.targetType, _aiData.comparison, _aiData.countInRange);
                    break;
                case VariableCondition.StatusEffect:
                    // targetType must be a ConditionStatusEffectTargetType name; comparison
                    // decides whether candidates must be inside or outside the radius, and
                    // comparisonSE compares the number carrying the effect with countInRange.
                    var statusTargetType = (ConditionStatusEffectTargetType)Enum.Parse(typeof(ConditionStatusEffectTargetType), _aiData.targetType.ToString());
                    aiData.currentAiState = IsPassStatusEffectInRangeCompare(_actor.transform, statusTargetType, _aiData.comparison, _aiData.value, _aiData.comparisonSE, _aiData.countInRange);
                    break;
                case VariableCondition.UseCount:
                    if (!_useCountData.ContainsKey(_aiData.id))
                        _useCountData.Add(_aiData.id, -1);      // useCount는 command실행 전 체크하므로, -1로 시작하여 첫 시작에 0으로 count 시작
                    if (_aiData.countInRange > _useCountData[_aiData.id])   // command가 실행되지 않아도 count가 늘어난다. useCount는 animation에 따른 sequential한 행동을 하도록 작성하는 경우를 가정하기 때문에, count를 늘린 다음 return되는 값을 그대로 body가 return하면 sequence는 이미 터진 상태임으로 잘못 실행됨.
                        _useCountData[_aiData.id]++;
                    // Success while the counter is below countInRange. Example: countInRange 2
                    // gives counters 0 and 1 on the first two calls, both Success, then 2 on every
                    // later call, always Failure, because the counter stops at countInRange;
                    // countInRange 0 or less never succeeds.
                    aiData.currentAiState = IsPassDataCompare(ComparisonOperators.LessThan, _useCountData[_aiData.id], _aiData.countInRange);
                    break;
                case VariableCondition.HardLevel:
                    // Success only during a hard quest: a HARD category, or a NEST quest whose
                    // NestQuestInfo has hardQuest set. Other categories fail. With no quest
                    // manager or quest in progress, or a NEST quest that is not a NestQuestInfo,
                    // the state is left unchanged.
                    QuestManager questManager = GameManager.instance.questManager;
                    if (null != questManager && null != questManager.processQuestInfo)
                    {
                        switch (questManager.processQuestInfo.category)
                        {
                            case QuestCategory.HARD:
                                aiData.currentAiState = AiState.Success;
                                break;
                            case QuestCategory.NEST:
                                NestQuestInfo questInfo = questManager.processQuestInfo as NestQuestInfo;
                                if(null != questInfo)
                                {
                                    if(true == questInfo.hardQuest)
                                    {
                                        aiData.currentAiState = AiState.Success;
                                    }
                                    else
                                    {
                                        aiData.currentAiState = AiState.Failure;
                                    }
                                }
                                break;

                            default:
                                aiData.currentAiState = AiState.Failure;
                                break;
                        }
                    }
                    break;
                case VariableCondition.CheckBossPartBreak:
                    // stackAdd is reused as the argument to IsPartsBreak; actors that are not
                    // BossMonsterActor always fail.
                    BossMonsterActor boss = _actor as BossMonsterActor;

                    if(null != boss)
                    {
                        if(true == boss.IsPartsBreak(_aiData.stackAdd))
                        {
                            aiData.currentAiState = AiState.Success;
                        }
                        else
                        {
                            aiData.currentAiState = AiState.Failure;
                        }
                    }
                    else
                    {
                        aiData.currentAiState = AiState.Failure;
                    }
                    break;
                case VariableCondition.AutoMode:
                    // Only player-controlled actors can pass: stackAdd 1 requires auto mode on, 0
                    // requires it off, and any other stackAdd fails.
                    if (_actor.controllerType != CharacterControllerType.PLAYER)
                        aiData.currentAiState = AiState.Failure;
                    else if ((_aiData.stackAdd == 1 && MissionClearQuestHud.instance.IsAutoActive())
                        || (_aiData.stackAdd == 0 && !MissionClearQuestHud.instance.IsAutoActive()))
                        aiData.currentAiState = AiState.Success;
                    else
                        aiData.currentAiState = AiState.Failure;
                    break;
                case VariableCondition.AiType:
                    // A set evade flag takes priority: it is cleared and the graph moves to
                    // connections[2], so the next evaluation falls through to the aiType test
                    // unless the flag is set again.
                    if (_actor.actorAi.aiEvade)
                    {
                        _actor.actorAi.SetAiEvade(false);
                        changeId = _aiData.connections[2];   // graph connection change
                        aiData.currentAiState = AiState.Transition;
                    }
                    else
                    {
                        switch (_actor.actorAi.aiType)
                        {
                            case AiType.Attack:
                                aiData.currentAiState = AiState.Success;
                                break;
                            case AiType.Basic:
                            default:
                                aiData.currentAiState = AiState.Failure;
                                break;
                        }
                    }
                    break;
                case VariableCondition.SummonerIsLearnSkill:
                    if (_actor.summonerActor != null)
                    {
                        PlayerActor summonerPlayer = _actor.summonerActor as PlayerActor;
                        if(summonerPlayer != null)
                        {
                            // angleOffset is reused as the skill id, which passes if it is found
                            // in either the summoner's skill data or its attribute skill data.
                            if (summonerPlayer.characterData.GetSkillData(_aiData.angleOffset) != null || summonerPlayer.characterData.GetAttributeSkillData(_aiData.angleOffset) != null)
                                aiData.currentAiState = AiState.Success;
                            else
                                aiData.currentAiState = AiState.Failure;
                        }
                        else
                            aiData.currentAiState = AiState.Failure;
                    }
                    else
                        aiData.currentAiState = AiState.Failure;
                    break;
                case VariableCondition.TargetActionType:
                    // targetType here comes from the default parse above, so only Enemy and Ally
                    // reach the team check and every other type fails.
                    if (_actor.HaveTarget() == false)
                    {
                        aiData.currentAiState = AiState.Interrupt;
                    }
                    else
                    {              
						switch (targetType)     // 수정할 때 아래 사용하는 targetType 타입 캐스팅하지 않도록 주의
                        {
                            case TargetType.Enemy:
								if(!BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.OtherTeam, _actor))       // 0 : OtherTeam, 1 : SameTeam
									aiData.currentAiState = AiState.Failure;
                                break;
                            case TargetType.Ally:
                                if (!BattleUtility.CheckTeamTypeStatusEffect(_actor.DebugGetTarget(), TeamCheckType.SameTeam, _actor))       // 0 : OtherTeam, 1 : SameTeam
                                    aiData.currentAiState = AiState.Failure;
                                break;
                            default:
                                aiData.currentAiState = AiState.Failure;
                                break;
                        }

                        // The action-type scan runs only while currentAiState is still Running,
                        // which a failed team check has already replaced.
                        if (aiData.currentAiState == AiState.Running)
                        {
                            ActionType actionType = _actor.DebugGetTarget().actorController.actionType;

                            // statusEffectID holds a comma-separated list of ActionType names; the
                            // i-th name matching the target's current action picks connections[i +
                            // 2], and a name that is not an ActionType member makes Enum.Parse
                            // throw.
                            string[] arrStr = _aiData.statusEffectID.Split(',');
                            for (int i = 0; i < arrStr.Length; ++i)
                            {
                                if (actionType == (ActionType)Enum.Parse(typeof(ActionType), arrStr[i]))
                                {
                                    changeId = _aiData.connections[i + 2];
                                    aiData.currentAiState = AiState.Transition;
                                    break;
                                }
                            }
                        }
                        // No listed action matched the target, so the condition fails.
                        if (aiData.currentAiState == AiState.Running)
                        {
                            aiData.currentAiState = AiState.Failure;
                        }
                    }
                    break;
                case VariableCondition.CheckMonsterExist:
                    // 특정 몬스터가 일정 카운트 이상 존재하는지 체크.
                    if (false == string.IsNullOrEmpty(_aiData.valueStr))
                    {
                        // angle is reused as the check mode and valueStr names the monsters to
                        // look for; value is a centre-to-centre XZ radius with no body radii
                        // subtracted.
                        AiMonsterExistCheckType checkType = (AiMonsterExistCheckType)_aiData.angle;
                        List<MonsterActor> monList = GameManager.instance.currentGameModeController.teamManager.GetMonsterActorList(_aiData.valueStr);
                        int exCnt = 0;

                        for (int i = 0; i < monList.Count; ++i)
                        {
                            // Once a None-mode hit has set Success, the next pass leaves the loop.
                            if (AiState.Success == aiData.currentAiState)
                            {
                                break;
                            }

                            MonsterActor target = monList[i];

                            // Monsters without a controller and this actor itself are skipped.
                            if (null != target && null != target.actorController && target.transform != _actor.transform)
                            {
                                float dist = GameUtility.DistanceXZ(_actor.transform.position, target.transform.position);

                                if (dist <= _aiData.value)
                                {
                                    switch (checkType)
                                    {
                                        case AiMonsterExistCheckType.None:
                                            aiData.currentAiState = AiState.Success;
                                            break;
                                        case AiMonsterExistCheckType.HpRate:
                                            // In HpRate mode a failing monster sets Failure but
                                            // the scan continues, so a later monster in range can
                                            // still succeed; a success ends the scan by moving i
                                            // past the end.
                                            aiData.currentAiState = IsPassDataCompare(_aiData.comparison, target.GetHpRatio(), _aiData.valueFloat);
                                            // 찾았으니 루프 종료 ㄱㄱ
                                            if (AiState.Success == aiData.currentAiState)
                                            {
                                                i = monList.Count;
                                            }
                                            break;
                                        case AiMonsterExistCheckType.Count:
                                            // Count mode only tallies here; the total is compared
                                            // with countInRange after the loop, strictly, so
                                            // GreaterThan 2 needs at least three monsters.
                                            ++exCnt;
                                            break;
                                    }
                                }
                            }
                        }
                        switch (checkType)
                        {
                            case AiMonsterExistCheckType.Count:
                                aiData.currentAiState = IsPassDataCompare(_aiData.comparison, exCnt, _aiData.countInRange);
                                break;
                        }
                    }
                    // Anything short of Success, including an empty valueStr, no monster in range
                    // or an unchanged entry state, ends as Failure.
                    if (AiState.Success != aiData.currentAiState)
                    {
                        aiData.currentAiState = AiState.Failure;
                    }
                    break;
                case VariableCondition.TargetedCount:
                    // Counts actors of other teams whose current target is this actor. Example:
                    // angleOffset 2 passes with two or more such actors, and angleOffset 0 or less
                    // always passes.
                    int count = 0;
                    List<Actor> allActorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
                    for (int i = 0; i < allActorList.Count; ++i)
                    {
                        if (allActorList[i].teamId != _actor.teamId && allActorList[i].HaveTarget())
                        {
                            if (allActorList[i].DebugGetTarget() == _actor)
                            {
                                ++count;
                            }
                        }
                    }
                    if (count >= _aiData.angleOffset)
                    {
                        aiData.currentAiState = AiState.Success;
                    }
                    else
                    {
                        aiData.currentAiState = AiState.Failure;
                    }
                    break;
            }
            return aiData.currentAiState;
        }

        /// <summary>
        /// Leaves the actor's rotation unchanged while this command runs.
        /// </summary>
        public override void UpdateRotation(float deltaTime)
        {
        }

        /// <summary>
        /// Strict comparison: only GreaterThan and LessThan can succeed, equal values fail both,
        /// and any other operator gives Failure. Example: 3 against 3 fails either way, while 3.1
        /// passes GreaterThan 3.
        /// </summary>
        AiState IsPassDataCompare(ComparisonOperators inCompare, float inSourceValue, float inTargetValue)
        {
            switch (inCompare)
            {
                case ComparisonOperators.GreaterThan:          // >
                    if (inSourceValue > inTargetValue)
                        return AiState.Success;
                    break;
                case ComparisonOperators.LessThan:          // <
                    if (inSourceValue < inTargetValue)
                        return AiState.Success;
                    break;
            }
            return AiState.Failure;
        }

        /// <summary>
        /// Tests whether the target lies in a sector angle degrees wide, centred on the actor's
        /// forward turned angleOffset degrees about the up axis. The direction to the target keeps
        /// its height difference, and the measured angle is truncated to whole degrees. Example:
        /// angle 90 with offset 0 accepts a target 45.9° off forward but rejects one at 46°; angle
        /// 360 accepts every direction.
        /// </summary>
        bool CheckTargetAngle(Vector3 targetPos, int angle, int angleOffset)
        {
            Vector3 dirTarget = targetPos - _actor.transform.position;
            dirTarget.Normalize();
            Vector3 dir = Quaternion.AngleAxis(angleOffset, Vector3.up) * _actor.transform.forward;
            dir.Normalize();
            int dirAngle = (int)Vector3.Angle(dir, dirTarget);
            if (Mathf.Abs(dirAngle) > angle * 0.5f)
                return false;
            return true;
        }

        AiState IsPassCountInRangeCompare(Transform aiTrans, float distance, string countTargetType, ComparisonOperators countCompare, int minCount)
        {
            ConditionCountInRangeTargetType targetType = (ConditionCountInRangeTargetType)Enum.Parse(typeof(ConditionCountInRangeTargetType), countTargetType.ToString());
            // The radius is widened by the actor's own radius only; target radii are ignored and
            // distances are centre to centre on XZ. Example: distance 3 and actor radius 0.5 count
            // targets whose centres lie within 3.5.
            float uDistance = distance + _actor.radius;
            float dist;
            int count = 0;
            // Summons are counted from the actor's own list without team or hittable checks,
            // skipping only those with no controller.
            if (targetType == ConditionCountInRangeTargetType.Summons)
            {
                for (int i = 0; i < _actor.summonActorList.Count; i++)
                {
                    if (_actor.summonActorList[i].actorController == null)
                        continue;
                    dist = GameUtility.DistanceXZ(aiTrans.position, _actor.summonActorList[i].transform.position);
                    if (dist <= uDistance && CheckTargetAngle(_actor.summonActorList[i].transform.position, _aiData.angle, _aiData.angleOffset))
                        count++;
                }
                return IsPassDataCompare(countCompare, count, minCount);
            }

            // Only Enemy and Ally are handled past this point; any other target type fails
            // immediately.
            bool bEnemy = true;
            switch (targetType)
            {
                case ConditionCountInRangeTargetType.Enemy:
                    bEnemy = true;
                    break;
                case ConditionCountInRangeTargetType.Ally:
                    bEnemy = false;
                    break;
                default:
                    return AiState.Failure;
            }

            List<Actor> allActor = GameManager.instance.currentGameModeController.teamManager.allActorList;

            if (null != allActor && null != allActor)
            {
                // A candidate must have a controller, be another actor than this one, be hittable
                // and pass the team check before distance and sector are tested.
                for (int i = 0; i < allActor.Count; ++i)
                {
                    if (null == allActor[i].actorController)
                        continue;
                    if (allActor[i].transform == aiTrans)
                        continue;
                    if (!allActor[i].actorController.IsHittable())
                        continue;

                    Actor enemy = allActor[i];

                    if (!BattleUtility.CheckTeamTypeStatusEffect(enemy, (bEnemy ? TeamCheckType.OtherTeam : TeamCheckType.SameTeam), _actor))
                        continue;
                    
                    dist = GameUtility.DistanceXZ(aiTrans.position, allActor[i].transform.position);

                    if (dist <= uDistance && CheckTargetAngle(allActor[i].transform.position, _aiData.angle, _aiData.angleOffset))
                        count++;
                }
            }
            // count is compared strictly with minCount, so GreaterThan 1 needs two or more actors
            // in range.
            return IsPassDataCompare(countCompare, count, minCount);
        }

        /// <summary>
        /// Collects candidates for the chosen target type that pass the range and sector tests,
        /// then counts those carrying the status effect named by statusEffectID and compares that
        /// count with minCount. Unlike IsPassDataCompare, the range test is inclusive: GreaterThan
        /// keeps candidates at or beyond the widened radius, LessThan keeps those at or within it,
        /// and any other operator keeps none.
        /// </summary>
        protected AiState IsPassStatusEffectInRangeCompare(Transform aiTrans, ConditionStatusEffectTargetType targetType, ComparisonOperators rangeCompare, float distance, ComparisonOperators countCompare, int minCount)
        {
            List<Actor> list = new List<Actor>();
            float uDistance = distance + _actor.radius;

            switch (targetType)
            {
                case ConditionStatusEffectTargetType.None:
                    return AiState.Failure;
                case ConditionStatusEffectTargetType.Enemy:
                case ConditionStatusEffectTargetType.Ally:
                    bool bEnemy = (targetType == ConditionStatusEffectTargetType.Enemy ? true : false);
                    List<Actor> allActor = GameManager.instance.currentGameModeController.teamManager.allActorList;
                    float distance2;

                    if (null != allActor)
                    {
                        for (int i = 0; i < allActor.Count; ++i)
                        {
                            if (null == allActor[i].actorController)
                                continue;
                            if (allActor[i].transform == aiTrans)
                                continue;

                            Actor enemy = allActor[i];

                            // Same candidate filter as the count-in-range test: controller
                            // present, not this actor, team check passed, hittable.
                            if (!BattleUtility.CheckTeamTypeStatusEffect(enemy, (bEnemy ? TeamCheckType.OtherTeam : TeamCheckType.SameTeam), _actor))
                                continue;

                            if (!allActor[i].actorController.IsHittable())
                                continue;

                            distance2 = GameUtility.DistanceXZ(aiTrans.position, allActor[i].transform.position);

                            switch (rangeCompare)
                            {
                                case ComparisonOperators.GreaterThan:
                                    if (distance2 >= uDistance && CheckTargetAngle(allActor[i].transform.position, _aiData.angle, _aiData.angleOffset))
                                        list.Add(allActor[i]);
                                    break;
                                case ComparisonOperators.LessThan:
                                    if (distance2 <= uDistance && CheckTargetAngle(allActor[i].transform.position, _aiData.angle, _aiData.angleOffset))
                                        list.Add(allActor[i]);
                                    break;
                            }
                        }
                    }
                    break;

                case ConditionStatusEffectTargetType.Target:
                    // Target, Summoner and Summons fail outright when their actor or list is
                    // missing, before any effect is counted.
                    if (_actor.DebugGetTarget() != null)
                    {
                        Actor enemy = _actor.DebugGetTarget();
                        distance2 = GameUtility.DistanceXZ(aiTrans.position, enemy.transform.position);
                        switch (rangeCompare)
                        {
                            case ComparisonOperators.GreaterThan:
                                if (distance2 >= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                            case ComparisonOperators.LessThan:
                                if (distance2 <= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                        }
                    }
                    else return AiState.Failure;
                    break;

                case ConditionStatusEffectTargetType.Summoner:
                    // Summoner requires this actor to be flagged as a summon as well as to have a
                    // summoner.
                    if (_actor.summonActor && _actor.summonerActor != null)
                    {
                        Actor enemy = _actor.summonerActor;
                        distance2 = GameUtility.DistanceXZ(aiTrans.position, enemy.transform.position);
                        switch (rangeCompare)
                        {
                            case ComparisonOperators.GreaterThan:
                                if (distance2 >= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                            case ComparisonOperators.LessThan:
                                if (distance2 <= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                        }
                    }
                    else return AiState.Failure;
                    break;

                case ConditionStatusEffectTargetType.Summons:
                    if (_actor.summonActorList != null)
                    {
                        for (int i = 0; i < _actor.summonActorList.Count; i++)
                        {
                            // Summons here are not filtered by controller or hittability.
                            Actor enemy = _actor.summonActorList[i];
                            distance2 = GameUtility.DistanceXZ(aiTrans.position, enemy.transform.position);
                            switch (rangeCompare)
                            {
                                case ComparisonOperators.GreaterThan:
                                    if (distance2 >= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                        list.Add(enemy);
                                    break;
                                case ComparisonOperators.LessThan:
                                    if (distance2 <= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                        list.Add(enemy);
                                    break;
                            }
                        }
                    }
                    else return AiState.Failure;
                    break;

                case ConditionStatusEffectTargetType.MonsterID:
                    // MonsterID finds monsters by valueStr regardless of team.
                    List<MonsterActor> monList = GameManager.instance.currentGameModeController.teamManager.GetMonsterActorList(_aiData.valueStr);
                    for (int i = 0; i < monList.Count; i++)
                    {
                        MonsterActor enemy = monList[i];
                        distance2 = GameUtility.DistanceXZ(aiTrans.position, enemy.transform.position);
                        switch (rangeCompare)
                        {
                            case ComparisonOperators.GreaterThan:
                                if (distance2 >= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                            case ComparisonOperators.LessThan:
                                if (distance2 <= uDistance && CheckTargetAngle(enemy.transform.position, _aiData.angle, _aiData.angleOffset))
                                    list.Add(enemy);
                                break;
                        }
                    }
                    break;

                case ConditionStatusEffectTargetType.Me:
                    // Me is added without any range or sector test.
                    list.Add(_actor);
                    break;
            }

            int effectCount = 0;
            // An empty statusEffectID leaves the count at 0, so the result reduces to comparing 0
            // with minCount.
            if (string.Empty != _aiData.statusEffectID)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].statusEffect.FindStatusEffect(_aiData.statusEffectID))
                        effectCount++;
                }
            }
            return IsPassDataCompare(countCompare, effectCount, minCount);
        }

        /// <summary>
        /// Lazily creates the stack entry for stackId, seeded from the angleOffset of that id's
        /// VariableAiData in the actor's AI data list. If the id is missing or its data is not
        /// VariableAiData, the error is logged and no entry is created, so the caller's following
        /// dictionary access throws KeyNotFoundException.
        /// </summary>
        void CheckStoredData(int stackId)
        {
            if (!_storedData.ContainsKey(stackId))
            {
                if (_actor.actorAi.aiDataList.ContainsKey(stackId))
                {
                    VariableAiData aiData = _actor.actorAi.aiDataList[stackId] as VariableAiData;
                    if( null != aiData )
                    {
                        _storedData.Add(stackId, aiData.angleOffset);
                    }
                    else
                    {
                        GLog.Debug.LogError(string.Format("Caller : {0} {1}   Stack을 쌓을 수 없는 AI입니다. ID : {2}", _actor.actorController.gameObject.name, this.aiData.id, stackId));
                        return;
                    }
                }
                else
                {
                    GLog.Debug.LogError(string.Format("Caller : {0} {1}   ID {2}인 AIData가 없습니다.", _actor.actorController.gameObject.name, this.aiData.id, stackId));
                    return;
                }
            }
        }

        /// <summary>
        /// Lets code holding this instance change a stack by id; the seed is applied before the
        /// first add. Example: seed 5 and count 2 leave 7.
        /// </summary>
        public void AddStack(int stackId, int count, int callerId)
        {
            CheckStoredData(stackId);
            _storedData[stackId] += count;
        }

        /// <summary>
        /// The entry is still seeded first when missing, but the seed is immediately replaced by
        /// setValue.
        /// </summary>
        public void SetStack(int stackId, int setValue, int callerId)
        {
            CheckStoredData(stackId);
            _storedData[stackId] = setValue;
        }

        /// <summary>
        /// Same lazy creation as CheckStoredData, but each new switch starts at 0 and the data
        /// under that id is only checked for its type.
        /// </summary>
        void CheckSwitchData(int switchId)
        {
            if (!_switchData.ContainsKey(switchId))
            {
                if (_actor.actorAi.aiDataList.ContainsKey(switchId))
                {
                    VariableAiData aiData = _actor.actorAi.aiDataList[switchId] as VariableAiData;
                    if (null != aiData)
                    {
                        _switchData.Add(switchId, 0);
                    }
                    else
                    {
                        GLog.Debug.LogError(string.Format("Caller : {0} {1}   Switch를 사용할 수 없는 AI입니다. ID : {2}", _actor.actorController.gameObject.name, this.aiData.id, switchId));
                        return;
                    }
                }
                else
                {
                    GLog.Debug.LogError(string.Format("Caller : {0} {1}   ID {2}인 AIData가 없습니다.", _actor.actorController.gameObject.name, this.aiData.id, switchId));
                    return;
                }
            }
        }

        /// <summary>
        /// Adds to the value that the Switch condition reads as a connection selector.
        /// </summary>
        public void AddSwitch(int switchId, int count, int callerId)
        {
            CheckSwitchData(switchId);
            _switchData[switchId] += count;
        }

        public void SetSwitch(int switchId, int num, int callerId)
        {
            CheckSwitchData(switchId);
            _switchData[switchId] = num;
        }

        /// <summary>
        /// Clears every shared zone value for all instances at once; later reads recreate names at
        /// 0.
        /// </summary>
        static public void ResetZoneStoredData()
        {
            _zoneStoredData.Clear();
        }

        /// <summary>
        /// Creates a missing name at 0; stacks and switches use this one dictionary, so a zone
        /// stack and a zone switch with the same name share one value.
        /// </summary>
        static void CheckZoneStoredData(string zoneValueName)
        {
            if (!_zoneStoredData.ContainsKey(zoneValueName))
            {
                _zoneStoredData.Add(zoneValueName, 0);
            }
        }

        /// <summary>
        /// Adds count to the shared value. In simulation mode only a positive count is forwarded,
        /// as a delta flagged true, so zero reads and negative adds stay local, and syncData false
        /// keeps even positive adds local.
        /// </summary>
        static public void AddZoneStack(string guid, string zoneValueName, int count, int callerId, bool syncData = true)
        {
            CheckZoneStoredData(zoneValueName);
            _zoneStoredData[zoneValueName] += count;

            if (0 < count && true == GameTestProperty.bSimulationMode)
            {
                if (true == syncData)
                {
                    SimulationManager.instance.SendAiShareData(guid, 0, zoneValueName, count, true);
                }
            }
        }

        /// <summary>
        /// Overwrites the shared value and, in simulation mode with syncData set, forwards the
        /// absolute value flagged false, whatever its sign.
        /// </summary>
        static public void SetZoneStack(string guid, string zoneValueName, int setValue, int callerId, bool syncData = true)
        {
            CheckZoneStoredData(zoneValueName);
            _zoneStoredData[zoneValueName] = setValue;
            
            // 시뮬레이션 플레이라면 설정 값을 넘겨준다
            if (true == GameTestProperty.bSimulationMode)
            {
                if (true == syncData)
                {
                    SimulationManager.instance.SendAiShareData(guid, 0, zoneValueName, setValue, false);
                }
            }
        }

        /// <summary>
        /// Same behaviour as AddZoneStack, on the same dictionary.
        /// </summary>
        static public void AddZoneSwitch(string guid, string zoneValueName, int count, int callerId, bool syncData = true)
        {
            CheckZoneStoredData(zoneValueName);
            _zoneStoredData[zoneValueName] += count;
            if (0 < count && true == GameTestProperty.bSimulationMode)
            {
                if (true == syncData)
                {
                    SimulationManager.instance.SendAiShareData(guid, 0, zoneValueName, count, true);
                }
            }
        }

        /// <summary>
        /// Same behaviour as SetZoneStack; ZoneSwitch uses it to store the matched switch target.
        /// </summary>
        static public void SetZoneSwitch(string guid, string zoneValueName, int setValue, int callerId, bool syncData = true)
        {
            CheckZoneStoredData(zoneValueName);
            _zoneStoredData[zoneValueName] = setValue;

            // 시뮬레이션 플레이라면 설정 값을 넘겨준다
            if (true == GameTestProperty.bSimulationMode)
            {
                if (true == syncData)
                {
                    SimulationManager.instance.SendAiShareData(guid, 0, zoneValueName, setValue, false);
                }
            }
        }
    }
}
