/*
 * Base class for every actor in a fight. It tracks life as plain HP or as a hit count, plus team,
 * target, links between summoner and summons, status effects, trust conditions, and state synced
 * in simulation mode. A subclass calls InitActor first: it finds the mission controller, sets up
 * status effects and stats, creates the controller and then reads the radius. Each frame, Update
 * runs the AI and status effects, makes a summon follow its summoner and counts down its lifetime,
 * and ticks the projectile damage-divide timer. Targeting goes from SetTargetActor to
 * PrivateSetTargetActor, which may pass a player's new target on to the party comrades. On death,
 * EnterDeadAnimation ends in ClearSummon, which removes the summon links in both directions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public abstract class Actor
{
    protected System.Text.StringBuilder cachedString = new StringBuilder();

    /// <summary>
    /// Raw HP. GetHp reports it only while maxHitCount is 0; in hit-count mode _nowHitCount stands
    /// in for it.
    /// </summary>
    protected int _hp; //HP
    protected CharacterKeyType _relayGUID;
    protected ActorType _actorType;

    /// <summary>
    /// Radius copied from the character controller in InitActor, so it stays 0 if controller
    /// creation fails. The public radius scales it by localScale.x: for example, _radius 0.5 with
    /// scale x 2 gives radius 1.0.
    /// </summary>
    protected float _radius = 0.0f; /// radius
    protected int _teamId = 0; //team id

    /// <summary>
    /// Set to true only by the SetSummonActor overloads. There is no public setter, so a summon
    /// cannot be demoted back to a plain actor.
    /// </summary>
    bool _summonActor = false; //Whether the summoned actor
    bool _noLockOn = false;/// Limit the lock-on.
    /// <summary>
    /// The setter also snapshots the trigger's position into _spawnedPosition. That position does
    /// not follow the trigger if it moves later. The setter reads value.position, so the value must
    /// be non-null.
    /// </summary>
    Transform _spawnedTrigger; //actor by the trigger are all
    Vector3 _spawnedPosition; //actor by the trigger generated position

    /// <summary>
    /// 0 means the actor lives by HP. A positive value, set by InitHitCount, switches GetHp and
    /// dead over to counting hits.
    /// </summary>
    int _maxHitCount = 0; // Maximum number of hit
    /// <summary>
    /// Remaining hits in hit-count mode. DecreaseHitCount lowers it one step at a time, and the
    /// actor is dead once it drops below 1.
    /// </summary>
    int _nowHitCount = 0; // nowHitCount Hit the ring

    /// <summary>
    /// Drives the targeting branches. COMRADE actors copy the player's enemy target, and PLAYER
    /// actors push their target to the comrades.
    /// </summary>
    public CharacterControllerType controllerType
    {
        get;
        set;
    }
    /// <summary>
    /// Filled by an `as` cast in InitActor, so it is null when the current mode controller is of
    /// another type.
    /// </summary>
    protected MissionClearQuestModeController _missionClearQuestModeController;

    public CharacterKeyType relayGUID 
    { 
		get { return _relayGUID; }
		set { _relayGUID = value; }
    }

    // <!--------------------------------------- AI
    protected Actor _targetActor;
    /// <summary>
    /// The exact transform to aim at, which may be a lock-on bone instead of the target's root. The
    /// distance and direction helpers below use the root transform instead.
    /// </summary>
    protected Transform _targetTransform;
    protected Vector3 _indicatedTargetPosition = Vector3.zero;
    public Vector3 indicatedTargetPosition//For skill battle
    {
        get { return _indicatedTargetPosition; }
        set { _indicatedTargetPosition = value; }
    }
    public ActorType actorType { get { return _actorType; } set { _actorType = value; } }
    public virtual CharacterClassType GetCharacterClass()
    {
        return CharacterClassType.NONE;
    }
    /// <summary>
    /// Depends on transform, which goes through actorController, so this throws before a controller
    /// exists.
    /// </summary>
    public float radius { get { return _radius * transform.localScale.x; } }
    public int teamId { get { return _teamId; } set { _teamId = value; } }
    public bool summonActor { get { return _summonActor; } }
    public bool noLockOn { get { return _noLockOn; } set { _noLockOn = value; } }
    public Transform spawnedTrigger
    {
        get
        {
            return _spawnedTrigger;
        }
        set
        {
            // Reading position here means assigning null throws before _spawnedPosition is
            // touched.
            _spawnedTrigger = value;
            _spawnedPosition = _spawnedTrigger.position;
        }
    }
    public Vector3 spawnedPosition { get { return _spawnedPosition; } }
    /// <summary>
    /// Update null-checks this, but SetTargetActor, PrivateSetTargetActor, SetTargetActorDead and
    /// GetAnimationSpeedRate use it directly. Those calls need an AI to be assigned.
    /// </summary>
    public ActorAi actorAi
    {
        get;
        set;
    }

    public virtual void SetTargetRotation_Simulation(Quaternion inRot)
    {
    }

    public int hittingCount
    {
        get;
        set;
    }
    public int maxHitCount { get { return _maxHitCount; } }
    public int nowHitCount { get { return _nowHitCount; } }
    public bool isAggressive //Check if the active state
    {
        get;
        set;
    }
    public TriggerType triggerType
    {
        get;
        set;
    }
    public bool IsHideMob // Hide Action sets
    {
        get;
        protected set;
    }

    public bool AllCollisionTrigger // sets the mode of the trigger all collisions
    {
        get;
        protected set;
    }
    public bool IgnoreHit // Hit Ignore block
    {
        get;
        protected set;
    }

    /// <summary>
    /// Read by dead. While false, a missing actorController already counts as dead.
    /// </summary>
    public bool IsActorDestoryed
    {
        get;
        set;
    }

    public virtual MonsterGrade GetMonsterGrade() { return MonsterGrade.NONE; }
    public virtual MonsterSpecies GetMonsterSpecies() { return MonsterSpecies.NONE; }
    public virtual StaticType GetStaticType() { return StaticType.NONE; }
    public virtual MonsterBattleType GetMonsterBattleType() { return MonsterBattleType.NONE; }
    public virtual string GetMonsterId()
    { 
        return string.Empty;
    }
    public virtual string GetMonsterName()
    {
        return string.Empty;
    }
    public virtual string GetMonsterNameID()
    {
        return string.Empty;
    }
    public virtual BoxCollider GetBoxCollider(string inTriggerName) { return null; }
    public virtual int GetItemDropId() { return 0; }
    public virtual float GetEffectScale() { return 1.0f; }
    public virtual CharacterKeyType GetGUID() { return CharacterKeyType.DefaultValue; }
    public virtual bool IsPvpPlayer() { return false; }

    public ActorController actorController
    {
        get;
        protected set;
    }
    /// <summary>
    /// Chooses a target in a fixed order. unconditionalSet skips every rule, including provoke.
    /// Otherwise the lock-on-off effect clears the request, then a COMRADE in attack AI may replace
    /// it with the player's target, then provoke refuses any change while a target is held. The
    /// method returns false only for that provoke case; clearing the target still returns true.
    /// </summary>
    public virtual bool SetTargetActor(Actor targetActor, Transform targetTransform = null, bool unconditionalSet = false, bool sendChangeTarget = true )
    {
        if (unconditionalSet)
        {
            PrivateSetTargetActor(targetActor, targetTransform);
            return true;
        }

        // This runs before the comrade override. A COMRADE in attack AI under this effect can
        // therefore still take the player's enemy target below.
        if (ET_SetLockOnToOff.IsEnable(this))
        {
            targetActor = null;
            targetTransform = null;
        }

        if (actorAi.aiType == Ai.AiType.Attack)
        {
            switch (controllerType)
            {
                case CharacterControllerType.COMRADE:
                    {
                        var playerControllerActor =
                            GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                        if (playerControllerActor != null)
                        {
                            var playerControlActorTarget = playerControllerActor.DebugGetTarget();
                            if (playerControlActorTarget != null)
                            {
                                // The comrade copies the player's target only when the player's
                                // own classification of it is Enemy. For ally or self targets it
                                // keeps the target it was asked to take.
                                if (playerControllerActor.GetTargetType() == Ai.TargetType.Enemy)
                                {
                                    targetActor = playerControlActorTarget;
                                    targetTransform = playerControllerActor.GetTargetTransform();
                                }
                            }
                        }
                    }
                    break;
            }
        }

        // Provoke only holds an existing target. With no current target, a new one is still set.
        if (_targetActor != null && ET_Provoke.IsEnable(this))
        {
            return false;
        }
        PrivateSetTargetActor(targetActor, targetTransform);

        return true;
    }

    /// <summary>
    /// Picks the aim transform in order of priority: the explicit transform, then the target's
    /// lock-on bone, then the target's root. Clearing the target also clears the transform, and no
    /// comrade propagation happens then.
    /// </summary>
    void PrivateSetTargetActor(Actor targetActor, Transform targetTransform)
    {
        _targetActor = targetActor;

        if (targetActor == null)
        {
            _targetTransform = null;
        }
        else
        {
            if (null != targetTransform)
            {
                _targetTransform = targetTransform;
            }
            else if (null != targetActor.actorController.lockOnBone)
            {
                _targetTransform = targetActor.actorController.lockOnBone;
            }
            else
            {
                _targetTransform = targetActor.transform;
            }

            // A PLAYER in attack AI walks party positions 1 to MaxComradeCount (for example 1, 2,
            // 3 when the count is 3). Each comrade found in team 1 gets the same target through
            // the normal SetTargetActor path and then runs its AI at once. _targetActor is already
            // assigned above, so a comrade's own COMRADE override reads back this same new target
            // from the player.
            if (actorAi.aiType == Ai.AiType.Attack)
            {
                switch (controllerType)
                {
                    case CharacterControllerType.PLAYER:
                        {
                            for (int i = 0; i < GameManager.instance.gameSetupTable.MaxComradeCount; i++)
                            {
                                var playerActor =
                                    GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1,
                                                                                                              GameManager
                                                                                                                  .instance
                                                                                                                  .playerData
                                                                                                                  .
                                                                                                                  GetGuidByPartyPosition
                                                                                                                  (i + 1));
                                if (playerActor != null)
                                {
                                    playerActor.SetTargetActor(targetActor, targetTransform);
                                    playerActor.actorAi.Execute(0);
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Order matters. Status effects and stats are set up before the controller is created, and the
    /// radius can only be read after creation succeeds. On failure it returns false and leaves
    /// _radius at 0.
    /// </summary>
    protected bool InitActor(ActorType actorType)
    {
        _missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;

        _actorType = actorType;
        InitStatusEffect();
        InitStat();

        if (false == CreateActorController())
        {
            return false;
        }
        _radius = actorController.characterController.radius;

        return true;
    }

    protected abstract bool CreateActorController();
    public virtual void InitStat() { }

    /// <summary>
    /// Reuses an existing ActorStatusEffect instead of replacing it, but runs Initialize again on
    /// every call.
    /// </summary>
    public virtual void InitStatusEffect()
    {
        if (_statusEffect == null)
        {
            _statusEffect = new ActorStatusEffect();
        }
        statusEffect.Initialize(this);
    }

    public virtual void InitSkill() { }

    public virtual void FreeData()
    {
    }
    /// <summary>
    /// Per-frame tick. The summon block moves and rotates the summon after the AI and status
    /// effects have run, so the summoner's pose overrides any movement from that frame.
    /// </summary>
    public virtual void Update(float deltaTime)
    {
        if (null != actorAi)
        {
            actorAi.Update(deltaTime);
        }
        if (null != _statusEffect)
        {
            statusEffect.OnUpdate(deltaTime);
        }

        if (summonActor && _summonerActor != null)
        {
            // On a simulation client, this returns early unless the summoner is a PLAYER and this
            // is an AreaActor. The return also skips the summon lifetime countdown and
            // UpdateProjectileDamageDivide for that frame.
            if (GameTestProperty.bSimulationMode == true)
            {
                if (_summonerActor.actorType != ActorType.PLAYER || !(this is AreaActor))
                    if (!SimulationManager.instance.bHost)
                    {
                        return;
                    }
            }

            if (_summonerActor.transform != null)
            {
                if (_clampPosition)
                {
                    // The offset is rotated into the summoner's facing. For example, offset
                    // (0,0,2) with the summoner turned 90 degrees about Y becomes (2,0,0) added to
                    // its position.
                    Vector3 transformedOffset = _summonerActor.transform.TransformDirection(_summonOffset);
                    actorController.transform.localPosition = _summonerActor.transform.position + transformedOffset;
                }

                if (_clampRotate)
                {
                    // Adds a fixed yaw of _summonRotateY degrees on top of the summoner's
                    // rotation.
                    actorController.transform.rotation = _summonerActor.transform.rotation * Quaternion.Euler(0, _summonRotateY, 0);
                }
            }

            // A duration of 0 or less means no timed expiry. For example, 5 seconds at 0.02
            // seconds per frame expires after about 250 frames, then SetDeadSummonActor runs.
            if (_summonDuration > 0)
            {
                _summonDuration -= deltaTime;
                if (_summonDuration <= 0)
                {
                    SetDeadSummonActor();
                }
            }
        }

        UpdateProjectileDamageDivide(deltaTime);
    }

    /// <summary>
    /// Consulted only by dead, for non-player actors on simulation clients, where the host's word
    /// replaces the local HP check.
    /// </summary>
    bool _deadHostConfirmed;
    public bool deadHostConfirmed 
    {
        set { _deadHostConfirmed = value; }
    }

    /// <summary>
    /// Checks in order: a missing controller, the host-confirmed flag on simulation clients, then
    /// HP or hit count depending on maxHitCount, and finally the subclass's PVP rule.
    /// </summary>
    public bool dead
    {
        get
        {
            if (IsActorDestoryed == false && actorController == null)
            {
                return true;
            }

            if (GameTestProperty.bSimulationMode == true && this.actorType != ActorType.PLAYER && SimulationManager.instance.bHost == false)
            {
                return _deadHostConfirmed;
            }

            // Example: InitHitCount(3) followed by three DecreaseHitCount calls leaves nowHitCount
            // at 0, so the actor is dead whatever _hp holds.
            if (maxHitCount == 0)
            {
                if (GetHp() < 1)
                {
                    return true;
                }
            }
            else
            {
                if (nowHitCount < 1)
                {
                    return true;
                }
            }

            if (CheckDeadPVP())
            {
                return true;
            }

            return false;
        }
    }

    protected virtual bool CheckDeadPVP()
    {
        return false;
    }

    //Death Animation
    public virtual void EnterDeadAnimation()
    {

        actorController.smoothRotation.Set(0f, 0f, 0f, 0f);


        // Clears the target unconditionally, so provoke cannot keep a dead actor locked onto
        // someone.
        SetTargetActor(null, null, true, true);


        if (controllerType == CharacterControllerType.PLAYER || controllerType == CharacterControllerType.SIMULATE)
        {
            if (controllerType == CharacterControllerType.PLAYER && MissionClearQuestHud.instance != null)
            {
                MissionClearQuestHud.instance.SetLockOff();
            }
            
            if (GameTestProperty.bSimulationMode)
            {
                // When no party member can revive in a NEST stage, the restart UI and recover
                // popup are suppressed. The mission abort then runs as a coroutine on GameManager.
                if (SimulationManager.instance.IsAllPartyMemberCantRevive() && SimulationManager.instance.nestType == NEST_TYPE.NEST)
                {
                    if (MissionClearQuestHud.instance != null)
                        MissionClearQuestHud.instance.ShowRestartUI(false);
                    QuestManager.instance.HideRecoverAllPopup();
                    GameManager.instance.StartCoroutine(QuestManager.instance.OnDeleyAbortMission());
                }
            }

        }

        if (actorAi != null)
        {
            actorAi.DeactiveAI(true);
        }
               

        ET_SummonDamageField.CheckDie(this);

        // Uses _statusEffect without a null check, so InitStatusEffect must have run before death.
        _statusEffect.FinalizeStatusEffect(false);

        ClearSummon();
    }

    /// <summary>
    /// Detaches this actor from its summoner's lists, then handles its own summons. Plain summons
    /// are only dropped from the list; their _summonerActor still points here. Owned summons are
    /// killed outright, ignoring revive wait.
    /// </summary>
    public void ClearSummon()
    {
        if (_summonerActor != null)
        {
            _summonerActor.RemoveSummonActor(this);
            if (summonActor && _owned)
            {
                _summonerActor.RemoveOwnedSummonActor(this);
                _owned = false;
            }
        }

       
        if (_summonActorList.Count > 0)
        {
        
            _summonActorList.Clear();
        }

        if (_ownedSummonActorList.Count > 0)
        {
            // Runs backwards because each dying owned summon runs its own ClearSummon. That call
            // removes it from this list during the loop.
            for (int i = _ownedSummonActorList.Count - 1; i >= 0; i--)
            {
                _ownedSummonActorList[i].SetDeadSummonActor(true);
            }
            
            _ownedSummonActorList.Clear();
        }
    }
    //Death Animation
    public virtual void EndDeadAnimation() { }

    #region Normal attack in direct contact hit the response action! Hit the response action!

    public virtual void PlayHit(int inDamage, HitEffectType inType, Actor inAttacker, int hitSP)
    {

    }

    public void ShowHitDamage(int inDamage)
    {
    }

    #endregion

    #region Ability

    protected ActorStatusEffect _statusEffect;
    public ActorStatusEffect statusEffect { get { return _statusEffect; } }

    /// <summary>
    /// GHOST actors always report 0. In hit-count mode the remaining hit count is returned in place
    /// of HP.
    /// </summary>
    public int GetHp()
    {
        if (actorType == ActorType.GHOST)
        {
            return 0;
        }

        if (maxHitCount == 0)
        {
            return _hp;
        }
        else
        {
            return _nowHitCount;
        }
    }
    /// <summary>
    /// Has no lower bound, so further hits drive the count negative. The actor still reads as dead
    /// because the check is below 1.
    /// </summary>
    public void DecreaseHitCount()
    {
        if (maxHitCount > 0)
        {
            --_nowHitCount;
        }
    }
    /// <summary>
    /// Ignored in HP mode, so a host value cannot switch a client actor into hit counting.
    /// InitHitCount does that.
    /// </summary>
    public void SetHitCountSimulation( int count )
    {
        if (maxHitCount > 0)
        {
            _nowHitCount = count;
        }
    }
    public virtual void SetHp(int inHP) { }// Actor only HP settings function.
    public virtual void AddHp(int inHP) { }
    public virtual int GetMaxHp() { return 0; }
    public virtual float GetHpRatio() { return 0.0f; }

    public virtual int GetMaxStamina() { return 0; }
    
    public virtual int GetStamina() { return 0; }

    public virtual float GetStaminaRatio() { return 0.0f; }

    public virtual float GetStaminaSpendRate() { return 0.0f; }

    public virtual void AddStamina( int inValue, bool bRegenDelay = false ) { }

    public virtual void ResetStaminaRegenDelay() { }

    public virtual int GetStunDamage() { return 0; }

    public virtual void SetStun(float inStunGauge) { }

    public virtual float GetStunValue() { return 0.0f; }

    public virtual int GetMaxStunValue() { return 0; }

    public virtual float GetStunRecoveryTime() { return 0.0f; }

    public virtual int GetLevel() { return 0; }

    #endregion

    #region AI
    //AI's goal
    public Actor DebugGetTarget()
    {
        return _targetActor;
    }

    public Transform GetTargetTransform()
    {
        return _targetTransform;
    }

    /// <summary>
    /// Returns true only when deadActor is the current target. It then clears the target without
    /// conditions and tells the AI. A player with no target also has its camera lock released.
    /// </summary>
    public virtual bool SetTargetActorDead(Actor deadActor) //A set when death of the goal of a designated actor you want to go AI
    {
        if (_targetActor == null)
        {
            if (controllerType == CharacterControllerType.PLAYER)
            {
                if (CameraController.camera3d.isLockOn)
                {
                    CameraController.camera3d.SetLockOff();
                }
            }
            return false;
        }
        else if (_targetActor != deadActor)
        {
            return false;
        }

        SetTargetActor(null, null, true, true);
        actorAi.TargetDied();
        return true;
    }
    

    /// <summary>
    /// Same team is checked first. Inside it, self takes precedence over summoner, and summoner
    /// over the player-controlled actor. Any other teammate is Ally, and any different team is
    /// Enemy, even a summoner on another team.
    /// </summary>
    public Ai.TargetType GetTargetType()
    {
        Ai.TargetType targetType = Ai.TargetType.None;
        if (_targetActor == null)
        {
            targetType = Ai.TargetType.None;
        }
        else
        {
            if (this.teamId == _targetActor.teamId)
            {
                if (_targetActor == this)
                {
                    targetType = Ai.TargetType.Me;
                }
                else if (_targetActor == this.summonerActor)
                {
                    targetType = Ai.TargetType.Summoner;
                }
                else if (_targetActor == GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor())
                {
                    targetType = Ai.TargetType.Player;
                }
                else
                {
                    targetType = Ai.TargetType.Ally;
                }
            }
            else
            {
                targetType = Ai.TargetType.Enemy;
            }
        }
        return targetType;
    }


    /// <summary>
    /// Acts only on a change. Hiding triggers a global attackable re-check, but showing again does
    /// not. The simulation host broadcasts both directions.
    /// </summary>
    public void SetHideMob( bool isHide )
    {
        if( IsHideMob != isHide )
        {
            IsHideMob = isHide;
            if( IsHideMob == true )
            {
                BattleUtility.CheckAttackableAll( false );
            }

            if (GameTestProperty.bSimulationMode == true)
            {
                if (SimulationManager.instance.bHost == true)
                {
                    SimulationManager.instance.SendInteractionEvent(this.GetGUID(), SimulationManager.NEST_INTERACTION_EVENT.HIDEMOB, isHide);
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the flag actually changed.
    /// </summary>
    public bool SetAllCollisionTrigger( bool isTrigger )
    {
        if( AllCollisionTrigger != isTrigger )
        {
            AllCollisionTrigger = isTrigger;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns whether the flag changed. Turning the flag on also triggers the same global
    /// attackable re-check as hiding.
    /// </summary>
    public bool SetIgnoreHit( bool isIgnore )
    {
        if( IgnoreHit != isIgnore )
        {
            IgnoreHit = isIgnore;
            if( IgnoreHit == true )
            {
                BattleUtility.CheckAttackableAll( false );
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Has a side effect: a dead target is dropped by writing _targetActor directly. This bypasses
    /// SetTargetActor, so _targetTransform keeps its old value and comrades are not updated.
    /// </summary>
    public bool HaveTarget()
    {
        if (_targetActor == null)
        { //No target!
            return false;
        }
        if (_targetActor.dead == true)
        {
            _targetActor = null;
            return false;
        }
        return true;
    }
    
    //Distance to the goal
    public float GetTargetDistanceXZ()
    {
        if (_targetActor == null)
        {
            return -1.0f;
        }

        float distance = GameUtility.DistanceXZ(_targetActor.transform.position, actorController.transform.position);
        return distance;
    }

    /// <summary>
    /// Subtracts this actor's unscaled _radius and the target's scaled radius. Example: distance 3,
    /// own _radius 0.5, target radius 1 at scale 1.5 gives 3 - 2 = 1. The result also goes negative
    /// when the two overlap.
    /// </summary>
    public float GetRadiusOffTargetDistanceXZ()
    {
        if (_targetActor == null)
        {
            return -1.0f;
        }

        float distance = GameUtility.DistanceXZ(_targetActor.transform.position, actorController.transform.position);
        distance -= _radius + _targetActor.radius;

        return distance;
    }

    //Direction to the goal
    public Vector3 GetTargetDirection()
    {
        if (_targetActor == null)
        {
            return Vector3.zero;
        }

        Vector3 targetDir = _targetActor.transform.position - actorController.transform.position;

        return Vector3.Normalize(targetDir);
    }
    #endregion

    #region status effect
    /// <summary>
    /// Splits on commas and skips empty entries, so "a,,b" applies a and b. Entries are not
    /// trimmed. It returns true for any non-empty input, even if nothing was applied.
    /// </summary>
    public bool ApplyStatusEffect(string statusEffectList, Actor applierActor, bool bSimulated = false)
    {
        if (string.IsNullOrEmpty(statusEffectList))
        {
            return false;
        }

        string[] ids = statusEffectList.Split(',');
        for (int i = 0; i < ids.Length; i++)
        {
            if (string.IsNullOrEmpty(ids[i]))
            {
                continue;
            }


            statusEffect.ApplyStatusEffect(ids[i], applierActor, bSimulated);
        }
        return true;
    }

    /// <summary>
    /// Applies the attribute-skill effects of the controller's base skill to the controller's
    /// actor, not to this one. That actor is its own applier. controller.actor must be a
    /// PlayerActor, or the cast throws. Entries with id 0 or no table row are skipped.
    /// </summary>
    public void ApplyStatusEffect(ActorController controller, bool perKill)
    {
        BaseSkillData baseSkillData = SkillManager.GetBaseSkillData(controller, null);
        if (baseSkillData != null)
        {
            for (int i = 0; i < baseSkillData.attributeSkillData.Count; ++i)
            {
                if (baseSkillData.attributeSkillData[i].attributeSkillId == 0)
                {
                    continue;
                }
                PlayerActor actor = (PlayerActor)controller.actor;

                AttributeSkillTableData tableData = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(actor.GetCharacterClass(), baseSkillData.attributeSkillData[i].attributeSkillId);
                if (tableData == null)
                {
                    continue;
                }

                if (perKill)
                {
                    actor.ApplyStatusEffect(tableData.perKillStatusEffect, actor, false);
                }
                else
                {
                    actor.ApplyStatusEffect(tableData.statusEffect, actor, false);
                }
            }

        }
    }

    /// <summary>
    /// Reports the effect to the simulation only when it was applied locally. Effects that arrive
    /// with bSimulated true are not sent again.
    /// </summary>
    public virtual void OnApplyStatusEffect(StatusEffectDataInfo statusEffectInfo, Actor applierActor, bool bSimulated = false)
    {
        if (!bSimulated && GameTestProperty.bSimulationMode == true)
        {
            SimulationManager.instance.SendStatusEffect(applierActor.GetGUID(), this.GetGUID(), statusEffectInfo.statusEffectID, true);
        }
    }
    public virtual void OnRemoveStatusEffect()
    {
    }

    public void RemoveStatusEffectByEffectType<T>() where T : EffectTypeBase
    {
        statusEffect.RemoveStatusEffectByEffectType<T>();
    }

    /// <summary>
    /// Adds the two rates and subtracts one baseline. Example: effect rate 1.2 with AI rate 1.0
    /// gives 1.2, and 1.1 with 1.1 gives 1.2.
    /// </summary>
    public virtual float GetAnimationSpeedRate()
    {
        return ET_ModifyAnimationSpeed.GetModifyAnimationSpeed(this) + actorAi.GetAiSpeedRate() - 1.0f;
    }

    public virtual void SetPlayingSpecialAction(bool value)
    {
    }

    public virtual bool IsPlayingSpecialAction()
    {
        return false;
    }

    public virtual ActionKind GetCurrentSpecialAction()
    {
        return ActionKind.LAST;
    }

    public virtual ElementalType GetElementalType()
    {
        return ElementalType.NONE;
    }

    public virtual float GetElementalValue()
    {
        return 0.0f;
    }

    public virtual bool IsEquipedElementalWeapon(ElementalType elementalType)
    {
        return false;
    }

    public virtual int GetIntStat(IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null) { return 0; }
    public virtual float GetFloatStat(FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null) { return 0.0f; }

    /// <summary>
    /// Allocates a BaseStat if none is passed. It copies every buffed int stat, but float stats
    /// only from Add_MAX_HP upward, so float slots below it keep whatever targetStat already held.
    /// </summary>
    public void CloneBaseStat(ref BaseStat targetStat)
    {
        if (targetStat == null)
        {
            targetStat = new BaseStat();
        }

        for (int i = 0; i < (int)IntStatType.LAST; i++)
        {
            targetStat._intStatType[i] = GetIntStat((IntStatType)i, false);
        }
        for (int i = (int)FloatStatType.Add_MAX_HP; i < (int)FloatStatType.LAST; i++)
        {
            targetStat._floatStatType[i] = GetFloatStat((FloatStatType)i);
        }        
    }
    public virtual bool IsCounterSpeciesByClassType( MonsterSpecies species ) { return false; }
    #endregion

    #region Simulation Mode Func
    /// <summary>
    /// Sets max and current to the same value. Passing 0 returns the actor to HP mode.
    /// </summary>
    public void InitHitCount(int hitCount)
    {
        _maxHitCount = hitCount;
        _nowHitCount = hitCount;
    }
    
    protected Quaternion _targetRotation;
    public Quaternion targetRotation { get { return _targetRotation; } set { _targetRotation = value; } }
    protected Vector3 _targetPosition;

    public Vector3 targetPosition
    {
        get { return _targetPosition; }
        set { _targetPosition = value; }
    }

    protected float _aiMoveSpeed;
    public float aiMoveSpeed { get { return _aiMoveSpeed; } }

    /// <summary>
    /// Only yaw and X/Z come from the network; the target Y is always 0. The speed rate becomes
    /// aiMoveSpeed. Setting eulerAngles on the field changes _targetRotation in place.
    /// </summary>
    public void OnReceiveCoord(float inYAngle, float inPosX, float inPosZ, float speedrate = 1.0f)
    {
        var rot = new Vector3(0, inYAngle, 0);
        _targetRotation.eulerAngles = rot;
        _targetPosition = new Vector3(inPosX, 0, inPosZ);
        _aiMoveSpeed = speedrate;
    }
    #endregion

    #region New Trust Condition
    /// <summary>
    /// Caches results by condition name, without any '!' prefix. A result, including a Random roll,
    /// stays fixed until ClearTrustConditionResult runs.
    /// </summary>
    Dictionary<string, bool> _cachedTrustConditionResult;

    /// <summary>
    /// Each entry's condition is checked against the given attacker and defender. The entry's whole
    /// effect string is then passed unsplit to ActorStatusEffect. A null list returns false; any
    /// list returns true.
    /// </summary>
    public bool ApplyStatusEffect(List<CachedTrustStatusEffect> trustStatusEffectList, Actor applierActor, Actor attackerActor, Actor defenderActor)
    {
        if (trustStatusEffectList == null)
        {
            return false;
        }

        for(int i = 0; i < trustStatusEffectList.Count; ++i)
        {
            var checkData = trustStatusEffectList[i];
            if (checkData.contidionData != null)
            {
                if (CheckCondition(trustStatusEffectList[i].contidionData, attackerActor, defenderActor) == false)
                {
                    continue;
                }
            }

            var statusEffectData = trustStatusEffectList[i];
            if (string.IsNullOrEmpty(statusEffectData.statusEffectList))
            {
                continue;
            }

            statusEffect.ApplyStatusEffect(trustStatusEffectList[i].statusEffectList, applierActor);
        }

        return true;
    }

    /// <summary>
    /// Sums the values of entries whose condition holds, with this actor as attacker. Example: 0.1
    /// unconditional plus 0.2 gated on defender HP below 0.5 gives 0.1 against a healthy defender.
    /// </summary>
    public float GetTrustValue(List<CachedTrustValue> trustValue, Actor defenderActor)
    {
        if (trustValue == null)
        {
            return 0.0f;
        }

         float trustValueResult = 0.0f;
        for (int i = 0; i < trustValue.Count; ++i)
        {
            var checkData = trustValue[i];
            if (checkData.contidionData != null)
            {
                if (CheckCondition(trustValue[i].contidionData, this, defenderActor) == false)
                {
                    continue;
                }
            }

            trustValueResult += trustValue[i].value;
        }

        return trustValueResult;
    }

    /// <summary>
    /// An empty name passes. A leading '!' inverts the result. With a null list, a negated name
    /// returns true at once, while a plain name caches false. Otherwise the first entry with a
    /// matching name decides: it is true if it has no condition data, or else its condition result.
    /// Example: "!Low" with a passing Low entry caches Low as true and returns false.
    /// </summary>
    public bool CheckTrustCondition(List<CachedTrustCondition> trustConditionList, string checkTrustCondition)
    {
        if (string.IsNullOrEmpty(checkTrustCondition))
        {
            return true;
        }


        bool bReverseCondition = false;
        if (checkTrustCondition[0] == '!')
        {
            bReverseCondition = true;
            checkTrustCondition = checkTrustCondition.Substring(1);
        }


        if (trustConditionList == null)
        {
            if (bReverseCondition)
            {
                return true;
            }
        }

        if (_cachedTrustConditionResult == null)
        {
            _cachedTrustConditionResult = new Dictionary<string, bool>();
        }

        if (_cachedTrustConditionResult.ContainsKey(checkTrustCondition) == false)
        {
            bool conditionResult = false;
            if (trustConditionList != null)
            {
                for (int i = 0; i < trustConditionList.Count; ++i)
                {
                    var checkData = trustConditionList[i];
                    if (checkData.trustCondition == checkTrustCondition)
                    {
                        conditionResult = true;
                        var contidionData = trustConditionList[i];
                        if (contidionData.contidionData != null)
                        {
                            // Evaluated with this actor as attacker and no defender, so any
                            // defender-based condition type yields false here.
                            conditionResult = CheckCondition(trustConditionList[i].contidionData, this, null);
                        }                       

                        break;
                    }
                }
            }

            _cachedTrustConditionResult.Add(checkTrustCondition, conditionResult);
        }

        if (bReverseCondition)
        {
            return _cachedTrustConditionResult[checkTrustCondition] == false;
        }

        return _cachedTrustConditionResult[checkTrustCondition];
    }

    public void ClearTrustConditionResult()
    {
        if (_cachedTrustConditionResult != null)
        {
            _cachedTrustConditionResult.Clear();
        }
    }

    /// <summary>
    /// Works in two stages. The first switch either returns directly or fills checkValue. The
    /// second compares checkValue with parameter. Types not listed, or cases that fall through
    /// without a value, compare 0. An unlisted comparison type returns false.
    /// </summary>
    public static bool CheckCondition(ConditionData conditionData, Actor attackerActor, Actor defenderActor)
    {
        float checkValue = 0.0f;

        switch (conditionData.conditionType)
        {
            case eConditionType.Random:
                {
                    // Exact 1 and 0 are handled first because UnityEngine.Random.value can return
                    // 1.0 as well as 0.0. Example: parameter 0.3 passes about three times in ten.
                    if (conditionData.parameter == 1.0f)
                    {
                        return true;
                    }

                    if (conditionData.parameter == 0.0f)
                    {
                        return false;
                    }

                    if (UnityEngine.Random.value < conditionData.parameter)
                    {
                        return true;
                    }

                    return false;
                }
            case eConditionType.AttackerHP:
                {
                    if (attackerActor == null)
                    {
                        return false;
                    }

                    checkValue = attackerActor.GetHpRatio();
                    break;
                }
            case eConditionType.AttackerStamina:
                {
                    if (attackerActor == null)
                    {
                        return false;
                    }

                    checkValue = attackerActor.GetStaminaRatio();
                    break;
                }
            // Only a PlayerActor has an SP ratio. Other attackers leave checkValue at 0 for the
            // comparison.
            case eConditionType.AttackerSP:
                {
                    if (attackerActor == null)
                    {
                        return false;
                    }

                    if (attackerActor.actorType == ActorType.PLAYER)
                    {
                        PlayerActor pa = (PlayerActor)attackerActor;
                        checkValue = pa.GetSpRatio();
                    }

                    break;
                }
            case eConditionType.AttackerStatusEffectId:
                {
                    if (string.IsNullOrEmpty(conditionData.parameterString))
                    {
                        return false;
                    }

                    if (attackerActor == null)
                    {
                        return false;
                    }

                    // A found effect returns true at once. When not found, execution falls through
                    // and compares 0. With lessThan and parameter 1, a missing effect still
                    // passes.
                    if (attackerActor.statusEffect.FindStatusEffect(conditionData.parameterString) == true)
                    {
                        return true;
                    }
                    break;
                }
            case eConditionType.DefenderHP:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    checkValue = defenderActor.GetHpRatio();
                    break;
                }

            case eConditionType.DefenderStunned:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    // Returns the stunned flag directly and ignores comparisonType and parameter.
                    return defenderActor.actorController.isStunned;
                }

            case eConditionType.DefenderMonsterGrade:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    MonsterGrade monsterGrade = defenderActor.GetMonsterGrade();
                    // Rejects NONE and any grade ranked above BOSS, then compares the grade's enum
                    // number.
                    if (monsterGrade == MonsterGrade.NONE ||
                       monsterGrade > MonsterGrade.BOSS)
                    {
                        return false;
                    }

                    checkValue = (int)defenderActor.GetMonsterGrade();
                    break;
                }
            case eConditionType.DefenderPartsBroken:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    if (defenderActor.actorType != ActorType.MONSTER)
                    {
                        return false;
                    }

                    // Only BossMonsterActor can report broken parts. When none are broken, the
                    // count of 0 goes to the comparison.
                    var bossActor = defenderActor as BossMonsterActor;
                    if (bossActor == null)
                    {
                        return false;
                    }

                    if (bossActor.GetPartsBreakCount() > 0)
                    {
                        return true;
                    }

                    break;
                }
            case eConditionType.DefenderStatusEffectId:
                {
                    if (string.IsNullOrEmpty(conditionData.parameterString))
                    {
                        return false;
                    }

                    if (defenderActor == null)
                    {
                        return false;
                    }

                    if (defenderActor.statusEffect.FindStatusEffect(conditionData.parameterString) == true)
                    {
                        return true;
                    }

                    break;
                }
            case eConditionType.DefenderStatusEffectGroupId:
                {
                    if (string.IsNullOrEmpty(conditionData.parameterString))
                    {
                        return false;
                    }

                    if (defenderActor == null)
                    {
                        return false;
                    }

                    if (defenderActor.statusEffect.FindStatusEffectGroup(conditionData.parameterString) == true)
                    {
                        return true;
                    }

                    break;
                }
            case eConditionType.DefenderElemental:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    if (defenderActor.actorType != ActorType.MONSTER)
                    {
                        return false;
                    }

                    // Limited to monsters. The elemental enum number is compared with parameter.
                    checkValue = (int)defenderActor.GetElementalType();
                    break;
                }
            case eConditionType.DefenderMonsterBattleType:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    // Unlike species and elemental, battle type is checked for any actor type.
                    MonsterBattleType monsterType = defenderActor.GetMonsterBattleType();
                    checkValue = (int)monsterType;

                    break;
                }
            case eConditionType.DefenderMonsterSpecies:
                {
                    if (defenderActor == null)
                    {
                        return false;
                    }

                    if (defenderActor.actorType != ActorType.MONSTER)
                    {
                        return false;
                    }

                    MonsterSpecies monsterType = defenderActor.GetMonsterSpecies();
                    checkValue = (int)monsterType;

                    break;
                }
        }

        switch (conditionData.comparisonType)
        {
            case eComparisonType.lessThan:
                {
                    if (checkValue < conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
            case eComparisonType.greaterThan:
                {
                    if (checkValue > conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
            case eComparisonType.lessThanOrEqual:
                {
                    if (checkValue <= conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
            case eComparisonType.greaterThanOrEqual:
                {
                    if (checkValue >= conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
            case eComparisonType.equal:
                {
                    // Exact float equality. It is reliable here because compared values are enum
                    // integers or stored ratios.
                    if (checkValue == conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
            
            case eComparisonType.notEqual:
                {
                    if (checkValue != conditionData.parameter)
                    {
                        return true;
                    }
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Defaults are null. The trust methods treat null as nothing to apply: the list overload
    /// returns false, GetTrustValue returns 0, and CheckTrustCondition follows its null-list rules.
    /// </summary>
    public virtual List<CachedTrustStatusEffect> GetPerHitStatusEffectList_Buff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPerHitStatusEffectList_Debuff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPerKillStatusEffectList() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPerDamageStatusEffectList_Buff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPerDamageStatusEffectList_Debuff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetStunBreakStatusEffectList_Buff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetStunBreakStatusEffectList_Debuff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPartsBreakStatusEffectList_Buff() { return null; }
    public virtual List<CachedTrustStatusEffect> GetPartsBreakStatusEffectList_Debuff() { return null; }
    public virtual List<string> GetPermanenStatusEffectList() { return null; }
    public virtual List<CachedTrustValue> GetTrustCriticalRateList() { return null; }
    public virtual List<CachedTrustValue> GetTrustAddDamageRateList() { return null; }
    public virtual List<CachedTrustCondition> GetTrustConditionList() { return null; }    
    #endregion

    #region temporary function : Interface between Skill Table and botStat
    /// <summary>
    /// The base actor has no skill options, so every lookup returns 0 and the temporary setters do
    /// nothing.
    /// </summary>
    public virtual float GetSkillOptionData(int baseSkillId, SkillOptionType skillOptionType, bool removeTemporarySkillOption = false)
    {
        return 0.0f;
    }
    public virtual void SetTemporarySkillOptionData(int baseSkillId, float damageRatio)
    {

    }
    public virtual void RemoveTemporarySkillOptionData(int baseSkillId)
    {

    }
    #endregion


    #region Summon

    /// <summary>
    ///There is a summon owner.
    /// </summary>
    protected Actor _summonerActor = null;
    public Actor summonerActor { get { return _summonerActor; } }

    protected Vector3 _summonOffset = Vector3.zero;
    protected bool _clampPosition = false;
    protected bool _clampRotate = false;
    protected int _summonRotateY = 0;
    protected float _summonDurationOrigin = 0.0f;
    protected float _summonDuration = 0.0f;
    protected bool _useReviveWait = false;

    public bool useReviveWait
    {
        get
        {
            return _useReviveWait;
        }
    }

    /// <summary>
    /// A null summoner is ignored. Integer flags count as true when non-zero, and they only ever
    /// switch on, so reusing an actor keeps earlier true flags. A duration of 0 or less leaves
    /// _summonDuration unchanged. Owned registration happens before the plain summon list entry.
    /// </summary>
    public void SetSummonActor(Actor summonerActor, Vector3 offset, int rotateY, int clampPosition, int clampRotate, float duration, int ownBySummoner, int useReviveWait)
    {
        if (summonerActor == null)
        {
            return;
        }

        _summonerActor = summonerActor;

        if (clampPosition != 0)
        {
            _clampPosition = true;
            _summonOffset = offset;
        }

        if (clampRotate != 0)
        {
            _clampRotate = true;
            _summonRotateY = rotateY;
        }

        _summonDurationOrigin = duration;
        if (_summonDurationOrigin > 0)
        {
            _summonDuration = _summonDurationOrigin;
        }

        if( ownBySummoner != 0 )
        {
            summonerActor.AddOwnedSummonActor( this );
            _owned = true;
        }       

        if (useReviveWait != 0)
        {
            _useReviveWait = true;
        }

        summonerActor.AddSummonActor(this);

        _summonActor = true;
    }

    /// <summary>
    /// Links the summon with no following, no lifetime, no ownership and no revive wait.
    /// </summary>
    public void SetSummonActor(Actor summonerActor)
    {
        if (summonerActor == null)
        {
            return;
        }

        _summonerActor = summonerActor;

        summonerActor.AddSummonActor(this);

        _summonActor = true;
    }
    
    /// <summary>
    /// List of summons the Actor owned.
    /// </summary>
    protected List<Actor> _ownedSummonActorList = new List<Actor>();


    /// <summary>
    /// Has no duplicate check. Adding twice needs two removals, since RemoveOwnedSummonActor
    /// removes one occurrence.
    /// </summary>
    public void AddOwnedSummonActor(Actor actor)
    {
        _ownedSummonActorList.Add(actor);
    }

    public void RemoveOwnedSummonActor(Actor actor)
    {
        if( _ownedSummonActorList.Contains( actor ) )
        {
            _ownedSummonActorList.Remove( actor );
        }        
    }


    /// <summary>
    /// Get the total count of currently Owned Actors summoned
    /// </summary>
    /// <returns></returns>
    public int GetOwnedSummonActorCount()
    {
        return _ownedSummonActorList.Count;
    }


    /// <summary>
    /// List of summons the Actor summoned
    /// </summary>
    protected List<Actor> _summonActorList = new List<Actor>();
    /// <summary>
    /// Exposes the live list. Changes made by callers bypass AddSummonActor and RemoveSummonActor.
    /// </summary>
    public List<Actor> summonActorList { get { return _summonActorList; } }

    /// <summary>
    /// Has no duplicate check, the same as the owned list.
    /// </summary>
    public void AddSummonActor(Actor actor)
    {
        _summonActorList.Add(actor);
    }

    public void RemoveSummonActor(Actor actor)
    {
        if (_summonActorList.Contains(actor))
        {
            _summonActorList.Remove(actor);
        }
    }

    public int GetSummonActorCount()
    {
        return _summonActorList.Count;
    }

    /// <summary>
    /// Matches by exact monster id and skips summons that read as dead.
    /// </summary>
    public bool HasAliveSummonsByMonsterId( string monsterId )
    {
		for (int i = 0; i < _summonActorList.Count; ++i)
		{
            if (monsterId == _summonActorList[i].GetMonsterId() &&
                   !_summonActorList[i].dead)
            {
                return true;
            }
		}

        return false;
    }

    /// <summary>
    /// AREA actors are torn down fully: death sequence, removal from the team, data freed and
    /// object hidden, and the host reports the death. Other actors act only if still alive. They
    /// die outright when ignoreReviveWait is set or revive wait is off; otherwise they enter revive
    /// wait and return before the lifetime is zeroed.
    /// </summary>
    public void SetDeadSummonActor( bool ignoreReviveWait = false )
    {
        if (actorType == ActorType.AREA)
        {
            EnterDeadAnimation();

            actorAi.DeactiveAI(true);

            GameManager.instance.currentGameModeController.teamManager.RemoveActor(actorController.actor);
            actorController.FreeData();
            actorController.actor.FreeData();

            actorController.actor.actorController.gameObject.SetActive(false);

            //Simulation
            if (GameTestProperty.bSimulationMode == true)
            {
                if (SimulationManager.instance.bHost)
                {
                    SimulationManager.instance.SendDeadInfo( false, relayGUID, CharacterKeyType.DefaultValue, 0, false );
                }
            } 
        }
        else
        {
            if (dead == false)
            {
                if (ignoreReviveWait || !useReviveWait)
                {
                    SetDead();
                }
                else
                {
                    SetReviveWaitSummonActor();
                    return; 
                }
            }
        }

        _summonDuration = 0;
    }

    /// <summary>
    /// Keeps the summon alive through SetHp(1). If it is already in REVIVE_WAIT, only the HP is
    /// reset; the AI, animation and timer are left as they are.
    /// </summary>
    public void SetReviveWaitSummonActor()
    {
        GLog.Debug.Log(this.actorController.name + " " + GetHp());

        SetHp(1);

        if (actorController.actionKind != ActionKind.REVIVE_WAIT)
        {
            actorAi.DeactiveAI(true);

            actorController.SetAnimation(ActionKind.REVIVE_WAIT, 0, 0.2f);

            _summonDuration = 0;
        }
    }

    /// <summary>
    /// HP goes to 0 before the death sequence. The DIE animation starts only after the AI is shut
    /// down, so the AI cannot override it.
    /// </summary>
    void SetDead()
    {
        SetHp(0);
        EnterDeadAnimation();
        actorAi.DeactiveAI(true);

        actorController.SetAnimation(ActionKind.DIE, 0, 0.2f);
    }

    /// <summary>
    /// Plays the action on every living summon with this monster id.
    /// </summary>
    public void SetSummonAnimation( string monsterId, ActionKind actionKind )
    {
        for (int i = 0; i < _summonActorList.Count; ++i)
        {
            if (_summonActorList[i].GetMonsterId() == monsterId &&
                   !_summonActorList[i].dead)
            {
                _summonActorList[i].actorController.SetAnimation(actionKind, 0, 0.2f);
            }
        }
    }

    protected bool _shareTeamTarget = true;

    public bool shareTeamTarget
    {
        get { return _shareTeamTarget; }
        set { _shareTeamTarget = value; }
    }

    /// <summary>
    /// True only while this actor is registered in its summoner's owned list. ClearSummon resets
    /// it.
    /// </summary>
    protected bool _owned = false;
    #endregion

    #region cache
    protected bool _dontDestroyOnLoad;
    public bool dontDestroyOnLoad
    {
        set { _dontDestroyOnLoad = value; }
        get { return _dontDestroyOnLoad; }
    }

    /// <summary>
    /// Both go through actorController, so radius and the distance and direction helpers need a
    /// created controller.
    /// </summary>
    public Transform transform { get { return actorController.cachedTransform; } }
    public GameObject gameObject { get { return actorController.gameObject; } }
    #endregion

    #region virtual function
    public virtual int GetMaxSp() { return 0; }
    public virtual void AddSP(int sp) { }

    /// <summary>
    /// Base speed scaled by one plus the rate bonus. Example: speed 5 with rate 0.2 gives 6.
    /// </summary>
    public virtual float GetMoveSpeed()
    {
        return GetFloatStat(FloatStatType.Move_Speed, this) * (1.0f + GetFloatStat(FloatStatType.Move_SpeedRate, this));
    }
    #endregion

    /// <summary>
    /// State 0 is idle, 1 means started but no hit scored yet, and 2 means divided damage is
    /// active. The timer holds the seconds left.
    /// </summary>
    int _projectileDamageDivideState = 0;
    float _projectileDamageDivideRemainTime = 0.0f;

    /// <summary>
    /// Each call resets the timer to the projectile's bullet lifetime. The state only moves from 0
    /// to 1, so restarting while running keeps state 2.
    /// </summary>
    public void StartProjectileDamageDivide(Projectile damageDivideProjectile)
    {
        _projectileDamageDivideRemainTime = damageDivideProjectile.actorProjectileInfo.bulletLifeTime;

        if (_projectileDamageDivideState == 0)
        {
            _projectileDamageDivideState = 1;
        }
    }

    /// <summary>
    /// When the timer runs out, the state returns to idle, so the next start begins again at state
    /// 1.
    /// </summary>
    void UpdateProjectileDamageDivide(float deltaTime)
    {
        if (_projectileDamageDivideRemainTime > 0.0f)
        {
            _projectileDamageDivideRemainTime -= deltaTime;
            if (_projectileDamageDivideRemainTime <= 0.0f)
            {
                _projectileDamageDivideRemainTime = 0.0f;
                _projectileDamageDivideState = 0;
            }
        }
    }

    /// <summary>
    /// Delayed projectiles keyed by id. A duplicate id is ignored and the first projectile is kept.
    /// </summary>
    Dictionary<int, Projectile> _delayedProjectileMap = new Dictionary<int, Projectile>();

    public void AddDelayedProjectile(int id, Projectile delayedProjectile)
    {
        if (_delayedProjectileMap.ContainsKey(id))
        {
            return;
        }

        _delayedProjectileMap.Add(id, delayedProjectile);
    }

    public bool IsExistDelayedProjectile(int id)
    {
        if (_delayedProjectileMap.ContainsKey(id))
        {
            return true;
        }

        return false;
    }

    public void RemoveDelayedProjectile(int id)
    {
        _delayedProjectileMap.Remove(id);
    }

    /// <summary>
    /// Gives each stored projectile a tiny positive delay. It does not remove the entries;
    /// RemoveDelayedProjectile does that.
    /// </summary>
    public void ShootAllDelayedProjectile()
    {
        var iter = _delayedProjectileMap.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.delayTime = 0.00001f;
        }
    }

    /// <summary>
    /// Returns 0 for a null projectile, an expired timer or a zero damageDivide. The first call
    /// after a start only arms state 2 and returns 0; later calls return damageDivideRatio.
    /// Example: lifetime 2 seconds, hits at 0.1 and 0.5 seconds give 0 and then the ratio, and a
    /// hit after 2 seconds gives 0.
    /// </summary>
    public float GetProjectileDamageDivideRatio(Projectile damageDivideProjectile)
    {
        if (damageDivideProjectile == null) return 0.0f;
        if (_projectileDamageDivideRemainTime <= 0.0f) return 0.0f;
        if (damageDivideProjectile.actorProjectileInfo.damageDivide == 0) return 0.0f;

        switch (_projectileDamageDivideState)
        {
            case 0: //UnInit
                    {
                        //Error Check. We Should be called StartProjectileDamageDivide before.
                        return 0.0f;
                    }

            case 1: // ready to run
                    {
                        _projectileDamageDivideState = 2;
                        return 0.0f;
                    }
            case 2: //Running
                    {
                        return damageDivideProjectile.actorProjectileInfo.damageDivideRatio;
                    }
        }

        return 0.0f;
    }
}
