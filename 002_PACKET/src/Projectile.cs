/*
 * Drives one fired projectile in a Unity scene. InitProjectile resolves the shooter, copies its
 * stats and team, picks a target according to the ActorProjectile data and places the object.
 * LateUpdate then either holds the shot during a launch delay or moves it each frame along a
 * ballistic path or a homing curve. Hits arrive through trigger callbacks and through a per-frame
 * raycast over the distance just travelled, and all of them end in OnTriggerEnter. That method
 * filters by layer and team, applies damage through BattleUtility, counts hits, and may spawn an
 * explosion hit box or a chained follow-up projectile that carries the shared history of earlier
 * targets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 
/// 최종 추가된 투사체 관련 (20140630)
///  - 투사체 딜레이1 (bulletDelayTime)
///   > 투사체의 투사이동을 지정한 시간 이후에 발동하도록 하는 것 > ex) 대륙자침 
///  - 투사체 딜레이2 (bulletDelayId)
///   > 특정 투사체의 물리처리 (투사이동)를 딜레이 걸리도록함, 스킬 시전이 끝나도 기다리게 된다. ex) 진공-이륙식 
/// 
/// </summary>
public class Projectile : MonoBehaviour 
{

    /// <summary>
    /// Configuration for this shot, read by the update and hit code, so InitProjectile must run
    /// before LateUpdate, FixedUpdate or any trigger callback uses it.
    /// </summary>
    protected ActorProjectile _actorProjectile;
    /// <summary>
    /// The shooter's controller; taken from the parent hierarchy, or copied from a parent
    /// projectile when none is found there.
    /// </summary>
    protected ActorController _actorController;
    /// <summary>
    /// Chosen target, set by InitProjectile; it drives stalking placement in InitTransform and
    /// homing, and a hit on it stops homing.
    /// </summary>
    protected ActorController _targetActorController;
    protected Transform _targetLockOnBone;                  // lockOn 본을 찾아서 넣어두자.
    protected BaseStat	m_Stat;
    protected ActorAction m_ActorAction;
    protected int			_teamId;                                // 프로젝타일 발동 주체자의 팀ID를 가지고 이것이 뭐가 소속된 것인지를 알아둔다.
    
    /// <summary>
    /// Remaining launch delay in seconds; while above zero LateUpdate keeps re-placing the
    /// projectile on its shooter and the collider stays disabled.
    /// </summary>
    protected float _DelayTime;
    /// <summary>
    /// Seconds flown since the delay ended; compared with bulletLifeTime, and used to scale damage
    /// and to bound the Y rotation window.
    /// </summary>
    protected float _LifeTimes;
    /// <summary>
    /// Velocity in world units per second; UpdateTrajectory moves by it and changes it, while
    /// UpdateHoming uses only its length.
    /// </summary>
    protected Vector3 _Speed;
    /// <summary>
    /// Current turn rate in degrees per second around world Y, starting at rotateSpeed and changed
    /// by rotateAccelation.
    /// </summary>
    protected float _YRotateSpeed;
    /// <summary>
    /// Hits left before the shot ends; -1 means unlimited, and a 0 from the data is raised to 1.
    /// </summary>
    protected int _HitCount;
	/// <summary>
	/// Seconds until OnTriggerStay may hit again; hitInterval is in sixtieths of a second, so 30
	/// gives 0.5.
	/// </summary>
	protected float _HitIntervalDelay;
    /// <summary>
    /// Hits landed so far, which feeds the pierce damage bonus.
    /// </summary>
    protected int _CurrentHitCount;
    
    /// <summary>
    /// Cached collider; fetched only when a launch delay exists, or lazily by the gizmo code.
    /// </summary>
    protected Collider _collider;
    /// <summary>
    /// Optional rope drawn from the spawn point to the current position for chaining shots.
    /// </summary>
    protected LineRenderer _lineRenderer;
    
    // 투사체 연쇄관련 변수들
    public class ChainTarget
    {
        /// <summary>
        /// One entry of the chain history: either a whole actor or one bone of a boss part, told
        /// apart by isParts.
        /// </summary>
        public Actor chainActor;
        public PartsInfo chainParts;
        public int boneIndex;
        public bool isParts;

        public ChainTarget()
        {
        }

        /// <summary>
        /// Position source for homing: the part's bone when isParts is set, otherwise the actor's
        /// root transform.
        /// </summary>
        public Transform transform
        {
            get
            {
                if (isParts)
                {
                    return chainParts.boneTransformList[boneIndex];
                }
                return chainActor.transform;
            }
        }

        /// <summary>
        /// Matches only whole-actor entries, so an actor never equals a part entry of the same
        /// boss.
        /// </summary>
        public bool CheckActor (Actor actor)
        {
            if (!isParts && chainActor == actor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches part entries by bone transform, so two bones of the same part count as different
        /// targets here.
        /// </summary>
        public bool CheckParts (Transform boneTransform)
        {
            if (isParts && chainParts.boneTransformList[boneIndex] == boneTransform)
            {
                return true;
            }
            return false;
        }
    }
    
    /// <summary>
    /// Counts the projectile itself: a value of 3 allows this shot plus two chained follow-ups.
    /// </summary>
    protected int _chainCount;  // 연쇄시킬 최대 개수
    /// <summary>
    /// Targets hit by this chain, oldest first; the last entry is the most recent hit and is
    /// skipped both for damage and as the next target.
    /// </summary>
    protected List<ChainTarget> _chainTargetList = new List<ChainTarget>();   //연쇄대상 액터캐시
    public bool appliedPerHitBuffStatusEffect = false;
    
    /// <summary>
    /// Straight-line distance to the homing target at launch; steering stops once
    /// _homingAccumDistance passes 1.3 times this.
    /// </summary>
    protected float _homingStartDistance;
    protected float _homingAccumDistance;
    /// <summary>
    /// Set when the homing target itself is hit, which switches movement back to UpdateTrajectory.
    /// </summary>
    protected bool _cancelHomingByTargetPenetrate;
    /// <summary>
    /// Target handed in by PreInitProjectile; only the UseRange selection reads it.
    /// </summary>
    protected Actor _forceTargetActor;

    /// <summary>
    /// Becomes true once negative acceleration has driven the velocity through zero; after that the
    /// shot speeds up in the reversed direction.
    /// </summary>
    private bool	_SpeedReverse = false;
    private Vector3 _startHomingForward;
    /// <summary>
    /// What homing steers toward; when it is null the shot keeps aiming at the fixed point stored
    /// in _homingTargetLastPosition.
    /// </summary>
    private Transform _homingTargetTransform;
    /// <summary>
    /// Height added to the homing transform's position, so the shot aims above the target's root
    /// position.
    /// </summary>
    private float _homingTargetPositionOffsetY;
    /// <summary>
    /// Aim point for homing; refreshed from the target each frame and kept after the target is
    /// lost.
    /// </summary>
    private Vector3 _homingTargetLastPosition;
    /// <summary>
    /// Slerp rate per second for homing, starting at homingStartValue and growing every frame.
    /// </summary>
    private float _accumalateAngle;

    public BaseStat Stat { get { return m_Stat; } }
    public ActorAction actorActionOnShot { get { return m_ActorAction; } }
    public int teamId { get { return _teamId; } }
    public Vector3 speed { get { return _Speed; } }
    public ActorProjectile actorProjectileInfo
    {
        get
        {
            return _actorProjectile;
        }
    }

    public ActorController actorController { get { return _actorController; } }
    /// <summary>
    /// InitProjectile overwrites this when the shooter has an ActorController, so set it after that
    /// call.
    /// </summary>
    public float delayTime { set { _DelayTime = value; } }

    /// <summary>
    /// Must be called before InitProjectile; the UseRange branch uses it so that each clone aims at
    /// its own actor.
    /// </summary>
    public void PreInitProjectile(Actor forceTargetActor)
    {
        _forceTargetActor = forceTargetActor;
    }
    
    /// <summary>
    /// Ensures the random fire offset is rolled only on the first InitTransform call; later calls
    /// reuse _offsetResult.
    /// </summary>
    private bool _firstInit = true;
    private Vector3 _offsetResult = Vector3.zero;
    /// <summary>
    /// Sets up a fresh shot: finds the shooter, places the object, and copies lifetime, rotation
    /// and hit settings. It then resolves a target, homing data, a launch delay, a Rigidbody and
    /// the chain rope. InitTransform runs once before the target is known and again once one is
    /// found, because stalking and homing placement depend on the target.
    /// </summary>
    public virtual void InitProjectile(ActorProjectile inUnitProjectile , Transform inParentTransform)
	{
		ActorController actorController = GameUtility.GetComponentInParent<ActorController>(inParentTransform);

        _actorController        = actorController;          // 발사체 주체자(외형적으로 구속된은 액터) > 스스로 TR에서 발사체를 직접 관리하게 되므로 안지워진다.

        InitTransform(inUnitProjectile, inParentTransform);	// 포지션/로테이션/방향성 연산이 필요한 함수들은 분리
		
        _actorProjectile        = inUnitProjectile;
        _LifeTimes              = 0.0f;
        _YRotateSpeed           = _actorProjectile.rotateSpeed;
        _HitCount               = _actorProjectile.hitCount;                                        // 히트 횟수 (0일때 1)
		if(_HitCount == 0)
			_HitCount = 1;

        // Converts frames at 60 per second to seconds; the first repeat hit in OnTriggerStay
        // therefore waits one full interval.
        _HitIntervalDelay = _actorProjectile.hitInterval / 60.0f;

		_cancelHomingByTargetPenetrate = false;
        
        if (_actorProjectile.damageDivide != 0)
        {
            _actorController.actor.StartProjectileDamageDivide(this);
        }

		// Shooter found: take its stats, current action and team, then choose a target.
		if (null != actorController && null != actorController.actor)
        {

            actorController.actor.CloneBaseStat(ref m_Stat);
            m_ActorAction = actorController.GetAction();
            _teamId = actorController.actor.teamId;
            _actorController = actorController;

            Actor actor = null;
            Transform lockOnBone = null;
            // None uses the shooter's current target, UseRange fans out one projectile per valid
            // actor, and Random asks BattleUtility for one; any other type leaves actor null.
            switch (_actorProjectile.targetSelectType)
            {
                case TargetSelectType.None:
                    // A player shooter fires untargeted when there is no camera, or when there is
                    // no lock-on and its AI is inactive.
                    if (actorController.actor.controllerType == CharacterControllerType.PLAYER && (CameraController.camera3d == null || (!CameraController.camera3d.isLockOn && !actorController.actor.actorAi.IsActive())))
                        break;
                    actor = actorController.actor.DebugGetTarget();
                    lockOnBone = actorController.actor.GetTargetTransform();

                    // For stalking character shots, a target farther than fireOffsetEnd.z, by
                    // BattleUtility.GetDistance with both radii, is dropped.
                    if (null != actor && _actorProjectile.stalking != 0 && actorController.actor.actorType == ActorType.CHARACTER)
                    {
                        if (BattleUtility.GetDistance(actor.transform, actorController.transform, actor.radius + actorController.actor.radius) > _actorProjectile.fireOffsetEnd.z)
                        {
                            actor = null;
                            lockOnBone = null;
                        }
                    }
                    break;

                case TargetSelectType.UseRange:
                    // A clone made below arrives here with its own actor and skips the scan.
                    if (_forceTargetActor != null)
                    {
                        actor = _forceTargetActor;
                    }
                    else
                    {
                        List<Actor> list = GameManager.instance.currentGameModeController.teamManager.allActorList;
                        if (null != list)
                        {
                            bool bFirst = true;

                            // Scans every actor and skips inactive, dying or summoning ones, those
                            // failing the team check, and those beyond targetSelectParameter when
                            // it is positive.
                            for (int i = 0; i < list.Count; ++i)
                            {
                                if (list[i].actorController.gameObject.activeSelf == false) continue;
                                if (list[i].actorController.actionType == ActionType.DIE || list[i].actorController.actionType == ActionType.SUMMON) continue;
                                if (BattleUtility.CheckTeamTypeStatusEffect(
                                    list[i],
                                    _actorProjectile.teamCheckType,
                                    _actorController.actor) == false) continue;
                                if (_actorProjectile.targetSelectParameter > 0.0f && BattleUtility.GetDistance(actorController.transform, list[i].transform, actorController.actor.radius + list[i].radius) > _actorProjectile.targetSelectParameter)
                                    continue;


                                // The first match becomes this projectile's target; each further
                                // match gets a copy of this GameObject preset to that actor and
                                // initialised with the same data. Example: three enemies in range
                                // give this shot plus two clones.
                                if (bFirst)
                                {
                                    actor = list[i];
                                    bFirst = false;
                                }
                                else
                                {
                                    GameObject newObject = GameObject.Instantiate(gameObject) as GameObject;
                                    if (null != newObject)
                                    {
                                        Projectile projectile = newObject.GetComponent<Projectile>();
                                        projectile.PreInitProjectile(list[i]);
                                        projectile.InitProjectile(inUnitProjectile, inParentTransform);
                                    }

                                }
                            }
                        }
                    }
                    break;

                case TargetSelectType.Random:
                    // SameTeam data picks a random ally and anything else a random enemy, with
                    // targetSelectParameter passed through to FindRandomTarget.
                    Ai.TargetType targetType = Ai.TargetType.Enemy;
                    if (_actorProjectile.teamCheckType == TeamCheckType.SameTeam)
                        targetType = Ai.TargetType.Ally;

                    actor = BattleUtility.FindRandomTarget(_actorController.actor, ref lockOnBone, _actorProjectile.targetSelectParameter, targetType, TriggerType.NONE, string.Empty);
                    break;
            }

            // 대상을 못찾았다면 전방의 다른 팀 대상을 찾아본다.
            if (_actorProjectile.homing != 0 && actor == null && _targetActorController == null)
            {
                // A homing shot without a target takes whatever BattleUtility.FindTarget returns
                // ahead of the shooter for the other team.
                Transform actorTransform = null;
                ActorController target = BattleUtility.FindTarget(_actorController.cachedTransform.position,
                      _actorController.cachedTransform.forward, TeamCheckType.OtherTeam,
                      _actorController.actor, ref actorTransform);

                if (target != null)
                {
                    actor = target.actor;
                }          
            }

            // Re-place the shot now that the target is known; the same random offset is reused.
            if (actor != null)
            {
                _targetActorController = actor.actorController;
                _targetLockOnBone = lockOnBone;
                InitTransform(inUnitProjectile, inParentTransform);
            }


            // Homing aims at the target's root raised by 40% of its scaled controller height, or
            // at a lock-on bone that has a collider, with no raise. Example: height 2 at scale 1.5
            // gives an offset of 1.2.
            if (_actorProjectile.homing != 0 && _targetActorController != null)
            {
                _homingTargetTransform = _targetActorController.cachedTransform;
                if (_targetActorController.characterController != null)
                {
                    _homingTargetPositionOffsetY = _targetActorController.characterController.height * _targetActorController.transform.localScale.x * 0.4f;
                }
                if (_targetLockOnBone != null && _targetLockOnBone.GetComponent<Collider>() != null)
                {
                    _homingTargetTransform = _targetLockOnBone;
                    _homingTargetPositionOffsetY = 0.0f;
                }
                _homingStartDistance = Vector3.Distance(_homingTargetTransform.position, transform.position);
                _homingAccumDistance = 0.0f;

                Vector3 direction = _homingTargetTransform.position - transform.position;
                Vector3 forward = transform.forward;
                direction.y = forward.y = 0.0f;

                // A target more than 80 degrees off the horizontal heading and over 5 units away
                // is not tracked; the shot then flies toward the point 500 units ahead set in
                // InitTransform.
                if (Vector3.Angle(direction.normalized, forward.normalized) > 80.0f && _homingStartDistance > 5.0f)
                {
                    _homingTargetTransform = null;
                }
            }

            _DelayTime = _actorProjectile.bulletDelayTime;							// 발사체 투사 딜레이
            if (_DelayTime > 0.0f)
            {
                // 투사 딜레이가 있으면 투사중 충돌체 처리를 미리 제거해버리자.
                _collider = GetComponent<Collider>();
                _collider.enabled = false;

                // A delay id also registers the shot with the shooter; LateUpdate removes it when
                // the delay runs out.
                if (_actorProjectile.bulletDelayId != 0)
                {
                    actorController.actor.AddDelayedProjectile(_actorProjectile.bulletDelayId, this);		// 발사체에 딜레이Id가 있을 경우
                }
            }

        }
		else
		{
            // No ActorController above the parent: the parent is expected to be another
            // projectile, as with the explosion hit box from CheckDestroy, and its stats, action,
            // team and shooter are inherited.
            Projectile thisTransformProjectile = inParentTransform.GetComponent<Projectile>();

            if (null != thisTransformProjectile)
            {
                m_Stat              = thisTransformProjectile.Stat;
                m_ActorAction       = thisTransformProjectile.actorActionOnShot;
                _teamId             = thisTransformProjectile.teamId;
                _actorController    = thisTransformProjectile.actorController;
            }
		}


		// Triggers need a Rigidbody on one side; gravity is off because UpdateTrajectory and
		// UpdateHoming do the movement by hand.
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (null == rigidbody)
		{
			rigidbody = gameObject.AddComponent<Rigidbody>();
		}

		rigidbody.useGravity = false;
        
        // 연쇄계산을 위한 처리
        _chainCount = _actorProjectile.chainCount;
        // Both rope ends start at the spawn point; LateUpdate then moves the second end along with
        // the projectile.
        if (_chainCount > 0)
        {
            // 로프 발동하자. LineR
            _lineRenderer = GetComponentInChildren<LineRenderer>();
            if (_lineRenderer != null)
            {
                _lineRenderer.SetPosition(0, transform.position);
                _lineRenderer.SetPosition(1, transform.position);
            }
        }
    }

    /// <summary>
    /// Positions and orients the projectile from its parent, or from the target when stalking, and
    /// derives the starting velocity. It is called again during a launch delay, so it must stay
    /// repeatable, and the random offset is fixed on the first call.
    /// </summary>
    private void InitTransform(ActorProjectile inUnitProjectile, Transform inParentTransform)
    {
        // 투사체가 액터를 추적하는 상태로 실행되는 경우 , 부모의 위치를 대상의 위치로 설정하자. 상대 델타주체를 앵간의 타깃에 맞추는 것.
        if (inUnitProjectile.stalking != 0 && _targetActorController != null)
        {
            inParentTransform = _targetActorController.cachedTransform;

            if (_targetLockOnBone != null)
                inParentTransform = _targetLockOnBone;
        }

        // 지정한 포지션 오프셋 설정
        Vector3 offsetPosition = Vector3.zero;

        if (_firstInit == true)
        {
            // Each axis is rolled inside fireOffsetStart to fireOffsetEnd; equal bounds give a
            // fixed offset.
            _offsetResult.x = Random.Range(inUnitProjectile.fireOffsetStart.x, inUnitProjectile.fireOffsetEnd.x);
            _offsetResult.y = Random.Range(inUnitProjectile.fireOffsetStart.y, inUnitProjectile.fireOffsetEnd.y);
            _offsetResult.z = Random.Range(inUnitProjectile.fireOffsetStart.z, inUnitProjectile.fireOffsetEnd.z);
            _firstInit = false;
        }

        offsetPosition = _offsetResult;

        // 타겟이 락온상태에서는 offset 위치를 0,0,0 로 처리 한다.
        if ((inUnitProjectile.stalking != 0 && _targetActorController != null) && (inUnitProjectile.ignoreOffsetInLockOn != 0))
        {
            offsetPosition = Vector3.zero;           
        }

        // 트랜스폼 이름 지정이 있다면 해당 이름으로 찾게한다.
        Transform targetTransform = null;
        // A named child of the parent can serve as the spawn point; if it is missing, the parent
        // itself is used.
        if (inUnitProjectile.transformName != string.Empty)
        {
            // 자기 자신의 이름으로 검색해서
            targetTransform = Game3DObject.FindChildByName(inUnitProjectile.transformName, inParentTransform);
        }

        // 그런녀석이 없으면 본인에게
        if (targetTransform == null)
        {
            targetTransform = inParentTransform;
        }
        // 상대적 포지션 계산 (월드기준 .. 회전을 잘못 반영해서 생긴 문제임)
        offsetPosition = targetTransform.TransformPoint(offsetPosition);

        // Locked-on stalking shots sit at the target's ground height plus the rolled Y offset, and
        // take their rotation from the target root rather than from a lock-on bone.
        if (inUnitProjectile.stalking != 0 && _targetActorController != null && inUnitProjectile.ignoreOffsetInLockOn != 0)
        {
            offsetPosition.y = _targetActorController.GetGroundHeight() + _offsetResult.y;

            inParentTransform = _targetActorController.cachedTransform; // _targetLockOnBone은 null이거나, _targetActorController.cachedTransform;
        }

        // 3D에다가 이걸 붙인다
        Transform cachedTransform = transform;
        // Re-parents the shot into the 3D camera's effect list; CameraController.camera3d must
        // exist at this point.
        cachedTransform.parent = CameraController.camera3d.m_EffectList;

        cachedTransform.position = offsetPosition;
        // Facing is the parent's rotation turned by fireAngle in Euler degrees, and the velocity
        // is that facing times bulletSpeed.
        cachedTransform.rotation = inParentTransform.rotation * Quaternion.Euler(inUnitProjectile.fireAngle);
        _Speed = cachedTransform.forward * inUnitProjectile.bulletSpeed;

        // Homing shots are rolled so that their up axis is perpendicular to both the parent's
        // forward and their own. They start by aiming at a point 500 units straight ahead of the
        // parent until a target position replaces it.
        if (inUnitProjectile.homing != 0)
        {
            Vector3 horizontalRight = Vector3.Cross(inParentTransform.forward, cachedTransform.forward);
            Vector3 up = Vector3.Cross(horizontalRight, cachedTransform.forward);
            cachedTransform.rotation = Quaternion.LookRotation(cachedTransform.forward, up);
            _startHomingForward = cachedTransform.forward;

            _homingTargetLastPosition = cachedTransform.position + inParentTransform.forward * 500.0f;
            _accumalateAngle = inUnitProjectile.homingStartValue;
        }
    }

	/// <summary>
	/// Per-frame driver that uses the 3D camera's deltaTime: it counts down the launch delay, then
	/// advances lifetime, movement and the rope. Nothing runs while the camera is missing.
	/// </summary>
	private void LateUpdate()
    {
        if (CameraController.camera3d == null)
            return;

        if (_DelayTime > 0.0f)				// 존재 시간
        {
            // Keeps the waiting shot on its shooter's current position and facing.
            if (_actorController != null)
            {
                // 포지션 업데이트
                InitTransform(_actorProjectile, _actorController.transform);
            }
            _DelayTime         -= CameraController.camera3d.deltaTime;

            // 유효계산이 시작되는 기준점. 유효시간이 되었을 때 충돌체를 활성화해서 유효처리가 되도록 한다.
            if (_DelayTime <= 0.0f)
            {
                // _collider was cached in InitProjectile because the delay started out positive.
                _collider.enabled   = true;

                if ( _actorProjectile.bulletDelayId != 0 && _actorController.actor != null )
                    _actorController.actor.RemoveDelayedProjectile(_actorProjectile.bulletDelayId);
            }
        }
        else
        {
            _LifeTimes         += CameraController.camera3d.deltaTime;
            // Past bulletLifeTime the shot either explodes through CheckDestroy or simply ends;
            // movement still runs for this frame.
            if (_LifeTimes > _actorProjectile.bulletLifeTime)
            {
                if (_actorProjectile.explosionByLifeTime != 0)
                {
                    CheckDestroy();
                }
                else
                {
                    OnDestroy();
                }
            }
            
            // 추적 상태일 때는 다른 처리
            if (_actorProjectile.homing != 0 && !_cancelHomingByTargetPenetrate)
            {
				UpdateHoming();
            }
            else
            {
                UpdateTrajectory();
            }

            if (_lineRenderer != null)
            {
                _lineRenderer.SetPosition(1, transform.position);
            }
        }
    }

    /// <summary>
    /// Runs the repeat-hit timer on physics steps when hitInterval is set.
    /// </summary>
    void FixedUpdate()
    {
        if (_actorProjectile.hitInterval > 0)
        {
            UpdateHitInterval();
        }
    }

	/// <summary>
	/// Scales hitPercent by a ratio that starts at 1 and adds each enabled falloff as its deviation
	/// from 1, then clamps at zero. Example: a lifetime falloff from 1.0 to 0.5 at half of a 2 s
	/// life gives 0.75, and a hit-count falloff giving 1.2 adds 0.2. The ratio is 0.95, so 100
	/// becomes 95.
	/// </summary>
	public float GetHitPercent()
	{
		float hitPercent = _actorProjectile.hitPercent;
        float ratio = 1.0f;

		if(_actorProjectile.damageByLifeTime != 0 && _actorProjectile.bulletLifeTime != 0.0f)
		{
			// Lerp clamps this fraction to 0..1, so time past bulletLifeTime keeps the end value.
			float percent = _LifeTimes / _actorProjectile.bulletLifeTime;
			float damagePercent = Mathf.Lerp( _actorProjectile.damageByLifeTimeStartValue, _actorProjectile.damageByLifeTimeEndValue, percent );
            ratio += (damagePercent - 1.0f);
		}

		if(_actorProjectile.damageByHitCount != 0 && _actorProjectile.hitCount != -1)
		{
			// Hits already used. Example: with hitCount 3 and one hit left this is 2, giving a
			// fraction of 2/2 and the end value.
			int currentHitCount = _actorProjectile.hitCount - _HitCount;
			// With hitCount 1 the divisor would be 0, so the start value is used.
			float percent = _actorProjectile.hitCount == 1 ? 0.0f : (float)currentHitCount / (float)(_actorProjectile.hitCount - 1);
			float damagePercent = Mathf.Lerp( _actorProjectile.damageByHitCountStartValue, _actorProjectile.damageByHitCountEndValue, percent );
            ratio += (damagePercent - 1.0f);
		}

        hitPercent *= ratio;

        if (hitPercent < 0.0f)
        {
            hitPercent = 0.0f;
        }

		return hitPercent;
	}

    /// <summary>
    /// The bonus ratio grows with hits already landed and is capped. Example: a value of 0.1 after
    /// 3 hits gives 0.3, cut to 0.25 if that is the maximum.
    /// </summary>
    public float GetPierceAddDamageRatio()
    {
        if (_actorProjectile.pierceAddDamage == 0)
        {
            return 0.0f;
        }

        // 타수가 많을 수록 보너스 데미지가 추가된다.
        float ratio = _actorProjectile.pierceAddDamageValue * _CurrentHitCount;

        if (ratio > _actorProjectile.pierceAddDamageMaxValue)
        {
            ratio = _actorProjectile.pierceAddDamageMaxValue;
        }
        
        return ratio;
    }
    
	/// <summary>
	/// Ends the shot. Stalking shots with a DestroyAfterTime component are only disabled and left
	/// to that component; all others are destroyed. Disabling stops LateUpdate and FixedUpdate, and
	/// OnTriggerEnter checks enabled to stop further hits.
	/// </summary>
	public void OnDestroy()
    {
        if (_actorProjectile.stalking != 0 && GetComponent<DestroyAfterTime>() != null)
        {
            // DestroyObject 처리를 할 경우에 DestroyAfterTime 에서 공격 이펙트 처리가 안될 수 있음..
            // Projectile 삭제타이밍에 공격 동시에 발생시키기 하지 말자. T_T
            enabled = false;
        }
        else
        {
            DestroyObject(gameObject);
        }
    }

    /// <summary>
    /// Before ending the shot, an exploding one spawns its effect and a short-lived trigger sphere
    /// that carries its own Projectile for the area damage.
    /// </summary>
    void CheckDestroy()
    {
        // 탄 폭발에 사용한다면 Hit판정을 준다.
        if (_actorProjectile.explosion != 0)
        {
            // 따로 넉백수치 성분이 들어가 있을 수 있으니 별도로 이펙트로 발동하자.

            // 상황을 완전히 인식하지 못해서 이펙트로 처리해보자
            if (!string.IsNullOrEmpty(_actorProjectile.explosionEffectName))
            {
                GameObject explosionEffect = jRes.LoadData<GameObject>(_actorProjectile.explosionEffectName, "None");

                if (explosionEffect != null)
                {
                    // The effect is spawned from this transform, so its scale is reset and, unless
                    // explosionLocalAxis is set, its up axis is forced to world up; both are put
                    // back afterwards.
                    Vector3 backupScale = transform.localScale;
                    Vector3 backupUp = transform.up;
                    if (_actorProjectile.explosionLocalAxis == 0)
                    {
                        transform.up = Vector3.up;
                    }
                    transform.localScale = Vector3.one;

                    CameraController.game3d.CreateEffectDetail(explosionEffect, transform, 0f, 0f, 0f, Vector3.zero, 1f, 0, EFFECT_DUMMY.None, 0, string.Empty, 0, 0);

                    transform.localScale = backupScale;
                    if (_actorProjectile.explosionLocalAxis == 0)
                    {
                        transform.up = backupUp;
                    }
                }
            }
            
            GameObject hitBoxObject = new GameObject();         // 히트 딜레이를 주기 위해 오브젝트 생성하여 처리하자
            hitBoxObject.transform.position = transform.position;
            hitBoxObject.transform.parent = transform.parent;
            SphereCollider sphereCollider = hitBoxObject.AddComponent<SphereCollider>();
            sphereCollider.isTrigger = true;
            sphereCollider.radius = _actorProjectile.explosionRadius;
            Projectile vigeProjectile = hitBoxObject.AddComponent<Projectile>();
            ActorProjectile actorProjectile = new ActorProjectile();
            // The hit box lives half a second with unlimited hits (-1), deals
            // explosionDamageWeight as its hitPercent, and copies the hit reaction and team
            // filter.
            actorProjectile.bulletLifeTime = 0.5f;
            actorProjectile.hitCount = -1;
            actorProjectile.attackAttrType = _actorProjectile.attackAttrType;
            actorProjectile.elementalType = _actorProjectile.elementalType;
            actorProjectile.hitPercent = _actorProjectile.explosionDamageWeight;
            actorProjectile.hitAction = _actorProjectile.hitAction;
            actorProjectile.hitDistance = _actorProjectile.hitDistance;
            actorProjectile.hitWaitTimes = _actorProjectile.hitWaitTimes;
            actorProjectile.hitJump = _actorProjectile.hitJump;
            actorProjectile.teamCheckType = _actorProjectile.teamCheckType;

            // Status effects carry over only when explosionCopyStatusEffectList is set.
            if (_actorProjectile.explosionCopyStatusEffectList != 0)
            {
                actorProjectile.statusEffectList = _actorProjectile.statusEffectList;
                actorProjectile.statusEffectApplyRatio = _actorProjectile.statusEffectApplyRatio;
                actorProjectile.useSkillStatusEffect = _actorProjectile.useSkillStatusEffect;
                actorProjectile.perHitBuffStatusEffectList = _actorProjectile.perHitBuffStatusEffectList;
                actorProjectile.perKillBuffStatusEffectList = _actorProjectile.perKillBuffStatusEffectList;
                actorProjectile.partsBreakBuffStatusEffectList = _actorProjectile.partsBreakBuffStatusEffectList;
                actorProjectile.stunBreakBuffStatusEffectList = _actorProjectile.stunBreakBuffStatusEffectList;
            }
            // Initialised with this projectile as parent, whose Projectile component supplies
            // stats, team and shooter when no ActorController is found above it.
            vigeProjectile.InitProjectile(actorProjectile, transform);
        }

        OnDestroy();
    }

    /// <summary>
    /// Spawns the next link: finds a target, loads the prefab named in the data, initialises it
    /// from this transform, then hands it one less chain count, this history and the target.
    /// SetChainCount must come after InitProjectile, which resets _chainCount from the data.
    /// Example: chainCount 3 gives links with 3, 2 and 1, and the last one no longer chains because
    /// OnTriggerEnter needs more than 1.
    /// </summary>
    private void CheckChain()
    {
        ChainTarget newTarget = FindNextChainTarget(_actorController, teamId, _actorProjectile.teamCheckType, _actorProjectile.chainDistance, _chainTargetList);
        if (newTarget == null)
        {
            return;
        }
        GameObject projectilePrefab = jRes.LoadData<GameObject>(actorProjectileInfo.name, "None");
        GameObject newObject = GameObject.Instantiate(projectilePrefab) as GameObject;
        Projectile projectile = newObject.GetComponent<Projectile>();
        if (projectile == null)
        {
            projectile = newObject.AddComponent<Projectile>();
        }
        projectile.InitProjectile(actorProjectileInfo, transform);
        projectile.SetChainCount(_chainCount - 1, _chainTargetList, newTarget);
    }

    /// <summary>
    /// Overrides the chain budget, re-aims homing shots at the chosen target and copies the history
    /// into this link's own list. For actors it aims at the lock-on bone if there is one, else at
    /// the root raised by a third of the controller height; for parts it aims at the bone itself.
    /// </summary>
    public void SetChainCount(int count, List<ChainTarget> chainList, ChainTarget target)
    {
        _chainCount = count;

        // 호밍 다시 설정
        if (_actorProjectile.homing != 0)
        {
            _homingTargetTransform = target.transform;

            if (!target.isParts && target.chainActor.actorController.characterController != null)
            {
                _homingTargetPositionOffsetY = target.chainActor.actorController.characterController.height * 0.33f;
            }
            if (!target.isParts && target.chainActor.actorController.lockOnBone != null)
            {
                _homingTargetTransform = target.chainActor.actorController.lockOnBone;
                _homingTargetPositionOffsetY = 0.0f;
            }

            if (target.isParts)
            {
                _homingTargetTransform = target.chainParts.boneTransformList[target.boneIndex];
                _homingTargetPositionOffsetY = 0.0f;
            }

            Vector3 pos = _homingTargetTransform.position;
            pos.y += _homingTargetPositionOffsetY;
            transform.LookAt(pos);
        }

        // The new target is not added here; it joins the history when this link hits it.
        _chainTargetList.AddRange(chainList);
    }



    // chain 대상 리스트에 추가 하기
    private static ChainTarget AddChainTargetActor(Actor actor, List<ChainTarget> chainList )
    {
        ChainTarget chainTarget = new ChainTarget();
        chainTarget.chainActor = actor;
        chainTarget.isParts = false;

        chainList.Add(chainTarget);
        return chainTarget;
    }

    // chain 대상 리스트에 추가 하기
    private static ChainTarget AddChainTargetPartsInfo(PartsInfo partsInfo, int boneIndex, List<ChainTarget> chainList)
    {
        ChainTarget chainTarget = new ChainTarget();
        chainTarget.isParts     = true;
        chainTarget.chainParts  = partsInfo;
        chainTarget.boneIndex   = boneIndex;

        chainList.Add(chainTarget);
        return chainTarget;
    }

    // chain 대상 리스트에 추가 하기 
    private static ChainTarget AddChainTargetPartsInfo(BossMonsterActor boss, Collider col, List<ChainTarget> chainList)
    {
        // Maps a hit collider to a part entry. colliderList[j] is assumed to sit on
        // boneTransformList[j], so the collider index is stored as the bone index. Parts with
        // ignoreHit are skipped, a later part matching the same collider wins, and null is
        // returned when none match.
        bool bFind = false;
        PartsInfo targetPartsInfo = null;
        int partsIndex = 0;
        int boneIndex = 0;

        for (int i = 0; i < boss.GetPartsCount(); ++i)
        {
            PartsInfo partsInfo = boss.GetPartsInfoByIndex(i);
            if (partsInfo.ignoreHit == true) continue;

            for (int j = 0; j < partsInfo.colliderList.Count; ++j)
            {
                if (partsInfo.colliderList[j] == col)
                {
                    bFind = true;
                    targetPartsInfo = partsInfo;
                    partsIndex      = i;
                    boneIndex       = j;
                    break;
                }
            }
        }

        if (bFind == true )
        {
            return AddChainTargetPartsInfo(targetPartsInfo, boneIndex, chainList);
        }

        return null;
    }

    // 체인 대상자를 찾는거 (actor)
    private static bool CheckValidChainTarget(ActorController actorController, float distance, Actor actor, List<ChainTarget> chainList, ref List<ChainTarget> backChainList, ref float d)
    {
        // Valid only when within distance and not yet in the history; d is written even on
        // rejection. An actor hit earlier but not most recently is recorded in backChainList as a
        // fallback, while the most recent one is refused outright. Example: history A, B makes B
        // invalid and A a fallback.
        d = Vector3.Distance(actorController.cachedTransform.position, actor.transform.position);
        if (d > distance)
        {
            return false;
        }

        bool bPassFlag = false;      // 연쇄전적인거 필터링 체크...
        bool isLastChain = false;
        
        // 연쇄전적체크
        for (int i = 0; i < chainList.Count; ++i)
        {
            if (chainList[i].CheckActor(actor) == true)
            {
                bPassFlag = true;
                isLastChain = i == chainList.Count - 1;
                
                break;
            }
        }
        
        if (bPassFlag == true)
        {
            if (isLastChain == true)
            {
                return false;                           // 마지막 전적일 경우엔 그냥 제외 시킨다.
            }
            else
            {
                // 되돌아갈 후보에다가 대상자 추가
                if (backChainList == null)
                {
                    backChainList = new List<ChainTarget>();
                }

                AddChainTargetActor(actor, backChainList);
                return false;
            }
        }

        return true;
    }

    // 체인 대상자 찾는거 (parts)
    private static bool CheckValidChainTarget(ActorController actorController, float distance, PartsInfo partsInfo, int boneIndex, List<ChainTarget> chainList, ref List<ChainTarget> backChainList, ref float d)
    {
        // Same rule as the actor version but matched per bone, so another bone of a part already
        // hit still counts as new.
        d = Vector3.Distance(actorController.cachedTransform.position, partsInfo.boneTransformList[boneIndex].position);
        if (d > distance)
        {
            return false;
        }

        bool bPassFlag = false;      // 연쇄전적인거 필터링 체크...
        bool isLastChain = false;

        // 연쇄전적체크
        for (int i = 0; i < chainList.Count; ++i)
        {
            if (chainList[i].CheckParts(partsInfo.boneTransformList[boneIndex]) == true)
            {
                bPassFlag = true;
                isLastChain = i == chainList.Count - 1;
                
                break;
            }
        }

        if (bPassFlag == true)
        {
            if (isLastChain == true)
            {
                return false;                           // 마지막 전적일 경우엔 그냥 제외 시킨다.
            }
            else
            {
                // 되돌아갈 후보에다가 대상자 추가
                if (backChainList == null)
                {
                    backChainList = new List<ChainTarget>();
                }

                AddChainTargetPartsInfo(partsInfo, boneIndex, backChainList);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Scans all actors for hittable ones that pass the team check, lie within distance of
    /// actorController's position and are not in the history. Actor candidates must also beat
    /// nearDistance, which shrinks to each accepted distance, so later actors replace earlier ones
    /// only when closer. A valid bone replaces any earlier pick. Failing all that, a fallback that
    /// differs from the last history entry is returned, or null.
    /// </summary>
    private static ChainTarget FindNextChainTarget(ActorController actorController, int teamId, TeamCheckType teamCheckType, float distance, List<ChainTarget> chainList)
    {
        List<ChainTarget> backChainList = null; // 되돌아갈 후보

        // 대상 찾기 (오브젝트 개수가 줄어 들면서 성능향상 하도록 변경)
        float nearDistance = distance;
        float d = 0.0f;
        ChainTarget findTarget = null;

        List<Actor> list = GameManager.instance.currentGameModeController.teamManager.allActorList;
        if (null != list)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                // 우선 후보 검사
                if( list[i].actorController == null || list[i].actorController.gameObject.activeSelf == false )
                {
                    continue;
                }
                
                // 팀체킹부터 패시브 회피 및 다음 후보로 넘길 것인지에 대한 여부
                if (BattleUtility.CheckTeamTypeStatusEffect(
                    list[i],
                    teamCheckType,
                    actorController.actor) == false) continue;

                if( list[i].actorController.IsHittable() == false )
                {
                    continue;
                }
                
                // PartsList 에 대한 처리
                if (list[i].actorType == ActorType.MONSTER)
                {
                    // Monsters with partsBreak are only ever chained by bone; the whole-actor
                    // check below is skipped for them, boss or not.
                    MonsterActor monsterActor = list[i] as MonsterActor;
                    if (monsterActor.monsterStat.partsBreak)
                    {
                        // PartsList 안에 Collider List 에 관한 처리
                        BossMonsterActor bossMonsterActor = monsterActor as BossMonsterActor;
                        if (bossMonsterActor != null)
                        {
                            for (int j = 0; j < bossMonsterActor.GetPartsCount(); ++j)
                            {
                                PartsInfo partsInfo = bossMonsterActor.GetPartsInfoByIndex(j);
                                if (partsInfo.ignoreHit == true) continue;

                                for (int k = 0; k < partsInfo.boneTransformList.Count; ++k)
                                {
                                    if (CheckValidChainTarget(actorController, distance, partsInfo, k, chainList, ref backChainList, ref d) == true)
                                    {
                                        if (findTarget == null)
                                        {
                                            findTarget = new ChainTarget();
                                        }
                                        findTarget.isParts = true;
                                        findTarget.chainParts = partsInfo;
                                        findTarget.boneIndex = k;
                                        nearDistance = d;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                }

                if (CheckValidChainTarget(actorController, nearDistance, list[i], chainList, ref backChainList, ref d) == true)
                {
                    if (findTarget == null)
                    {
                        findTarget = new ChainTarget();
                    }
                    findTarget.isParts = false;
                    findTarget.chainActor = list[i];
                    nearDistance = d;
                }
            }

            // 못찾았으면, 되돌아갈 후보 중에서 뽑자.
            if (findTarget == null && backChainList != null)
            {
                // backChainList is only filled when a history entry matched, so the history is not
                // empty here. The first fallback of a different kind, a different actor, or a
                // different part (not just another bone of the same part) is chosen.
                ChainTarget lastChainTarget = chainList[chainList.Count - 1];
                for (int i = 0; i < backChainList.Count; ++i)
                {
                    if (lastChainTarget.isParts != backChainList[i].isParts)
                    {
                        findTarget = backChainList[i];
                        break;
                    }
                    else if (lastChainTarget.isParts == false && lastChainTarget.chainActor != backChainList[i].chainActor)
                    {
                        findTarget = backChainList[i];
                        break;
                    }
                    else if (lastChainTarget.isParts == true && lastChainTarget.chainParts != backChainList[i].chainParts)
                    {
                        findTarget = backChainList[i];
                        break;
                    }
                }
            }
        }

        return findTarget;
    }

    /// <summary>
    /// Ballistic step: move by the current velocity, then update it for gravity, acceleration and Y
    /// rotation, so these changes take effect on the next frame, and finally raycast the swept
    /// segment.
    /// </summary>
    private void UpdateTrajectory()
    {
        float deltaTime     = CameraController.camera3d.deltaTime;
        Vector3 prevPosition = transform.position;

        // 위치 이동 처리
        transform.Translate(_Speed * deltaTime , Space.World);

        Vector3 currPosition = transform.position;

        // 중력 처리
        if (_actorProjectile.gravity != 0.0f)
        {
            // Example: a gravity of 9.8 takes 0.98 from the upward speed over 0.1 s.
            _Speed.y -= _actorProjectile.gravity * deltaTime;
        }

        // 가속도 성분이 있는 투사체 처리
        if (_actorProjectile.bulletAccelation != 0.0f)
        {
            // Acceleration acts along the velocity. Negative acceleration first slows the shot.
            // When a step would carry the velocity past zero, the flipped vector is kept and
            // _SpeedReverse is set, after which the sign is inverted so the shot speeds up in the
            // new direction. Example: speed 10 with -20 stops after about 0.5 s and then comes
            // back.
            Vector3	targetVelocity	= Vector3.zero;
            
            if(_SpeedReverse == false)
            {
				targetVelocity = _Speed + (_Speed.normalized * _actorProjectile.bulletAccelation * deltaTime);
            }
            else
            {
				targetVelocity = _Speed + (-_Speed.normalized * _actorProjectile.bulletAccelation * deltaTime);
            }
			
			if(_SpeedReverse == false && Vector3.Dot(_Speed, targetVelocity) < 0.0f)
			{
				_SpeedReverse = true;
			}

            _Speed = targetVelocity;
            
            // bulletEndSpeed caps the speed for positive acceleration, and for negative
            // acceleration only after the reversal; 0 means no cap.
            if (_actorProjectile.bulletAccelation > 0.0f || (_actorProjectile.bulletAccelation < 0.0f && _SpeedReverse==true) )
            {
                if (_actorProjectile.bulletEndSpeed != 0.0f)
                {                	
                    if ( _Speed.magnitude > _actorProjectile.bulletEndSpeed )
                    {
                        _Speed = _Speed.normalized * _actorProjectile.bulletEndSpeed;
                    }
                }
            }
        }

        // 회전이 필요할 경우 처리.		
        if (_actorProjectile.useRotateY != 0 && _LifeTimes >= _actorProjectile.rotateStartTime && _LifeTimes <= _actorProjectile.rotateEndTime)
        {
            // Between rotateStartTime and rotateEndTime of lifetime, the velocity turns about
            // world Y at the current rate. rotateAccelation moves the rate toward rotateEndSpeed:
            // a positive one caps only when the end speed is non-zero, a negative one always
            // floors. Example: 90 deg/s with -180 and an end of 0 stops turning after 0.5 s.
            Quaternion rotDelta = Quaternion.Euler(0.0f,  _YRotateSpeed * deltaTime, 0.0f );
            _Speed = rotDelta * _Speed;

			if (_actorProjectile.rotateAccelation != 0.0f)
			{
                _YRotateSpeed += _actorProjectile.rotateAccelation * deltaTime;

                if (_actorProjectile.rotateAccelation > 0.0f)
                {
                    if (_actorProjectile.rotateEndSpeed != 0.0f && _YRotateSpeed > _actorProjectile.rotateEndSpeed )
                    {
                        _YRotateSpeed = _actorProjectile.rotateEndSpeed;
                    }
                }
                else if(_actorProjectile.rotateAccelation < 0.0f)
                {
                    if (_YRotateSpeed < _actorProjectile.rotateEndSpeed)
                    {
                        _YRotateSpeed = _actorProjectile.rotateEndSpeed;
                    }
                }
			}
        }

        
        // Points the model along the velocity; without this, the facing from InitTransform stays.
        if (_actorProjectile.lookAtForward != 0)
        {
            transform.forward = _Speed.normalized;
        }

        UpdateLineCollision(prevPosition, currPosition);
    }



    /// <summary>
    /// Homing step: turns toward the aim point with Slerp at a rate that rises every frame, moves
    /// forward at the current speed, and stops turning after covering 1.3 times the start distance.
    /// Example: a target 10 units away is steered at for the first 13 units. With no target the
    /// start distance stays 0 and the shot never turns, keeping the facing set by InitTransform or
    /// SetChainCount.
    /// </summary>
    void UpdateHoming()
    {
        if (_homingTargetTransform != null)
        {
            _homingTargetLastPosition = _homingTargetTransform.position;
            _homingTargetLastPosition.y += _homingTargetPositionOffsetY;
        }

        float deltaTime = CameraController.camera3d.deltaTime;
        Vector3 prevPosition = transform.position;

        if (_homingAccumDistance < _homingStartDistance * 1.3f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(_homingTargetLastPosition - transform.position), _accumalateAngle * deltaTime);
        }

        Vector3 move = transform.forward * _Speed.magnitude * deltaTime;
        transform.position += move;
        _homingAccumDistance += move.magnitude;
        // The rate grows by homingAccumValue times 3 per second.
        _accumalateAngle += _actorProjectile.homingAccumValue * deltaTime * 3.0f;

        Vector3 currPosition = transform.position;

        if (_actorProjectile.bulletAccelation != 0.0f)
        {
            // Acceleration only changes the speed magnitude here, since the direction comes from
            // the transform.
            _Speed += _Speed.normalized * _actorProjectile.bulletAccelation * deltaTime;
        }
        UpdateLineCollision(prevPosition, currPosition);
    }

    /// <summary>
    /// Catches actors the shot passed between frames. For a move of at least 1 unit it raycasts
    /// from the new position back toward the old one, over speed times deltaTime, and sends the
    /// first hit that belongs to an actor to OnTriggerEnter. RaycastAll returns hits in no set
    /// order, and at most one is handled per frame.
    /// </summary>
    void UpdateLineCollision(Vector3 prevPosition, Vector3 currPosition)
    {
        if ((prevPosition - currPosition).sqrMagnitude < 1.0f)
            return;

        RaycastHit[] rcHitInfo = Physics.RaycastAll(currPosition, (prevPosition - currPosition).normalized, Vector3.Magnitude(speed) * CameraController.camera3d.deltaTime);

        if (rcHitInfo.Length > 0)
        {
            for (int i = 0; i < rcHitInfo.Length; ++i)
            {                   
                ActorController controller = GameUtility.GetComponentInParent<ActorController>(rcHitInfo[i].transform);

                if (controller == null)
                {
                    continue;
                }

                OnTriggerEnter(rcHitInfo[i].collider);
                return;
            }
        }
    }

  
    /// <summary>
    /// Counts down in fixed steps and refills by one interval once at or below zero. Trigger
    /// callbacks run after FixedUpdate in a physics step, so OnTriggerStay sees the drained value
    /// in the step where it crosses zero, and the next step refills it. Example: 30 frames at
    /// fixedDeltaTime 0.02 allows a repeat hit every 25 steps.
    /// </summary>
    void UpdateHitInterval()
    {
        if(_HitIntervalDelay <= 0.0f)
        {
            _HitIntervalDelay += _actorProjectile.hitInterval / 60.0f;
        }

        _HitIntervalDelay -= Time.fixedDeltaTime;
    }

    /// <summary>
    /// Layers that count for hits; PropWall and any unlisted layer are ignored.
    /// </summary>
    bool IsCollisionLayer( int layer )
    {
        if (layer == LayerMask.NameToLayer("Unit")) return true;
        if (layer == LayerMask.NameToLayer("UnitHit")) return true;
        if (layer == LayerMask.NameToLayer("UnitCollision")) return true;
        if (layer == LayerMask.NameToLayer("PropWall")) return false;
        if (layer == LayerMask.NameToLayer("PropGround")) return true;
        if (layer == LayerMask.NameToLayer("HideAble")) return true;

        return false;
    }

    /// <summary>
    /// Central hit handler for physics triggers, OnTriggerStay repeats and the raycast sweep.
    /// Non-actor colliders on allowed layers only end gravity shots. Actors must pass the layer,
    /// team and hittable checks and are skipped when they are the last chain entry; otherwise they
    /// take damage, extend the chain and use up one hit.
    /// </summary>
    private void OnTriggerEnter(Collider col)
	{
        // A disabled projectile (stalking shot at end of life) or one with no hits left must not hit any more.
        if (enabled == false || _HitCount == 0)
            return;

        List<Renderer> renderList = null;
        ActorController controller = GameUtility.GetComponentInParent<ActorController>(col.transform);

        // 액터 컨트롤러가 없으면 엄격한 레이어 체크
        if (controller != null)
		{
			// 허용된 레이어 제외된 녀석은 처리하지 말자.
			if (IsCollisionLayer(controller.gameObject.layer) == false) return;

            // render list 획득
            renderList = GameUtility.GetRendererList(controller, col.transform);
        }
        else
        {
            // 허용된 레이어 제외된 녀석은 처리하지 말자.
            if (IsCollisionLayer(col.gameObject.layer) == false) return;
        }

        // For actors, the layer tested above belongs to the controller's object, not the
        // collider's, so colliders on other layers under an allowed actor still count.
        if (controller != null)
        {
            // 팀 제외처리 (팀최신화)
            if (BattleUtility.CheckTeamTypeStatusEffect(
                controller.actor,
                _actorProjectile.teamCheckType,
                _actorController.actor) == false) return;

            // 공격이 유요하지 않다면 제외
            if (controller.IsHittable() == false)
            {
                return;
            }

            // PartsList 에 대한 처리
            Actor actor = controller.actor;
            if (actor.actorType == ActorType.MONSTER && ((MonsterActor)actor).monsterStat.partsBreak)
            {
                // Hits are applied unless simulation mode is on and the shooter is a SIMULATE
                // controller; the hit count below is used up either way.
                if ((GameTestProperty.bSimulationMode == false) ||
                    (GameTestProperty.bSimulationMode == true && actorController.actor.controllerType != CharacterControllerType.SIMULATE))
                {
                    // 마지막 체인과 파츠쪽도 동일한놈이면 데미지 처리(타격) 하지 않도록 처리
                    // body And arm 처리가 되도록 함.
                    if (_chainTargetList.Count > 0 && _chainTargetList[_chainTargetList.Count - 1].CheckParts(col.transform) == true)
                    {
                        return;
                    }

                    // 최종으로 적중 처리를 판단해서 적중 처리한다.
                    if (BattleUtility.ProjectileBossParts(this, col, (BossMonsterActor)actor) == false)
                    {
                        // A rejected part hit returns before the hit count changes.
                        return;
                    }

                    // 연쇄 시킨다.
                    if (_chainCount > 1)
                    {
                        // The struck part joins the history before the search, so it is excluded
                        // as the next target.
                        AddChainTargetPartsInfo((BossMonsterActor)actor, col, _chainTargetList);
                        CheckChain();
                    }
                }
            }
            else
            {
                if ((GameTestProperty.bSimulationMode == false) ||
                    (GameTestProperty.bSimulationMode == true && actorController.actor.controllerType != CharacterControllerType.SIMULATE))
                {
                    // 마지막 체인과 동일한놈이면 데미지 처리(타격) 하지 않도록 처리
                    if (_chainTargetList.Count > 0 && _chainTargetList[_chainTargetList.Count - 1].CheckActor(actor) == true)
                    {
                        return;
                    }
                    BattleUtility.AttackProjectile(this, controller, renderList);

                    // 연쇄 시킨다.
                    if (_chainCount > 1)
                    {
                        // Same order for actors: record first, then CheckChain, which also passes
                        // the record on.
                        AddChainTargetActor(actor, _chainTargetList);
                        CheckChain();
                    }

                    if (controller == _targetActorController && _actorProjectile.homing != 0)
                    {
                        // Once the homing target itself is hit, later frames move by
                        // UpdateTrajectory instead of steering.
                        _cancelHomingByTargetPenetrate = true;
                    }
                }
            }

            if (_HitCount != -1)
            {
                // Example: hitCount 3 ends the shot on the third counted hit, exploding first if
                // explosion is set.
                _HitCount--;

                if (_HitCount <= 0 )
                {
                    CheckDestroy();
                }
            }

            // Counted even for unlimited shots, which is what raises the pierce bonus.
            ++_CurrentHitCount;
        }
        else
        {
            // gravity 를 쓰는 것은 대게 물리를 기반으로 하는 투사체 형태로 봐야 한다.
            if (_actorProjectile.gravity != 0.0f)
            {
                // Ground and other props end only gravity shots; other shots pass through them.
                CheckDestroy();
            }
        }
    }

    /// <summary>
    /// Repeats hits on an overlapping collider once per hitInterval; shots without an interval rely
    /// on entry and the raycast sweep alone.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if (_actorProjectile.hitInterval == 0)
        {
            return;
        }

        if (_HitIntervalDelay > 0.0f)
        {
            return;
        }

        OnTriggerEnter(col);
    }

    /// <summary>
    /// Debug drawing of the hit shape when bDrawAttackGizmo is on; the first call only caches the
    /// collider. Radii are scaled by localScale.x alone.
    /// </summary>
    void OnDrawGizmos()
    {
        if (GameTestProperty.bDrawAttackGizmo == false)
            return;

        if (_collider == null)
        {
            _collider = GetComponent<Collider>();
            return;
        }

        SphereCollider pSphere      = _collider as SphereCollider;
        if (pSphere != null)
        {
            Gizmos.color            = Color.red;
            Vector3 center          = pSphere.center;
            Gizmos.DrawWireSphere(transform.TransformPoint(center), pSphere.radius * transform.localScale.x);
            Gizmos.color            = Color.white;
        }

        CapsuleCollider pCapsule    = _collider as CapsuleCollider;
        if (pCapsule != null)
        {
            Vector3 start           = pCapsule.center;
            Vector3 end             = pCapsule.center;

            // Direction 0, 1 and 2 are the X, Y and Z axes; the endpoints sit half the height
            // either side of the center.
            switch (pCapsule.direction)
            {
                case 0:
                    start.x         += pCapsule.height * 0.5f;
                    end.x           -= pCapsule.height * 0.5f;
                    break;
                case 1:
                    start.y         += pCapsule.height * 0.5f;
                    end.y           -= pCapsule.height * 0.5f;
                    break;
                case 2:
                    start.z         += pCapsule.height * 0.5f;
                    end.z           -= pCapsule.height * 0.5f;
                    break;
            }

            DebugExtension.DrawCapsule(transform.TransformPoint(start), transform.TransformPoint(end), Color.red, pCapsule.radius * transform.localScale.x);
        }
        
    }
}
