/*
 * Drives one game actor: it loads the actor's action and FX JSON data, picks the ActorData for the
 * current action depth, and plays actions through SetAnimation, which resolves the action and
 * applies stamina, homing, speed and collision rules before starting the clip. Each Update builds
 * a move vector (Move or Move_Simulation), and OnMove turns it into air height, root motion, crowd
 * pushing and ground snapping. OnAnimationFrame runs an action's frame events between the previous
 * and current frame, and OnAnimationComplete picks the next action. Input methods set bits in
 * _keyId and _releaseKeyId, which key-action tables match against. actor must be set before
 * LoadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Valtevik.GameInput;

/// <summary>
/// LockOnBone
/// 카메라가 Lock-On 대상을 바라 볼 때 카메라에서 바라 보는 위치
/// </summary>
public class ActorController : MonoBehaviour
{
    public const bool ALWAYS_ON_NAV = false;

    /// <summary>
    /// When true, OnMoveGround returns at once, so the actor is never snapped to the ground height
    /// found by its downward raycast.
    /// </summary>
    public bool m_GroundIgnore;

    public Transform m_LockOnBone;
    public Transform m_EmotionBone;

    public Vector3 m_EmotionOffset;

    public Transform[] m_SubLockOnBones;

    /// <summary>
    /// Template for the shadow. LoadData clones it as a child for every actor that is not a GHOST.
    /// It skips shadow creation when this is null or a shadow already exists.
    /// </summary>
    public GameObject m_ShadowOriginal;

    /// <summary>
    /// Layer indices resolved by name in Awake. CheckHoming uses all three to decide which
    /// overlapping colliders stop a homing approach, and EnableUnitCollision toggles the colliders
    /// on the unit-collision layer.
    /// </summary>
    protected int _hideAbleLayer;
    protected int _unitCollisionLayer;
    protected int _unitLayer;

    /// <summary>
    /// Called at the end of each key-action scan in OnAnimationKeyAction with the held-key mask,
    /// and only on scans that run, that is while _keyId is non-zero.
    /// </summary>
    private OnAnimationKeyActionEndHandler onAnimationKeyActionEndHandler;
	/// <summary>
	/// Invoked when an attack entry of the current action reports at least one hit. OnHitEvent also
	/// invokes it on the attacker's controller when a projectile lands.
	/// </summary>
	public OnTargetHitHandler onTargetHitHandler;
	/// <summary>
	/// Invoked at the very end of OnAnimationComplete with the kind of the action that just ended.
	/// The many early returns in that method skip it.
	/// </summary>
	public OnAnimationCompleteHandler onAnimationCompleteHandler;

	private CharacterController _characterController;
    private ActorAnimation _actorAnimation;
    private ActorFlash _actorFlash;
    private int _areaToCreate = -1;
	private List<ActorEffect> _effectList = new List<ActorEffect>();
	/// <summary>
	/// Loop effects keyed by an effect index. A key whose value is null counts as free, so
	/// IsCreatableLoopEffectByTime allows a new effect there.
	/// </summary>
	private Dictionary<int, ActorEffect> _loopEffectListByTime = new Dictionary<int, ActorEffect>();
	/// <summary>
	/// Same keyed store as the by-time list, but SetAnimation destroys every entry and clears the
	/// store whenever the action kind actually changes.
	/// </summary>
	private Dictionary<int, ActorEffect> _loopEffectListByActionChange = new Dictionary<int, ActorEffect>();
    /// <summary>
    /// Trails keyed by name. AddActorTrail uses Dictionary.Add, so adding a second trail under an
    /// existing name throws.
    /// </summary>
    private Dictionary<string, TrailInfo> _actorTrailList = new Dictionary<string, TrailInfo>();
    /// <summary>
    /// Area ids the actor is inside. AddStayArea keeps each id at most once.
    /// </summary>
    private List<int> _stayAreaList = new List<int>();

    /// <summary>
    /// Filled once by the actorAnimation getter from the renderers under the animation's transform.
    /// </summary>
    private List<Renderer> _skinnedMeshRendererList;

    private Transform _actorDummyHead;

	/// <summary>
	/// Path followed through RunBegin and RunNextNavPoint. navMovePath is created in Awake and
	/// refilled by CalcNavMovePosition. _cornerIndex is the corner being walked to, and _navMove
	/// makes OnUpdate steer toward it.
	/// </summary>
	public NavMeshAgent navMeshAgent;
	private NavMeshPath navMovePath;
	private int _cornerIndex;
	private bool _navMove = false;

    /// <summary>
    /// _actionObject holds every depth's data. _actionData is the entry at _actionDepth and is what
    /// GetAction searches first. _actionType is derived from _actionKind by its setter.
    /// </summary>
    private ActorObject _actionObject;
	private ActorData _actionData;
    private int _actionDepth;
    private ActionType _actionType = ActionType.LAST;
	private ActionKind _actionKind = ActionKind.LAST;
	/// <summary>
	/// Parts-break camera replay. SetAniCamera sets the kind and a 0-to-1 frame window. Each
	/// OnAnimationFrame then feeds that action's effect, camera and next lists with these counters
	/// and advances both by one. SetAnimation resets the kind to LAST.
	/// </summary>
	private int _partsBreakCameraFrameCurr = 0;
	private int _partsBreakCameraFramePrev = 0;
	private ActionKind _partsBreakCameraKind = ActionKind.LAST;
    private bool _superArmorLock = false;

    /// <summary>
    /// _fxIndex indexes _fxData.actionList for the current kind, and -1 means there is no FX
    /// action. FindFxIndex sets both fields together.
    /// </summary>
    private FXObject _fxObject;
    private FXData _fxData;
    private int _fxIndex = -1;

    /// <summary>
    /// Spawn position recorded by LoadData and Restart and restored by ResetPosition.
    /// </summary>
    private Vector3 _createPosition = Vector3.zero;
    /// <summary>
    /// Turn input consumed by OnRotateController each frame and zeroed at the end of
    /// OnAnimationFrame, so it only acts for the frame in which it was set.
    /// </summary>
    private Vector3 _rotation = Vector3.zero;
    private Quaternion _smoothRotation = Quaternion.identity;

    /// <summary>
    /// Frame time chosen in Update. OnRotateController reads it to scale turn speed.
    /// </summary>
    private float _deltaTime;
    private bool _ignoreTimeScale;

    /// <summary>
    /// Action and frame that Start plays. SetAnimation also rewrites them with every action it
    /// starts.
    /// </summary>
    protected ActionKind _startAnimation = ActionKind.LAST;
    protected int _startFrame = 0;

	/// <summary>
	/// Dash queued by SetDashAnimation. OnAnimationComplete plays _dashAnimation once and resets it
	/// to LAST. _dashSpeed is a distance budget that Move spends while the action type is DASH.
	/// </summary>
	protected ActionKind _dashAnimation = ActionKind.LAST;
    protected int _dashFrame;
    protected float _dashBlend;
    protected float _dashSpeed;

    /// <summary>
    /// Homing state. A _homingAnimation other than LAST means an approach is in progress.
    /// _homingNextInfo holds the requested action to play when the approach ends. The Origin
    /// distances are the start-range limits, which LoadData may override from promotion data.
    /// </summary>
    protected ActionKind _homingAnimation = ActionKind.LAST;
    protected HomingNextInfo _homingNextInfo = new HomingNextInfo();
    protected float _homingDistanceMin;
	protected float _homingDisMinOrigin = 3f;
	protected float _homingDisMaxOrigin = 10f;
    protected float _homingDuration;
    protected float _homingSpeed;
    protected Vector3 _homingTargetPosition = Vector3.zero;
    private Vector3 _prevHomingPosition = Vector3.zero;

    /// <summary>
    /// _moveSpeed is units per second for the current action. _knockBack is a backward push budget,
    /// and _knockBackDist is a push budget along _distTrans. Move spends all three with frame time.
    /// </summary>
    protected float _jumpSpeed;
    protected float _moveSpeed;
    protected float _knockBack;
    protected float _knockBackDist;
    protected Vector3 _distTrans = Vector3.zero;

    /// <summary>
    /// Air state used by OnMove. _hittedAirPositionY is the start height, _hittedAirTargetHeight
    /// the peak, _hittedAirHeight the rise and _hittedAirProcessTime the easing progress. While
    /// _jumpStay is true, the actor is held at its height.
    /// </summary>
    protected float _hittedAirPositionY = 0f;
    protected float _hittedAirHeight = 0f;
    protected float _hittedAirTargetHeight = 0f;
    protected float _hittedAirProcessTime = 0f;
    protected HittedAirStatusType _hittedAirStatus = HittedAirStatusType.NONE;
    protected bool _jumpStay = false;
    protected float _jumpSpeedAdjustValue = 0f;
    protected Vector3 _fallAttackSpeed = Vector3.zero;

    /// <summary>
    /// Per-action flags. SetAnimation sets _movable and _hittable from the action data.
    /// OnAnimationAble recomputes _rotatable and _rotateAfer each frame, and also _hittable when
    /// the action has HIT_ABLE entries.
    /// </summary>
    protected bool _moveKey = false;
    protected bool _movable = false;
    protected bool _rotatable = false;
    protected bool _rotateAfer = false;
    protected bool _hittable = false;

    protected bool _ignoreHitAction = false;

    /// <summary>
    /// Multiplier on the time given to the animation's root-motion step in OnMove. Every
    /// SetAnimation resets it to 1.
    /// </summary>
    private float _actionStop = 1f;

    /// <summary>
    /// Turn-speed multiplier from a ROTATE_ABLE entry. For a rotate-after entry,
    /// OnAnimationComplete instead uses it as an angle in degrees for monsters.
    /// </summary>
    protected float _rotationOffset = 1f;

    /// <summary>
    /// Bit mask of held inputs. It starts at 1. RunBegin swaps bit 1 for bit 2 and RunEnd swaps
    /// back, while special, evasion and attack add 4, 8 and 16. _releaseKeyId collects bits
    /// released since the last OnUpdate, which clears it.
    /// </summary>
    protected uint _keyId = 1;
    protected uint _releaseKeyId = 0;

    /// <summary>
    /// Seconds each button has been held, where -1 means not held. The Begin methods set 0, and
    /// OnUpdate adds frame time while the value is not negative.
    /// </summary>
    protected float _attackTime = -1f;
    protected float _evasionTime = -1f;
    protected float _specialTime = -1f;

    /// <summary>
    /// Camera-relative directions recorded with run and special input. Key actions compare their
    /// keyDirect with these.
    /// </summary>
    protected CameraDirection _moveCameraDirect = CameraDirection.NONE;
    protected CameraDirection _keyCameraDirect = CameraDirection.NONE;

    /// <summary>
    /// Movement input. For a player without active AI, Move treats it as local to the actor. AI,
    /// and comrades without a target, use it as a world vector.
    /// </summary>
    protected Vector3 _moveDirect = Vector3.zero;

    /// <summary>
    /// _hittedDownTime counts down in OnUpdate. While it is above zero, a finished HIT_DOWN is
    /// replayed. A HIT_SMALL_BOUNCE after HIT_DOWN leaves the down state once the timer has run
    /// out.
    /// </summary>
    protected float _hittedDownTime = 0f;
    protected float _maxHittedDownTime = 0f;
    /// <summary>
    /// True while a SPEED_REDUCE window has lowered the play rate, so the normal rate is restored
    /// only once after leaving the window.
    /// </summary>
    public bool IsSpeedReduce = false;
    /// <summary>
    /// Key action chosen by the current scan; 0 and -1 mean none. SetAnimation clears both. A
    /// selection made before its frameAction survives across frames until ChangeAction can fire it.
    /// </summary>
    private uint _nextKeyActionId = 0;
    private int _nextKeyActionIndex = -1;
    /// <summary>
    /// Three parallel lists with one entry per combo step: key, direction, and whether the step was
    /// a hold. They are appended and cleared together and passed to the HUD combo display.
    /// </summary>
    private List<KeyId> _keyActionIdList = new List<KeyId>();
    private List<CameraDirection> _keyActionDirectionList = new List<CameraDirection>();
    private List<bool> _keyActionHoldList = new List<bool>();
    /// <summary>
    /// Makes HIT_DOWN use the stun recovery time. It is cleared when a monster's hit chain reaches
    /// HIT_HITEND_IDLE.
    /// </summary>
    protected bool _isStunned = false;
    /// <summary>
    /// Set when a HOLD_ACTION2 entry's start frame is crossed. For the player, OnAnimationComplete
    /// then plays _holdAction2PushNextActionKind instead of the data's next animation.
    /// </summary>
    protected bool _holdAction2PushedState = false;
    protected ActionKind _holdAction2PushNextActionKind = ActionKind.LAST;

    /// <summary>
    /// Attribute skill of the last SetAnimation call, null when none was given.
    /// </summary>
    private AttributeSkillData _cachedAttributeSkillData;
    protected Game3DObject.RangeEffectContainer _rangeEffectContainer = new Game3DObject.RangeEffectContainer();

    /// <summary>
    /// Transforms collected by the current attack entry. _attackIndex is that entry's index in the
    /// action's attack list, and -1 before any. Both are reset on each SetAnimation.
    /// </summary>
    private List<Transform> _attackList = new List<Transform>();
    private int _attackIndex = -1;

    /// <summary>
    /// Time.time of the last lock-on switch by joystick. SetTargetByKeyAction waits 0.7 seconds
    /// after it before switching again.
    /// </summary>
    private float _changeTarget_By_Input = 0;

    /// <summary>
    /// SPEED_REDUCE state from OnAnimationAble: whether the action has such an entry, whether the
    /// current frame is inside it, and its playback multiplier.
    /// </summary>
    private bool    _aniSpeedReduceTrigger = false;
    private bool    _aniSpeedReduceInRange = false;
    private float   _aniSpeedReduceMultipication = 0;

    /// <summary>
    /// Set while a HITEVENT_STATUSEFFECT window of the current action is open. OnHitEvent acts only
    /// then.
    /// </summary>
    protected bool _hitEvent = false;
    private ActorHitEvent _currentHitEvent;

    /// <summary>
    /// Ground layer mask for the downward raycasts, set to PropGround in Start.
    /// </summary>
    protected int _layerMask;

    /// <summary>
    /// One-frame pull toward a transform. Move applies it once and then clears the transform.
    /// </summary>
    private Transform _gravityTransform;
    private float _gravityValue = 0f;

    private Vector3 _gravity = Vector3.zero;

    /// <summary>
    /// Ground Y from the last successful ground raycast in OnMoveGround. It serves as the fallback
    /// floor when a landing check misses.
    /// </summary>
    private float _groundHeight = 0f;

    private ActorShadow _actorShadow;

    protected bool _playingHitAction = false;

    /// <summary>
    /// Ghost image pool. CreateGhostImage fills it with one clone on first use.
    /// </summary>
    private List<GhostImage> _ghostList = new List<GhostImage>();

    /// <summary>
    /// Pull toward a world position at a fixed speed. Move adds the step each frame, and
    /// OnMoveProcess clears _needApplyGravity after most moves.
    /// </summary>
    private bool _needApplyGravity;
    private Vector3 _gravityTargetPosition;
    private float _gravityVelocity;
    private Vector3 _calculatedGravityVector;

    /// <summary>
    /// Timed straight move set by MoveToTarget: velocity, stop position and seconds left.
    /// </summary>
    private bool _moveToTarget;
    private Vector3 _moveToTargetSpeed = Vector3.zero;
    private Vector3 _moveToTargetPosition = Vector3.zero;
    private float _moveToTargetRemainTime;

    public List<ActorHit> m_HitList = new List<ActorHit>();

    /// <summary>
    /// Reused builder for path and name strings. Each user clears it before appending.
    /// </summary>
    private StringBuilder cachedString = new StringBuilder();

    /// <summary>
    /// Animation received for a simulated actor. Only IDLE is acted on, by OnMove_Simulation once
    /// the actor has stopped moving.
    /// </summary>
    private ActionKind _recvActionKind = ActionKind.LAST;

    /// <summary>
    /// Facing last built from a received yAngle. It is passed to the actor even when the camera
    /// check leaves the transform unchanged.
    /// </summary>
    Quaternion _simulationRot;

    /// <summary>
    /// Stops the simulation DIE_END path from starting StartCreateDeadPet twice. The coroutine
    /// clears it when it finishes.
    /// </summary>
    private bool _processSpawnGhost = false;

    /// <summary>
    /// Transform cached in Awake. Move, CheckHoming and SetAnimation read it, so they need Awake to
    /// have run.
    /// </summary>
    public Transform cachedTransform { get; private set; }

    public OnAnimationKeyActionEndHandler GetAnimationKeyActionEndHandler()
    {
        return onAnimationKeyActionEndHandler;
    }

    public void SetAnimationKeyActionEndHandler(OnAnimationKeyActionEndHandler animationKeyActionEndHandler)
    {
        onAnimationKeyActionEndHandler = animationKeyActionEndHandler;
    }

    public bool isInPool
    { get; set; }

    /// <summary>
    /// Derives the resource folder by dropping the last underscore part of prefabName. For "A_B_C"
    /// the folder is "A_B", with action data at "&lt;actor path&gt;/A_B/A_B" and FX data at
    /// "&lt;actor path&gt;/A_B/A_B_C_FX". A name without underscores is used whole. When
    /// animationDataName is set, both files come from that name's folder instead.
    /// </summary>
    public void LoadData()
    {
        string[] split = prefabName.Split('_');
        string resPath = string.Empty;
        string newPrefabName = prefabName;

        cachedString.Remove(0, cachedString.Length);

        if (split.Length > 1)
        {
            cachedString.Append(split[0]);
            // Joins every part except the last back together with underscores.
            for (int i = 1; i < split.Length -1 ; ++i)
            {
                cachedString.AppendFormat("_{0}", split[i]);
            }

            newPrefabName = cachedString.ToString();
        }

        resPath = System.IO.Path.Combine(PathUtility.ACTOR_PATH_NAME, newPrefabName);

        cachedString.Remove(0, cachedString.Length);
        // Built now because resPath is still just the folder here; the fallback action path below
        // appends to resPath.
        cachedString.AppendFormat("{0}/{1}_FX", resPath, prefabName);

        if (!string.IsNullOrEmpty(animationDataName))
        {
            string bundleName = string.Format("{0}{1}/{2}", PathUtility.ACTOR_PATH_NAME, animationDataName, animationDataName);
            _actionObject = jRes.LoadJson<ActorObject>(bundleName);
        }
        else
        {
            resPath = resPath + "/" + newPrefabName;
            _actionObject = jRes.LoadJson<ActorObject>(resPath);
        }

        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.MISSION_CLEAR_QUEST:
                break;
            case GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED:
                break;
        }

        // Reassigning the depth through its setter refreshes _actionData against the data just
        // loaded. Without this, GetAction would keep searching the previous object's depth, or
        // nothing.
        actionDepth = _actionDepth;

        if (!string.IsNullOrEmpty(animationDataName))
        {
            string bundleName = string.Format("{0}{1}/{2}_FX", PathUtility.ACTOR_PATH_NAME, animationDataName, animationDataName);
            _fxObject = jRes.LoadJson<FXObject>(bundleName);
        }
        else
        {
            _fxObject = jRes.LoadJson<FXObject>(cachedString.ToString());
        }

        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.MISSION_CLEAR_QUEST:
                break;
            case GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED:
                break;
        }

        // Refreshed here because _fxObject has only now been loaded; the depth setter above still
        // saw the previous FX object.
        _fxData = FindFxData();

        GameResource.GetMaterialShader("VESTINEL/CHA - RimLightGhost");

        // The spawn point that ResetPosition returns to.
        createPosition = transform.position;
        smoothRotation.Set(0, 0, 0, 0);

        // When a shadow already exists, as on a second LoadData for the same object, the method
        // stops here. It then also skips the homing ranges, the warning injection and Restart.
        if (m_ShadowOriginal == null || _actorShadow != null)
            return;

        GameObject go = null;
        Vector3 pos;
        //무조건 DragonObject면 어둡게 보여서 그렇게 처리함.
        if (actor.actorType != ActorType.GHOST)
        {
            go = GameObject.Instantiate(m_ShadowOriginal) as GameObject;
            if (go == null)
                return;

            go.transform.parent = transform;
            pos = Vector3.zero;
            // The shadow is placed at the negative of the controller centre in local space.
            pos -= characterController.center;
            go.transform.localPosition = pos;
            go.transform.localRotation = m_ShadowOriginal.transform.localRotation;
            go.transform.localScale = m_ShadowOriginal.transform.localScale;

            // Keeps an ActorShadow the template already carries and adds one otherwise, then
            // initialises it.
            _actorShadow = go.GetComponent<ActorShadow>();

            if (_actorShadow == null)
                _actorShadow = go.AddComponent<ActorShadow>();
            _actorShadow.InitActorShadow();
        }

        // HomingDistanceMin 적용
        if (actor.actorType == ActorType.ARMY)
        {
            // ARMY actors are used as PlayerActor here. Homing start limits come from the
            // promotion data, with the PvP pair for PvP players. Without promotion data, the
            // defaults of 3 and 10 stay.
            PlayerActor playerActor = actor as PlayerActor;

            PromotionData promotionData = playerActor.characterData.GetPromotionData();
            { 
            if (promotionData != null)
            {
                _homingDisMinOrigin = actor.IsPvpPlayer() ? promotionData.pvpHomingDistanceMin : promotionData.homingDistanceMin;
                _homingDisMaxOrigin = actor.IsPvpPlayer() ? promotionData.pvpHomingDistanceMax : promotionData.homingDistanceMax;
            }
            }
        }

        #region MissionMonsterOnlyUseWarning
        // Monster Action
        bool Skip = false;
        // In tutorial mode, this one monster prefab is exempt from the warning injection below.
        if (QuestManager.instance != null)
        {
            if(QuestManager.instance.IsTutorialMode())
            {
                if(actor.actorType == ActorType.MONSTER)
                {
                    if(newPrefabName == "BlackdragonPather#tutorial")
                        Skip = true;
                }
            }
        }

        // For monsters in MISSION_CLEAR_QUEST, each non-gravity attack gets a WARNING next-command
        // 20 frames before it starts, clamped to frame 0. An attack at frame 50 warns at 30; one
        // at frame 12 warns at 0. OnAnimationNext turns WARNING into actorFlash.Warning for
        // monsters. The entries are appended to the loaded data each time this runs.
        if (actor.actorType == ActorType.MONSTER && GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST && Skip == false)
        {
            for (int i = _actionObject.actorDataList.Count - 1; i >= 0; --i)
            {
                ActorData actorData = _actionObject.actorDataList[i];
                for (int j = actorData.actionList.Count - 1; j >= 0; --j)
                {
                    ActorAction actorAction = actorData.actionList[j];
                    for (int k = actorAction.attackList.Count - 1; k >= 0; --k)
                    {
                        ActorAttack atkData = actorAction.attackList[k];
                        if (atkData.action == AniIdKind.ATTACK_GRAVITY)
                            continue;

                        ActorNext nextData = new ActorNext();
                        nextData.frameStart = atkData.frameStart - 20;

                        if (nextData.frameStart < 0)
                            nextData.frameStart = 0;
                        
                        nextData.action = AniIdKind.WARNING;
                        actorAction.nextList.Add(nextData);
                    }
                }
            }
        }
        #endregion

        // Restart records the position again and sets up the sub lock-on bones and the
        // controller-centre offset.
        Restart();
	}

	/// <summary>
	/// Only deactivates the object; loaded data and lists are kept for reuse.
	/// </summary>
	public void FreeData()
	{
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Per-frame step. Timers advance first. The move vector is then built and applied, which also
    /// calls actorAnimation.OnFrame, and nav steering turns toward the next corner. Release bits
    /// are cleared last, so releases recorded since the previous update are seen by everything in
    /// this update and by nothing after it.
    /// </summary>
    private void OnUpdate(float deltaTime)
    {
        if (_actorFlash != null)
            _actorFlash.OnUpdate(deltaTime);

        if (_attackTime >= 0f)
            _attackTime += deltaTime;
        if (_evasionTime >= 0f)
            _evasionTime += deltaTime;
        if (_specialTime >= 0f)
            _specialTime += deltaTime;

        if (_hittedDownTime > 0f)
            _hittedDownTime -= deltaTime;

        // Simulated actors move from the network-driven direction and speed instead of the local
        // movement rules.
        if (actor.controllerType == CharacterControllerType.SIMULATE)
        {
            Vector3 vMove = Move_Simulation(deltaTime);
            OnMove_Simulation(vMove, deltaTime);
        }
        else
        {
            Vector3 vMove = Move(deltaTime);
            OnMove(vMove, deltaTime);
        }

		// Nav walking: face the current corner and move on to the next one once within 1.2 units
		// in the XZ plane.
		if (_navMove)
		{
			Vector3 vDirect = navMovePath.corners[_cornerIndex] - transform.position;
			transform.rotation = Quaternion.LookRotation(vDirect, Vector3.up);

			float distance = GameUtility.DistanceXZ(navMovePath.corners[_cornerIndex], transform.position);
            if (distance < 1.2f)
				RunNextNavPoint();
		}

        if (_actorShadow != null)
            _actorShadow.OnUpdate();

        if (actor.controllerType == CharacterControllerType.PLAYER &&
            MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.UpdateChargingActionInfo(GetAction().actorBasic.chargingType, actorAnimation);
        }

        _releaseKeyId = 0;
    }

    public Actor actor
    { get; set; }

    /// <summary>
    /// Looked up once and cached. When the object has no CharacterController, this stays null and
    /// the lookup repeats on each access.
    /// </summary>
    public CharacterController characterController
    {
        get
        {
            if (_characterController == null)
            {
                _characterController = gameObject.GetComponent<UnityEngine.CharacterController>();
            }

            return _characterController;
        }
    }

    public Transform lockOnBone
    {
        get { return m_LockOnBone; }
        set { m_LockOnBone = value; }
    }

    public Transform[] subLockOnBones
    {
        get { return m_SubLockOnBones; }
        set { m_SubLockOnBones = value; }
    }

    public Transform emotionBone
    {
        get { return m_EmotionBone; }
        set { m_EmotionBone = value; }
    }

    public string prefabName
    { get; set; }
    public string animationDataName
    { get; set; }

    /// <summary>
    /// The first successful lookup also adds an ActorAnimation and an ActorFlash to the Animation's
    /// object if they are missing, and caches its renderer list. If no Animation is found, the
    /// getter returns null and searches again next time.
    /// </summary>
    public ActorAnimation actorAnimation
    {
        get
        {
            if (_actorAnimation == null)
            {
                // 타입에 따라 Animation의 GameObject가 다른 경우가 있어서 변경합니다.
                // SOROIYA를 예를 들었을 때는 자식 중에 Animation이 붙어 있는 경우가 있어 변경합니다.
                Animation animation = GameUtility.GetComponentInChildren<Animation>(transform);

                if (animation != null)
                {
                    _actorAnimation = animation.GetComponent<ActorAnimation>();

                    if (_actorAnimation == null)
                        _actorAnimation = animation.gameObject.AddComponent<ActorAnimation>();

                    if (_skinnedMeshRendererList == null)
                        _skinnedMeshRendererList = GameUtility.GetRendererList(_actorAnimation.transform);

                    if (_actorFlash == null)
                    {
                        _actorFlash = _actorAnimation.gameObject.GetComponent<ActorFlash>();

                        if (_actorFlash == null)
                            _actorFlash = _actorAnimation.gameObject.AddComponent<ActorFlash>();
                    }
                }
            }

            return _actorAnimation;
        }
    }

    public ActorFlash actorFlash
    {
        get { return _actorFlash; }
    }

    public List<Renderer> skinnedMeshRendererList
    {
        get { return _skinnedMeshRendererList; }
    }

    public List<ActorHit> hitList
    {
        get { return m_HitList; }
    }

    /// <summary>
    /// Looks for the head bone under three names in turn: the DummyHead effect dummy, then "Bip001
    /// Head", then "Bip01 Head". It caches the first one found and resets its local scale to one.
    /// Returns null when none exists, and repeats the search on the next access.
    /// </summary>
    public Transform actorDummyHead
    {
        get
        {
            if (_actorDummyHead == null)
            {
                _actorDummyHead = PathUtility.FindPath(transform, ((EFFECT_DUMMY)EFFECT_DUMMY.DummyHead).ToString());
                if (_actorDummyHead != null)
                { 
                    _actorDummyHead.localScale = Vector3.one;
                    return _actorDummyHead;
                }
                else
                {
                    _actorDummyHead = PathUtility.FindPath(transform, "Bip001 Head");
                    if (_actorDummyHead != null)
                    {
                        _actorDummyHead.localScale = Vector3.one;
                        return _actorDummyHead;
                    }
                    else
                    {
                        _actorDummyHead = PathUtility.FindPath(transform, "Bip01 Head");
                        if (_actorDummyHead != null)
                        {
                            _actorDummyHead.localScale = Vector3.one;
                            return _actorDummyHead;
                        }
                    }
                }
            }
            else
            {
                return _actorDummyHead;
            }
            return null;
        }
    }

    public int areaToCreate
    {
        get { return _areaToCreate; }
        set { _areaToCreate = value; }
    }

	public List<ActorEffect> effectList
	{
		get { return _effectList; }
	}

	public void AddActorEffect(ActorEffect actorEffect)
	{
		_effectList.Add(actorEffect);
	}

	/// <summary>
	/// True when the index has never been used or its effect has been set back to null.
	/// </summary>
	public bool IsCreatableLoopEffectByTime(int index)
	{
		if (!_loopEffectListByTime.ContainsKey(index))
			return true;

		if (_loopEffectListByTime[index] == null)
			return true;

		return false;
	}

	/// <summary>
	/// Stores or replaces the effect for the index.
	/// </summary>
	public void SetLoopEffectByTime(ActorEffect actorEffect, int index)
	{
		if (_loopEffectListByTime.ContainsKey(index))
			_loopEffectListByTime[index] = actorEffect;
		else
			_loopEffectListByTime.Add(index, actorEffect);
	}

	public bool IsCreatableLoopEffectByActionChange(int index)
	{
		if (!_loopEffectListByActionChange.ContainsKey(index))
			return true;

		if (_loopEffectListByActionChange[index] == null)
			return true;

		return false;
	}

	public void SetLoopEffectInActionChange(ActorEffect actorEffect, int index)
	{
		if (_loopEffectListByActionChange.ContainsKey(index))
			_loopEffectListByActionChange[index] = actorEffect;
		else
			_loopEffectListByActionChange.Add(index, actorEffect);
	}

    /// <summary>
    /// Forgets all trails without stopping them.
    /// </summary>
    public void ClearActorTrailList()
    {
        _actorTrailList.Clear();
    }

    public TrailInfo FindTrailEffect(string trailName)
    {
        if (_actorTrailList.ContainsKey(trailName) == true)
        {
            return _actorTrailList[trailName];
        }

        return null;
    }

    /// <summary>
    /// Registers every XWeaponTrail on the object under one name; objects without any are ignored.
    /// A name already registered makes Dictionary.Add throw.
    /// </summary>
    public void AddActorTrail(string trailName, GameObject trailGo, float stopSmoothly)
    {
        Xft.XWeaponTrail[] trails = trailGo.GetComponents<Xft.XWeaponTrail>();

        if (trails.Length <= 0)
            return;

        TrailInfo trailInfo = new TrailInfo();
        trailInfo.trailTrans = trailGo.transform;
        trailInfo.trailName = trailName;
        trailInfo.stopSmoothly = stopSmoothly;

        for (int i = 0; i < trails.Length; ++i)
            trailInfo.trails.Add(trails[i]);

        _actorTrailList.Add(trailName, trailInfo);
    }

    /// <summary>
    /// Moves the trail's transform to the given local position, then activates all its trails.
    /// </summary>
    public void OnActorTrail(string trailName, Vector3 pos)
    {
        if (_actorTrailList.ContainsKey(trailName))
        {
            _actorTrailList[trailName].trailTrans.localPosition = pos;
            _actorTrailList[trailName].OnTrail();
        }
    }

    /// <summary>
    /// Stops the trail smoothly only if its object is active; unknown names are ignored.
    /// </summary>
    public void OffActorTrail(string trailName)
    {
        if (_actorTrailList.ContainsKey(trailName) && _actorTrailList[trailName].trailTrans.gameObject.activeSelf == true)
        {
            _actorTrailList[trailName].OffTrail();
        }
    }

    /// <summary>
    /// Stops every registered trail whose object is active, using each trail's stopSmoothly value.
    /// </summary>
    public void OffActorTrail()
    {
        Dictionary<string, TrailInfo>.Enumerator it = _actorTrailList.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value.trailTrans.gameObject.activeSelf == true)
            {
                it.Current.Value.OffTrail();
            }
        }
    }

    /// <summary>
    /// Linear search from the end; returns the index, or -1.
    /// </summary>
    public int FindStayArea(int area)
    {
        for (int i = _stayAreaList.Count - 1; i >= 0; --i)
        {
            if (_stayAreaList[i] == area)
                return i;
        }

        return -1;
    }

    public void AddStayArea(int area)
    {
        if (FindStayArea(area) < 0)
            _stayAreaList.Add(area);
    }

    public void RemoveStayArea(int area)
    {
        int areaIndex = -1;
        if ((areaIndex = FindStayArea(area)) >= 0)
            _stayAreaList.RemoveAt(areaIndex);
    }

	/// <summary>
	/// Plans a NavMesh path and starts walking it. The agent is enabled, then disabled again if it
	/// is not on the mesh, which makes the method return false. If no path reaches the destination,
	/// the nearest mesh point within 5 units is tried. Only a complete path is walked. _cornerIndex
	/// starts at -1 so that RunNextNavPoint begins at corner 0.
	/// </summary>
	public bool CalcNavMovePosition(Vector3 destinationPos)
	{
        if (!navMeshAgent.isActiveAndEnabled)
            navMeshAgent.enabled = true;

        if (navMeshAgent.isOnNavMesh == false)
            navMeshAgent.enabled = false;

        if (!navMeshAgent.isActiveAndEnabled)
        {
            return false;
        }

        if (navMeshAgent.CalculatePath(destinationPos, navMovePath) == false)
        {
            NavMeshHit hit;

            if (NavMesh.SamplePosition(destinationPos, out hit, 5.0f, -1) == true)
            {
                navMeshAgent.CalculatePath(hit.position, navMovePath);
            }
        }

		if (navMovePath.status != NavMeshPathStatus.PathComplete)
			return false;

		_cornerIndex = -1;
		return RunNextNavPoint();
	}

	/// <summary>
	/// Advances to the next corner, skipping corners the actor already stands on, such as corner 0,
	/// which NavMeshPath sets to the path start. Past the last corner it calls RunEnd and returns
	/// false. Otherwise it faces the corner and starts a forward run flagged as nav movement.
	/// </summary>
	private bool RunNextNavPoint()
	{
		if ((++_cornerIndex) >= navMovePath.corners.Length)
		{
			RunEnd();
			return false;
		}

		Vector3 vDirect = navMovePath.corners[_cornerIndex] - transform.position;

        if (vDirect == Vector3.zero)
            return RunNextNavPoint();

        transform.rotation = Quaternion.LookRotation(vDirect, Vector3.up);

		RunBegin(CameraDirection.FORWARD, CameraDirection.FORWARD, Vector3.zero, true);
        return true;
	}

    /// <summary>
    /// Builds the set of clip names the actor can use: every depth-0 action, overridden per kind by
    /// actions of the current depth that are not synced to the base action. All other clips are
    /// removed from the ActorAnimation. A kind listed twice in depth 0 makes Dictionary.Add throw.
    /// The two logs print the counts before and after removal.
    /// </summary>
    public void SetRemoveUnusedAnimation()
    {
        if (_actionObject == null)
            return;

        List<string> assetNameList = new List<string>();
        Dictionary<ActionKind, string> actionInfo = new Dictionary<ActionKind, string>();

        //기본
        for (int i = 0; i < _actionObject.actorDataList[0].actionList.Count; i++)
        {
            actionInfo.Add(_actionObject.actorDataList[0].actionList[i].aniKind, _actionObject.actorDataList[0].actionList[i].name);
        }

        if (actionDepth > 0 && actionDepth < _actionObject.actorDataList.Count)
        {
            for (int i = 0; i < _actionObject.actorDataList[actionDepth].actionList.Count; i++)
            {
                if (_actionObject.actorDataList[actionDepth].actionList[i].actorBasic.syncBaseAction > 0)
                    continue;

                if (actionInfo.ContainsKey(_actionObject.actorDataList[actionDepth].actionList[i].aniKind))
                    actionInfo.Remove(_actionObject.actorDataList[actionDepth].actionList[i].aniKind);

                actionInfo.Add(_actionObject.actorDataList[actionDepth].actionList[i].aniKind, _actionObject.actorDataList[actionDepth].actionList[i].name);
            }
        }

        Dictionary<ActionKind, string>.Enumerator it = actionInfo.GetEnumerator();
        while (it.MoveNext())
        {
            assetNameList.Add(it.Current.Value);
        }

        GLog.Debug.Log("1111 [" + actionInfo.Count + "] [" + actorAnimation.anicount() + "]");
        actorAnimation.RemoveUnusedClip(assetNameList);
        GLog.Debug.Log("2222 [" + actionInfo.Count + "] [" + actorAnimation.anicount() + "]");
    }

	public ActorData actionData
	{
		get { return _actionData; }
	}

	/// <summary>
	/// Setting a depth outside the loaded data leaves _actionData null, after which GetAction
	/// returns null for every kind. The FX index is recomputed for the current kind either way.
	/// </summary>
	public virtual int actionDepth
	{
		get { return _actionDepth; }
		set
        {
            _actionDepth = value;

            if (_actionObject != null && actionDepth >= 0 && actionDepth < _actionObject.actorDataList.Count)
                _actionData = _actionObject.actorDataList[actionDepth];
            else
                _actionData = null;

            _fxIndex = FindFxIndex(_actionKind);
        }
	}

    public ActionType actionType
	{
		get { return _actionType; }
        set { _actionType = value; }
	}

    /// <summary>
    /// Also derives actionType and the FX index. SetAnimation and CheckStamina use this setter both
    /// to switch kinds temporarily and to revert them.
    /// </summary>
    public virtual ActionKind actionKind
    {
        get { return _actionKind; }
        set
        {
            _actionKind = value;
            actionType = GameResource.AniKind2AniType(_actionKind);
            _fxIndex = FindFxIndex(value);
        }
    }

    public bool superArmorLock
    {
        get { return _superArmorLock; }
        set { _superArmorLock = value; }
    }

    /// <summary>
    /// Preloads every sound and FX object named by the attacks, effects and sounds of all depths.
    /// ARMY actors skip actions tied to an active skill their character does not have.
    /// </summary>
    private void LoadAllocatedAssets(ActorObject actorObject)
    {
        if (actorObject == null)
            return;

        for (int i = actorObject.actorDataList.Count - 1; i >= 0; --i )
        {
            ActorData actordata = actorObject.actorDataList[i];
            for (int j = actordata.actionList.Count - 1; j >= 0; --j)
            {
                ActorAction actiondata = actordata.actionList[j];

                if (actor.actorType == ActorType.ARMY && actiondata.actorBasic.activeSkillId > 0)
                {
                    PlayerActor playerActor = actor as PlayerActor;
                    if (playerActor.characterData.FindSkillData(actiondata.actorBasic.activeSkillId) == false)
                        continue;
                }

                for (int k = actiondata.attackList.Count - 1; k >= 0; --k)
                {
                    ActorAttack attackData = actiondata.attackList[k];
                    for (int l = 0; l < attackData.combineAttackData.Count; l++)
                    {
                        if (attackData.combineAttackData[l].soundName.Length > 0)
                            jRes.LoadData_Sound<AudioClip>(attackData.combineAttackData[l].soundName);

                        if (attackData.combineAttackData[l].effectObject.name.Length > 0)
                            jRes.LoadData_FX<GameObject>(attackData.combineAttackData[l].effectObject.name);
                    }
                }

                for (int k = actiondata.effectList.Count - 1; k >= 0; --k)
                {
                    EffectInfo effectInfo = actiondata.effectList[k];

                    if (effectInfo.effectObject.name.Length > 0)
                        jRes.LoadData_FX<GameObject>(effectInfo.effectObject.name);
                }

                for (int k = actiondata.soundList.Count - 1; k >= 0; --k)
                {
                    ActorSound soundInfo = actiondata.soundList[k];

                    if (soundInfo.soundName.Length > 0)
                        jRes.LoadData_Sound<AudioClip>(soundInfo.soundName);
                }
            }
        }
    }

    /// <summary>
    /// Searches depth 0 only.
    /// </summary>
    private ActorAction GetBaseAction(ActionKind actionKind)
    {
        if (_actionObject.actorDataList[0] == null)
            return null;

        for (int actionIndex = 0; actionIndex < _actionObject.actorDataList[0].actionList.Count; actionIndex++)
        {
            if (_actionObject.actorDataList[0].actionList[actionIndex].aniKind == actionKind)
                return _actionObject.actorDataList[0].actionList[actionIndex];
        }

        return null;
    }

	public ActorAction GetAction()
	{
		return GetAction(_actionKind);
	}

    public ActorAction GetCameraAction()
    {
        return GetAction(_partsBreakCameraKind);
    }

    /// <summary>
    /// Looks in the current depth first. An action there with syncBaseAction above zero is replaced
    /// by the depth-0 action of the same kind. Kinds missing from the current depth fall back to
    /// depth 0. Null means neither depth has the kind, or no depth is selected.
    /// </summary>
    public ActorAction GetAction(ActionKind actionKind)
	{
		if (_actionData == null)
			return null;

		for (int actionIndex = 0; actionIndex < _actionData.actionList.Count; actionIndex++)
		{
            if (_actionData.actionList[actionIndex].aniKind == actionKind)
            {
               if (_actionData.actionList[actionIndex].actorBasic.syncBaseAction > 0)
                {
                    return GetBaseAction(actionKind);
                }

                return _actionData.actionList[actionIndex];
            }
        }

        ActorAction ActionFromBase =  GetBaseAction(actionKind);

        if (ActionFromBase != null)
            return ActionFromBase;
        else
            return null;

	}

    public FXObject fxObject
    {
        get { return _fxObject; }
    }

    public FXData fxData
    {
        get { return _fxData; }
    }

    /// <summary>
    /// Preloads every FX object named by the FX actions of all depths.
    /// </summary>
    private void LoadAllocatedAssets(FXObject fxObject)
    {
        if (fxObject == null)
            return;

        for (int i = fxObject.fxDataList.Count - 1; i >= 0; --i)
        {
            FXData fxData = fxObject.fxDataList[i];
            for (int j = fxData.actionList.Count - 1; j >= 0; --j)
            {
                FXAction fxAction = fxData.actionList[j];
                for (int k = fxAction.effectList.Count - 1; k >= 0; --k)
                {
                    EffectInfo effectInfo = fxAction.effectList[k];

                    if (effectInfo.effectObject.name.Length > 0)
                        jRes.LoadData_FX<GameObject>(effectInfo.effectObject.name);
                }
            }
        }
    }

    /// <summary>
    /// FX data for the current depth. Monsters whose depth is beyond the FX list fall back to the
    /// first entry; other actors get null.
    /// </summary>
    private FXData FindFxData()
    {
        if (fxObject != null && actionDepth >= 0)
        {
            if (actor.actorType == ActorType.MONSTER)
            {
                // monster dragon root
                if (actionDepth < fxObject.fxDataList.Count)
                    return fxObject.fxDataList[actionDepth];
                else
                {
                    // monster dragon 1st
                    if (fxObject.fxDataList.Count > 0)
                        return fxObject.fxDataList[0];
                }
            }
            else
            {
                if (actionDepth < fxObject.fxDataList.Count)
                    return fxObject.fxDataList[actionDepth];
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the kind in the current FX data, searching from the end so the highest matching index
    /// wins. If it is absent, depth 0's FX data is searched and, on a match, becomes _fxData. For
    /// example, at depth 1 with the kind only at index 3 of depth 0, _fxData becomes depth 0's data
    /// and 3 is returned. Returns -1 when no list has the kind.
    /// </summary>
    private int FindFxIndex(ActionKind actionKind)
    {
        _fxData = FindFxData();

        if (fxData != null)
        {
            for (int fxActionIndex = fxData.actionList.Count - 1;
                fxActionIndex >= 0;
                --fxActionIndex)
            {
                if (fxData.actionList[fxActionIndex].aniKind == actionKind)
                    return fxActionIndex;
            }
        }

        if (fxObject != null && fxObject.fxDataList != null && fxObject.fxDataList.Count > 0)
        {
            FXData firstFxData = fxObject.fxDataList[0];

            for (int fxActionIndex = firstFxData.actionList.Count - 1;
                fxActionIndex >= 0;
                --fxActionIndex)
            {
                if (firstFxData.actionList[fxActionIndex].aniKind == actionKind)
                {
                    _fxData = fxObject.fxDataList[0];
                    return fxActionIndex;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Valid only while _fxData and _fxIndex come from the same FindFxIndex call.
    /// </summary>
    protected FXAction GetFxAction()
    {
        if (_fxIndex < 0)
            return null;

        return fxData.actionList[_fxIndex];
    }

	/// <summary>
	/// End-of-SetAnimation hook for ARMY actors. While a revive is pending, DIE_END completes the
	/// revive and nothing else runs. Otherwise, DIE ends the dead animation for non-player
	/// controllers and calls CompleteQuestRankType with DoNotDie for player and comrade. DIE_END
	/// spawns the dead pet and hides the actor.
	/// </summary>
	protected void OnArmyActionLast()
	{
        if (ET_Revive.IsReviving(actor) == true)
        {
            ActionKind checkActionKind = actionKind;
            switch (checkActionKind)
            {
                case ActionKind.DIE_END:
                    ET_Revive.Revive(actor);
                    break;
            }

            if (actor.controllerType == CharacterControllerType.PLAYER &&
                MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.RefreshNextSpecialButtonInfo();

            return;
        }

        switch (actionKind)
        {
            case ActionKind.DIE:
                {
                    if (actor.controllerType != CharacterControllerType.PLAYER)
                        actor.EndDeadAnimation();

					if (actor.controllerType == CharacterControllerType.PLAYER || actor.controllerType == CharacterControllerType.COMRADE)
					{
						GameManager.instance.questManager.CompleteQuestRankType(QuestRankType.DoNotDie);
					}
					break;
                }
            case ActionKind.DIE_END:
                {
                    // 아군 부활하는곳
                    if (actor.actorType == ActorType.ARMY && actor.IsPvpPlayer() == false)
                    {
                        // Started on GameManager because this object is deactivated right after,
                        // and a coroutine on an inactive object would stop.
                        GameManager.instance.StartCoroutine(StartCreateDeadPet());
                    }
                    if (actor.controllerType == CharacterControllerType.PLAYER)
                    {
                        actor.EndDeadAnimation();
                        gameObject.SetActive(false);
                    }
                    else
                        gameObject.SetActive(false);
                }
                break;
        }

        if (actor.controllerType == CharacterControllerType.PLAYER &&
            MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.RefreshNextSpecialButtonInfo();
    }

    /// <summary>
    /// Spawns the dead pet for this actor's class at its transform, using the character's level and
    /// promotion level, or 1 for each when the actor is not a PlayerActor. Outside simulation the
    /// class comes from the player's saved character data. If there is none, the coroutine ends
    /// early and leaves _processSpawnGhost unchanged. When bundle equipment is used, the prefab
    /// bundle is downloaded first.
    /// </summary>
    IEnumerator StartCreateDeadPet()
    {
        CharacterClassType mainClassType = CharacterClassType.NONE;
        if (GameTestProperty.bSimulationMode)
        {
            mainClassType = StaticFunction.GetMainClassType(actor.GetCharacterClass());
        }
        else
        {
            CharacterData characterData = GameManager.instance.playerData.GetCharacterData(actor.GetGUID());
            if (characterData == null)
                yield break;

            mainClassType = characterData.mainClassType;
        }

        string prefabPath = CharacterData.GetCharacterDeadPetPrefabName(mainClassType);
        // 다운로드 하면서 저장이 됨.
        if (GameManager.instance.useBundleEquip)
            yield return ABDownloader.Instance.LoadBundleOfAssetAsync(prefabPath);

        int level = 1;
        int promotionlevel = 1;
        // 죽는 액터의 레벨로 생성함
        var pa = actor as PlayerActor;
        if (pa != null)
        {
            level = pa.characterData.level;
            promotionlevel = pa.characterData.promotionLevel;
        }

        yield return PlayerActor.CreateDeadPet(
            actor.teamId, 
            actor.GetGUID(), 
            actor.controllerType, 
            transform, 
            level,
            promotionlevel,
            actor.GetCharacterClass()
            );

        _processSpawnGhost = false;
    }

	/// <summary>
	/// End-of-SetAnimation hook for monsters. DIE adds the ActorDie component and stops the AI.
	/// DIE_END burns the body and refreshes the boss HUD for boss grades. While a revive is
	/// pending, this is replaced by finishing the revive on DIE_END.
	/// </summary>
	protected void OnEnemyActionLast()
	{
        if (ET_Revive.IsReviving(actor))
        {
            ActionKind checkActionKind = actionKind;
            switch (checkActionKind)
            {
                case ActionKind.DIE_END:
                    ET_Revive.Revive(actor);
                    break;
            }

            return;
        }

        ActorDie actorDie;
        switch (actionKind)
		{
            case ActionKind.DIE:
                {
                    if ((actorDie = gameObject.GetComponent<ActorDie>()) == null)
                        actorDie = gameObject.AddComponent<ActorDie>();

                    // AI를 종료 처리합니다.
                    if (actor.actorAi != null)
                        actor.actorAi.DeactiveAI(true);
                }
                break;
            case ActionKind.DIE_END:
                {
                    if ((actorDie = gameObject.GetComponent<ActorDie>()) != null)
                        actorDie.Burn(false);

                    if (actor.GetMonsterGrade() == MonsterGrade.BOSS ||
                        actor.GetMonsterGrade() == MonsterGrade.BOSS_PC)
                    {
                        MissionClearQuestHud.instance.UpdateBossUI();
                    } 
                }
                break;
        } 
	}

	public bool ignoreTimeScale
	{
		get { return _ignoreTimeScale; }
		set { _ignoreTimeScale = value; }
	}

	public Vector3 createPosition
	{
		get { return _createPosition; }
		set { _createPosition = value; }
	}

	public Vector3 rotation
	{
		get { return _rotation; }
		set { _rotation = value; }
	}

	public Quaternion smoothRotation
	{
		get { return _smoothRotation; }
		set { _smoothRotation = value; }
	}

    public void SetStartAnimation(ActionKind actionKind, int frame)
	{
		_startAnimation = actionKind;
		_startFrame = frame;
	}

	/// <summary>
	/// Queues an action that OnAnimationComplete plays next, ahead of every other next-action rule.
	/// </summary>
	private void SetDashAnimation(ActionKind actionKind, int dashFrame, float dashBlend, float dashSpeed)
	{
		_dashAnimation = actionKind;
		_dashFrame = dashFrame;
		_dashBlend = dashBlend;
		_dashSpeed = dashSpeed;
	}

    public bool IsHomingAnimation()
    {
        return _homingAnimation == ActionKind.LAST ? false : true;
    }

	public float hittedAirHeight
	{
		get { return _hittedAirHeight; }
	}

	public HittedAirStatusType hittedAirStatus
	{
		get { return _hittedAirStatus; }
	}

	public float actionStop
	{
		get { return _actionStop; }
		set { _actionStop = value; }
	}

    public bool ignoreHitAction
    {
        get { return _ignoreHitAction; }
        set { _ignoreHitAction = value; }
    }

    /// <summary>
    /// Back to only the no-movement bit held and no releases.
    /// </summary>
    public void ClearKeyInput()
    {
        _keyId = 1;
        _releaseKeyId = 0;
    }

    public float GetHittedTime()
    {
        return _hittedDownTime;
    }

    /// <summary>
    /// Sets the full duration and restarts the countdown.
    /// </summary>
    public void SetHittedDownTime(float time)
    {
        _maxHittedDownTime = time;
        _hittedDownTime = _maxHittedDownTime;
    }

    /// <summary>
    /// Once the countdown has reached zero, adding time does nothing, so this only extends a down
    /// state still in progress.
    /// </summary>
    public void AddHittedDownTime(float addedTime)
    {
        if (_hittedDownTime <= 0f) // 기절 상태
            return;

        _hittedDownTime += addedTime;
    }

    public bool isStunned
    {
        get { return _isStunned; }
        set { _isStunned = value; }
    }

    public List<Transform> attackList
    {
        get { return _attackList; }
    }

    /// <summary>
    /// PvP players read the PvP columns of the action data.
    /// </summary>
    private int GetCurrentHitAble(ActorAction action)
    {
        return actor.IsPvpPlayer() ? action.actorBasic.pvpHitAble : action.actorBasic.hitAble;
    }

    private int GetCurrentHitActionIgnore(ActorAction action)
    {
        return actor.IsPvpPlayer() ? action.actorBasic.pvpHitActionIgnore : action.actorBasic.hitActionIgnore;
    }

    /// <summary>
    /// Non-forced turns happen only while a ROTATE_ABLE window is open.
    /// </summary>
    protected void Rotate(Quaternion rot, bool force)
	{
		if (!force && !_rotatable)
			return;

		transform.rotation = rot;
    }

    /// <summary>
    /// Turns to face a direction on the XZ plane; a direction with no horizontal part is ignored.
    /// </summary>
    public void RotateToLookDirect(Vector3 rot)
    {
        if (rot.x == 0f && rot.z == 0f)
            return;

        rot.y = 0f;
        rot.Normalize();

        Rotate(Quaternion.LookRotation(rot, Vector3.up), true);
    }

    /// <summary>
    /// Applies turn input for the current frame. A zero vector only matters for a player-controlled
    /// SMART_DASH with a target, which turns toward the target. For a player without AI the input
    /// is camera-relative and is converted to world space; for others it is a world point to face.
    /// Each turn is limited to speed × _rotationOffset × frame time degrees, for example 720 × 1 ×
    /// 0.016 ≈ 11.5 per frame.
    /// </summary>
    private void OnRotateController(ActionKind action, Vector3 rot)
	{
		if (rot.x == 0f && rot.z == 0f && rot.y == 0f) //rot.Set(0f,0f, 0f) 으로 입력되는 경우가 있음. 최적화를 위해서라도 검사가 필요함
		{
            if (actor.controllerType == CharacterControllerType.PLAYER &&
                actor.actorAi.IsActive() == false)
            {
                if (action == ActionKind.SMART_DASH && actor.DebugGetTarget() != null)
                {
                    Vector3 directionToTarget = actor.GetTargetDirection();
                    directionToTarget.y = 0f;
                    directionToTarget.Normalize();

                    Quaternion rotationToTarget = Quaternion.LookRotation(directionToTarget);
                    Rotate(rotationToTarget, false);
                }
            }

            return;
		}

		if (actor.controllerType == CharacterControllerType.PLAYER &&
            actor.actorAi.IsActive() == false)
        {
            rot = CameraController.camera3d.transform.TransformDirection(rot);
            rot.y = 0f;
            rot.Normalize();
        }
        else
        {
            rot -= transform.position;
            rot.y = 0f;
            rot.Normalize();
        }

		// Kept as the full target rotation; the actual turn below is only a step toward it.
		smoothRotation = Quaternion.LookRotation(rot);
		if (transform.rotation == smoothRotation)
			return;

		// Uses the data's turn speed toward a target while the actor has one, and the free turn
		// speed otherwise.
		float speed = (!actor.HaveTarget() ? _actionData.rotateSpeed : _actionData.rotateSpeedToTarget);

		// 빠르게 회전하면 조금 느리게 전환하고 천천히 보간해서 회전합니다.
		// 이렇게 해서 방향 전환을 부드럽게 전환하는 효과를 봅니다.
		Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, smoothRotation, speed * _rotationOffset * _deltaTime);
		// A ROTATE_ABLE multiplier applies to one turn step and then drops back to 1. A
		// rotate-after multiplier is kept for OnAnimationComplete.
		if (!_rotateAfer)
			_rotationOffset = 1f;

		Rotate(newRotation, false);
    }

    /// <summary>
    /// Tells whether current stamina covers the action. Cost = (requireStamina + skill correction)
    /// × rate, where the rate is the actor's spend rate minus the skill's spend-ratio option.
    /// Comrades scale the cost by the setup factor, and fever mode halves it. For example, 20 ×
    /// (1.0 − 0.2) = 16, which is 8 for a comrade at 0.5 and 4 in fever. Returns true when spending
    /// is off, the action is missing or the cost is zero.
    /// </summary>
    public bool IsRemainStamina(ActionKind checkActionKind, BaseSkillData baseSkill = null, AttributeSkillData attributeSkill = null)
    {
        ActorAction action = GetAction(checkActionKind);

        int actionStamina = 0;

        int skillCorrectStamina = 0;
        {
            if (baseSkill != null)
                skillCorrectStamina = (int)SkillManager.GetAniEffectValue(AniEffectType.STAMINA, baseSkill, ((PlayerActor)actor).GetCharacterClass());

            if (attributeSkill != null)
                skillCorrectStamina = (int)SkillManager.GetAniEffectValue(AniEffectType.STAMINA, attributeSkill, ((PlayerActor)actor).GetCharacterClass());
        }

        // 스테미너 소모량 체크
        {
            if (GameTestProperty.bStaminaSpend && action != null &&
                action.actorBasic.requireStamina + skillCorrectStamina != 0)
            {
                float staminaRate = actor.GetStaminaSpendRate();

                if (baseSkill != null)
                {
                    staminaRate -= actor.GetSkillOptionData(baseSkill.baseSkillId, SkillOptionType.StaminaSpendRatio);
                }
                else if (baseSkill == null && attributeSkill != null)
                {
                    staminaRate -= actor.GetSkillOptionData(attributeSkill.baseSkillId, SkillOptionType.StaminaSpendRatio);
                }

                // Truncated to int, so fractional costs round toward zero.
                actionStamina = (int)((action.actorBasic.requireStamina + skillCorrectStamina) * staminaRate);

                // 코멧트의 경우 스테미너 소모량 감소
                if (actor.controllerType == CharacterControllerType.COMRADE)
                {
                    actionStamina = (int)(actionStamina * GameManager.instance.gameSetupTable.Comrade_StaminaSpendReduce);
                }

                // 과충전 상태의 경우 스테미너 소모량 1/2감소
                if (actor.statusEffect.IsFeverMode())
                {
                    actionStamina /= 2;
                }

                //스테미너를 소모하지않는 액션인경우
                if (ET_IgnoreStaminaSpend.CheckIgnore(actor, action.aniKind) == true)
                    actionStamina = 0;

                // 스테미너가 행동을 수행하기에 부족할 경우
                if (actionStamina > actor.GetStamina())
                {
                    return false;
                }
            }
        }

        return true;
    }


    /// <summary>
    /// Checks the kind already set as _actionKind. On a shortage, it sets actionKind back to
    /// backupActionKind and shows the stamina warning for the player.
    /// </summary>
    private SetAnimationReturnType CheckStamina(ActionKind backupActionKind, BaseSkillData baseSkill = null, AttributeSkillData attributeSkill = null)
    {
        if (IsRemainStamina(_actionKind, baseSkill, attributeSkill) == false)
        {
            actionKind = backupActionKind;

            if (actor.controllerType == CharacterControllerType.PLAYER)
            {
                MissionClearQuestHud.instance.SetStaminaWarnningEffect();
                MissionClearQuestHud.instance.ShowMessage(ShowMessageType.NE_Stamina);
            }

            return SetAnimationReturnType.ESETANI_STAMINA_LACK;
        }

        return SetAnimationReturnType.ESETANI_SUCCESS;
    }

    /// <summary>
    /// Same cost formula as IsRemainStamina, but it also spends. Outside fever mode it spends SP
    /// for the base and attribute skills, then the stamina cost. On a shortage nothing is spent and
    /// actionKind is set to backupActionKind. Skill stamina corrections are read only while the
    /// mission HUD exists.
    /// </summary>
    private SetAnimationReturnType SetStamina(ActionKind backupActionKind, BaseSkillData baseSkill, AttributeSkillData attributeSkill = null)
    {
        ActorAction action = GetAction();

        int actionStamina = 0;

        int skillCorrectStamina = 0;

		if(MissionClearQuestHud.instance != null)
		{
            if (baseSkill != null)
            {
                skillCorrectStamina = (int)SkillManager.GetAniEffectValue(AniEffectType.STAMINA, baseSkill, ((PlayerActor)actor).GetCharacterClass());
                StaticFunction.SkillTestLog(skillCorrectStamina, baseSkill.baseSkillId, AniEffectType.STAMINA, action.aniKind);
            }

            if (attributeSkill != null)
            {
                skillCorrectStamina = (int)SkillManager.GetAniEffectValue(AniEffectType.STAMINA, attributeSkill, ((PlayerActor)actor).GetCharacterClass());
                StaticFunction.SkillTestLog(skillCorrectStamina, attributeSkill.attributeSkillId, AniEffectType.STAMINA, action.aniKind);
            }
        }

        // 스테미너 소모량 체크
        {
            if (GameTestProperty.bStaminaSpend && action != null &&
                action.actorBasic.requireStamina + skillCorrectStamina != 0)
            {
                float staminaRate = actor.GetStaminaSpendRate();

                if (baseSkill != null)
                {
                    staminaRate -= actor.GetSkillOptionData(baseSkill.baseSkillId, SkillOptionType.StaminaSpendRatio);
                }
                else if (baseSkill == null && attributeSkill != null)
                {
                    staminaRate -= actor.GetSkillOptionData(attributeSkill.baseSkillId, SkillOptionType.StaminaSpendRatio);
                }

                actionStamina = (int)((action.actorBasic.requireStamina + skillCorrectStamina) * staminaRate);

                // 코멧트의 경우 스테미너 소모량 감소
                if (actor.controllerType == CharacterControllerType.COMRADE)
                {
                    actionStamina = (int)(actionStamina * GameManager.instance.gameSetupTable.Comrade_StaminaSpendReduce);
                }

                // 과충전 상태의 경우 스테미너 소모량 1/2감소
                if (actor.statusEffect.IsFeverMode())
                {
                    actionStamina /= 2;
                }

                //스테미너를 소모하지않는 액션인경우
                if (ET_IgnoreStaminaSpend.CheckIgnore(actor, action.aniKind) == true)
                    actionStamina = 0;

                // 스테미너가 행동을 수행하기에 부족할 경우
                if (actionStamina > actor.GetStamina())
                {
                    actionKind = backupActionKind;
                    MissionClearQuestHud.instance.SetStaminaWarnningEffect();
                    MissionClearQuestHud.instance.ShowMessage(ShowMessageType.NE_Stamina);
                    return SetAnimationReturnType.ESETANI_STAMINA_LACK;
                }
            }
        }

        // SP_SPHERE 소모
        {
            // Both skills' SP costs are spent when both skills are given.
            if (baseSkill != null && actor.statusEffect.IsFeverMode() == false)
            {
                int actionSP = (int)SkillManager.GetAniEffectValue(AniEffectType.SP_SPHERE, baseSkill, ((PlayerActor)actor).GetCharacterClass());
                if (actionSP != 0)
                {
                    StaticFunction.SkillTestLog(actionSP, baseSkill.baseSkillId, AniEffectType.SP_SPHERE, action.aniKind);
                    PlayerActor playerActor = actor as PlayerActor;
                    playerActor.AddSP(-actionSP);
                }
            }

            if (attributeSkill != null && actor.statusEffect.IsFeverMode() == false)
            {
                int actionSP = (int)SkillManager.GetAniEffectValue(AniEffectType.SP_SPHERE, attributeSkill, ((PlayerActor)actor).GetCharacterClass());
                if (actionSP != 0)
                {
                    StaticFunction.SkillTestLog(actionSP, attributeSkill.attributeSkillId, AniEffectType.SP_SPHERE, action.aniKind);
                    PlayerActor playerActor = actor as PlayerActor;
                    playerActor.AddSP(-actionSP);
                }
            }
        }

        // 스테미너 차감
        if (actionStamina != 0)
        {
            actor.AddStamina(-actionStamina);
        }

        return SetAnimationReturnType.ESETANI_SUCCESS;
    }

    public AttributeSkillData cachedAttributeSkillData
    {
        get { return _cachedAttributeSkillData; }
    }

    /// <summary>
    /// Switches the actor to an action. The requested action passes through homing, hit-down,
    /// freeze and sleep rules, and each can replace it with another kind. Stamina is checked before
    /// homing and spent afterwards, unless a homing approach is starting. Effects, attack state,
    /// loop effects and combo lists are then reset, and speed and hit/move flags are set from the
    /// data. Finally the clip plays, blended, or only re-timed for a repeat of the same kind.
    /// </summary>
    public SetAnimationReturnType SetAnimation(ActionKind kind, int frame = 0, float blend = 0.1f, float inStartTime = 0f, float inBreakTime = 0f, BaseSkillData baseSkill = null, AttributeSkillData attributeSkill = null, bool checkClearKeyId = true, bool sendNestPlayer = true)
    {
        // Simulated actors are driven by SetAnimation_Simulation. Here they only accept actions
        // while a cutscene plays or no 3D camera exists; otherwise they report success without
        // changing anything.
        if (actor.controllerType == CharacterControllerType.SIMULATE)
        {
            if (CameraController.camera3d != null && !CameraController.camera3d.IsPlayingCutScene())
                return SetAnimationReturnType.ESETANI_SUCCESS;
        }

        // A new action starts with no pending key action and no HOLD_ACTION2 press.
        _nextKeyActionId = 0;
        _nextKeyActionIndex = -1;

        _holdAction2PushedState = false;

        // Leaving a parts-break camera replay restores the normal time scale.
        if (_partsBreakCameraKind != ActionKind.LAST)
            TimerManager.instance.timeScale = 1f;

        _partsBreakCameraKind = ActionKind.LAST;

        // Turns off the previous action's trails; at this point the FX index still refers to the
        // previous kind.
        FXAction fxAction = GetFxAction();
        if (fxAction != null)
            OffActorTrail();

        // The previous kind is used later for the stamina revert, the hit-down rules, loop-effect
        // cleanup, the blend choice and the hold check.
        ActionKind prevActionKind = actionKind;
        actionKind = kind;
        ActorAction action = GetAction();

        // An unknown kind falls back to IDLE when the data has it; the result is still FAILED.
        if (action == null)
        {
            GLog.Debug.LogWarning("Can't Find ActionKind : " + actionKind);

            if (GetAction(ActionKind.IDLE) != null)
                SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);

            return SetAnimationReturnType.ESETANI_FAILED;
        }

        // On a shortage, CheckStamina has already reverted actionKind to the previous kind.
        if (CheckStamina(prevActionKind, baseSkill, attributeSkill) == SetAnimationReturnType.ESETANI_STAMINA_LACK)
        {
            return SetAnimationReturnType.ESETANI_STAMINA_LACK;
        }

        // Homing start. With no approach running and a target present, the minimum range is the
        // origin plus the target radius capped at 1.5. The maximum is the origin maximum plus the
        // full radius, so origins 3 and 10 with radius 2 give 4.5 and 12. A target 8 away starts
        // homing; with move speed 5 and homingSpeedRate 2 that is 10 units/s for 0.8 s. The
        // requested action is saved, and the homing action plays instead.
        if (action.actorBasic.homingable != 0 && action.aniKind != _homingAnimation) //짧은 시간에 강제로 애니메이션이 바뀌는 경우 homingable 여부를 다시 확인하지 않도록 직전 homing animation이 동일한 경우는 스킵처리한다.)
        {
            if (_homingAnimation == ActionKind.LAST &&
                actor.HaveTarget())
            {
                Actor targetActor = actor.DebugGetTarget();
                
                _homingDistanceMin = _homingDisMinOrigin + (1.5f > targetActor.radius ? targetActor.radius : 1.5f);

                Vector3 targetPosition = actor.GetTargetTransform().position;
                targetPosition.y = transform.position.y;
                Vector3 currentPosition = cachedTransform.position;
                float distance = GameUtility.DistanceXZ(targetPosition, currentPosition);

                if (_homingDistanceMin < distance)
                {
                    if(_homingDisMaxOrigin + targetActor.radius > distance)
                    {
                        ActionKind actionKindCheck = this.actionKind;
                        switch (actionKindCheck)
                        {
                            case ActionKind.ATTACK_01:
                            case ActionKind.SKILL_01:
                                _keyActionIdList.Clear();
                                _keyActionDirectionList.Clear();
                                _keyActionHoldList.Clear();
                                break;
                        }

                        _homingAnimation = GameManager.instance.gameSetupTable.HOMING_ACTION_TYPE;
                        _homingNextInfo = new HomingNextInfo(kind, frame, blend, inStartTime, inBreakTime, baseSkill);
                        _homingSpeed = actor.GetMoveSpeed() * action.actorBasic.homingSpeedRate;
                        _homingDuration = distance / _homingSpeed;
                        _homingTargetPosition = targetPosition;
                        _homingTargetPosition.y = 0f;
                        _prevHomingPosition = Vector3.zero;

                        RotateToLookDirect(targetPosition - this.transform.position);

                        this.actionKind = _homingAnimation;
                        action = GetAction();
                        frame = 0;
                        blend = 0.2f;
                        inStartTime = 0f;
                        inBreakTime = 0f;
                    }
                }
            }
            else
            {
                // A homingable action ends homing when it arrives while an approach is already
                // running, as when SetHomingNextAnimation plays the saved action, or when there is
                // no target.
                _homingAnimation = ActionKind.LAST;
                _homingNextInfo = new HomingNextInfo();
                _homingDuration = 0;
                _homingSpeed = 0;
                _homingTargetPosition = Vector3.zero;
            }
        }

        // Revive actions never count as homing.
        if (action.aniKind == ActionKind.REVIVE || 
            action.aniKind == ActionKind.REVIVE_01 || 
            action.aniKind == ActionKind.REVIVE_02)
            _homingAnimation = ActionKind.LAST;

        switch (actionKind)
        {
            case ActionKind.HIT_SMALL_BOUNCE:
                // A bounce after a HIT_DOWN whose down time has run out goes to HIT_DOWN's next
                // animation instead.
                if (prevActionKind == ActionKind.HIT_DOWN && _hittedDownTime <= 0f)
                {
                    ActorAction nextAction = GetAction(ActionKind.HIT_DOWN);
                    if (nextAction != null)
                    {
                        actionKind = nextAction.actorBasic.nextAnimation;
                        action = GetAction();
                    }
                }
                break;
            case ActionKind.HIT_DOWN:
                // The down timer starts only when HIT_DOWN is entered from a kind other than
                // itself or HIT_SMALL_BOUNCE. Replays and bounces therefore keep counting down the
                // same time. Stunned actors use the stun recovery time.
                if (prevActionKind != actionKind && prevActionKind != ActionKind.HIT_SMALL_BOUNCE)
                {
                    if (isStunned)
                        SetHittedDownTime(actor.GetStunRecoveryTime());
                    else
                        SetHittedDownTime(_actionData.hittedDownTime);
                }
                break;
			case ActionKind.HIT_GETUP:
				{
					_hittedAirStatus = HittedAirStatusType.NONE;
				}
                break;
            case ActionKind.HIT_AIR_LOOP:
                break;
            default:
                {
                    // Jump strength scaled by the actor's X scale.
                    _jumpSpeed = action.actorBasic.jump * transform.localScale.x;
                }
                break;
        }

        switch (actionKind)
        {
            case ActionKind.DIE:
            case ActionKind.DIE_GETUP:
                break;
            case ActionKind.DIE_END:
                // A DIE_END with play rate 0 is shown as its last frame. With 60 frames at 30 fps,
                // it starts at frame 59, 59/30 ≈ 1.97 s in.
                if (action.actorBasic.aniPlaySpeedRate == 0)
                {
                    frame = action.actorBasic.frame - 1;
                    inStartTime = frame / actorAnimation.GetFrameRate(action.name);
                }
                break;
            default:
                // ET_Freeze가 걸렸을 경우 IDLE 액션 이외의 모든 액션는 불가능함.
                if (ET_Freeze.IsEnable(actor) == true)
                {
                    // Under Freeze, a non-IDLE request becomes a paused IDLE, and every request
                    // reports FAILED.
                    if (actionKind != ActionKind.IDLE)
                    {
                        actionKind = ActionKind.IDLE;

                        action = GetAction();
                        actorAnimation.Play(0, true);

                        _moveSpeed = 0;
                    }

                    return SetAnimationReturnType.ESETANI_FAILED;
                }
                // Revive-by-touch blocks every action other than the death kinds. Sleep turns any
                // other action into HIT_DOWN.
                if (ET_ReviveByTouchCount.IsEnable(actor) == true)
                {
                    return SetAnimationReturnType.ESETANI_FAILED;
                }
                else if(ET_Sleep.IsEnable(actor) == true && actionKind != ActionKind.HIT_DOWN)
                {
                    actionKind = ActionKind.HIT_DOWN;
                    action = GetAction();
                }
                break;
        }

        // 호밍액션은 소모처리 하지 않습니다.
        // 서버 쪽에 문의하여 처리합니다.
        if (_homingAnimation == ActionKind.LAST)
        {
            // Stamina and SP are spent here, after every kind substitution above.
            if (SetStamina(actionKind, baseSkill, attributeSkill) == SetAnimationReturnType.ESETANI_STAMINA_LACK)
            {
                return SetAnimationReturnType.ESETANI_STAMINA_LACK;
            }
        }

		// Player skill uses are reported to the mission's action analysis as job events. Skills
		// from actions that are not normal attacks also count as a generic Skill_Use.
		if (actor.controllerType == CharacterControllerType.PLAYER)
		{
			MissionClearQuestModeController workingcontroller = GameManager.instance.currentGameModeController as MissionClearQuestModeController;

			if (workingcontroller != null)
			{
                if (baseSkill != null)
                {
                    workingcontroller.actionAnalysisManager.OnEventRequestJob(RequestJobTermsType.Target_Skill_Use, baseSkill.baseSkillId.ToString(), 1);
                }

                if (attributeSkill != null)
                {
                    workingcontroller.actionAnalysisManager.OnEventRequestJob(RequestJobTermsType.Target_Skill_Use, attributeSkill.attributeSkillId.ToString(), 1);
                }

                if (baseSkill != null || attributeSkill != null)
                {
                    if (action.actorBasic.normalAttack == 0)
                    {
                        workingcontroller.actionAnalysisManager.OnEventRequestJob(RequestJobTermsType.Skill_Use, "NONE", 1);
                    }
                }
			}
		}

        _cachedAttributeSkillData = attributeSkill;

        SetStartAnimation(actionKind, frame);

        // 모드 액션의 시작 지시가 있을 때, 대응하는 조건에 Active 상태일 경우 Inactive한다.
        ET_ModifyGroupLevelByAction.CheckAction(actor, actionKind);

        // Drops the camera speed layers this actor pushed with SPEED_RANGE or SKILL_SLOW during
        // the previous action, so a slowdown cannot outlive it.
        if (CameraController.camera3d != null)
        {
            switch (actor.actorType)
            {
                case ActorType.ARMY:
                    CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ARMY, actor.GetGUID());

                    if (actor.controllerType == CharacterControllerType.PLAYER)
                        CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ARMY, actor.GetGUID());

                    break;
                case ActorType.MONSTER:
                    CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ENEMY, actor.GetGUID());
                    CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ENEMY, actor.GetGUID());
                    break;
            }
        }

        switch (actionType)
        {
            case ActionType.HIT:
                // Treating the previous kind as LAST makes a repeated hit restart its clip instead
                // of being taken as a hold. It also always clears the loop effects tied to action
                // change.
                prevActionKind = ActionKind.LAST;
                actor.actorController.SetPlayingHitAction(true);
				if (actor.controllerType == CharacterControllerType.PLAYER)
					CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
                break;
            case ActionType.DIE:
				if (actor.controllerType == CharacterControllerType.PLAYER)
					CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
				break;
        }

        // Effect 삭제를 합니다.
        for (int effectIndex = effectList.Count - 1; effectIndex >= 0; --effectIndex)
            effectList[effectIndex].OnDestroy();
        effectList.Clear();

        _rangeEffectContainer.ClearRangeEffect();

        // Every action starts with root motion at its full rate.
        actionStop = 1f;

        _attackIndex = -1;
        _attackList.Clear();

        actor.ClearTrustConditionResult();

        // Loop effects meant to last until the action changes are destroyed only when the kind
        // really changes.
        if (prevActionKind != actionKind && 0 < _loopEffectListByActionChange.Count)
        {
            Dictionary<int, ActorEffect>.Enumerator it = _loopEffectListByActionChange.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Value != null)
                    it.Current.Value.ProcessDestroy();
            }

            _loopEffectListByActionChange.Clear();
        }

        if (actorFlash != null)
            actorFlash.HitWaitTimes(0f);

        // 액션시에만 바인딩을 초기화 합니다. 아닐 때는 예약 시킵니다.
        if (checkClearKeyId)
        {
            // Combo lists are reset as follows. Idle and move clear them unless a homing approach
            // is running, and evasion always clears them. Attacks and skills clear them only on
            // their first step, so later combo steps keep adding to the displayed chain.
            switch (actionType)
            {
                case ActionType.IDLE:
                case ActionType.MOVE:
                    if (!IsHomingAnimation())
                    {
                        _keyActionIdList.Clear();
                        _keyActionDirectionList.Clear();
                        _keyActionHoldList.Clear();
                    }
                    break;
                case ActionType.EVASION:
                    _keyActionIdList.Clear();
                    _keyActionDirectionList.Clear();
                    _keyActionHoldList.Clear();
                    break;
                case ActionType.ATTACK:
                case ActionType.SKILL:
                    {
                        ActionKind actionKindCheck = this.actionKind;
                        switch (actionKindCheck)
                        {
                            case ActionKind.ATTACK_01:
                            case ActionKind.SKILL_01:
                                _keyActionIdList.Clear();
                                _keyActionDirectionList.Clear();
                                _keyActionHoldList.Clear();
                                break;
                        }
                    }
                    break;
            }
        }

        // 이동속도 계산
        float skillCorrectSpeed = 0;

		if (MissionClearQuestHud.instance != null)
		{
            if (baseSkill != null)
            {
                skillCorrectSpeed = SkillManager.GetAniEffectValue(AniEffectType.MOVE_SPEED, baseSkill, ((PlayerActor)actor).GetCharacterClass());
                StaticFunction.SkillTestLog(skillCorrectSpeed, baseSkill.baseSkillId, AniEffectType.MOVE_SPEED, action.aniKind);
            }

            if (attributeSkill != null)
            {
                skillCorrectSpeed = SkillManager.GetAniEffectValue(AniEffectType.MOVE_SPEED, attributeSkill, ((PlayerActor)actor).GetCharacterClass());
                StaticFunction.SkillTestLog(skillCorrectSpeed, attributeSkill.attributeSkillId, AniEffectType.MOVE_SPEED, action.aniKind);
            }
        }

        // Units per second = actor speed × (action move + skill correction) × X scale, for example
        // 5 × (1.2 + 0.3) × 1 = 7.5. Hold sets it to zero.
        _moveSpeed = actor.GetMoveSpeed();
        _moveSpeed *= (action.actorBasic.move + skillCorrectSpeed) * transform.localScale.x;

        if (ET_Hold.IsEnable(actor) == true)
        {
            _moveSpeed = 0;
        }

		// During homing, the approach takes the saved action's hit flag, so it is as hittable as
		// the action it leads into.
		_hittable = (GetCurrentHitAble(action) == 0 ? false : true);

        if (IsHomingAnimation())
        {
            ActorAction homingNextAction = GetAction(_homingNextInfo.homingNextAnimation);
            if (GetCurrentHitAble(action) != GetCurrentHitAble(homingNextAction))
            {
                _hittable = (GetCurrentHitAble(homingNextAction) == 0 ? false : true);
            }
        }

        _movable = (action.actorBasic.moveAble == 0 ? false : true);
		_rotatable = false;
        _ignoreHitAction = (GetCurrentHitActionIgnore(action) == 0 ? false : true);

		_hitEvent = false;

        // Actions that ignore colliders, and a dying monster, turn colliders into triggers and
        // switch off unit collision. OnAnimationComplete restores this only for ignoreCollider
        // actions.
        if (action.actorBasic.ignoreCollider != 0 || actor.actorType == ActorType.MONSTER && actionKind == ActionKind.DIE)
        {
            actor.SetAllCollisionTrigger(true);
            EnableUnitCollision(false);
        }

        // Applies the frame-0 windows and any pending turn input before the first frame event.
        OnAnimationAble(action.ableList, 0);
        OnRotateController(action.aniKind, _rotation);

        // Passed to Play as the length in frames, or -1 when isFrame is 0.
        int length = action.actorBasic.frame;
        if (action.actorBasic.isFrame == 0)
            length = -1;

        // Play rate = base rate plus the normal-attack speed stat, plus the skill's animation
        // speed and option for players. Move actions and SKILL_42 are then scaled by 1 + move
        // speed rate, and PvP players by the class move or attack rate. For example, 1.0 + 0.2 =
        // 1.2, and a 10% move bonus gives 1.32.
        float aniPlaySpeedRate = action.actorBasic.aniPlaySpeedRate;

        if(action.actorBasic.normalAttack != 0)
        {
            aniPlaySpeedRate += actor.GetFloatStat(FloatStatType.NormalAttackSpeedAddRate, actor, null);
        }

        if(actor is PlayerActor)
        {
            float skillCorrectPlayRate = 0;

            if(MissionClearQuestHud.instance != null)
            {
                if (baseSkill != null)
                {
                    skillCorrectPlayRate = SkillManager.GetAniEffectValue(AniEffectType.ANI_SPEED, baseSkill, ((PlayerActor)actor).GetCharacterClass());
                    aniPlaySpeedRate += skillCorrectPlayRate;
                    aniPlaySpeedRate += actor.GetSkillOptionData(baseSkill.baseSkillId, SkillOptionType.AniSpeedRatio);

                    StaticFunction.SkillTestLog(skillCorrectPlayRate, baseSkill.baseSkillId, AniEffectType.ANI_SPEED, action.aniKind);
                }

                if (attributeSkill != null)
                {
                    skillCorrectPlayRate += SkillManager.GetAniEffectValue(AniEffectType.ANI_SPEED, attributeSkill, ((PlayerActor)actor).GetCharacterClass());
                    aniPlaySpeedRate += skillCorrectPlayRate;
                    aniPlaySpeedRate += actor.GetSkillOptionData(attributeSkill.baseSkillId, SkillOptionType.AniSpeedRatio);

                    StaticFunction.SkillTestLog(skillCorrectPlayRate, attributeSkill.attributeSkillId, AniEffectType.ANI_SPEED, action.aniKind);
                }
            }
        }

        if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
        {
            aniPlaySpeedRate *= 1f + actor.GetFloatStat(FloatStatType.Move_SpeedRate, actor, null);
        }

        if (actor.IsPvpPlayer())
        {
            if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
            {
                aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetMoveSpeedRate(((PvpPlayerActor)actor).characterData.classType);
            }
            else if (actionType == ActionType.ATTACK || actionType == ActionType.SKILL)
            {
                aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetAttackSpeedRate(((PvpPlayerActor)actor).characterData.classType);
            }
        }

        // In simulation, the local player broadcasts its new action, and the host broadcasts
        // monsters' actions with their AI speed rate.
        if (GameTestProperty.bSimulationMode)
        {
            if (sendNestPlayer)
            {
                if (actor.controllerType == CharacterControllerType.PLAYER)
                {
                    SimulationManager.instance.UpdatePlayAnimation(
                        transform.rotation.eulerAngles.y, 
                        transform.position.x, 
                        transform.position.z, 
                        1f, 
                        actionKind, 
                        frame, 
                        blend, 
                        true, 
                        actor.GetGUID(), 
                        baseSkill, 
                        attributeSkill);
                }
                else if (SimulationManager.instance.bHost && actor.actorType == ActorType.MONSTER)
                {
                    SimulationManager.instance.UpdatePlayAnimation(
                        transform.rotation.eulerAngles.y, 
                        transform.position.x, 
                        transform.position.z, 
                        actor.actorAi.GetAiSpeedRate(), 
                        actionKind, 
                        frame, 
                        blend, 
                        false, 
                        actor.GetGUID(), 
                        null, 
                        null);
                }
            }
        }

        if (actor.controllerType == CharacterControllerType.PLAYER &&
            MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.RefreshChargingActionInfo(action.actorBasic.chargingType);
        }

        // Setting the same kind again keeps the clip running and only updates its rate. A
        // different kind plays from the given frame, and blending is dropped when the two actions
        // differ in bipedCenter.
        bool isHoldAction = (prevActionKind == actionKind) ? true : false;

        if (isHoldAction)
        {
            actorAnimation.Play(aniPlaySpeedRate, true);
        }
        else
        {
			var prevAction = GetAction(prevActionKind);
			if (prevAction != null &&
                action.actorBasic.bipedCenter != prevAction.actorBasic.bipedCenter)
                blend = 0;

            actorAnimation.Play(action.name, frame, length, 
                action.actorBasic.bipedCenter == 1 ? true : false, 
                action.actorBasic.bipedMove == 1 ? true : false, 
                false, 
                aniPlaySpeedRate, 
                blend, 
                inStartTime, 
                inBreakTime);
        }

        // Type-specific death and revive handling runs after the clip has started.
        switch (actor.actorType)
        {
            case ActorType.ARMY:
                OnArmyActionLast();
                break;
            case ActorType.MONSTER:
                OnEnemyActionLast();
                break;
            case ActorType.GHOST:
                break;
        }

        // Tutorial triggers fire when the tutorial target monster starts its tracked action, and
        // when the player starts any kind in the EVASION_FRONT to EVASION_RIGHT_DASH enum range.
        if( actor.actorType == ActorType.MONSTER )
        {
            if (GameManager.instance.missionController != null &&
                actor == GameManager.instance.missionController.teamManager.tutorialTargetMonster &&
                _actionKind == GameManager.instance.missionController.teamManager.tutorialTargetMonsterAction)
            {
                EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TARGET_MONSTER_START_ACTION");
            }
        }
        else if ( actor.actorType == ActorType.ARMY )
        {
            if ( QuestManager.instance.IsTutorialMode() == true && 
                 ( _actionKind >= ActionKind.EVASION_FRONT && _actionKind <= ActionKind.EVASION_RIGHT_DASH ) )
            {
                EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TUTORIAL_EVASION_PASS");
            }
        }

        return SetAnimationReturnType.ESETANI_SUCCESS;
    }

	/// <summary>
	/// Handles a completed action for hit chains and AI. While a hit action leads into another hit
	/// action, the chain continues and false is returned; finishing HIT_GETUP that way also pops
	/// the airborne status. Otherwise the hit-playing flag is cleared and the AI may take over,
	/// returning true if it did.
	/// </summary>
	private bool OnAnimationCompleteAI()
	{
		if (actionType == ActionType.HIT)
		{
			ActorAction currectAction = GetAction();
			if (GameResource.AniKind2AniType(currectAction.actorBasic.nextAnimation) == ActionType.HIT)
			{
                ActionKind actionKindCheck = actionKind;
                switch (actionKindCheck)
                {
                    case ActionKind.HIT_GETUP:
                        {
                            if (actor.actorAi != null)
                                actor.actorAi.PopAbnormalStatus(ActorAi.EAIABNORMAL_STATUS.AIAbStatus_AirBorne);
                        }
                        break;
                }
                
				return false;
			}
		}

		actor.actorController.SetPlayingHitAction(false);

		ActorAction action = GetAction();
		if (actor.actorAi != null && actor.actorAi.OnAnimationCompleteAI(action.aniKind))
			return true;

		return false;
	}

	/// <summary>
	/// Finishing a jump or air attack clears the hold-in-air flag. If the actor is grounded and
	/// falling, it plays JUMP_LAND and returns true. Finishing JUMP_LAND resets the air status.
	/// </summary>
	private bool OnAnimationCompleteLand()
	{
		switch (actionKind)
		{
            case ActionKind.JUMP_01_LOOP:
            case ActionKind.JUMP_02:
            case ActionKind.JUMP_02_LOOP:
            case ActionKind.JUMP_ATTACK_01:
            case ActionKind.JUMP_ATTACK_02:
            case ActionKind.JUMP_ATTACK_03:
            case ActionKind.JUMP_ATTACK_04:
            case ActionKind.JUMP_ATTACK_05:
            case ActionKind.JUMP_ATTACK_06:
            case ActionKind.JUMP_ATTACK_07:
            case ActionKind.JUMP_ATTACK_08:
            case ActionKind.JUMP_ATTACK_09:
            case ActionKind.JUMP_ATTACK_10:
            case ActionKind.JUMP_DASH_FORWARD:
            case ActionKind.JUMP_DASH_RIGHT:
            case ActionKind.JUMP_DASH_LEFT:
            case ActionKind.JUMP_DASH_BACK:
            {
				_jumpStay = false;

				if (characterController.isGrounded && _hittedAirStatus == HittedAirStatusType.FALL)
				{
					SetAnimation(ActionKind.JUMP_LAND, 0, 0, 0, 0);
					return true;
				}
			}
			break;
			case ActionKind.JUMP_LAND:
			{
				_hittedAirStatus = ActorController.HittedAirStatusType.NONE;
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Chooses what follows a finished action, in this order: monster custom actions return to IDLE
	/// with AI, camera and UI special cases, collider and turn-around restores, a queued dash,
	/// dead-monster handling, landing, depth change, AI, then the data's next animation. Monsters
	/// chain hit actions under down-time rules. Players may swap in a HOLD_ACTION2 choice, fall
	/// back to IDLE when stamina is short, and record hold combo steps.
	/// </summary>
	public void OnAnimationComplete()
	{
        ActorAction action = GetAction();
        if (action == null)
            return;

        if (actor.actorType == ActorType.MONSTER)
        {
            MonsterActor monsterActor = (MonsterActor)actor;

            // A monster's custom action ends by restarting its AI and going idle.
            if (monsterActor.customActionKind == action.aniKind)
            {
                monsterActor.ActiveAI(true);

                if (actor.controllerType == CharacterControllerType.SIMULATE)
                {
                    SetAnimation_Simulation(transform.rotation.eulerAngles.y, ActionKind.IDLE, 0, 0.1f, 0f, 0f, 0, 0);
                }
                else
                {
                    SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);
                }

                return;
            }
        }

        // Kept because later SetAnimation calls change the current kind; the force-camera check
        // and the completion handler need the kind that finished.
        ActionKind actionKindCheck = action.aniKind;
        if (CameraController.camera3d != null)
        {
            switch (CameraController.camera3d.specialCamType)
            {
                case Camera3DMove.ESpecialCam_Type.Skill:
				{
					if (actor.controllerType == CharacterControllerType.PLAYER)
					{
						CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Skill);
					}
				}
                    break;

                case Camera3DMove.ESpecialCam_Type.Target:
				{
					if (CameraController.camera3d.targetActor != null && CameraController.camera3d.targetActor == actor)
					{
						CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Target);
					}
				}
                    break;
            }
        }

        if (action.aniKind == ActionKind.ADVANCED)
        {
            WindowAdvanced window = WindowManager.instance.PeekWindow<WindowAdvanced> ();
            if (window != null)
            {
                window.OnAnimationCompleteAdvanced();
                return;
            }
        }
        else if (action.aniKind == ActionKind.IDLE_CREATE)
        {
            WindowAdvanced window = WindowManager.instance.PeekWindow<WindowAdvanced> ();
            if (window != null)
            {
                window.OnAnimationCompleteIdleCreate();
                SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);
                return;
            }
        }
        else if (action.aniKind == ActionKind.REVIVE ||
                 action.aniKind == ActionKind.REVIVE_01 ||
                 action.aniKind == ActionKind.REVIVE_02)
        {
            if (MissionClearQuestHud.instance.IsAutoActive() &&
                actor.controllerType == CharacterControllerType.PLAYER)
            {
                actor.actorAi.ActiveAI();
            }

            if (actor.controllerType != CharacterControllerType.PLAYER &&
                actor.controllerType != CharacterControllerType.SIMULATE)
            {
                actor.actorAi.ActiveAI();
            }
        }

        // After a player's evasion, this sets turn input pointing at the target. The XZ angle from
        // camera forward to the target direction is applied to Vector3.forward, giving the
        // camera-relative input that OnRotateController converts for a player.
        if (actor.controllerType == CharacterControllerType.PLAYER &&
            actionType == ActionType.EVASION)
        {
            if (null != actor.GetTargetTransform())
            {
                var direction = actor.GetTargetTransform().position;
                var rotAngle = GameUtility.AngleXZ(CameraController.camera3d.transform.forward, direction - actor.transform.position);
                actor.actorController.rotation = Quaternion.AngleAxis(rotAngle, Vector3.up) * Vector3.forward;
            }
        }

        // Undoes the trigger colliders that SetAnimation set for this action.
        if (action.actorBasic.ignoreCollider != 0)
        {
            actor.SetAllCollisionTrigger(false);
            EnableUnitCollision(true);
        }

        // 반전시키는 옵션처리입니다.
        if (action.actorBasic.turnOnEndAni == 1)
            transform.Rotate(Vector3.up, 180f, UnityEngine.Space.World);

		// A queued dash replaces the whole next-action logic, once.
		if (_dashAnimation != ActionKind.LAST)
		{
			SetAnimation(_dashAnimation, _dashFrame, _dashBlend, 0, 0);
			_dashAnimation = ActionKind.LAST;
			return;
		}

        ActorDie actorDie;
		if (actor.actorType == ActorType.MONSTER)
		{
			// For dead monsters, a finished bounce adds ActorDie and burns the body only if
			// ActorDie was not already present. A finished HIT_DOWN stays as it is.
			if (actor.dead)
			{
                switch (actionKind)
                {
				case ActionKind.HIT_SMALL_BOUNCE:
                        {
                            if ((actorDie = gameObject.GetComponent<ActorDie>()) == null)
                            {
                                actorDie = gameObject.AddComponent<ActorDie>();
                                actorDie.Burn(false);
                            }
                        }
                        break;
                    case ActionKind.HIT_DOWN:
                        return;
                }
			}
			else if (_rotateAfer)
			{
				// An alive monster with a rotate-after window turns by _rotationOffset degrees
				// around Y once its action ends.
				RotateToLookDirect(Quaternion.AngleAxis(_rotationOffset, Vector3.up) * transform.forward);
				_rotationOffset = 1f;
				_rotateAfer = false;
			}
		}

		if (OnAnimationCompleteLand())
			return;

		// The new depth applies before the AI and the next animation are chosen, so both come from
		// the new depth's data.
		if (action.actorBasic.nextDepth >= 0)
			actionDepth = action.actorBasic.nextDepth;

		if (OnAnimationCompleteAI())
			return;

		if (actor.actorType == ActorType.MONSTER)
		{
			// The landing or AI step may already have started another action; in that case nothing
			// more is done here.
			if (action.aniKind != GetAction().aniKind)
				return;

			if (GameResource.AniKind2AniType(action.aniKind) == ActionType.HIT)
			{
				// SetAnimation clears the parts-break camera kind, so it is saved and put back to
				// keep the camera replay running across hit transitions.
				ActionKind prevPartsBreakCameraAnimation = ActionKind.LAST;
				if (_partsBreakCameraKind != ActionKind.LAST)
					 prevPartsBreakCameraAnimation = _partsBreakCameraKind;

                // Down 액션인 경우에는 Hittedtime으로 컨트롤 한다.
                if (_hittedDownTime > 0f && action.aniKind == ActionKind.HIT_DOWN)
                {
                    SetAnimation(action.aniKind, 0, 0.1f, 0f, 0f, null, null, true, true);
                }
                else
                {
                    SetAnimation(action.actorBasic.nextAnimation, action.actorBasic.nextFrame, action.actorBasic.blendTimes, 0f, 0f, null, null, true, true);

                    // Reaching HIT_HITEND_IDLE ends the stun. In simulation only the host clears
                    // it.
                    if (action.actorBasic.nextAnimation == ActionKind.HIT_HITEND_IDLE)
                    {
                        if (!GameTestProperty.bSimulationMode || (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost))
                            isStunned = false;
                    }
                }

                if (prevPartsBreakCameraAnimation != ActionKind.LAST)
                    _partsBreakCameraKind = prevPartsBreakCameraAnimation;
            }
			else
			{
				// Non-hit monster actions blend for 0.2 s unless the data gives a positive blend.
				// SUMMON cuts without blending.
				float blendTime = 0.2f;

				if( action.actorBasic.blendTimes > 0f )
					blendTime = action.actorBasic.blendTimes;

				if (action.aniKind == ActionKind.SUMMON)
					blendTime = 0;

				if (actor.controllerType == CharacterControllerType.SIMULATE)
				{
					SetAnimation_Simulation((int)transform.rotation.eulerAngles.y, action.actorBasic.nextAnimation, action.actorBasic.nextFrame, blendTime, 0f, 0f, 0, 0);
				}
				else
				{
					SetAnimation(action.actorBasic.nextAnimation,
								action.actorBasic.nextFrame,
								blendTime, 0f, 0f, null, null, true, true);
				}
			}
		}
		else
		{
			// NEXT처리입니다 DASH가 해당됩니다.
			if (!(actor is PlayerActor))
			{
				// Other non-player actors just follow the data's next animation.
				SetAnimation(action.actorBasic.nextAnimation, action.actorBasic.nextFrame, action.actorBasic.blendTimes, 0f, 0f, null, null, true, true);
				return;
			}

            PlayerActor playerActor = (PlayerActor)actor;
            ActionKind nextAniKind = action.actorBasic.nextAnimation;

            // A player's HOLD_ACTION2 press during this action overrides the next animation once.
            if (playerActor.controllerType == CharacterControllerType.PLAYER &&
                action.keyActionList.Count > 0 &&
                _holdAction2PushedState)
            {
                nextAniKind = _holdAction2PushNextActionKind;
                _holdAction2PushedState = false;
            }

            SetAnimationReturnType RType;

            // Simulated actors follow the data's next animation, not the HOLD_ACTION2 choice.
            if (GameTestProperty.bSimulationMode && actor.controllerType == CharacterControllerType.SIMULATE)
            {
                 RType = SetAnimation_Simulation(
                    (int)transform.rotation.eulerAngles.y,
                    action.actorBasic.nextAnimation,
                    action.actorBasic.nextFrame, 
                    action.actorBasic.blendTimes, 0, 0, 0, 0);
            }
            else
            {
                RType = SetAnimation(nextAniKind,
                    action.actorBasic.nextFrame,
                    action.actorBasic.blendTimes, 0f, 0f, null, null, true, true);
            }

			// When stamina is too short for the follow-up, the actor falls back to IDLE. A falling
			// SORCERESS whose JUMP_ATTACK_01 leads to 02, or whose 02 repeats, goes to
			// JUMP_ATTACK_03 instead.
			if (RType == SetAnimationReturnType.ESETANI_STAMINA_LACK)
			{
				ActionKind nextActionKind = ActionKind.IDLE;

				if (actor.actorType == ActorType.ARMY && _hittedAirStatus == HittedAirStatusType.FALL && playerActor.GetCharacterClass() == CharacterClassType.SORCERESS)
				{
					if (actionKind == ActionKind.JUMP_ATTACK_01 && action.actorBasic.nextAnimation == ActionKind.JUMP_ATTACK_02)
						nextActionKind = ActionKind.JUMP_ATTACK_03;
					if (actionKind == ActionKind.JUMP_ATTACK_02 && action.actorBasic.nextAnimation == actionKind)
						nextActionKind = ActionKind.JUMP_ATTACK_03;
				}

				SetAnimation(nextActionKind, 0, 0.2f, 0f, 0f, null, null, true, true);
			}
			else if( RType == SetAnimationReturnType.ESETANI_SUCCESS )
			{
				// 직전 홀드와 동일 홀드는 예약하지 않습니다.
				// 홀드 상태에 동일한 프레임이 실행 될 때 스킵됩니다.
				if (actor.controllerType == CharacterControllerType.PLAYER && MissionClearQuestHud.instance)
				{
					// Records a hold step in the combo display. It uses the first hold key action
					// that has a combo text and whose hold target is the next animation. It is
					// skipped while the last recorded step is already a hold.
					if (action.keyActionList.Count > 0)
					{
						ActorKeyAction actorKeyAction = null;

						for( int i = 0; i < action.keyActionList.Count; i++)
						{
							if( action.keyActionList[i].action == AniIdKind.HOLD_ACTION || action.keyActionList[i].action == AniIdKind.HOLD_ACTION2)
							{
								if (!string.IsNullOrEmpty(action.keyActionList[i].comboTextId) && action.keyActionList[i].comboTextId != "-1")
								{
									if( action.keyActionList[i].holdNextAnimation == action.actorBasic.nextAnimation )
									{
                                        // 직전에 등록된 <1개> 입력이 HoldAction여도 추가로 되는 현상이 대쉬에서 발견되어 소스 추가
                                        if (_keyActionHoldList.Count > 0 && _keyActionHoldList[_keyActionHoldList.Count - 1])
                                            continue;

										actorKeyAction = action.keyActionList[i];
										break;
									}
								}
							}
						}

						if( actorKeyAction != null)
						{
							_keyActionIdList.Add(actorKeyAction.keyId);
							_keyActionDirectionList.Add(actorKeyAction.keyDirect);
							_keyActionHoldList.Add(true);

							MissionClearQuestHud.instance.RefreshKeyActionCombo(_keyActionIdList, _keyActionDirectionList, _keyActionHoldList, actorKeyAction.comboTextId, actor.GetCharacterClass(), false, actionKind);
						}
					}
				}
			}

			// 최초 시작 부분에 Idle이 먼저 호출되는 것을 대비합니다. 필요 이상으로 Target 잃어버리는 경우 없음.
			// 카메라의 잠금과 타밥의 유지는 거리의 조건이 포함되어 판정되도록 만들어 두었으니 따로 처리 하지 않아도 될 것 같음.
			if (playerActor.controllerType == CharacterControllerType.PLAYER
				&& GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST
                && QuestManager.instance.currentZoneData != null
				&& QuestManager.instance.currentZoneData.isAllMonsterDead
				&& playerActor.DebugGetTarget() == null)
			{
				// When every monster in the zone is dead and the player has no target, moving from
				// an attack, skill or jump to anything else resets the camera through
				// SetForceCamera.
				ActionType neoActionType = GameResource.AniKind2AniType(actionKindCheck);
				if (neoActionType == ActionType.ATTACK || neoActionType == ActionType.SKILL || neoActionType == ActionType.JUMP)
				{
					if (playerActor.actorController.actionType != ActionType.ATTACK && playerActor.actorController.actionType != ActionType.SKILL && playerActor.actorController.actionType != ActionType.JUMP)
					{
						QuestManager.instance.SetForceCamera();
					}
				}
			}
		}

        if (onAnimationCompleteHandler != null)
            onAnimationCompleteHandler(actionKindCheck);
    }

    /// <summary>
    /// Aims the player at a target when an attack or special key fires. With lock-on, a jump drops
    /// an ordinary grounded target and unlocks. In Overview style, joystick input can switch to the
    /// nearest target in that direction at most every 0.7 s, and the actor then faces the target.
    /// Without lock-on and not jumping, the first target ahead is locked and faced. Returns false
    /// when lock-on is blocked, or when no target is found while unlocked.
    /// </summary>
    public bool SetTargetByKeyAction()
    {
        Vector3 forward = CameraController.camera3d.transform.forward;
        forward.y = 0;

        if (true == CameraController.camera3d.isLockOn && actor.HaveTarget())
        {
            Actor target = actor.DebugGetTarget();
            // 점프 상태에서는 록온 상태가 풀림.
            if (_jumpStay)
            {
                if (HittedAirStatusType.NONE == target.actorController.hittedAirStatus
                    && MonsterGrade.BOSS != target.GetMonsterGrade()
                    && MonsterGrade.BOSS_PC != target.GetMonsterGrade() 
                    && actor.SetTargetActor(null, null, false, true))
                {
                    CameraController.camera3d.SetLockOff();
                    return true;
                }
            }

            // 기존 사용되던키를 Rockon Overview모드에서는 최초 타겟이 잡힌후 잠금만 유지되고 타밥이 바뀌지 않는 문제 수정.
            // 조작키가 입력 되었는지 체크하여 타밥 변경을 체크한다.
            if (CameraMoveStyle.Overview == CameraController.camera3d.CameraMoveStyle
                && 0.7f < (Time.time - _changeTarget_By_Input))
            {
                ActorController neoTargetController = null;

                Transform inputLockOnBone = null;

                if( Vector3.zero != TouchGameInput._lastMove )
                {
                    // The joystick's angle from world forward is applied to the flattened camera
                    // forward, giving the search direction in camera space.
                    float phi = GameUtility.AngleXZ( Vector3.forward, TouchGameInput._lastMove );

                    forward = Quaternion.Euler(0, phi, 0) * forward;

                    // 입력 받는 경우 카메라의 Forward를 기준으로 가장 가까운 대상을 다시 찾는다.
                    neoTargetController = BattleUtility.FindTarget_FirstLockOnInfo(actor.transform.position, forward, TeamCheckType.OtherTeam, actor, ref inputLockOnBone);
                }

                if (null != neoTargetController
                    && neoTargetController != target.actorController
                    && 0.7f < (Time.time - _changeTarget_By_Input))
                {
                    Debug.Log(neoTargetController.name);
                    CameraController.camera3d.SetLockOn(neoTargetController, inputLockOnBone);
                    actor.SetTargetActor(neoTargetController.actor, inputLockOnBone, false, true);

                    _changeTarget_By_Input = Time.time;
                }
            }

            Vector3 targetDirect = actor.GetTargetTransform().position;

			RotateToLookDirect(targetDirect - transform.position);
        }
        else
        {
            // Move이동키 입력시에는 Dash액션의 방향전환이 필요 없는 것 같음.
            if (ET_SetLockOnToOff.IsEnable(actor))
                return false;

            // 카메라 화살표 방향으로 target이 잡히도록 변경
            if (!_jumpStay)
            {
                Transform transInfo = null;
                ActorController ctrl = BattleUtility.FindTarget(actor.transform.position, actor.transform.forward, TeamCheckType.OtherTeam, actor, ref transInfo);
                if (ctrl == null)
                {
                    if( false == CameraController.camera3d.isLockOn )
                    {
                        CameraController.camera3d
                            .SetCameraProperty(CameraController.camera3d.cameraPropertyManager.armyFocusCamera, false);    

                        return false;
                    }
                }
                else
                {
                    // 전방으로 타밥을 잡아 줄 때 액터 방향으로 날라 갑니다.
                    CameraController.camera3d.SetLockOn(ctrl, transInfo);

                    Vector3 targetDirect = ctrl.transform.position;
                    if (null != transInfo)
                    {
                        targetDirect = transInfo.position;
                    }

				    RotateToLookDirect(targetDirect - transform.position);
                }
            }
        }

        return true;
    }

    public bool CheckEvasion()
    {
        if(actorAnimation != null)
        {
            return actorAnimation.CheckEvasion();
        }

        return false;
    }

    /// <summary>
    /// True when a key action open at this frame carries the evasion bit and leads into one of the
    /// evasion kinds from EVASION_FRONT to EVASION_RIGHT_DASH.
    /// </summary>
    public bool CanPlayEvasion(int curFrame)
    {
        ActorAction action = GetAction();
        List<ActorKeyAction> keyActionList = action.keyActionList;
        for (int i = 0; i < keyActionList.Count; ++i)
        {
            ActorKeyAction keyAction = keyActionList[i];
            if (GameUtility.IsFrameRange(curFrame, keyAction.frameStart, keyAction.frameEnd) == false)
                continue;

            // The evasion bit is set by EvasionBegin.
            uint keyId = (uint)keyAction.keyId & (uint)KeyId.EVASION;
            if(  keyId != 0 )
            {
                if (keyAction.nextAnimation >= ActionKind.EVASION_FRONT && keyAction.nextAnimation <= ActionKind.EVASION_RIGHT_DASH)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans the current action's key table against held and released keys, picks at most one entry
    /// and hands it to ChangeAction. Entries can be excluded by lock-on type, a status-effect
    /// state, trust conditions, or whether a given summon is alive. Returns CONTINUE when nothing
    /// changed.
    /// </summary>
    private SetAnimationReturnType OnAnimationKeyAction(List<ActorKeyAction> actorKeyActionList, int prevFrame, int curFrame)
    {
        bool isHoldAction = false;

        #region HoldActionKey
        // Indices of matching SPECIAL entries, tried in order after the scan.
        List<int> selected = new List<int>();
        if (_keyId != 0)
        {
            // Direction of the last accepted entry. Later entries must match it or the recorded
            // camera direction. It is ALL at the start.
            CameraDirection camDirFixer = CameraDirection.ALL;

            for (int i = 0; i < actorKeyActionList.Count; ++i)
            {
                ActorKeyAction keyAction = actorKeyActionList[i];

                // 룩온 상태인 경우에만 처리 합니다.
                bool bLockon = (CameraController.camera3d != null) && (CameraController.camera3d.isLockOn);
                if (keyAction.lockOnType == LockOnType.LOCKON_ONLY && bLockon == false)
                {
                    continue;
                }

                // 룩온 상태가 아닌 경우에만 처리 합니다. 
                if (keyAction.lockOnType == LockOnType.NO_LOCKON_ONLY && bLockon != false)
                {
                    continue;
                }

                #region StateCheckOnly
                // 상태를 체크해서 사용할 수 있는 키 인지를 판단합니다.
                if (keyAction.checkStatusEffect == true && string.IsNullOrEmpty(keyAction.checkStateName) == false)
                {
                    // checkType 1 requires the state, and checkType 0 requires its absence.
                    bool bCheckState = ET_State.CheckState(actor, keyAction.checkStateName);

                    if (keyAction.checkType == 1 && bCheckState == false)
                    {
                        continue;
                    }

                    if (keyAction.checkType == 0 && bCheckState != false)
                    {
                        continue;
                    }
                }
                #endregion
                #region TrustCondition
                // 신뢰도 조건이 불충분하여 액션을 수행 할 수 없습니다.
                if (!actor.CheckTrustCondition(actor.GetTrustConditionList(), keyAction.trustCondition))
                {
                    continue;
                }
                #endregion
                #region SummonMonsterId
                // 서먼너가 명시적으로 지정되어 있을 때
                if ( !string.IsNullOrEmpty(keyAction.summonsMonsterId) )
                {
                    // 지정된 멸망체가 살아 있을 때
                    if (actor.HasAliveSummonsByMonsterId(keyAction.summonsMonsterId))
                    {
                        // 아직 액션을 수행할 수 없습니다.
                        if (!keyAction.useIfSummonsAlive)
                        {
                            continue;
                        }
                    }
                    else // 지정된 멸망체가 살아 있지 않을 때 
                    {
                        // 이미 액션을 수행할 수 없습니다.
                        if (keyAction.useIfSummonsAlive)
                        {
                            continue;
                        }
                    }
                }
                #endregion

				// While the key is held, crossing the hold's end frame picks the entry as a
				// continuation (isHoldAction true), which plays holdNextAnimation. The end frame
				// is moved one earlier when it equals the action's last frame, so it can still be
				// crossed before the action completes.
				if (keyAction.action == AniIdKind.HOLD_ACTION && _nextKeyActionId == 0)
				{
					ActorAction action = GetAction();
					int nextKeyActionFrame = actorKeyActionList[i].frameEnd;
					if (action.actorBasic.frame == actorKeyActionList[i].frameEnd)
						--nextKeyActionFrame;

					if (GameUtility.IsFramePass(nextKeyActionFrame, prevFrame, curFrame))
					{
						camDirFixer = keyAction.keyDirect;
						_nextKeyActionId = (uint)keyAction.keyId;
						_nextKeyActionIndex = i;
						isHoldAction = true;
					}
				}

                // Crossing the start frame of a HOLD_ACTION2 marks it as pressed and remembers its
                // target for OnAnimationComplete.
                if (keyAction.action == AniIdKind.HOLD_ACTION2)
                {
                    if (GameUtility.IsFramePass(keyAction.frameStart, prevFrame, curFrame))
                    {
                        _holdAction2PushedState = true;
                        _holdAction2PushNextActionKind = keyAction.holdNextAnimation;
                    }
                }

                // 키를 홀드했을 때의 검사입니다.
                // keyAction.frame > curFrame 보다 입력이 너무 일찍 들어 간 경우가 있어서 변경함 : 2016.02.02
                if (GameUtility.IsFrameRange(curFrame, keyAction.frameStart, keyAction.frameEnd))
				{
					uint keyId = (uint)keyAction.keyId & _keyId;
					// Inside a HOLD_ACTION window, a key that is no longer held picks the entry as
					// a release, which plays nextAnimation.
					if (keyAction.action == AniIdKind.HOLD_ACTION)
					{
						if (keyId == 0)
						{
							// 홀드 키를 떼었을 경우 다음의 키 액션을 진행합니다.
							camDirFixer = keyAction.keyDirect;
							_nextKeyActionId = (uint)keyAction.keyId;
							_nextKeyActionIndex = i;
							isHoldAction = false;
						}

						continue;
					}
					else if (keyAction.action == AniIdKind.HOLD_ACTION2)
					{
						// For HOLD_ACTION2, letting go clears the pressed mark, and a release bit
						// for the key picks the entry.
						if (_holdAction2PushedState && keyId == 0)
						{
							_holdAction2PushedState = false;
						}

						keyId = (uint)keyAction.keyId & _releaseKeyId;
						if (keyId > 0)
						{
							// 홀드 키를 떼었을 경우 다음의 키 액션을 진행합니다.
							camDirFixer = keyAction.keyDirect;
							_nextKeyActionId = (uint)keyAction.keyId;
							_nextKeyActionIndex = i;
							isHoldAction = false;
						}

						continue;
					}
					else if (keyAction.isOnlyOneKey)
					{
						// isOnlyOneKey entries need the held mask to equal their key exactly, for
						// example attack alone rather than attack with run.
						if (_keyId == (uint)keyAction.keyId)
						{
							bool bMoveEq = (
								(keyAction.keyId == KeyId.RUN) && (//move dir(if 'run')
								(keyAction.keyDirect == camDirFixer) ||
								(keyAction.keyDirect == _moveCameraDirect))
								);
							bool bKeyEq = (
								(keyAction.keyId != KeyId.RUN) && (//key dir(if 'forward, right, left, back'
								(keyAction.keyDirect == camDirFixer) ||
								(keyAction.keyDirect == _keyCameraDirect))
								);

							if (bMoveEq || bKeyEq)
							{
								camDirFixer = keyAction.keyDirect;
								_nextKeyActionId = keyId;
								_nextKeyActionIndex = i;
							}
						}
					}
					else if ((_nextKeyActionId > 0 && _nextKeyActionId == keyId) || _nextKeyActionId < keyId)
					{
						// Other entries win when their matched bits equal the current pick or are
						// numerically larger. With attack (16) and evasion (8) both held and in
						// range, attack wins in either order; among equal values, the later entry
						// wins. RUN entries are matched on move direction, others on key
						// direction.
						bool bMoveEq = (
							(keyAction.keyId == KeyId.RUN) && (//move dir(if 'run')
							(keyAction.keyDirect == camDirFixer) ||
							(keyAction.keyDirect == _moveCameraDirect))
							);
						bool bKeyEq = (
							(keyAction.keyId != KeyId.RUN) && (//key dir(if 'forward, right, left, back'
							(keyAction.keyDirect == camDirFixer) ||
							(keyAction.keyDirect == _keyCameraDirect))
							);

						if (bMoveEq || bKeyEq)
						{
							// SPECIAL entries are queued and do not fix the direction for later
							// entries.
							if (keyAction.keyId == KeyId.SPECIAL)
							{
								//Special은 마지막에 실행되도록 후순위 처리 합니다
								selected.Add(i);
							}
							else
							{
								camDirFixer = keyAction.keyDirect;
							}

							_nextKeyActionId = keyId;
							_nextKeyActionIndex = i;
						}
					}
				}

                //Skill UI Control
                if( (keyAction.changeSpecialButton != 0) && (null != MissionClearQuestHud.instance) )
                {
                    // Entries flagged changeSpecialButton show their button when their start frame
                    // is crossed and clear it when their end frame is crossed.
                    if (GameUtility.IsFramePass(keyAction.frameStart, prevFrame, curFrame))
                    {
                        MissionClearQuestHud.instance.SetNextSpecialButtonInfo(keyAction);
                    }
                        
                    if(GameUtility.IsFramePass(keyAction.frameEnd, prevFrame, curFrame))
                    {
                        MissionClearQuestHud.instance.ResetNextSpecialButtonInfo(keyAction.keyId);
                    }
                }

            }

            if (onAnimationKeyActionEndHandler != null)
                onAnimationKeyActionEndHandler(_keyId);

            // 키 바인딩 초기화는 액션 변화시에만 초기화합니다.
        }
        #endregion

        #region ChangeAction

        // With queued SPECIAL entries, only those are tried, in order, and the first result other
        // than CONTINUE is returned.
        if (_nextKeyActionIndex >= 0)
        {
            if (selected.Count == 0)
            {
                return ChangeAction(actorKeyActionList, prevFrame, curFrame, isHoldAction, _nextKeyActionIndex);
            }
            else
            {
                SetAnimationReturnType ReturnValue;

                for (int i = 0; i < selected.Count; i++)
                {
                    ReturnValue = ChangeAction(actorKeyActionList, prevFrame, curFrame, isHoldAction, selected[i]);
                    if (ReturnValue != SetAnimationReturnType.ESETANI_CONTINUE)
                    {
                        return ReturnValue;
                    }
                }


            }
        }
        #endregion

        return SetAnimationReturnType.ESETANI_CONTINUE;
    }

    /// <summary>
    /// Fires the picked key action within the window from frameAction to frameEnd. It resolves the
    /// animation: hold or release, evasion direction, elemental charging and skill animation swaps.
    /// It aims or turns the actor for attack, special and evasion keys, then plays the animation.
    /// On success it records a combo step and raises skill-use events; a CONTINUE result from
    /// SetAnimation clears the pick.
    /// </summary>
    private SetAnimationReturnType ChangeAction(List<ActorKeyAction> actorKeyActionList, int prevFrame, int curFrame, bool isHoldAction, int nextKeyActionIndex)
    {
        // Returning early at the window check leaves the pick in place. A key caught between
        // frameStart and frameAction therefore stays buffered and fires on a later frame.
        ActorKeyAction curKeyAction = actorKeyActionList[nextKeyActionIndex];

		//키 액션이 실행 된 프레임에서 예외처리를 위해 Action시간으로 체크하지 않음.
		if (!GameUtility.IsFrameRange(curFrame, curKeyAction.frameAction, curKeyAction.frameEnd))
            return SetAnimationReturnType.ESETANI_CONTINUE;

        ActionKind setAni = (isHoldAction == true ? curKeyAction.holdNextAnimation : curKeyAction.nextAnimation);
        bool isFixedAni = false;

        // With a target under the Overview camera, evasions and SMART_DASH are chosen by the angle
        // between the world move input and facing. Under 25° gives SMART_DASH; under 150° gives
        // the kind two or three after EVASION_FRONT, depending on the angle's sign; anything else
        // gives EVASION_BACK. An input at 90° gives EVASION_FRONT + 2, and no input counts as 0°.
        if (actor.HaveTarget() &&
            CameraController.camera3d != null &&
            CameraController.camera3d.CameraMoveStyle == CameraMoveStyle.Overview)
        {
            var dir = transform.TransformDirection(_moveDirect);
            var angle = GameUtility.AngleXZ(dir, transform.forward);

            if (setAni == ActionKind.EVASION_FRONT ||
                setAni == ActionKind.EVASION_LEFT ||
                setAni == ActionKind.EVASION_RIGHT ||
                setAni == ActionKind.EVASION_BACK ||
                setAni == ActionKind.SMART_DASH)
            {
                if (Vector3.zero == dir)
                {
                    angle = 0;
                }

                isFixedAni = true;
                if (25f > Mathf.Abs(angle))
                    setAni = ActionKind.SMART_DASH;
                else if (150f > Mathf.Abs(angle))
                    setAni = ActionKind.EVASION_FRONT + (0 < angle ? 2 : 3);
                else
                    setAni = ActionKind.EVASION_BACK;
            }
        }

        // Releasing a hold clears its range indicators.
        if (curKeyAction.action == AniIdKind.HOLD_ACTION ||
            curKeyAction.action == AniIdKind.HOLD_ACTION2)
        {
            if (isHoldAction == false)
            {
                _rangeEffectContainer.ClearRangeEffect();
            }
        }

        if (curKeyAction.action == AniIdKind.HOLD_ACTION &&
            isHoldAction == false &&
            curKeyAction.nextAnimation == ActionKind.LAST)
        {
            // 여러개의 HoldAction pool을 사용하는 직업에 대해서 홀드 액션 해제 시 사용 액션을 지정합니다.
            setAni = ET_ElementalCharging.GetChargingReleaseAction(actor);
        }

        int frame = curKeyAction.nextFrame;
        float blend = curKeyAction.blendTimes;

        // Attack and special keys retarget. An evasion under the target or tutorial camera, with a
        // target and no angle-chosen kind, turns the actor to face the camera's forward.
        switch ((KeyId)_nextKeyActionId)
        {
            case KeyId.SPECIAL:
            case KeyId.ATTACK:
                SetTargetByKeyAction();
                break;
            case KeyId.EVASION:
                {
                    if (CameraController.camera3d != null)
                    {
                        switch (CameraController.camera3d.cameraProperty.cameraType)
                        {
                            case CameraPropertyManager.CameraType.ARMY_TARGET:
                            case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                                if (actor.HaveTarget())
                                {
                                    if (!isFixedAni)
                                    {
                                        float angle = GameUtility.AngleXZ(CameraController.camera3d.transform.forward, transform.forward);

                                        transform.Rotate(Vector3.up, -angle, UnityEngine.Space.World);
                                    }
                                }
                                break;
                        }
                    }
                }
                break;
        }
        
		// A hold that would keep replaying the kind it already leads into does nothing.
		if (isHoldAction && actionKind == setAni && setAni == GetAction().actorBasic.nextAnimation)
			return SetAnimationReturnType.ESETANI_CONTINUE;

        SetAnimationReturnType ret = SetAnimationReturnType.ESETANI_CONTINUE;

        bool isok = false;

        int skillId = curKeyAction.activeSkillId;
        string nextComboAni = curKeyAction.comboTextId;

        // 스킬 테스트 코드
        {
            // Skill test mode. The skill comes from the key's skill id or the next animation, and
            // it applies only when the character's promotion and level meet the table's
            // requirements and any promotion quest is cleared. Properties 1–2 use attribute slots
            // 0–1, properties 3–4 use group 1 or 2, and 5 and 0 play as they are.
            if(GameTestProperty.bSkillTest == true)
            {
                PlayerActor playerActor = actor as PlayerActor;
                if (playerActor != null)
                {
                    BaseSkillData baseSkillData = null;

                    if (skillId > 0)
                        baseSkillData = playerActor.characterData.GetSkillData(skillId);

                    if (baseSkillData == null)
                        baseSkillData = SkillManager.GetNextBaseSkillData(this, curKeyAction.nextAnimation);

                    if (baseSkillData != null)
                    {
                        TableManager tableManager = TableManager.instance;
                        SkillTable skillTable = tableManager.GetTable<SkillTable>();
                        BaseSkillTableData baseSkillTableData = skillTable.GetBaseSkillData(playerActor.characterData.classType, baseSkillData.baseSkillId);

                        // 플레이어 캐릭터가 프로모션하고 레벨이 조건에 만족하면 스킬을 바꿈
                        if (playerActor.characterData.promotionLevel >= baseSkillTableData.promotionLevel 
                        && playerActor.characterData.level >= baseSkillTableData.requireLevel )
                        {
                            if ((baseSkillData.promotionQuestID > 0 && baseSkillData.isPromotionQuestClear == true) 
                                  || baseSkillData.promotionQuestID == 0)
                            {
                                switch (baseSkillTableData.skillProperty)
                                {
                                    case 1:             // 일반 공격
                                    case 2:             // 특수 공격
                                        {
                                            AttributeSkillTableData attributeSkill = baseSkillData.GetChangeAniName(playerActor.characterData.classType, baseSkillTableData.skillProperty);
                                            if (attributeSkill != null)
                                            {
                                                playerActor.ApplyStatusEffect(attributeSkill.statusEffect, playerActor, false);

                                                // An attribute changeAniName of "0" or empty keeps
                                                // the key's animation. Any other value is parsed
                                                // case-insensitively as an ActionKind name, and
                                                // Enum.Parse throws for an unknown name.
                                                if (attributeSkill.changeAniName == "0" || attributeSkill.changeAniName == string.Empty)
                                                    ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, baseSkillData.attributeSkillData[(baseSkillTableData.skillProperty - 1)], true, true);
                                                else
                                                    ret = SetAnimation((ActionKind)(Enum.Parse(typeof(ActionKind), attributeSkill.changeAniName, true)), frame, blend, 0f, 0f, null, baseSkillData.attributeSkillData[(baseSkillTableData.skillProperty - 1)], true, true);

                                                skillId = attributeSkill.skillId;
                                                nextComboAni = attributeSkill.skillName;
                                            }
                                            else
                                            {
                                                ret = SetAnimation(setAni, frame, blend, 0f, 0f, baseSkillData, null, true, true);
                                            }
                                        }
                                     break;
                                    case 3:             // 상태별 액션 전환 : 공중
                                    case 4:             // 상태별 액션 전환 : 지상 
                                        {
                                            int attributeGroupPropertyIndex = (baseSkillTableData.skillProperty == 3 ? 1 : 2);
                                            AttributeSkillTableData attributeSkill = baseSkillData.GetChangeAniName(playerActor.characterData.classType, attributeGroupPropertyIndex);

                                            if (attributeSkill != null)
                                            {
                                                playerActor.ApplyStatusEffect(attributeSkill.statusEffect, playerActor, false);

                                                if (attributeSkill.changeAniName == "0" || attributeSkill.changeAniName == string.Empty)
                                                    ret = SetAnimation(setAni, frame, blend, 0f, 0f, baseSkillData, null, true, true);
                                                else
                                                    ret = SetAnimation((ActionKind)(Enum.Parse(typeof(ActionKind), attributeSkill.changeAniName, true)), frame, blend, 0f, 0f, baseSkillData, null, true, true);

                                                skillId = attributeSkill.skillId;
                                                nextComboAni = attributeSkill.skillName;
                                            }
                                            else
                                            {
                                                ret = SetAnimation(setAni, frame, blend, 0f, 0f, baseSkillData, null, true, true);
                                            }
                                        }
                                        break;
                                     case 5:         // 상태별 액션 전환 : 전투
                                        ret = SetAnimation(setAni, frame, blend, 0f, 0f, baseSkillData, null, true, true);
                                        break;
                                     case 0:         // 일반 액션
                                        ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, null, true, true);
                                        break;
                                     default:
                                        break;

                                }
                            }
                        }

                        isok = true;
                    }
                    else if (skillId > 0)
                    {
                        // Without a base skill, the first attribute skill whose group check is LOW
                        // for this id is used.
                        for (int j = 0; j < playerActor.characterData.skillDataList.Count; j++)
                        {
                            if (isok == true)
                                break;

                            for (int k = 0; k < playerActor.characterData.skillDataList[j].attributeSkillData.Count; k++)
                            {
                                if (playerActor.characterData.skillDataList[j].attributeSkillData[k].CheckSkillGroup(skillId) == SkillGruopType.LOW)
                                {
                                    AttributeSkillData reV = playerActor.characterData.skillDataList[j].attributeSkillData[k];
                                    AttributeSkillTableData record = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(playerActor.characterData.classType, reV.attributeSkillId);
                                    if (record == null)
                                    {
                                        GLog.Debug.LogError("attributeSkill.attributeSkillId : " + reV.attributeSkillId.ToString());
                                    }
                                    else
                                    {
                                        playerActor.ApplyStatusEffect(record.statusEffect, playerActor, false);

                                        if (record.changeAniName == "0" || record.changeAniName == string.Empty)
                                            ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, reV, true, true);
                                        else
                                        {
											ret = SetAnimation((ActionKind)(Enum.Parse(typeof(ActionKind), record.changeAniName, true)), frame, blend, 0f, 0f, null, reV, true, true);
                                            skillId = record.skillId;
                                            nextComboAni = record.skillName;
                                        }

                                        isok = true;
                                        break;
                                    }
                                }
                            }
                        }

						isok = true;
					}
                }
            }
            else
            {
                #region BaseSkillIdCheck
                // Normal path. A base skill id with property 1–4 uses the highest-level record of
                // attribute group property − 1 for properties 1–2, or property − 3 for 3–4, so 1
                // and 3 use slot 0 and 2 and 4 use slot 1. An id that is not a base skill is tried
                // as an attribute skill id.
                if (0 < skillId)
                {
                    PlayerActor playerActor = actor as PlayerActor;
                    if (playerActor != null)
                    {
                        SkillTable table = TableManager.instance.GetTable<SkillTable>();
                        BaseSkillTableData baseSkillRecord = table.GetBaseSkillData(playerActor.characterData.classType, skillId);
                        AttributeSkillTableData attributeGroupRecord = null;
                        if (baseSkillRecord != null)
                        {
                            Debug.Log(baseSkillRecord.skillProperty);

                            switch (baseSkillRecord.skillProperty)
                            {
                                case 1:             // 일반 공격
                                case 2:             // 특수 공격
                                case 3:             // 상태별 액션 전환 : 공중
                                case 4:             // 상태별 액션 전환 : 지상
                                    {
                                        int attributeGroupPropertyIndex = baseSkillRecord.skillProperty -
                                          (2 >= baseSkillRecord.skillProperty ? 1 : 3);// 일반공격/특수공격, 대쉬공격, 지상/공중 대시

                                        attributeGroupRecord
                                          = table.GetHighLevelAttributeSkillData(
                                          table.GetAttributeSkillData(
                                          playerActor.characterData.classType, baseSkillRecord.attributeSkillList[attributeGroupPropertyIndex])
                                          );

                                        playerActor.ApplyStatusEffect(attributeGroupRecord.statusEffect, playerActor, false);

                                        if (attributeGroupRecord.changeAniName == "0" || attributeGroupRecord.changeAniName == string.Empty)
                                            ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, null, true, true);
                                        else
                                        {
                                            ret = SetAnimation((ActionKind)(Enum.Parse(typeof(ActionKind), attributeGroupRecord.changeAniName, true)), frame, blend, 0f, 0f, null, null, true, true);
                                        }

                                        skillId = attributeGroupRecord.skillId;
                                        nextComboAni = attributeGroupRecord.skillName;
                                    }
                                    break;
                                case 5:         // 상태별 액션 전환 : 전투.
                                case 0:         // 일반 액션
                                    ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, null, true, true);
                                    break;
                            }

                            isok = true;
                        }
                        else
                        {
                            attributeGroupRecord = table.GetAttributeSkillData(playerActor.characterData.classType, skillId);
                            if (attributeGroupRecord != null)
                            {
                                attributeGroupRecord = table.GetHighLevelAttributeSkillData(attributeGroupRecord);
                                Debug.Log(attributeGroupRecord.skillId);

                                playerActor.ApplyStatusEffect(attributeGroupRecord.statusEffect, playerActor, false);

                                if (attributeGroupRecord.changeAniName == "0" || attributeGroupRecord.changeAniName == string.Empty)
                                    ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, null, true, true);
                                else
                                {
                                    ret = SetAnimation((ActionKind)(Enum.Parse(typeof(ActionKind), attributeGroupRecord.changeAniName, true)), frame, blend, 0f, 0f, null, null, true, true);
                                    skillId = attributeGroupRecord.skillId;
                                    nextComboAni = attributeGroupRecord.skillName;
                                    isok = true;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }

        // Anything not handled above plays the key's animation without skill data.
        if (isok == false)
        {
            ret = SetAnimation(setAni, frame, blend, 0f, 0f, null, null, true, true);
            isok = true;
        }

        // A successful non-hit action from an attack, evasion or special key adds a combo step.
        // The exceptions are a hold continuation after a hold step and a combo text of "-1". The
        // player's HUD is refreshed, and skill-use events are raised outside simulation.
        if (ret == SetAnimationReturnType.ESETANI_SUCCESS && actionType != ActionType.HIT)
        {
            switch (curKeyAction.keyId)
            {
                case KeyId.SPECIAL:
                case KeyId.EVASION:
                case KeyId.ATTACK:
                    {
                        if (isHoldAction && _keyActionHoldList.Count > 0 && _keyActionHoldList[_keyActionHoldList.Count - 1])
                            break;

                        if (nextComboAni == "-1")
                            break;

                        _keyActionIdList.Add(curKeyAction.keyId);
                        _keyActionDirectionList.Add(curKeyAction.keyDirect);
                        _keyActionHoldList.Add(isHoldAction);

                        if (actor.controllerType == CharacterControllerType.PLAYER &&
                            string.IsNullOrEmpty(nextComboAni) == false &&
                            MissionClearQuestHud.instance != null)
                        {
                            MissionClearQuestHud.instance.RefreshKeyActionCombo(_keyActionIdList, _keyActionDirectionList, _keyActionHoldList, nextComboAni, actor.GetCharacterClass(), false, setAni);

                            if (!GameTestProperty.bSimulationMode)
                            {
                                EventManager.Instance.TriggerEvent(E_EVENT_TYPE.USE_SKILL, skillId);
                                EventManager.Instance.LatentTriggerCustomEvent("CUSTOMEVENT_POST_USE_SKILL");
                            }
                        }
                    }
                    break;
            }
        }
        else if (ret == SetAnimationReturnType.ESETANI_CONTINUE)
        {
            // A CONTINUE result from SetAnimation drops the pick so it is not retried.
            _nextKeyActionId = 0;
            _nextKeyActionIndex = -1;
        }

        return ret;
    }

    /// <summary>
    /// Re-evaluates the able windows for a frame, resetting _rotatable first. Each HIT_ABLE entry
    /// sets _hittable for inside or outside its window, so the last entry decides; actions without
    /// HIT_ABLE keep the value SetAnimation gave. SPEED_REDUCE recomputes the play rate and plays
    /// at rate × multiplier inside its window, restoring the plain rate once after it.
    /// </summary>
    private void OnAnimationAble(List<ActorAble> list, int curr)
	{
		_rotatable = false;
        _aniSpeedReduceTrigger = false;
        _aniSpeedReduceInRange = false;
        _aniSpeedReduceMultipication = 0f;

        if (null != list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i].action)
                {
                    case AniIdKind.ROTATE_ABLE:
                        if (GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                        {
                            if (list[i].rotateAfter == 0)
                            {
                                _rotatable = true;
                                _rotationOffset = list[i].multiplication;
                            }
                            else
                            {
                                _rotateAfer = true;
                                _rotationOffset = list[i].multiplication;
                            }

                            // In simulation, the player's position and facing are broadcast while
                            // a rotate window is open.
                            if (GameTestProperty.bSimulationMode && actor.controllerType == CharacterControllerType.PLAYER)
                            {
                                SimulationManager.instance.UpdateMoveInfo(
                                    transform.rotation.eulerAngles.y,
                                    transform.position.x,
                                    transform.position.z,
                                    1f,
                                    true,
                                    CharacterKeyType.DefaultValue);
                            }
                        }
                        break;
                    case AniIdKind.HIT_ABLE:
                        if (GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                        {
                            _hittable = true;
                        }
                        else
                        {
                            _hittable = false;
                        }
                        break;

                    case AniIdKind.SPEED_REDUCE:
                        _aniSpeedReduceTrigger = true;
                        ActorAction action = GetAction();
                        if (GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                        {
                            _aniSpeedReduceInRange = true;

                            // Reads the entry from the current action's able list at the same
                            // index, so it relies on the list passed in being that list.
                            _aniSpeedReduceMultipication = action.ableList[i].multiplication;
                        }
                        break;
                }
            }
        }

        // Same play-rate formula as SetAnimation, except that the skill's animation-speed effect
        // value is not added, only its option ratio.
        if (_aniSpeedReduceTrigger)
        { 
            ActorAction action = GetAction();
            float aniPlaySpeedRate = action.actorBasic.aniPlaySpeedRate;

            if (action.actorBasic.normalAttack != 0)
            {
                aniPlaySpeedRate += actor.GetFloatStat(FloatStatType.NormalAttackSpeedAddRate, actor, null);
            }

            if (actor is PlayerActor)
            {
                BaseSkillData baseSkillData = SkillManager.GetBaseSkillData(this, null);
                if (baseSkillData != null)
                {
                    aniPlaySpeedRate += actor.GetSkillOptionData(baseSkillData.baseSkillId, SkillOptionType.AniSpeedRatio);
                }
            }

            if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
            {
                aniPlaySpeedRate *= 1f + actor.GetFloatStat(FloatStatType.Move_SpeedRate, actor, null);
            }

            if (actor.IsPvpPlayer())
            {
                if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
                {
                    aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetMoveSpeedRate(((PvpPlayerActor)actor).characterData.classType);
                }
                else if (actionType == ActionType.ATTACK || actionType == ActionType.SKILL)
                {
                    aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetAttackSpeedRate(((PvpPlayerActor)actor).characterData.classType);
                }
            }

            if (_aniSpeedReduceInRange)
            {
                actorAnimation.Play(aniPlaySpeedRate * _aniSpeedReduceMultipication, false);
                IsSpeedReduce = true;
            }
            else if (IsSpeedReduce)
            { 
                actorAnimation.Play(aniPlaySpeedRate, false);
                IsSpeedReduce = false;
            }
        }
	}

	/// <summary>
	/// Runs the attack entries for the frame step; simulated actors only run gravity entries.
	/// Otherwise, ATTACK, COMBINE and EVADE entries fire once when their start frame is crossed and
	/// reset the hit list; COMBINE and EVADE entries with fewer than two combine parts are logged
	/// and skipped. RANGE entries hit repeatedly inside their window, and gravity entries pull
	/// without attacking.
	/// </summary>
	private void OnAnimationAttack(List<ActorAttack> list, int prev, int curr)
	{
        if (actor.controllerType == CharacterControllerType.SIMULATE)
        {
            if (null != list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i].action)
                    {
                        case AniIdKind.ATTACK_GRAVITY:
                        {
                            if (!GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                                continue;

                            BattleUtility.Gravity(this, list[i], curr);
                        }
                        break;
                    }
                }
            }
        }
        else
        {
            if (null != list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i].action)
                    {
                        case AniIdKind.ATTACK:
                            if (!GameUtility.IsFramePass(list[i].frameStart, prev, curr))
                                continue;

                            _attackIndex = i;
                            _attackList.Clear();
                            break;
                        case AniIdKind.ATTACK_COMBINE:
                        case AniIdKind.ATTACK_EVADE:
                            {
                                if (!GameUtility.IsFramePass(list[i].frameStart, prev, curr))
                                    continue;

                                _attackIndex = i;
                                _attackList.Clear();

                                if (list[i].combineAttackData.Count < 2)
                                {
                                    GLog.Debug.LogError("CombineAttackData index : " + i + " Count : " + list[i].combineAttackData.Count);
                                    continue;
                                }
                            }
                            break;
                        case AniIdKind.ATTACK_RANGE:
                            {
                                if (!GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                                    continue;

                                // Entering a new range entry restarts its hit count.
                                if (_attackIndex != i)
                                {
                                    actor.hittingCount = 0;

                                    _attackIndex = i;
                                    _attackList.Clear();
                                }

                                // Hits due so far = frames into the window / interval + 1. With
                                // start 10, interval 5 and frame 22 that is 3. With 1 already
                                // counted, the loop makes one call and the Attack after the switch
                                // makes the second, for two. A maxHitCount of 0 means no cap.
                                int currentFrame = curr - list[i].frameStart;

                                if (list[i].hitInerval > 0)
                                {
                                    if (list[i].maxHitCount == 0 ||
                                            actor.hittingCount < list[i].maxHitCount)
                                    {
                                        int calcHittingCount = currentFrame / list[i].hitInerval + 1;

                                        // hittingCount를 감안하여 공격판정 횟수 정하는 코드.
                                        if (calcHittingCount - actor.hittingCount > 0)
                                        {
                                            _attackList.Clear();

                                            int hitCount = calcHittingCount - actor.hittingCount;
                                            for (int j = 1; j < hitCount; ++j)
                                            {
                                                BattleUtility.Attack(this, list[i], curr);

                                                // 추가로 타겟이 필요하다면 초기화를 통해 타격이 다른 대상을 판단 하도록 합니다.
                                                // 적용 범위는 테스트후 범위를 조정토록 하겠습니다.
                                                _attackList.Clear();
                                            }

                                            actor.hittingCount = calcHittingCount;
                                        }
                                    }
                                }
                            }
                            break;
                        case AniIdKind.ATTACK_GRAVITY:
                            {
                                if (!GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
                                    continue;

                                BattleUtility.Gravity(this, list[i], curr);
                            }
                            // continue skips the Attack after the switch for gravity entries.
                            continue;
                    }

                    // The hit handler runs when the attack reports at least one target.
                    if (BattleUtility.Attack(this, list[i], curr) > 0 && onTargetHitHandler != null)
                        onTargetHitHandler();
                }
            }
        }
	}

	/// <summary>
	/// No effects are created while a loading screen exists. Each effect entry is passed with its
	/// index, along with the range-effect container, to the 3D game object.
	/// </summary>
	private void OnAnimationEffect(List<EffectInfo> list, int prev, int curr)
	{
        if (UILoadingBase.Instance != null)
        {
            return;
        }

		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
                CameraController.game3d.OnCreateEffect(this, list[i], prev, curr, _rangeEffectContainer, i);
            }
		}
	}

	/// <summary>
	/// Plays each sound once when its frame is crossed, at this transform and the entry's volume,
	/// and in 2D when play2D is 1.
	/// </summary>
	private void OnAnimationSound(List<ActorSound> list, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!GameUtility.IsFramePass(list[i].frame, prev, curr))
					continue;

				SoundManager.instance.PlayClipAtTransform(list[i].soundName, transform, list[i].soundVolume, actor.controllerType, CharacterControllerType.NONE, (list[i].play2D == 1), actor.actorType == ActorType.ARMY);
			}
		}
	}

	private void OnAnimationMonster(List<ActorMonster> list, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!GameUtility.IsFramePass(list[i].frame, prev, curr))
					continue;
			}
		}
	}

	/// <summary>
	/// The target camera starts when its start frame is crossed and ends when its end frame is
	/// crossed, unless another actor owns the target camera by then. If both frames are crossed in
	/// one step, only the start runs.
	/// </summary>
	private void OnAnimationCamera(List<ActorCamera> list, int prev, int curr, bool unconditionalSetTargetCamera = false)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				AniIdKind command = list[i].action;
				switch (command)
				{
					case AniIdKind.TARGET_CAMERA:
					{
						if (GameUtility.IsFramePass(list[i].frameStart, prev, curr))
						{
							CameraController.camera3d.SetTargetCameraProperty(list[i].cameraObject, actor, unconditionalSetTargetCamera);
						}
						else if (GameUtility.IsFramePass(list[i].frameEnd, prev, curr))
						{
							if (CameraController.camera3d.specialCamType == Camera3DMove.ESpecialCam_Type.Target && CameraController.camera3d.targetActor != null && CameraController.camera3d.targetActor != actor)
								continue;

							CameraController.camera3d.ResetSpecialCameraProperty(Camera3DMove.ESpecialCam_Type.Target);
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs the action's next-commands. Most fire once when their start frame is crossed.
	/// SPEED_RANGE and SKILL_SLOW push a camera speed inside their window and pop it outside.
	/// </summary>
	private void OnAnimationNext(List<ActorNext> list, string name, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
                ActorNext next = list[i];

                AniIdKind command = next.action;
                switch (command)
                {
                    case AniIdKind.GHOST_IMAGE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            // data1 to data3 are the color, data4 the intensity and data5 the
                            // lifetime.
                            CreateGhostImage(GetAction().name, curr, next.frameEnd, new Color(next.data1, next.data2, next.data3),
                                next.data4, next.data5);
                        }
                        break;

                    case AniIdKind.SCREEN_SHAKE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            // A non-zero data4 suppresses the shake for ARMY actors not controlled
                            // by the player.
                            if (next.data4 != 0 &&
                                actor.actorType == ActorType.ARMY && actor.controllerType != CharacterControllerType.PLAYER)
                                continue;

                            CameraController.camera3d.PlayScreenShake(next.data1, next.data2, next.data3);
                        }
                        break;
                    case AniIdKind.VIBRATE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            PlatformManager.Instance.VibrateDevice();
                        }
                        break;
                    case AniIdKind.SPEED_RANGE:
                        {
                            switch (actor.actorType)
                            {
                                case ActorType.ARMY:
                                    if (GameUtility.IsFrameRange(curr, next.frameStart, next.frameEnd))
                                        CameraController.camera3d.PushSpeed(CameraSpeedType.ACTION_ARMY, next.data1, actor.GetGUID());
                                    else
                                        CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ARMY, actor.GetGUID());
                                    break;
                                case ActorType.MONSTER:
                                    if (GameUtility.IsFrameRange(curr, next.frameStart, next.frameEnd))
                                        CameraController.camera3d.PushSpeed(CameraSpeedType.ACTION_ENEMY, next.data1, actor.GetGUID());
                                    else
                                        CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ENEMY, actor.GetGUID());
                                    break;
                            }
                        }
                        break;
                    case AniIdKind.SKILL_SLOW:
                        {
                            switch (actor.actorType)
                            {
                                case ActorType.ARMY:
                                    if (GameUtility.IsFrameRange(curr, next.frameStart, next.frameEnd))
                                    {
                                        if (actor.controllerType == CharacterControllerType.PLAYER)
                                            CameraController.camera3d.PushSpeed(CameraSpeedType.SKILL_ARMY, next.data1, actor.GetGUID());
                                    }
                                    else
                                    {
                                        if (actor.controllerType == CharacterControllerType.PLAYER)
                                            CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ARMY, actor.GetGUID());
                                    }
                                    break;
                                case ActorType.MONSTER:
                                    if (GameUtility.IsFrameRange(curr, next.frameStart, next.frameEnd))
                                        CameraController.camera3d.PushSpeed(CameraSpeedType.SKILL_ENEMY, next.data1, actor.GetGUID());
                                    else
                                        CameraController.camera3d.PopSpeed(CameraSpeedType.SKILL_ENEMY, actor.GetGUID());
                                    break;
                            }
                        }
                        break;
                    case AniIdKind.SKILL_ACTION:
                        break;
                    case AniIdKind.ENVIRONMENT_DARKNESS_START:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            if (actor.controllerType == CharacterControllerType.PLAYER)
                                EnvironmentScript.Instance.EnvironmentToDark(true);
                        }
                        break;
                    case AniIdKind.ENVIRONMENT_DARKNESS_END:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            EnvironmentScript.Instance.EnvironmentToDark(false);
                        }
                        break;
                    case AniIdKind.TIME_SCALE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            // On DIE, the time scale changes only when the mission is clear, this
                            // monster counts for a kill mission, and no finish camera is already
                            // playing. In simulation, ARMY deaths never change it. Only the player
                            // or monsters set the time scale.
                            if (actionKind == ActionKind.DIE)
                            {
                                if (GameTestProperty.bSimulationMode)
                                {
                                    if (actor.actorType == ActorType.ARMY)
                                        continue;
                                    else if (actor.actorType == ActorType.MONSTER &&
                                        GameManager.instance.questManager.IsClearMission() == false)
                                        continue;
                                }
                                else
                                {
                                    if (GameManager.instance.questManager.IsClearMission() == false)
                                        continue;

                                    if (GameManager.instance.questManager.processMissionInfo.missionType == MissionType.KILL_MONSTER &&
                                    GameManager.instance.questManager.processMissionInfo.IsExistKillMonsterOfId(actor.GetMonsterId()) == false)
                                        continue;

                                    if (CameraController.camera3d.playingFinishCameraEffect)
                                    {
                                        continue;
                                    }
                                }
                            }

                            if (actor.controllerType == CharacterControllerType.PLAYER ||
                                actor.actorType == ActorType.MONSTER)
                                TimerManager.instance.timeScale = next.data1;
                        }
                        break;
                    case AniIdKind.ANIMATION_STOP:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            actorFlash.AttackStop(next.data1, next.data2);
                        }
                        break;
                    case AniIdKind.SHOOT_DELAYED_PROJECTILE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            actor.ShootAllDelayedProjectile();
                        }
                        break;
                    case AniIdKind.RADIUR_BLUR:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            if (actor.actorType == ActorType.ARMY && actor.controllerType != CharacterControllerType.PLAYER)
                                continue;

                            // The same death rules gate the radial blur, and non-player ARMY
                            // actors never trigger it.
                            if (actionKind == ActionKind.DIE)
                            {
                                if (GameTestProperty.bSimulationMode &&
                                    SimulationManager.instance.bHost == false &&
                                    GameManager.instance.questManager.IsClearMission() == false)
                                {
                                    continue;
                                }

                                if (GameManager.instance.questManager.IsClearMission() == false)
                                    continue;

                                if (GameManager.instance.questManager.processMissionInfo.missionType == MissionType.KILL_MONSTER &&
                                GameManager.instance.questManager.processMissionInfo.IsExistKillMonsterOfId(actor.GetMonsterId()) == false)
                                {
                                    continue;
                                }
                            }

                            CameraController.camera3d.PlayRadiurBlur();
                        }
                        break;
                    case AniIdKind.PROLOG_LAST_BREATH:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                            GameManager.instance.currentGameModeController.OnSignalFinish();
                        break;
                    case AniIdKind.MONSTER_DELETE:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            // Removes the monster at once: it enters the dead state, its AI stops,
                            // the mission is notified, it is removed from the team, its data is
                            // freed and its object is hidden. AREA actors are instead marked as
                            // dead summons.
                            if (actor.actorType == ActorType.MONSTER)
                            {
                                actor.EnterDeadAnimation();
                                actor.actorAi.DeactiveAI(true);

                                MissionClearQuestModeController monsterDead = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
                                if (monsterDead != null)
                                    monsterDead.ActorDead(actor);

                                GameManager.instance.currentGameModeController.teamManager.RemoveActor(actor);

	                            FreeData();
	                            actor.FreeData();
								gameObject.SetActive(false);
                            }
                            else if (actor.actorType == ActorType.AREA)
                                actor.SetDeadSummonActor(true);
                        }
                        break;
                    case AniIdKind.WARNING:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr))
                        {
                            if (actor.actorType == ActorType.MONSTER)
                            {
                                actor.actorController.actorFlash.Warning();
                            }
                        }
                        break;
                    case AniIdKind.MOVE_TO_TARGET:
                        if (GameUtility.IsFramePass(next.frameStart, prev, curr) && actor.actorType == ActorType.MONSTER)
                        {
                            // data1 is the time in seconds, and data2 is the distance to stop
                            // short of the target.
                            MoveToTarget(next.data1, next.data2);
                        }
                        break;
				}
			}
		}
	}

	private void OnAnimationTrail(List<ActorTrail> list, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
				CameraController.game3d.OnActiveTrail(transform, list[i], prev, curr);
		}
	}

	/// <summary>
	/// Projectiles whose trust condition passes are created through the 3D game object, after the
	/// elemental check for that projectile.
	/// </summary>
	private void OnAnimationProjectile(List<ActorProjectile> list, int prev, int curr)
	{
        if (CameraController.game3d == null) return;

        if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
            {
                if (actor.CheckTrustCondition(actor.GetTrustConditionList(), list[i].trustCondition))
                {
                    // 엘리멘탈리스트 스킬은 투사체의 타이밍으로 체크합니다
                    ET_ElementalistManaChain.CheckElemental(actor, list[i].elementalType);
                    CameraController.game3d.OnCreateProjectile(transform, list[i], prev, curr);
                }
			}
		}
	}

	/// <summary>
	/// JUMP entries launch when their start frame is crossed. JUMP_STAY holds the actor in the air
	/// inside its window. JUMP_FALLATTACK switches an airborne actor to a driven fall.
	/// </summary>
	private void OnAnimationJump(List<ActorJump> list, int prev, int curr)
	{
        if (null != list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i].action)
                {
                    case AniIdKind.JUMP:
                        if (!GameUtility.IsFramePass(list[i].frameStart, prev, curr))
                            continue;
                        actor.actorController.JumpSpeed(list[i].jumpValue, list[i].jumpSpeedAdjustValue);
                        break;
				    case AniIdKind.JUMP_STAY:
					    {
						    if (GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
							    _jumpStay = true;
						    else
							    _jumpStay = false;
					    }
					    break;
                    case AniIdKind.JUMP_FALLATTACK:
                        if (!GameUtility.IsFramePass(list[i].frameStart, prev, curr))
                            continue;
                        actor.actorController.JumpFallAttack(list[i].fallAttack);
                        break;
                }
            }
        }
	}

	/// <summary>
	/// Summons monsters or area actors when the SUMMON start frame is crossed. The monster level
	/// comes from the quest (at least 1) or from the summoner. Nothing is summoned when the monster
	/// id is empty, an ACADEMIC already has the configured number of that summon alive, the actor
	/// is a non-host simulation client, or the mission is clear.
	/// </summary>
	private void OnAnimationSummon(List<ActorSummon> list, int prev, int curr)
	{
		if (null != list && list.Count > 0)
		{
			int monsterLevel = GameManager.instance.questManager.GetCurrentQuestMonsterLevel();
			if (monsterLevel == 0)
				monsterLevel = 1;

			for (int i = 0; i < list.Count; i++)
			{
				if (!actor.CheckTrustCondition(actor.GetTrustConditionList(), list[i].trustCondition))
					continue;

				AniIdKind command = list[i].action;
				switch (command)
				{
				case AniIdKind.SUMMON:
					{
						if (GameUtility.IsFramePass(list[i].frameStart, prev, curr))
						{
							ActorSummon summon = list[i];

							if (string.IsNullOrEmpty(summon.monsterId))
								continue;

							// 아카데믹의 소환수 갯수 체크합니다.
							if (actor.actorType == ActorType.ARMY && actor.GetCharacterClass() == CharacterClassType.ACADEMIC)
							{
								// The setting is split by commas: the first part names the capped
								// monster and the second part is the cap.
								string[] ownedSummonedCheckInfo = TableManager.instance.GetTable<GeneralSetting>().Academic_Summon_Check.Split(',');
								if (1 < ownedSummonedCheckInfo.Length && summon.monsterId == ownedSummonedCheckInfo[0])
								{
									List<Actor> summonActorList = actor.summonActorList.FindAll(x => x.GetMonsterId() == summon.monsterId && x.dead == false);

									if (summonActorList != null && int.Parse(ownedSummonedCheckInfo[1]) <= summonActorList.Count)
										continue;
								}
							}

							if (GameTestProperty.bSimulationMode && !SimulationManager.instance.bHost &&
								(actor.actorType != ActorType.ARMY || list[i].areaType == 0))
								continue;

							if (QuestManager.instance != null && QuestManager.instance.IsClearMission() == true)
                                continue;

							// Position and facing are randomised within the data's ranges,
							// relative to the summoner, the target (or the summoner when there is
							// none), or a designated game area.
							float offsetX = UnityEngine.Random.Range(summon.offsetMinX, summon.offsetMaxX);
							float offsetZ = UnityEngine.Random.Range(summon.offsetMinZ, summon.offsetMaxZ);
							int rotate = UnityEngine.Random.Range(summon.rotateMinY, summon.rotateMaxY);
							Quaternion quaternion = new Quaternion();
                            Vector3 position = Vector3.zero;

							switch (summon.summonPositionType)
							{
								case SummonPositionType.Summoner:
									position = transform.position + transform.TransformDirection(offsetX, 0f, offsetZ);
									quaternion = transform.rotation * Quaternion.Euler(0, rotate, 0);
									break;
								case SummonPositionType.Target:
								{
									if (actor.HaveTarget())
									{
										Transform targetTransform = actor.DebugGetTarget().actorController.transform;
										position = targetTransform.position + targetTransform.TransformDirection(offsetX, 0f, offsetZ);
										quaternion = targetTransform.rotation * Quaternion.Euler(0, rotate, 0);
									}
									else
									{
										position = transform.position + transform.TransformDirection(offsetX, 0f, offsetZ);
										quaternion = transform.rotation * Quaternion.Euler(0, rotate, 0);
									}
								}
								break;
								case SummonPositionType.Trigger:
								{
									MissionClearQuestModeController workingController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
									GameArea gameArea = workingController.GetGameArea(summon.designationAreaId);
									if (null != gameArea)
									{
										position = gameArea.transform.position + gameArea.transform.TransformDirection(offsetX, 0f, offsetZ);
										quaternion = gameArea.transform.rotation * Quaternion.Euler(0, rotate, 0);
									}
								}
								break;
							}

                            Actor r = null;

                            // 총생산 대상 소환수를 관리하도록 합니다.
                            int spawnActorIndex = -1; 

							if (list[i].areaType == 0)
                            {
                                monsterLevel = list[i].useSummonerLevel == 1 ? actor.GetLevel() : monsterLevel;

                                r = MonsterActor.Create(actor.teamId, summon.monsterId, monsterLevel, true, GameManager.instance.currentGameMode != GameManager.GameMode.MISSION_CLEAR_QUEST ? "idle" : summon.customAi, summon.customAnimation);
								var sc = r as MonsterActor;

								sc.monsterId = summon.monsterId;

								// 미션 몬스터 등록
								MonsterActor spawnMonster = actor as MonsterActor;

								if (sc != null &&
                                    spawnMonster != null)
                                {
									sc.spawnedMissionId = spawnMonster.spawnedMissionId;
								}

                                // 총잡이몹일 경우 현재 AI_TYPE을 확인해서 직전 상태를 유효하도록 처리 합니다.
                                if (summon.transferMissionInfo != 0 && actor.actorType == ActorType.MONSTER)
                                {
                                    var monsterActor = actor as MonsterActor;

                                    if (null != r)
                                    {
                                        sc._spawnId = spawnActorIndex = monsterActor._spawnId;
                                        sc._zoneId = monsterActor._zoneId;
                                    }
                                }

								// keepHpRate gives the summon the summoner's HP ratio applied to
								// its own max HP, with a minimum of 1.
								if (summon.keepHpRate != 0 )
								{
									int hp = (int)((float)(r.GetMaxHp() * actor.GetHpRatio()));
									r.SetHp(Mathf.Max(1, hp));
								}
                            }
							else
							{
                                monsterLevel = list[i].useSummonerLevel == 1 ? actor.GetLevel() : monsterLevel;

                                r = AreaActor.Create(actor.teamId, summon.monsterId, monsterLevel, summon.customAi);
								r.noLockOn = true;
                                (r as AreaActor).UseSelfStat = summon.useSelfStat == 0 ? false : true;
                            }

                            NavMeshHit sampleHit;
                            // 공중에서 소환되는 경우가 많아 소환 위치 할당 부분에 예외처리를 추가합니다.
                            if (NavMesh.SamplePosition(position, out sampleHit, 10f, -1))
                            {
                                // 유닛이 NavMesh에 제대로 걸릴 수 있도록 중력을 반영해서 생성 위치를 설정합니다.
                                position = sampleHit.position;
                            }

                            r.transform.localPosition = position;
							// 소환액터에 소환지점 정보를 설정합니다.
							r.spawnedTrigger = r.transform;
							r.transform.rotation = quaternion;
							r.SetSummonActor(actor, new Vector3(offsetX, 0, offsetZ), rotate, summon.clampPosition, summon.clampRotate, summon.duration, summon.ownBySummoner, summon.useReviveWait);

							// 대상을 공유할지 판단합니다.
							if (summon.shareTeamTarget != 1)
								r.shareTeamTarget = false;

							if (summon.dontDestroyOnLoad != 0)
								r.dontDestroyOnLoad = true;

							if (list[i].areaType == 0)
							{
								// customAiType is not NULL일 때 Summon 되면 별도의 Custom AI 시나리오를 추가 수행하도록 합니다.
								if (summon.summonAnimation != ActionKind.LAST)
								{
									r.actorAi.DeactiveAI(true);
									r.actorAi.summonActorActiveAi = true;

									r.actorController.SetAnimation(summon.summonAnimation, 0, 0f, 0f, 0f, null, null);
								}

								if (QuestManager.instance != null)
								{
									MonsterActor monsterActor = r as MonsterActor;
                                    QuestManager.instance.ApplyHardModeEffect(monsterActor);
								}
							}

							//serverNest Monster 소환
							if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost)
							{
								// The host assigns a relay GUID, tracks the summon and broadcasts
								// it; ARMY area summons are not broadcast.
								if (actor.actorType != ActorType.ARMY || list[i].areaType == 0)
								{
									r.relayGUID = SimulationManager.instance.GetSpawnMonsterGUID();

									SimulationManager.instance.AddNestManagedActor(r);

									SimulationManager.instance.SendActorSummon(
										actor.teamId,
										actor.GetGUID(),
										summon.monsterId,
										monsterLevel,
										r.relayGUID,
										list[i].areaType,
										summon.dontDestroyOnLoad,
										(int)summon.summonAnimation,
										summon.customAi,
										summon.useSelfStat,
										position.x,
										position.z,
										r.transform.eulerAngles.y,
                                        spawnActorIndex);
								}
							}
						}
					}
					break;
                case AniIdKind.SUMMON_ANIMATION:
                    if (GameUtility.IsFramePass(list[i].frameStart, prev, curr))
                    {
						ActorSummon summon = list[i];

						if (string.IsNullOrEmpty(summon.monsterId))
							continue;

						if (GameTestProperty.bSimulationMode && !SimulationManager.instance.bHost)
							continue;

						if (QuestManager.instance != null && QuestManager.instance.IsClearMission() == true)
							continue;

						// SUMMON_ANIMATION tells existing summons with that monster id to play an
						// animation, under the same skip rules.
						actor.SetSummonAnimation(summon.monsterId, summon.summonAnimation);
                     }
                    break;
                }
			}
		}
	}

	/// <summary>
	/// The hit-event window is checked per entry, and each entry overwrites the state, so a later
	/// entry outside its window closes a window opened by an earlier one.
	/// </summary>
	private void OnAnimationHitEvent(List<ActorHitEvent> list, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
                AniIdKind command = list[i].action;
                switch (command)
                {
                    case AniIdKind.HITEVENT_STATUSEFFECT:
						{
							if (GameUtility.IsFrameRange(curr, list[i].frameStart, list[i].frameEnd))
							{
								_hitEvent = true;
								_currentHitEvent = list[i];
							}
							else
							{
								_hitEvent = false;
								_currentHitEvent = null;
							}
						}
                        break;
                }
			}
		}
    }

	/// <summary>
	/// Called on the controller that was hit. A projectile hit first runs the attacker's hit
	/// handler. Inside an open status-effect window, stringData1 is applied to this actor. For
	/// non-projectile hits, stringData2 is also applied to the attacker, with this actor as the
	/// source.
	/// </summary>
	public void OnHitEvent(ActorController atk, bool projectile, int realDamage)
	{
		if (projectile && atk.onTargetHitHandler != null)
		{
            atk.onTargetHitHandler();
		}

		if (!_hitEvent)
			return;

		if (_currentHitEvent == null)
			return;

        AniIdKind command = _currentHitEvent.action;
        switch (command)
        {
            case AniIdKind.HITEVENT_STATUSEFFECT:
                {
                    if (!string.IsNullOrEmpty(_currentHitEvent.stringData1))
                    {
                        actor.ApplyStatusEffect(_currentHitEvent.stringData1, actor, false);
                    }

                    if (!projectile && !string.IsNullOrEmpty(_currentHitEvent.stringData2))
                    {
                        atk.actor.ApplyStatusEffect(_currentHitEvent.stringData2, actor, false);
                    }
                }
                break;
        }
    }

	/// <summary>
	/// When a transition frame is crossed, every living monster with the listed monster id receives
	/// the command through its AI.
	/// </summary>
	public void OnAnimationTransitionCommand(List<ActorTransition> list, int prev, int curr)
	{
		if (null != list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!GameUtility.IsFramePass(list[i].frame, prev, curr))
					continue;

				List<Actor> allActorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
				if (null != allActorList)
				{
					for (int j = 0; j < allActorList.Count; j++)
					{
						Actor otherActor = allActorList[j];
						if (otherActor.dead)
							continue;

						if (otherActor.actorType != ActorType.MONSTER)
							continue;

						if (otherActor.GetMonsterId() != list[i].monsterId)
							continue;

						otherActor.actorAi.CheckTransitionCommand(list[i].command);
					}
				}
			}
		}
	}

	/// <summary>
	/// Per-frame event dispatch for the step from prevFrame to curFrame. Able windows and turning
	/// come first. A key action that changes the action returns at once, skipping the old action's
	/// remaining events for this step. Then come attacks and sounds; effects, camera and
	/// next-commands, taken from the parts-break camera action while one runs; projectiles, jumps,
	/// summons, hit events and transitions; and finally the FX action's effects and trails.
	/// </summary>
	public void OnAnimationFrame(int prevFrame, int curFrame, bool ignoreKeyAction = false)
	{
		ActorAction currentAction = GetAction();
		if (currentAction != null)
		{
			OnAnimationAble(currentAction.ableList, curFrame);
			OnRotateController(currentAction.aniKind, _rotation);

            // Dead actors other than ghosts take no key input.
            if ((actor.actorType != ActorType.GHOST && !actor.dead) || actor.actorType == ActorType.GHOST)
            {
                if (actor.controllerType == CharacterControllerType.PLAYER &&
                    actor.actorAi.IsActive() == false &&
                    ignoreKeyAction == false &&
                    OnAnimationKeyAction(currentAction.keyActionList, prevFrame, curFrame) != SetAnimationReturnType.ESETANI_CONTINUE)
                {
                    _rotation.Set(0f, 0f, 0f);
                    return;
                }
            }
            OnAnimationAttack(currentAction.attackList, prevFrame, curFrame);
            OnAnimationSound(currentAction.soundList, prevFrame, curFrame);

            // The camera action's events use its own counters, advanced by one per call. During a
            // cleared-mission death in simulation, the current action's events run instead.
            if (_partsBreakCameraKind == ActionKind.LAST || (GameTestProperty.bSimulationMode && SimulationManager.instance.isClearMission && actionKind == ActionKind.DIE))
            {
                OnAnimationEffect(currentAction.effectList, prevFrame, curFrame);
                OnAnimationCamera(currentAction.cameraList, prevFrame, curFrame);
                OnAnimationNext(currentAction.nextList, currentAction.name, prevFrame, curFrame);
            }
            else
            {
                ActorAction cameraAction = GetCameraAction();
                if (cameraAction != null)
                {
                    OnAnimationEffect(cameraAction.effectList, _partsBreakCameraFramePrev, _partsBreakCameraFrameCurr);
                    OnAnimationCamera(cameraAction.cameraList, _partsBreakCameraFramePrev, _partsBreakCameraFrameCurr, true);
                    OnAnimationNext(cameraAction.nextList, cameraAction.name, _partsBreakCameraFramePrev, _partsBreakCameraFrameCurr);

                    _partsBreakCameraFrameCurr++;
                    _partsBreakCameraFramePrev++;
                }
                else
                {
                    OnAnimationEffect(currentAction.effectList, prevFrame, curFrame);
                    OnAnimationCamera(currentAction.cameraList, prevFrame, curFrame);
                    OnAnimationNext(currentAction.nextList, currentAction.name, prevFrame, curFrame);
                }
            }

            OnAnimationProjectile(currentAction.projectileList, prevFrame, curFrame);
            OnAnimationJump(currentAction.jumpList, prevFrame, curFrame);
            OnAnimationSummon(currentAction.summonList, prevFrame, curFrame);
            OnAnimationHitEvent(currentAction.hitEventList, prevFrame, curFrame);
			OnAnimationTransitionCommand(currentAction.transitionList, prevFrame, curFrame);

			FXAction fxAction = GetFxAction();
            if (fxAction != null)
            {
                OnAnimationEffect(fxAction.effectList, prevFrame, curFrame);
                OnAnimationTrail(fxAction.trailList, prevFrame, curFrame);
            }
        }

        _rotation.Set(0f, 0f, 0f);
	}

	// Hit의 HitScale.anim이 Error가 남.
	public void SetHitScaleAnimation(string hitScaleName)
	{
		// The Animator and its controller are added only on the first call. Each call restarts the
		// HitScale state on layer 0.
		Animator animator = actorAnimation.GetComponent<Animator>();
		if (animator == null)
		{
			animator = actorAnimation.gameObject.AddComponent<Animator>();
			animator.runtimeAnimatorController = Resources.Load(hitScaleName) as RuntimeAnimatorController;
		}

		animator.Play("HitScale", 0, 0f);
	}

	/// <summary>
	/// Switches to IDLE and stops movement, then sets the play rate to 0 one frame later, after the
	/// IDLE clip has started.
	/// </summary>
	public void Freeze()
	{
		SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);
		_moveSpeed = 0f;

		StartCoroutine( CrtFreeze() );
	}

	IEnumerator CrtFreeze()
	{
		yield return null;
		actorAnimation.Play(0, true);
	}

	public void StopAnimation()
	{
		actorAnimation.Play(0, true);
	}

	//Enemy Dead
	public void SetGravity(Transform form, float value)
	{
		// Pull applied once by Move, then cleared.
		_gravityTransform = form;
		_gravityValue = value;
	}

    public void SetMode(ACTOR_CONTROLLER_MODE mode, Vector3 pos, ActionKind kind, float blend)
	{
		// Clears the target, then plays the action from frame 0.
		actor.SetTargetActor(null);
		SetAnimation(kind, 0, blend, 0f, 0f, null, null, true, true);
	}

    public void SetMode(Vector3 inPos, ActionKind inAniKind, float inBlend)
	{
		actor.SetTargetActor(null);
		SetAnimation(inAniKind, 0, inBlend, 0f, 0f, null, null, true, true);
	}

    public void SetMode(ActionKind kind, int frame, float blend = 0.1f)
	{
        // In simulation, a locally controlled actor drops its move input before playing.
        if(GameTestProperty.bSimulationMode && actor.controllerType != CharacterControllerType.SIMULATE)
        {
            _moveDirect = Vector3.zero;
        }

        SetAnimation(kind, frame, blend, 0f, 0f, null, null, true, true);
	}

    public void SetMode(ActionKind inAni, int frame, float blend, float inStartTime, float inBreakTime)
	{
        if(GameTestProperty.bSimulationMode && actor.controllerType != CharacterControllerType.SIMULATE)
        {
            _moveDirect = Vector3.zero;
        }

		SetAnimation(inAni, frame, blend, inStartTime, inBreakTime, null, null, true, true);
	}

    /// <summary>
    /// Starts a parts-break camera replay of the action. The FX index also switches to that action
    /// until the next SetAnimation.
    /// </summary>
    public void SetAniCamera(ActionKind inAni)
    {
        _partsBreakCameraKind = inAni;
        _partsBreakCameraFrameCurr = 1;
        _partsBreakCameraFramePrev = 0;

        _fxIndex = FindFxIndex(inAni);
    }

    public void SetMoveDirection(Vector3 direction)
	{
		_moveDirect = direction;
	}

    /// <summary>
    /// Builds this frame's move vector from input or AI direction, then adds dash, knockback,
    /// gravity pull, the timed move, homing and the one-frame pull. Direction vectors are not
    /// normalised, so input magnitude scales speed.
    /// </summary>
    private Vector3 Move(float deltaTime)
    {
        Vector3 vMove = Vector3.zero;
        Vector3 myDirect = Vector3.zero;

        bool isPlayer = false;

		if (actor == null)
			return vMove;

        switch (actor.controllerType)
        {
            case CharacterControllerType.PLAYER:
            case CharacterControllerType.COMRADE:
                isPlayer = true;
                break;
        }

        switch (actor.actorType)
        {
            case ActorType.ARMY:
            case ActorType.GHOST:
                if (isPlayer && _movable)
                {
                    switch (actor.controllerType)
                    {
                        case CharacterControllerType.PLAYER:
                        case CharacterControllerType.SIMULATE:
                            {
                                if (CameraController.camera3d != null && CameraController.camera3d.camForceMove)
                                {
                                    // 조이스틱 입력을 받지 않아서 조이스틱 우선권이 적용되지 않게 됩니다.
                                    this.CheckHoming(deltaTime);
                                    // A forced camera move runs only the homing check. This return
                                    // comes before dash and knockback, so both wait while the
                                    // camera moves.
                                    return vMove;
                                }

                                // Without input, the walk kind picks the direction relative to
                                // facing.
                                if (_moveDirect.x == 0 && _moveDirect.y == 0 && _moveDirect.z == 0)
                                {
                                    switch (actionKind)
                                    {
                                        case ActionKind.WALK_LEFT:
                                            myDirect = -transform.right;
                                            break;
                                        case ActionKind.WALK_RIGHT:
                                            myDirect = transform.right;
                                            break;
                                        case ActionKind.WALK_BACK:
                                            myDirect = -transform.forward;
                                            break;
                                        default:
                                            myDirect = transform.forward;
                                            break;
                                    }
                                }
                                else if (actor.actorAi.IsActive() == true)
                                {
                                    myDirect = _moveDirect;
                                }
                                else
                                {
                                    myDirect = transform.TransformDirection(_moveDirect);
                                }
                                break;
                            }
                        case CharacterControllerType.COMRADE:
                        default:
                            {
                                if ( actor.HaveTarget() == false )
                                {
                                    myDirect = _moveDirect;
                                }
                                else
                                {
                                    // 기본 인지기능 : 코멧트류는 기본적으로 항상 캐릭터의 정면으로 이동합니다.
                                    switch (actionKind)
                                    {
                                        case ActionKind.WALK_LEFT:
                                            myDirect = -transform.right;
                                            break;
                                        case ActionKind.WALK_RIGHT:
                                            myDirect = transform.right;
                                            break;
                                        case ActionKind.WALK_BACK:
                                            myDirect = -transform.forward;
                                            break;
                                        default:
                                            myDirect = transform.forward;
                                            break;
                                    }
                                }
                            }
                            break;
                    }

                    // For example, moving forward at 7.5 units/s over 0.02 s covers 0.15.
                    vMove += myDirect * _moveSpeed * deltaTime;
                }
                break;
            case ActorType.MONSTER:
            case ActorType.AREA:
                {
                    if (_movable)
                    {
                        if (_moveDirect != Vector3.zero)
                        {
                            switch (actionKind)
                            {
                                case ActionKind.WALK_FORWARD:
                                case ActionKind.WALK_RIGHT:
                                case ActionKind.WALK_LEFT:
                                case ActionKind.WALK_BACK:
                                    myDirect = _moveDirect;
                                    break;
                                case ActionKind.RUN:
                                default:
                                    myDirect = transform.forward;
                                    break;
                            }
                        }
                        else
                        {
                            switch (actionKind)
                            {
                                case ActionKind.WALK_LEFT:
                                    myDirect = -transform.right;
                                    break;
                                case ActionKind.WALK_RIGHT:
                                    myDirect = transform.right;
                                    break;
                                case ActionKind.WALK_BACK:
                                    myDirect = -transform.forward;
                                    break;
                                default:
                                    myDirect = transform.forward;
                                    break;
                            }
                        }

                        // Monster speed is scaled by the AI speed rate.
                        vMove += myDirect * _moveSpeed * deltaTime * actor.actorAi.GetAiSpeedRate();
                    }
                }
                break;
        }

        switch (actionType)
        {
			case ActionType.DASH:
				{
					// A dash moves 10 × frame time of its remaining budget each frame. A budget of
					// 20 at 0.016 s moves 3.2 and leaves 16.8, so the dash slows down over time.
					// OnMove ends the dash once the budget is below 1.
					if (_dashSpeed > 0)
					{
						float useSpeed = _dashSpeed * 10f * deltaTime;
						if (useSpeed > _dashSpeed)
							useSpeed = _dashSpeed;
						_dashSpeed -= useSpeed;
						vMove += transform.forward * useSpeed;
					}
					else
					{
						_dashSpeed = 0;
					}
				}
				break;
			default:
                _dashSpeed = 0;
                break;
        }

        // Knockback decays the same way, backwards. The distance push decays at 5 × frame time
        // along _distTrans.
        if (_knockBack > 0f)
        {
            float useSpeed = Mathf.Min(_knockBack, _knockBack * 10f * deltaTime);
            _knockBack -= useSpeed;

            vMove += -transform.forward * useSpeed;
        }
        else
        {
            _knockBack = 0f;
        }

        if (_knockBackDist > 0f)
        {
            float useSpeed = Mathf.Min(_knockBackDist, _knockBackDist * 5f * deltaTime);
            _knockBackDist -= useSpeed;

            vMove += _distTrans.normalized * useSpeed;
        }
        else
        {
            _knockBackDist = 0f;
            _distTrans = Vector3.zero;
        }

        // 중력 적용
        if (_needApplyGravity)
        {
            // The last step is clamped to the remaining distance so the pull stops at the target.
            // At velocity 10 over 0.02 s, it moves at most 0.2.
            Vector3 diff = _gravityTargetPosition - transform.position;

            if (diff.magnitude < _gravityVelocity * deltaTime)
            {
                _calculatedGravityVector = diff;
            }
            else
            {
                _calculatedGravityVector = diff.normalized * _gravityVelocity * deltaTime;
            }

            vMove += _calculatedGravityVector;
        }

        // zone 설정에 의한 경유점 단순 이동
        if (_moveToTarget)
        {
            // Stops when within 0.01 of the stop position or when the time runs out.
            vMove += _moveToTargetSpeed * deltaTime;

            if (Vector3.Distance(_moveToTargetPosition, cachedTransform.position) < 0.01f)
            {
                _moveToTarget = false;
            }

            _moveToTargetRemainTime -= deltaTime;
            if (_moveToTargetRemainTime < 0)
            {
                _moveToTarget = false;
            }
        }

        // Homing stops short by the target's radius. Each frame moves speed × time or the
        // remaining distance, whichever is smaller.
        if (CheckHoming(deltaTime))
        {
            Vector3 direct = _homingTargetPosition - cachedTransform.position;
            RotateToLookDirect(direct);

            float distance = direct.magnitude - (actor.DebugGetTarget() == null ? 0f : actor.DebugGetTarget().radius);
            float moveDistance = _homingSpeed * deltaTime;
            vMove += direct.normalized * (moveDistance < distance ? moveDistance : distance);
        }
        // 중력값을 적용 합니다.
        if (_gravityTransform != null)
        {
            vMove += (_gravityTransform.position - transform.position).normalized * _gravityValue * deltaTime;
            _gravityTransform = null;
        }

        return vMove;
    }

    /// <summary>
    /// Advances a homing approach and returns whether it continues this frame. It ends, through
    /// SetHomingNextAnimation, when time runs out, movement stalls below 20% of homing speed, an
    /// enemy comes within range or touching distance, a wall or enemy unit overlaps, the target is
    /// lost, or the target is reached.
    /// </summary>
    private bool CheckHoming(float deltaTime)
    {
        bool   isHoming = false;

        if (_homingAnimation != ActionKind.LAST)
        {
            if (_homingDuration > 0f)
            {
                _homingDuration -= deltaTime;
                isHoming = true;

                if (_prevHomingPosition != Vector3.zero)
                {
                    // For example, a homing speed of 10 with 0.02 moved in 0.016 s is 1.25
                    // units/s, under 2, so the approach has stalled.
                    if (((_homingSpeed * 0.2f) > ((cachedTransform.position - _prevHomingPosition).magnitude / deltaTime)))
                    {
                        isHoming = false;
                        SetHomingNextAnimation();
                    }
                }

                _prevHomingPosition = cachedTransform.position;

                // 트렌펀린 예외 조건
                if (isHoming)
                {
                    List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
                    if (actorList != null)
                    {
                        for (int actorIndex = 0; actorIndex < actorList.Count; actorIndex++)
                        {
                            Actor otherActor = actorList[actorIndex];

                            if (!otherActor.actorController.IsHittable())
                                continue;

                            if (BattleUtility.CheckTeamTypeStatusEffect(otherActor, TeamCheckType.OtherTeam, actor) == false)
                                continue;

                            // Any hittable enemy within the minimum homing range, or within both
                            // radii plus 0.5, stops the approach.
                            float distance = _homingDisMinOrigin + (1.5f > otherActor.radius ? otherActor.radius : 1.5f);
                            if ((distance > GameUtility.DistanceXZ(otherActor.transform.position, cachedTransform.position)) ||
                                (actor.radius + otherActor.radius + 0.5f > GameUtility.DistanceXZ(cachedTransform.position, otherActor.transform.position)))
                            {
                                isHoming = false;
                                SetHomingNextAnimation();
                                break;
                            }
                        }
                    }
                }

                if (isHoming)
                {
                    // Two spheres of radius 1.5 × actor radius, placed 0.5 below and 0.5 above the
                    // controller centre, detect unit-collision or hideable colliders and live,
                    // visible enemy units.
                    float range = actor.radius * 1.5f;
                    Vector3 checkPosition1 = cachedTransform.position;
                    checkPosition1.y += characterController.center.y - 0.5f;
                    Collider[] coluiderList = Physics.OverlapSphere(checkPosition1, range);
                    List<Collider> resultColliders = new List<Collider>(coluiderList);
                    Vector3 checkPosition2 = cachedTransform.position;
                    checkPosition2.y += characterController.center.y + 0.5f;
                    coluiderList = Physics.OverlapSphere(checkPosition2, range);
                    resultColliders.AddRange(coluiderList);

                    for (int index = 0; index < resultColliders.Count; index++)
                    {
                        Collider col = resultColliders[index];

                        if (col.gameObject.layer != _unitLayer
                            && col.gameObject.layer != _unitCollisionLayer
                            && col.gameObject.layer != _hideAbleLayer)
                            continue;

                        ActorController ac = col.GetComponent<ActorController>();

                        if (IsTargetCollider(col, _unitCollisionLayer)
                            || IsTargetCollider(col, _hideAbleLayer))
                        {
                            isHoming = false;
                            SetHomingNextAnimation();
                            break;
                        }

                        if (IsTargetCollider(col, _unitLayer)
                            && null != ac
                            && ac.actor.IsHideMob == false
                            && ac.actor.dead == false
                            && BattleUtility.CheckTeamTypeStatusEffect(ac.actor, TeamCheckType.OtherTeam, actor) == true)
                        {
                            isHoming = false;
                            SetHomingNextAnimation();
                            break;
                        }
                    }
                }

                if (actor.HaveTarget() == false)
                {
                    isHoming = false;
                    SetHomingNextAnimation();
                }
                else if (isHoming &&
                  null != actor.GetTargetTransform())
                {
                    _homingTargetPosition = actor.GetTargetTransform().position;
                    _homingTargetPosition.y = 0f;

                    // The target counts as reached inside the minimum range, or within both radii
                    // plus 0.5.
                    if (_homingDistanceMin > GameUtility.DistanceXZ(_homingTargetPosition, cachedTransform.position) ||
                        (actor.radius + actor.DebugGetTarget().radius + 0.5f > GameUtility.DistanceXZ(cachedTransform.position, actor.DebugGetTarget().transform.position)))
                    {
                        isHoming = false;
                        SetHomingNextAnimation();
                    }
                }
            }
            else
            {
                isHoming = false;
                SetHomingNextAnimation();
            }
        }

        return isHoming;
    }

    /// <summary>
    /// Plays the saved action unless the actor is dying. That action was homingable when saved, so
    /// SetAnimation takes its homing-reset branch and clears _homingAnimation. ATTACK_01 and
    /// SKILL_01 are passed with checkClearKeyId false; their combo lists were already cleared when
    /// homing began.
    /// </summary>
    private void SetHomingNextAnimation()
    {
        switch (actionKind)
        {
            case ActionKind.DIE:
            case ActionKind.DIE_END:
            case ActionKind.DIE_GETUP:
                break;
            default:
                bool isSameAction = true;
                // 동일한 액션으로 들어오면 환경 체크 없이 실행되는 문제가 생겨 처리함.
                switch (_homingNextInfo.homingNextAnimation)
                {
					case ActionKind.ATTACK_01:
                    case ActionKind.SKILL_01:
                        isSameAction = false;
                        break;
                }

                SetAnimation(_homingNextInfo.homingNextAnimation, _homingNextInfo.frame, _homingNextInfo.blend, _homingNextInfo.inStartTime, _homingNextInfo.inBreakTime, _homingNextInfo.baseSkill, null, isSameAction, true);
                break;
        }
    }

    /// <summary>
    /// True only for another active object's collider on the given layer.
    /// </summary>
    private bool IsTargetCollider(Collider _collider, int _targetLayer)
    {
        return (null != _collider &&
         _collider.gameObject != gameObject &&
         _collider.gameObject.activeInHierarchy &&
         _targetLayer == _collider.gameObject.layer
         );
    }

    /// <summary>
    /// Applies a grounded move. IDLE moves only for knockback distance or gravity pull, and SUMMON
    /// never moves. EVASION, simulated and ghost actors move directly, and STATIC actors only apply
    /// pending gravity. Others slide around the first living, solid actor they would move into,
    /// possibly pushing it. Same-team ARMY actors pass through each other.
    /// </summary>
    private void OnMoveProcess(Vector3 direction)
    {
        switch (actionType)
        {
            case ActionType.IDLE:
                if (_knockBackDist < 0.001f && !_needApplyGravity)
                    return;
                break;
            case ActionType.SUMMON:
                return;
            case ActionType.EVASION:
                MoveSamplePositionDirection(direction);
                return;
        }

        if (actor.GetStaticType() == StaticType.STATIC)
        {
            if (_needApplyGravity)
            {
                MoveSamplePositionDirection(_calculatedGravityVector);
                _needApplyGravity = false;
            }

            return;
        }

        if (actor.controllerType == CharacterControllerType.SIMULATE || actor.actorType == ActorType.GHOST)
        {
            MoveSamplePositionDirection(direction);
            _needApplyGravity = false;
            return;
        }

        // Y의 속도 변경사항을 처리하지 않습니다.
        direction.y = 0;

        // 속도가 둘다 0인 경우 캐릭터의 밀림이 필요 없기 때문에 검사하지 않습니다.
        if (direction.x == 0 && direction.z == 0)
            return;

        if (actor.dead == false && actor.IsHideMob == false && actor.AllCollisionTrigger == false)
        {
            // 지금 위치에서 이동하려는 위치로 다른 유닛들이 있는지 확인합니다.
            // 우선 거리 기반으로 판단합니다.
            List<Actor> allActorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
            if (allActorList != null)
            {
                for (int actorIndex = allActorList.Count - 1; actorIndex >= 0; --actorIndex)
                {
                    Actor otherActor = allActorList[actorIndex];

                    if (otherActor.dead)
                        continue;

                    if (otherActor.actorType == ActorType.AREA || otherActor.IsHideMob || otherActor.AllCollisionTrigger)
                        continue;

                    ActorController otherActorController = otherActor.actorController;
                    if (otherActorController == null || !otherActorController.gameObject.activeSelf)
                        continue;

                    if (transform == otherActorController.gameObject.transform ||
                        otherActorController.characterController == null)
                        continue;

                    if (otherActor.actorType == ActorType.GHOST)
                        continue;

                    // Monsters use a tolerance rate on both radii against other monsters.
                    float toleranceRate = 1f;

                    if (actor.actorType == ActorType.MONSTER && otherActor.actorType == ActorType.MONSTER)
                    {
                        toleranceRate = GamePlayProperty.interMonster;
                    }
                    else if (actor.actorType == ActorType.ARMY && otherActor.actorType == ActorType.ARMY && actor.teamId == otherActor.teamId)
                    {
                        continue;
                    }

                    // Only a move that ends inside the combined radius and brings the actors
                    // closer counts as a collision.
                    float sumRadius = actor.radius * toleranceRate + otherActor.radius * toleranceRate;
                    // sumRadius는 구한 대상입니다.

                    float afterDistance = GameUtility.DistanceXZ(transform.position + direction, otherActor.transform.position);
                    // afterDistance는 이동 후 거리입니다.

                    if (afterDistance > sumRadius)
                        continue;

                    float preDistance = GameUtility.DistanceXZ(transform.position, otherActor.transform.position);
                    // preDistance는 이동 전 거리입니다.

                    if (afterDistance > preDistance)
                        continue;

                    // 멍~하게 서 있는 유닛에게는 밀림이 적용되면 안됩니다.
                    switch (otherActorController.actionType)
                    {
                        case ActionType.JUMP:
                        case ActionType.EVASION:
                        case ActionType.DIE:
                        case ActionType.SUMMON:
                            break;
                        case ActionType.GUARD:
                        case ActionType.HIT:
                        default:
                            {
                                // Slide: the move is replaced by a step to a point on the circle
                                // of both radii around the other actor, rotated by the graze angle
                                // and scaled by 1.2. The angle's sign depends on which side of the
                                // mover the other actor is on. Its size is grazeRate × min(move,
                                // 1) × 2 with a target, or × 10 without: grazeRate 10 and a 0.1
                                // move give 10 degrees without a target.
                                float grazeRate = GamePlayProperty.grazeRate;

                                float directCheck = Vector3.Dot(transform.right, otherActor.transform.position - transform.position);
                                // directCheck 은 나의 오른쪽 입니다.
                                if (directCheck < 0f)
                                {
                                    grazeRate = -GamePlayProperty.grazeRate;
                                }

                                // 밀리는 방향
                                Vector3 newDir = transform.position - otherActor.transform.position;

                                float directionMagnitude = direction.magnitude;
                                directionMagnitude = 1f < directionMagnitude ? 1f : directionMagnitude;

                                // 적은 밀림 값 곱합니다.
                                if (actor.HaveTarget())
                                    grazeRate *= directionMagnitude * 2;
                                else
                                    grazeRate *= directionMagnitude * 10f;

                                direction = (otherActor.transform.position + (Quaternion.Euler(0, grazeRate, 0) * newDir.normalized * (actor.radius + otherActor.radius)) - transform.position) * 1.2f;
                                direction.y = 0;

                                // 모델러 : 대시 테스트시 선회시 다른몬스터 밀어냄 이동이 발생되서 타격목 몬스터는 움직이지 않도록 변경.
                                if (CanPushOtherActor(actor, otherActor))
                                {
                                    // When pushing is allowed, the other actor is also nudged 0.07
                                    // units in a direction turned by five times the graze angle.
                                    Vector3 otherMoveVector = otherActor.transform.position - transform.position;
                                    otherMoveVector = (Quaternion.AngleAxis((grazeRate * 5), Vector3.up) * otherMoveVector.normalized) * 0.07f;

                                    otherActorController.MoveSamplePositionDirection(otherMoveVector);
                                    // 나의 이동방향 반영
                                    MoveSamplePositionDirection(direction);
                                }
                                else
                                {
                                    MoveSamplePositionDirection(direction);
                                }
                            }
                            // Only the first collision is handled, and the pending gravity flag
                            // stays set on this path.
                            return;
                    }
                }
            }
        }

        MoveSamplePositionDirection(direction);
        _needApplyGravity = false;
    }

	/// <summary>
	/// ARMY moves are checked against the ground. A ray from 10 units above the target point must
	/// hit the ground mask; otherwise the point snaps to the NavMesh within 100 units. The
	/// controller then moves by the difference. Other actors move by the raw vector.
	/// </summary>
	public void MoveSamplePositionDirection(Vector3 direction)
	{
		switch (actor.actorType)
		{
			case ActorType.ARMY:
				{
					Vector3 checkNextPos = transform.position + direction;
					Vector3 rayCheckOrigin = checkNextPos;
					rayCheckOrigin.y += 10;
					RaycastHit hitdata;
					
					if (!Physics.Raycast(rayCheckOrigin, -Vector3.up, out hitdata, Mathf.Infinity, _layerMask))
					{
						NavMeshHit sampleHit;
						if (NavMesh.SamplePosition(checkNextPos, out sampleHit, 100f, -1))
						{
							checkNextPos = sampleHit.position;
						}
					}

					characterController.Move(checkNextPos - transform.position);
				}
				break;
			default:
				characterController.Move(direction);
				break;
		}
	}

    /// <summary>
    /// Decides whether the mover may shove the other actor. There is no shove when the mover is
    /// frozen, either actor is under revive-by-touch, or the other actor is static or a breakable
    /// object. ARMY always shoves ARMY. Otherwise the bigger actor by (radius + height) × X scale
    /// wins: 2.5 against 2.2 pushes.
    /// </summary>
    private bool CanPushOtherActor(Actor inMe, Actor inOther)
    {
        if (ET_Freeze.IsEnable(inMe))
            return false;

        if (ET_ReviveByTouchCount.IsEnable(inMe))
            return false;

        if (ET_ReviveByTouchCount.IsEnable(inOther))
            return false;

        if (inOther.GetStaticType() == StaticType.STATIC)
            return false;

		if (inOther.GetMonsterGrade() == MonsterGrade.BREAKABLE_OBJECT)
			return false;

        if (inMe.actorType == ActorType.ARMY && inOther.actorType == ActorType.ARMY)
            return true;

        ActorController myController = inMe.actorController;
        ActorController otherController = inOther.actorController;

        if ((myController.characterController.radius + myController.characterController.height) * myController.cachedTransform.localScale.x
            > (otherController.characterController.radius + otherController.characterController.height) * otherController.transform.localScale.x)
            return true;

        return false;
    }

	/// <summary>
	/// Includes inactive children.
	/// </summary>
	public void EnableUnitCollision( bool enable )
	{
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i].gameObject.layer == _unitCollisionLayer)
			{
				colliders[i].enabled = enable;
			}
		}
	}

    private void OnMoveAi(Vector3 vMove, Vector3 vDirect)
    {
    }

    /// <summary>
    /// Snaps the actor to the ground found by a ray cast from 10 units above, except during jumps
    /// and air hits. Landing from a fall or fall attack resets the air status. With no ground
    /// below, the position is unchanged.
    /// </summary>
    private void OnMoveGround()
    {
		if (m_GroundIgnore)
			return;

        switch (actionKind)
        {
            //점프중에는 지형에 몸이 파묻히지 않도록 체크.
			case ActionKind.JUMP_01:
			case ActionKind.JUMP_01_LOOP:
			case ActionKind.JUMP_02:
			case ActionKind.JUMP_02_LOOP:
			case ActionKind.JUMP_ATTACK_01:
			case ActionKind.JUMP_ATTACK_02:
			case ActionKind.JUMP_ATTACK_03:
			case ActionKind.JUMP_ATTACK_04:
			case ActionKind.JUMP_ATTACK_05:
			case ActionKind.JUMP_ATTACK_06:
			case ActionKind.JUMP_ATTACK_07:
			case ActionKind.JUMP_ATTACK_08:
			case ActionKind.JUMP_ATTACK_09:
			case ActionKind.JUMP_ATTACK_10:
		    case ActionKind.JUMP_DASH_FORWARD:
            case ActionKind.JUMP_DASH_RIGHT:
            case ActionKind.JUMP_DASH_LEFT:
            case ActionKind.JUMP_DASH_BACK:
            case ActionKind.HIT_AIR_LOOP:
            case ActionKind.HIT_IN_AIR:
                {
                    return;
                }
        }

		Vector3 vRayCast = transform.position;
		vRayCast.y += 10f;

		RaycastHit hitdata;
		if (Physics.Raycast(vRayCast, -Vector3.up, out hitdata, Mathf.Infinity, _layerMask))
		{
			// y는 terrain의 height입니다.
			vRayCast = transform.position;
			_groundHeight = vRayCast.y = hitdata.point.y;
			transform.position = vRayCast;

			// 공중에서 이동하다 바닥에 닿았을 경우.
			if (_hittedAirStatus == HittedAirStatusType.FALL
				 || _hittedAirStatus == HittedAirStatusType.FALLATTACK)
			{
				_hittedAirStatus = ActorController.HittedAirStatusType.NONE;
			}
		}
    }

    public float GetGroundHeight()
    {
        return _groundHeight;
    }

    /// <summary>
    /// Applies one frame of motion: vertical easing for rise and fall, a driven fall attack, and
    /// root motion scaled by actionStop and X scale. In the air the controller moves directly; on
    /// the ground the move goes through OnMoveProcess. After ground snapping and the simulation
    /// broadcast, the animation frame is stepped, a spent dash completes, and airborne kinds check
    /// for landing.
    /// </summary>
    private void OnMove(Vector3 vMove, float deltaTime)
    {
        float _fGravityY = 0f;
		float _fPreviousY = transform.localPosition.y;
        if (characterController != null)
        {
			_gravity = Vector3.zero;

            // Easing speed shrinks with height: h = 3 gives 3.75/3 + 0.6 = 1.85 per second, plus
            // the jump's adjust value.
            float gravitySpeed = 3.75f / _hittedAirHeight + _hittedAirHeight * 0.2f;
            gravitySpeed += _jumpSpeedAdjustValue;

			if (_hittedAirStatus == HittedAirStatusType.RISE)
			{
				// 목표지점에 도달하면 FALL로 변경합니다.
				_hittedAirProcessTime += deltaTime * gravitySpeed;
				// Eases out from the start height to the peak. Once the per-frame gain drops to
				// 0.01 or less, the actor starts to fall.
				float newHeight = GameUtility.EaseOutQuad(_hittedAirPositionY, _hittedAirTargetHeight, _hittedAirProcessTime);
				_fGravityY = newHeight - _fPreviousY;
				_gravity.y = _fGravityY;
                if (_fGravityY <= 0.01)
                {
					_hittedAirStatus = HittedAirStatusType.FALL;
					_hittedAirProcessTime = 0f;
				}
			}
			else if( _hittedAirStatus == HittedAirStatusType.FALL && !_jumpStay)
			{
				// 올라간 만큼 떨어지도록 적용합니다.
				float posY = 0f;

				Vector3 vCheckPos = transform.position;
				vCheckPos += Vector3.up * 5f; // up 파라메터 효율성
				// 밑에 바닥이 있는지 체크해서 있으면 그 위로 이동합니다.
				RaycastHit hitData;
				// Falls with ease-in from the peak to 0.08 above the ground below. With no ground,
				// nothing moves vertically.
				if (Physics.Raycast(vCheckPos, -Vector3.up, out hitData, Mathf.Infinity, _layerMask))
				{
					Vector3 checkPosition = hitData.point;
					posY = checkPosition.y + 0.08f;

					_hittedAirProcessTime += deltaTime * gravitySpeed;
					float newHeight = GameUtility.EaseInQuad(_hittedAirTargetHeight, posY, _hittedAirProcessTime);
					_fGravityY = newHeight - _fPreviousY;
					_gravity.y = _fGravityY;
				}
				else
				{
					GLog.Debug.LogError("ERROR Don't Find Terrain like PropGround");
				}
            }
            else if (_hittedAirStatus == HittedAirStatusType.FALLATTACK)
            {
                _gravity = transform.TransformDirection(_fallAttackSpeed);
            }

			Vector3 moveToPosition = Vector3.zero;

			if (actorAnimation != null)
			{
				moveToPosition = actorAnimation.OnMove(deltaTime * actionStop);

				// move by character controller moveing value.
				vMove += _gravity + moveToPosition * transform.localScale.x;
			}

			// 공중일경우 통채로 움직입니다.
			if( _hittedAirStatus != HittedAirStatusType.NONE )
			{
				characterController.Move(vMove);
			}
			else
			{
				OnMoveProcess(vMove);
			}
		}
        else if (actorAnimation != null)
        {
            actorAnimation.OnMove(deltaTime * actionStop);
        }

        OnMoveGround();

		if (GameTestProperty.bSimulationMode)
		{
			if (SimulationManager.instance.bHost && actor.actorType == ActorType.MONSTER)
			{
				SimulationManager.instance.UpdateMoveInfo(
                    transform.eulerAngles.y,
					transform.position.x,
					transform.position.z,
					actor.actorAi.GetAiSpeedRate(),
					false,
					actor.GetGUID());
			}

			if (actor.controllerType == CharacterControllerType.PLAYER)
			{
				SimulationManager.instance.UpdateMoveInfo(
                    transform.eulerAngles.y,
                    transform.position.x,
                    transform.position.z,
                    1f,
					true,
					actor.GetGUID());
			}
		}

		if (actorAnimation != null)
			actorAnimation.OnFrame(false);

		switch (actionType)
		{
			case ActionType.DASH:
				if (_dashSpeed < 1f)
				{
					OnAnimationComplete();
					return;
				}
				break;
        }

        switch (actionKind)
        {
            case ActionKind.JUMP_01:
            case ActionKind.JUMP_01_LOOP:
            case ActionKind.JUMP_02:
            case ActionKind.JUMP_02_LOOP:
            case ActionKind.JUMP_ATTACK_01:
            case ActionKind.JUMP_ATTACK_02:
            case ActionKind.JUMP_ATTACK_03:
            case ActionKind.JUMP_ATTACK_04:
            case ActionKind.JUMP_ATTACK_05:
            case ActionKind.JUMP_ATTACK_06:
            case ActionKind.JUMP_ATTACK_07:
            case ActionKind.JUMP_ATTACK_08:
            case ActionKind.JUMP_ATTACK_09:
            case ActionKind.JUMP_ATTACK_10:
            case ActionKind.JUMP_DASH_FORWARD:
            case ActionKind.JUMP_DASH_RIGHT:
            case ActionKind.JUMP_DASH_LEFT:
            case ActionKind.JUMP_DASH_BACK:
            case ActionKind.HIT_AIR_LOOP:
            case ActionKind.HIT_IN_AIR:
                {
                    // Landing check from 50 units above; the last ground height is the fallback
                    // when the ray misses.
                    Vector3 origin = transform.position;
                    origin.y += 50f;

                    Vector3 max = origin;
                    max.y = GetGroundHeight();

                    RaycastHit hitData;
                    if (Physics.Raycast(origin, -Vector3.up, out hitData, Mathf.Infinity, _layerMask))
                    {
                        max = hitData.point;
                        max.y += 0.08f;

                        float cal = transform.localPosition.y - max.y;

                        // Within 0.3 of the ground, a falling actor lands, as a hit when it is in
                        // an air-hit kind, and a fall attack ends.
                        if (cal < 0.3f)
                        {
                            if (_hittedAirStatus == HittedAirStatusType.FALL && !_jumpStay)
                            {
                                bool bHitted = false;
                                if (actionKind == ActionKind.HIT_AIR_LOOP || actionKind == ActionKind.HIT_IN_AIR)
                                    bHitted = true;

                                SetAirToLand(max.y, bHitted);
                            }
                            else if (_hittedAirStatus == HittedAirStatusType.FALLATTACK)
                            {
                                _hittedAirStatus = ActorController.HittedAirStatusType.NONE;
                            }
                        }
                    }

                    // An air-loop kind with no rise left is put on the ground at once.
                    if (_hittedAirHeight == 0f)
                    {
                        if (_hittedAirStatus == HittedAirStatusType.LANDING
                            || _hittedAirStatus == HittedAirStatusType.NONE
                            || _hittedAirStatus == HittedAirStatusType.DOWN)
                        {
                            if (actionKind == ActionKind.HIT_AIR_LOOP || actionKind == ActionKind.HIT_IN_AIR || actionKind == ActionKind.JUMP_01_LOOP)
                            {
                                SetAirToLand(max.y, true);
                            }
                        }
                    }
                    else if (_hittedAirStatus == HittedAirStatusType.NONE && actionKind == ActionKind.HIT_AIR_LOOP)
                    {
                        SetAirToLand(max.y, true);
                    }
                }
                break;
        }
    }

	/// <summary>
	/// Puts the actor on the ground at the given height. A hit landing goes to DOWN, clears the
	/// knockback distance and plays HIT_DOWN; for a dead actor it plays a bounce and runs the
	/// mission's death handling instead. Otherwise it plays JUMP_LAND and sets LANDING.
	/// </summary>
	private void SetAirToLand(float inHeight, bool inHitted)
	{
		MissionClearQuestModeController modeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		transform.localPosition = new Vector3(transform.localPosition.x, inHeight, transform.localPosition.z);
		if (inHitted)
		{
			_hittedAirStatus = HittedAirStatusType.DOWN;
			_hittedAirHeight = 0f;
			_hittedAirProcessTime = 0f;
			_hittedAirTargetHeight = 0f;

			_knockBackDist = 0f;
			_distTrans = Vector3.zero;

			if (actor.dead)
			{
				actor.EnterDeadAnimation();
				actor.actorAi.DeactiveAI(true);

				SetAnimation(ActionKind.HIT_SMALL_BOUNCE, 0, 0.2f, 0f, 0f, null, null, true, true);

				modeController.ActorDead(actor);

			}
			else
				SetAnimation(ActionKind.HIT_DOWN, 0, 0.3f, 0f, 0f, null, null, true, true);
		}
		else
		{
			SetAnimation(ActionKind.JUMP_LAND, 0, 0.05f, 0f, 0f, null, null, true, true);

			_hittedAirStatus = HittedAirStatusType.LANDING;
			_hittedAirHeight = 0f;
			_hittedAirProcessTime = 0f;
			_hittedAirTargetHeight = 0f;
			_jumpStay = false;
		}
	}

    public ActorShadow actorShadow
    {
        get { return _actorShadow; }
    }

    /// <summary>
    /// After this, the next LoadData creates a new shadow from the template.
    /// </summary>
    public void DisableActorShadow()
    {
        if (_actorShadow != null)
        {
            _actorShadow.gameObject.SetActive(false);
            _actorShadow = null;
        }
    }

    public bool playingHitAction
    {
        get { return _playingHitAction; }
    }

    /// <summary>
    /// Caches the transform and layer indices and creates the nav path used by movement, homing and
    /// nav code.
    /// </summary>
    private void Awake()
    {
        cachedTransform = transform;

        _hideAbleLayer = LayerMask.NameToLayer("HideAble");
        _unitCollisionLayer = LayerMask.NameToLayer("UnitCollision");
        _unitLayer = LayerMask.NameToLayer("Unit");

		navMovePath = new NavMeshPath();
	}

    /// <summary>
    /// Turns off automatic playback so only SetAnimation starts clips, then plays the start action.
    /// If the start action is still LAST, it reaches SetAnimation's missing-action fallback to IDLE
    /// unless the data defines LAST.
    /// </summary>
    private void Start()
    {
        _layerMask = 1 << LayerMask.NameToLayer("PropGround");

		Animation animation = GameUtility.GetComponentInChildren<Animation>(transform);
		if (animation != null)
			animation.playAutomatically = false;

		SetAnimation(_startAnimation, _startFrame, 0f, 0f, 0f, null, null, true, true);
    }

    /// <summary>
    /// Ghosts are parented elsewhere, so they are destroyed explicitly with this controller.
    /// </summary>
    private void OnDestroy()
    {
        for (int index = 0; index < _ghostList.Count; ++index)
        {
            if (_ghostList[index] != null)
            {
                Destroy(_ghostList[index].gameObject);
                _ghostList[index] = null;
            }
        }
    }

    public void SetLayerMask(int layer) { _layerMask = layer; }
    public int GetLayerMask() { return _layerMask; }

    /// <summary>
    /// Frame time is unscaled when time scale is ignored; otherwise it is the 3D camera's delta
    /// when a camera exists, else Time.deltaTime.
    /// </summary>
    private void Update()
    {
        _deltaTime = 0f;

        if (_ignoreTimeScale)
            _deltaTime = RealTime.deltaTime;
        else if (CameraController.camera3d != null)
            _deltaTime = CameraController.camera3d.deltaTime;
        else
            _deltaTime = Time.deltaTime;

		OnUpdate(_deltaTime);
    }

	public void ResetPosition()
	{
		transform.position = createPosition;
	}

    /// <summary>
    /// Records the spawn point and gives each sub lock-on bone a SubLockOnBone linked to the actor.
    /// It also moves a horizontal controller offset onto the first child: a centre of (0.2, 1, 0)
    /// becomes a child offset of the rotated (0.2, 0, 0) and a centre of (0, 1, 0). A centre with
    /// no horizontal part is left as it is.
    /// </summary>
    public void Restart()
    {
        createPosition = transform.position;
        smoothRotation.Set(0, 0, 0, 0);

        if (subLockOnBones != null)
        {
            for (int i = 0; i < subLockOnBones.Length; ++i)
            {
                // Only newly added components get the actor link.
                SubLockOnBone subLockOnBone = subLockOnBones[i].gameObject.GetComponent<SubLockOnBone>();

                if (null == subLockOnBone)
                {
                    subLockOnBone = subLockOnBones[i].gameObject.AddComponent<SubLockOnBone>();
                    subLockOnBone.actor = actor;
                }
            }
        }

        if (characterController != null && transform.childCount > 0)
        {
            Transform trans = transform.GetChild(0);
            if (trans != null)
            {
                Vector3 originalCenter = characterController.center;
                originalCenter.y = 0;

                if (originalCenter.x == 0 && originalCenter.z == 0)
                    return;

				trans.localPosition = trans.rotation * originalCenter;
				characterController.center = new Vector3(0, characterController.center.y, 0);
            }
        }
    }

    /// <summary>
    /// Starts movement input: records the directions and move vector and replaces bit 1 with bit 2
    /// in the held mask. navMove makes OnUpdate steer along the nav path.
    /// </summary>
    public void RunBegin(CameraDirection moveDirect, CameraDirection keyDirect, Vector3 move, bool navMove = false)
    {
		_navMove = navMove;
		_moveKey = true;
        _moveCameraDirect = moveDirect;
        _keyCameraDirect = keyDirect;

        _moveDirect = move;

        _keyId |= 2;
        _keyId &= (~1u);
    }

    /// <summary>
    /// Stops movement input, restores bit 1 and marks bit 2 as released for this update.
    /// </summary>
    public void RunEnd()
    {
		_navMove = false;
		_moveKey = false;
        _moveCameraDirect = CameraDirection.NONE;
        _keyCameraDirect = CameraDirection.NONE;

        _moveDirect.Set(0f, 0f, 0f);

        _keyId |= 1;
        _keyId &= (~2u);

        _releaseKeyId |= 2;

        // 이동을 중측 하였으므로 강제로 IDLE을 구현해야 합니다.
        ActionKind refreshActionKind = actionKind;
        switch (refreshActionKind)
        {
			case ActionKind.SKILL_42:
				{
					SetAnimation(ActionKind.IDLE, 0, 0.2f, 0f, 0f, null, null, true, true);
				}
				break;
        }
    }

    /// <summary>
    /// The attack button's bit is 16. The HUD effect shows only in landscape.
    /// </summary>
    public void AttackBegin()
    {
        _attackTime = 0f;
        _keyId |= 16;

        if (RotationManager.Instance.isLandscape && MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.SetAttackEffect();
        }
    }

    public void AttackEnd()
    {
        _attackTime = -1;
        _keyId &= (~16u);

        _releaseKeyId |= 16;
    }

	/// <summary>
	/// The evasion button's bit is 8.
	/// </summary>
	public void EvasionBegin()
	{
		_evasionTime = 0;
        _keyId |= 8;

		/*2015.06.18 - btnEvasionEffect가 설정되지 않아 MissionClearQuestHud가 SendMessage할때 Null Error 발생*/
        if (MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.SetEvasionEffect();
        }
    }

    public void EvasionEnd()
    {
        _evasionTime = -1;
        _keyId &= (~8u);

        _releaseKeyId |= 8;
    }

    /// <summary>
    /// The special button's bit is 4.
    /// </summary>
    public void SpecialBegin()
    {
        _specialTime = 0;
        _keyId |= 4;

        MissionClearQuestHud.instance.SetSpecialEffect();
    }

    public void SpecialBegin(CameraDirection moveDirect, CameraDirection keyDirect)
    {
        _moveCameraDirect = moveDirect;
        _keyCameraDirect = keyDirect;

        SpecialBegin();

        MissionClearQuestHud.instance.SetSpecialEffect();
	}

	/// <summary>
	/// Also clears the move vector and directions.
	/// </summary>
	public void SpecialEnd()
    {
        _specialTime = -1;
        _moveCameraDirect = CameraDirection.NONE;
        _keyCameraDirect = CameraDirection.NONE;

        _moveDirect.Set(0f, 0f, 0f);

        _keyId &= (~4u);

        _releaseKeyId |= 4;
    }

    /// <summary>
    /// Adds a backward push. Grade rules skip it when this actor is NORMAL and the attacker is
    /// NORMAL or elite, or when the attacker is NORMAL and this actor is anything other than NORMAL
    /// or elite. Static, frozen and revive-by-touch actors ignore it. The larger of the current and
    /// new push is kept.
    /// </summary>
    public void Knockback(Actor inAttacker, float data)
    {
        MonsterGrade attackMonster = actor.GetMonsterGrade();
        MonsterGrade bantingMonster = inAttacker.GetMonsterGrade();

        if (attackMonster == MonsterGrade.NORMAL && (bantingMonster == MonsterGrade.NORMAL || bantingMonster == MonsterGrade.ELITE || bantingMonster == MonsterGrade.ELITE_NORMAL))
            return;

        if (bantingMonster == MonsterGrade.NORMAL && (attackMonster != MonsterGrade.NORMAL && attackMonster != MonsterGrade.ELITE && attackMonster != MonsterGrade.ELITE_NORMAL))
            return;

		// Static 상태는 넉백을 무시합니다.
		if (actor.GetStaticType() == StaticType.STATIC)
			return;

		if( ET_Freeze.IsEnable(actor) || ET_ReviveByTouchCount.IsEnable(actor) )
			return;

		_knockBack = Mathf.Max(_knockBack, data);
    }

    /// <summary>
    /// Sets a push along a direction, replacing any current one. Only the attacker-NORMAL grade
    /// rule applies. A negative amount flips both values: -2 along (1,0,0) becomes 2 along
    /// (-1,0,0).
    /// </summary>
    public void KnockbackDist(Actor inAttacker, float data, Vector3 form)
    {
        MonsterGrade attackMonster = actor.GetMonsterGrade();
        MonsterGrade bantingMonster = inAttacker.GetMonsterGrade();

        if (bantingMonster == MonsterGrade.NORMAL && (attackMonster != MonsterGrade.NORMAL && attackMonster != MonsterGrade.ELITE && attackMonster != MonsterGrade.ELITE_NORMAL))
            return;

		// Static 상태는 넉백을 무시합니다.
		if (actor.GetStaticType() == StaticType.STATIC)
			return;

		if( ET_Freeze.IsEnable(actor) || ET_ReviveByTouchCount.IsEnable(actor) )
			return;

		_knockBackDist = data;
        _distTrans = form;

        if (_knockBackDist < 0f)
        {
            _knockBackDist *= -1.0f;
            _distTrans *= -1.0f;
        }
    }

    /// <summary>
    /// Move applies this pull until OnMoveProcess clears the flag after moving.
    /// </summary>
    public void SetGravity(Vector3 targetPosition, float velocity)
    {
        _gravityTargetPosition = targetPosition;
        _gravityVelocity = velocity;
        _needApplyGravity = true;
    }

	/// <summary>
	/// Launches the actor by data units. If a ray from 1 unit up finds no ground, the launch is
	/// dropped. From the ground, the rise starts at the current height. When already rising or
	/// falling, the eased progress restarts in proportion to the height above ground: 2 up with a
	/// launch of 4 gives 0.35, and the peak stays about 4 above the ground. The AI is told the
	/// actor is airborne.
	/// </summary>
	public void JumpSpeed(float data, float speedAdjustValue)
	{
		_hittedAirHeight = data;
		_jumpSpeedAdjustValue = speedAdjustValue;

		if (_hittedAirHeight > 0f)
		{
			RaycastHit hitData;
			Vector3 origin = transform.position + Vector3.up * 1f;

			if (Physics.Raycast(origin, -Vector3.up, out hitData, Mathf.Infinity, _layerMask))
			{
				_hittedAirPositionY = hitData.point.y + 0.08f;
				_hittedAirTargetHeight = _hittedAirPositionY + _hittedAirHeight;
			}
			else
			{
				// 지형이 없는곳은 올라가지 않고 내려갑니다.
				_hittedAirHeight = 0f;

				return;
			}

			switch (_hittedAirStatus)
			{
				case HittedAirStatusType.NONE:
				case HittedAirStatusType.LANDING:
				case HittedAirStatusType.DOWN:
					_hittedAirPositionY = transform.position.y;
					_hittedAirTargetHeight = _hittedAirPositionY + _hittedAirHeight;
					_hittedAirProcessTime = 0f;
					break;
				case HittedAirStatusType.RISE:
				case HittedAirStatusType.FALL:
					_hittedAirProcessTime = ((transform.localPosition.y - hitData.point.y) / _hittedAirHeight) * 0.7f;
					break;
			}

			_hittedAirStatus = ActorController.HittedAirStatusType.RISE;
			_jumpStay = false;

			if (actor.actorAi != null)
				actor.actorAi.PushAbnormalStatus(ActorAi.EAIABNORMAL_STATUS.AIAbStatus_AirBorne);
		}
	}

    /// <summary>
    /// Only an airborne actor switches to a driven fall, in which the local fall vector replaces
    /// the eased rise and fall.
    /// </summary>
    public void JumpFallAttack(Vector3 fall)
    {
        switch (_hittedAirStatus)
        {
			case ActorController.HittedAirStatusType.NONE:
			case ActorController.HittedAirStatusType.LANDING:
			case ActorController.HittedAirStatusType.DOWN:
				return;
			case ActorController.HittedAirStatusType.RISE:
			case ActorController.HittedAirStatusType.FALL:
				_hittedAirStatus = ActorController.HittedAirStatusType.FALLATTACK;
				break;
        }

        _fallAttackSpeed = fall;
        _jumpStay = false;

        _hittedAirHeight = 0f;
        _hittedAirProcessTime = 0f;
    }

    /// <summary>
    /// Hittable only inside the action's hit window, and only when the actor is alive, visible, not
    /// ignoring hits, not a no-hit gimmick, not on team 3, not summoning, and has no ignore-hit or
    /// revive-by-touch effect.
    /// </summary>
    public bool IsHittable()
    {
        if (_hittable == false)
        {
            return false;
        }

        if (actor.dead)
        {
            return false;
        }

        if (actor.IsHideMob)
        {
            return false;
        }

		if (actor.IgnoreHit)
		{
			return false;
		}

		if (actor.GetMonsterGrade() == MonsterGrade.GIMMICK_NOHIT)
			return false;

		if ( actor.teamId == 3 )
			return false;

		if (actionType == ActionType.SUMMON)
        {
            return false;
        }

        if (ET_IgnoreHit.IsEnable(actor))
            return false;

        if (ET_ReviveByTouchCount.IsEnable(actor))
            return false;

        return true;
    }

    /// <summary>
    /// Also targetable while playing a special action.
    /// </summary>
    public bool IsTargetable()
    {
        if (IsHittable()) return true;

        return actor.IsPlayingSpecialAction();
    }

    /// <summary>
    /// A hit drops any hold in the air, and the AI gets the same flag.
    /// </summary>
    public void SetPlayingHitAction(bool bPlay)
    {
        _playingHitAction = bPlay;

        if (bPlay)
            _jumpStay = false;

        if (actor.actorAi != null)
            actor.actorAi.SetPlayingHitAction(bPlay);
    }

    /// <summary>
    /// Toggles collision between this controller and every collider on the PropGround and PropWall
    /// layers.
    /// </summary>
    public void SetIgonorePropGroundCollider(bool isIgnore)
    {
        GameObject[] lands = GameUtility.FindGameObjectsWithLayer(LayerMask.NameToLayer("PropGround"));
        List<GameObject> gameObjects = new List<GameObject>();
        if (lands != null)
            gameObjects.AddRange(lands);

        GameObject[] walls = GameUtility.FindGameObjectsWithLayer(LayerMask.NameToLayer("PropWall"));
        if (walls != null)
            gameObjects.AddRange(walls);

        for (int i = 0; i < gameObjects.Count; ++i)
        {
            if (null != gameObjects[i].GetComponent<Collider>())
            {
                GLog.Debug.Log(gameObjects[i].name);
                Physics.IgnoreCollision(_characterController, gameObjects[i].GetComponent<Collider>(), isIgnore);
            }
        }
    }

    public List<GhostImage> ghostList
    {
        get { return _ghostList; }
    }

    /// <summary>
    /// Returns the newest inactive ghost, or null when all ghosts are in use.
    /// </summary>
    public GhostImage GetGhostImage()
    {
        for (int index = ghostList.Count - 1; index >= 0; --index)
        {
            if ((ghostList[index].gameObject.activeSelf == false))
            {
                return ghostList[index];
            }
        }

        return null;
    }

    /// <summary>
    /// On first use, clones the actor once as a ghost. The weapon grade effect is hidden during the
    /// copy, and the clone's AudioListener is removed, since Unity expects one active listener. A
    /// lifetime of 0 only hides the ghost just made. An empty clip name uses the current action's
    /// clip and biped flags; named clips use both flags true. Nothing is shown when every ghost is
    /// in use.
    /// </summary>
    public void CreateGhostImage(string aniName, int aniFrame, int playFrame, Color imageColor, float intensity, float lifeTime)
    {
        GhostImage ghost = null;

        if (_ghostList.Count <= 0)
        {
            for (int i = 0; i < 1; ++i)
            {
                GameObject character = null;

                if (actor.actorType == ActorType.ARMY)
                {
                    PlayerActor playerActor = actor as PlayerActor;
                    if (playerActor != null && playerActor.characterData != null &&
                        playerActor.characterData.GetActorBody() != null)
                    {
                        character = playerActor.characterData.GetActorBody().mainWeaponGradeEffectObject;

                        if (character != null)
                            character.SetActive(false);
                    }
                }
                GameObject goBaseObj = GameObject.Instantiate(gameObject) as GameObject;
                if (goBaseObj == null)
                    return;

                AudioListener audioListener = goBaseObj.GetComponent<AudioListener> ();
                if (null != audioListener)
                {
                    Destroy(audioListener);
                }

                cachedString.Remove(0, cachedString.Length);
                cachedString.AppendFormat("{0}_GhostImage_{1}", gameObject.name, i + 1);
                goBaseObj.name = cachedString.ToString();

                goBaseObj.transform.parent = GameManager.instance.dontDestroyActorsParent;

                ghost = goBaseObj.AddComponent<GhostImage>();
                GameUtility.ApplyLayer(goBaseObj, "Ghost");
                ghost.InitGhost(gameObject);
                _ghostList.Add(ghost);

                if (character != null)
                    character.SetActive(true);
            }
        }

        if (lifeTime == 0f)
        {
            if (ghost != null)
                ghost.gameObject.SetActive(false);
            return;
        }

        ActorAction action = null;
        bool bipedCenter = true;
        bool bipedMove = true;
        if (string.IsNullOrEmpty(aniName))
        {
            action = GetAction();
            aniName = GetAction().name;
            bipedCenter = action.actorBasic.bipedCenter == 1 ? true : false;
            bipedMove = action.actorBasic.bipedMove == 1 ? true : false;
        }

        ghost = GetGhostImage();

        if (ghost != null)
        {
            ghost.SetGhostData(aniName, bipedCenter, bipedMove, aniFrame, playFrame, imageColor, intensity, lifeTime);
        }
    }

    /// <summary>
    /// Sets a timed straight move to a point offset short of the indicated target: a target 10
    /// units away with offset 2 over 0.5 s means moving 8 units at 16 units/s. The actor turns to
    /// face the target at once.
    /// </summary>
    public void MoveToTarget(float time, float offsetDistance)
    {
        Vector3 direction = actor.indicatedTargetPosition - cachedTransform.position;
        _moveToTargetPosition = actor.indicatedTargetPosition - direction.normalized * offsetDistance;
        float distance = direction.magnitude - offsetDistance;
        direction = direction.normalized * distance;
        _moveToTargetSpeed = direction / time;
        _moveToTargetRemainTime = time;
        _moveToTarget = true;

        // 즉시 타겟을 바라보도록 회전
        direction = actor.indicatedTargetPosition - cachedTransform.position;
        direction.y = 0;
        Quaternion rotation = Quaternion.LookRotation(direction.normalized);
        Rotate(rotation, true);
    }

    public void RunCustomAniamtion(MonsterActor monsterActor)
    {
        if (!monsterActor.hasCustomAnimation)
            return;

        SetAnimation(monsterActor.customActionKind, 0, 0f, 0f, 0f, null, null, true, true);
    }

    public ActionKind recvActionKind
    {
        set { _recvActionKind = value; }
    }

    /// <summary>
    /// Network-driven counterpart of SetAnimation for simulated actors. IDLE is ignored while the
    /// actor is still walking with input above 0.1. Skills are looked up by id for ARMY actors. The
    /// same hit-down, freeze and sleep rules apply, but there is no stamina, homing or key-action
    /// handling. The clip always restarts, facing comes from yAngle, and ARMY death and revive and
    /// monster death are handled directly.
    /// </summary>
    public SetAnimationReturnType SetAnimation_Simulation(float yAngle, ActionKind kind, int frame, float blend, float inStartTime = 0f, float inBreakTime = 0f, int baseSkillId = 0, int attributeSkillId = 0)
    {
        if (kind == ActionKind.IDLE) 
        {
            if (actionKind == ActionKind.WALK_FORWARD || actionKind == ActionKind.SKILL_42)
            {
                if( _moveDirect.magnitude > 0.1f )
                    return SetAnimationReturnType.ESETANI_SUCCESS;
            }
        }

        BaseSkillData baseSkillData = null;
        AttributeSkillData attributeSkillData = null;

        {
            if (baseSkillId > 0 || attributeSkillId > 0)
            {
                if (actor.actorType == ActorType.ARMY)
                {
                    PlayerActor playerActor = (PlayerActor)actor;
                    if (playerActor != null)
                    {
                        if (baseSkillId > 0)
                            baseSkillData = playerActor.characterData.GetSkillData(baseSkillId);

                        if (attributeSkillId > 0)
                            attributeSkillData = playerActor.characterData.GetAttributeSkillData(attributeSkillId);
                    }
                }
            }
        }

        _nextKeyActionId = 0;
        _nextKeyActionIndex = -1;

        FXAction fxAction = GetFxAction();
        if (fxAction != null)
            OffActorTrail();

        ActionKind prevActionKind = actionKind;
        actionKind = kind;
        ActorAction action = GetAction();

        // An unknown kind leaves IDLE as the kind and plays nothing.
        if (action == null)
        {
            GLog.Debug.LogError("Can't Find ActionKind : " + actionKind);
            actionKind = ActionKind.IDLE;
            return SetAnimationReturnType.ESETANI_FAILED;
        }

        switch (actionKind)
        {
			case ActionKind.HIT_SMALL_BOUNCE:
				if (prevActionKind == ActionKind.HIT_DOWN && _hittedDownTime <= 0f)
				{
					ActorAction nextAction = GetAction(ActionKind.HIT_DOWN);
					if (nextAction != null)
					{
						actionKind = nextAction.actorBasic.nextAnimation;
						action = GetAction();
					}
				}
				break;
			case ActionKind.HIT_DOWN:
				if (prevActionKind != actionKind && prevActionKind != ActionKind.HIT_SMALL_BOUNCE)
				{
                    if (isStunned)
                        SetHittedDownTime(actor.GetStunRecoveryTime());
                    else
					    SetHittedDownTime(_actionData.hittedDownTime);
				}
				break;
			case ActionKind.HIT_GETUP:
				{
					_hittedAirStatus = HittedAirStatusType.NONE;
				}
				break;
        }

        switch (actionKind)
        {
            case ActionKind.DIE:
            case ActionKind.DIE_GETUP:
                break;
            case ActionKind.DIE_END:
                break;
            default:
                // ET_Freeze가 걸렸을 경우 IDLE 액션 이외의 모든 액션는 불가능함.
                if (ET_Freeze.IsEnable(actor) == true)
                {
                    if (actionKind != ActionKind.IDLE)
                    {
                        actionKind = ActionKind.IDLE;

                        action = GetAction();
                        actorAnimation.Play(0, true);

						_moveSpeed = 0;
                    }
                }
				else if (ET_Sleep.IsEnable(actor) == true && actionKind != ActionKind.HIT_DOWN)
				{
					actionKind = ActionKind.HIT_DOWN;
					action = GetAction();
				}

                break;
        }

		SetStartAnimation(actionKind, frame);

		switch (actor.actorType)
		{
			case ActorType.ARMY:
				if (CameraController.camera3d != null)
					CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ARMY, actor.GetGUID());
				break;

			case ActorType.MONSTER:
				if (CameraController.camera3d != null)
					CameraController.camera3d.PopSpeed(CameraSpeedType.ACTION_ENEMY, actor.GetGUID());
				break;
        }

		switch (actionType)
		{
			case ActionType.HIT:
				prevActionKind = ActionKind.LAST;
				actor.actorController.SetPlayingHitAction(true);
				break;
		}

		// Effect 삭제를 합니다.
		for (int effectIndex = effectList.Count - 1; effectIndex >= 0; --effectIndex)
			effectList[effectIndex].OnDestroy();
		effectList.Clear();
        _rangeEffectContainer.ClearRangeEffect();

		actionStop = 1f;

		_attackIndex = -1;
		_attackList.Clear();

		if (prevActionKind != actionKind && 0 < _loopEffectListByActionChange.Count)
		{
			Dictionary<int, ActorEffect>.Enumerator it = _loopEffectListByActionChange.GetEnumerator();
			while (it.MoveNext())
			{
				if (it.Current.Value != null)
					it.Current.Value.ProcessDestroy();
			}
			_loopEffectListByActionChange.Clear();
		}

		// The homing action pushes forward at six times move speed in Move_Simulation.
		if (GameManager.instance.gameSetupTable.HOMING_ACTION_TYPE == action.aniKind)
		{
			_homingSpeed = actor.GetMoveSpeed() * 6;
		}
		else
		{
			_homingSpeed = 0;
		}

        float skillCorrectSpeed = 0;
        if (baseSkillData != null)
        {
            skillCorrectSpeed = SkillManager.GetAniEffectValue(AniEffectType.MOVE_SPEED, baseSkillData, ((PlayerActor)actor).GetCharacterClass());
            StaticFunction.SkillTestLog(skillCorrectSpeed, baseSkillData.baseSkillId, AniEffectType.MOVE_SPEED, action.aniKind);
        }

        if (attributeSkillData != null)
        {
            skillCorrectSpeed = SkillManager.GetAniEffectValue(AniEffectType.MOVE_SPEED, attributeSkillData, ((PlayerActor)actor).GetCharacterClass());
            StaticFunction.SkillTestLog(skillCorrectSpeed, attributeSkillData.attributeSkillId, AniEffectType.MOVE_SPEED, action.aniKind);
        }

        _moveSpeed = actor.GetMoveSpeed(); 
        _moveSpeed *= (action.actorBasic.move + skillCorrectSpeed) * transform.localScale.x;

        if (ET_Hold.IsEnable(actor) == true)
        {
            _moveSpeed = 0;
        }

        _hittable = (GetCurrentHitAble(action) == 0 ? false : true);
        _ignoreHitAction = (GetCurrentHitActionIgnore(action) == 0 ? false : true);

        if (action.actorBasic.ignoreCollider != 0 || actor.actorType == ActorType.MONSTER && actionKind == ActionKind.DIE)
        {
            actor.SetAllCollisionTrigger(true);
            EnableUnitCollision(false);
        }

        OnAnimationAble(action.ableList, 0);


        // 시뮬레이션 모드에서 카메라 강제 무빙시에 회전 발생.
        if (CameraController.camera3d != null && CameraController.camera3d.cameraProperty.cameraType != CameraPropertyManager.CameraType.MISSION_CLEAR)
        {
            _simulationRot.eulerAngles = new Vector3(0, yAngle, 0);
            transform.rotation = _simulationRot;
        }

		actor.SetTargetRotation_Simulation(_simulationRot);
            
		int length = action.actorBasic.frame;
        if (action.actorBasic.isFrame == 0)
            length = -1;

        float aniPlaySpeedRate = action.actorBasic.aniPlaySpeedRate;

        float skillCorrectPlayRate = 0;

        if (baseSkillData != null)
        {
            skillCorrectPlayRate = SkillManager.GetAniEffectValue(AniEffectType.ANI_SPEED, baseSkillData, ((PlayerActor)actor).GetCharacterClass());
            StaticFunction.SkillTestLog(skillCorrectPlayRate, baseSkillData.baseSkillId, AniEffectType.ANI_SPEED, action.aniKind);

            skillCorrectPlayRate += actor.GetSkillOptionData(baseSkillData.baseSkillId, SkillOptionType.AniSpeedRatio);
        }

        if (attributeSkillData != null)
        {
            skillCorrectPlayRate = SkillManager.GetAniEffectValue(AniEffectType.ANI_SPEED, attributeSkillData, ((PlayerActor)actor).GetCharacterClass());
            StaticFunction.SkillTestLog(skillCorrectPlayRate, attributeSkillData.attributeSkillId, AniEffectType.ANI_SPEED, action.aniKind);

            skillCorrectPlayRate += actor.GetSkillOptionData(attributeSkillData.baseSkillId, SkillOptionType.AniSpeedRatio);
        }

		var prevAction = GetAction(prevActionKind);
		if (prevAction != null &&
            action.actorBasic.bipedCenter != prevAction.actorBasic.bipedCenter)
            blend = 0;

		// Restores colliders that the previous action had turned into triggers.
		if (prevAction != null && prevAction.actorBasic.ignoreCollider != 0)
		{
			actor.SetAllCollisionTrigger(false);
			EnableUnitCollision(true);
		}

        if (action.actorBasic.normalAttack != 0)
        {
            aniPlaySpeedRate += actor.GetFloatStat(FloatStatType.NormalAttackSpeedAddRate, actor, null);
        }

        aniPlaySpeedRate += skillCorrectPlayRate;

        if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
        {
            aniPlaySpeedRate *= 1f + actor.GetFloatStat(FloatStatType.Move_SpeedRate, actor, null);
        }

        if (actor.IsPvpPlayer())
        {
            if (actionType == ActionType.MOVE || actionKind == ActionKind.SKILL_42)
            {
                aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetMoveSpeedRate(((PvpPlayerActor)actor).characterData.classType);
            }
            else if (actionType == ActionType.ATTACK || actionType == ActionType.SKILL)
            {
                aniPlaySpeedRate *= GameManager.instance.pvpProperty.GetAttackSpeedRate(((PvpPlayerActor)actor).characterData.classType);
            }
        }

        actorAnimation.Play(action.name, frame, length,
                                action.actorBasic.bipedCenter == 1 ? true : false,
                                action.actorBasic.bipedMove == 1 ? true : false,
                                false,
                                aniPlaySpeedRate,
                                blend,
								inStartTime,
								inBreakTime);
        switch (actor.actorType)
        {
            case ActorType.ARMY:
                if (actionKind == ActionKind.DIE_END)
                {
                    // The flag stops a repeated DIE_END from spawning a second dead pet before the
                    // first has finished.
                    if(!_processSpawnGhost)
                    {
                        _processSpawnGhost = true;
                        GameManager.instance.StartCoroutine(StartCreateDeadPet());
                    }
                    gameObject.SetActive(false);
                }
                else if (actionKind == ActionKind.REVIVE ||
                        action.aniKind == ActionKind.REVIVE_01 ||
                        action.aniKind == ActionKind.REVIVE_02)
                {
                    // Revive takes the place of the ghost actor: its AI stops and it is hidden,
                    // and this actor takes its position and rotation and reports the new
                    // coordinates.
                    PlayerActor aliveActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(actor.GetGUID());
                    if (aliveActor != null)
                    {
                        aliveActor.actorAi.DeactiveAI(true);
                        aliveActor.actorController.gameObject.SetActive(false);

                        transform.position = aliveActor.transform.position;
                        transform.rotation = aliveActor.transform.localRotation;

                        actor.OnReceiveCoord(transform.localRotation.eulerAngles.y, transform.position.x, transform.position.z, 1f);
                    }

                    gameObject.SetActive(true);
                }
                break;
            case ActorType.MONSTER:
                {
                    ActorDie actorDie = null;
                    if (actionKind == ActionKind.DIE)
                    {
                        if ((actorDie = gameObject.GetComponent<ActorDie>()) == null)
                            actorDie = gameObject.AddComponent<ActorDie>();

                        // AI를 종료 처리합니다.
                        if (actor.actorAi != null)
                            actor.actorAi.DeactiveAI(true);
                    }
                    else if (actionKind == ActionKind.DIE_END)
                    {
                        if ((actorDie = gameObject.GetComponent<ActorDie>()) != null)
                            actorDie.Burn(false);

                        if (actor.GetMonsterGrade() == MonsterGrade.BOSS ||
                            actor.GetMonsterGrade() == MonsterGrade.BOSS_PC)
                        {
                            MissionClearQuestHud.instance.UpdateBossUI();
                        }
                    }

                }
                break;
            case ActorType.GHOST:
                {

                }
                break;
        }

        return SetAnimationReturnType.ESETANI_SUCCESS;
	}

    /// <summary>
    /// Simulated move vector. A timed move wins. Otherwise the received direction is normalised and
    /// scaled by move speed, times the AI move speed for monsters. With zero move speed it is
    /// scaled by the squared input length × 0.1 instead: a length of 2 gives 0.4 × AI move speed
    /// per second. Gravity pull and the homing push are added.
    /// </summary>
    private Vector3 Move_Simulation(float deltaTime)
    {
        Vector3 vMove = Vector3.zero;

		if (actor == null)
			return Vector3.zero;

        // zone 설정에 의한 경유점 단순 이동
        if (_moveToTarget)
        {
            vMove += _moveToTargetSpeed * deltaTime;

            if (Vector3.Distance(_moveToTargetPosition, cachedTransform.position) < 0.01f)
            {
                _moveToTarget = false;
            }

            _moveToTargetRemainTime -= deltaTime;
            if (_moveToTargetRemainTime < 0)
            {
                _moveToTarget = false;
            }
        }
        else if (_moveSpeed > 0)
        {
            if (actor.actorType == ActorType.MONSTER)
            {
                vMove = _moveDirect.normalized * _moveSpeed * deltaTime * actor.aiMoveSpeed;
            }
            else
            {
                vMove = _moveDirect.normalized * _moveSpeed * deltaTime;
            }
        }
        else
        {
            vMove = _moveDirect.normalized * _moveDirect.sqrMagnitude * 0.1f * deltaTime * actor.aiMoveSpeed;
        }

        // 중력 적용
		if (_needApplyGravity)
		{
			Vector3 diff = _gravityTargetPosition - transform.position;

			if (diff.magnitude < _gravityVelocity * deltaTime)
			{
				_calculatedGravityVector = diff;
			}
			else
			{
				_calculatedGravityVector = diff.normalized * _gravityVelocity * deltaTime;
			}

			vMove += _calculatedGravityVector;
		}

        // 호밍까지 적용 해야 함.
        vMove += transform.forward * _homingSpeed * deltaTime;

		return vMove;
	}

	/// <summary>
	/// After moving, a received IDLE is applied once the input has died down, and the actor's
	/// target position is pinned to where it stopped.
	/// </summary>
	private void OnMove_Simulation(Vector3 vMove, float deltaTime)
	{
        OnMove(vMove, deltaTime);

		if (actor != null && _recvActionKind == ActionKind.IDLE)
		{
            if (_moveDirect.magnitude < 0.1f)
            {
                actor.targetPosition = transform.position;
                SetAnimation_Simulation(transform.rotation.eulerAngles.y, _recvActionKind, 0, 0.1f, 0f, 0f, 0, 0);
                _recvActionKind = ActionKind.LAST;
            }

		}
    }

    /// <summary>
    /// Groups the XWeaponTrail components of one registered trail so they start and stop together.
    /// </summary>
    public class TrailInfo
    {
        public Transform trailTrans;
        public string trailName;
        public float stopSmoothly;
        public List<Xft.XWeaponTrail> trails = new List<Xft.XWeaponTrail>();

        public void OnTrail()
        {
            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].Activate();
            }
        }
        public void OffTrail()
        {
            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].StopSmoothly(stopSmoothly);
            }
        }
    }

    /// <summary>
    /// Arguments of the action requested when homing began, replayed by SetHomingNextAnimation.
    /// </summary>
    protected class HomingNextInfo
    {
        public ActionKind homingNextAnimation = ActionKind.LAST;
        public int frame;
        public float blend;
        public float inStartTime;
        public float inBreakTime;
        public BaseSkillData baseSkill;

        public HomingNextInfo()
        {

        }

        public HomingNextInfo(ActionKind homingNextAni, int fFrame, float fBlend, float startTime, float breakTime, BaseSkillData skillData)
        {
            homingNextAnimation = homingNextAni;
            frame = fFrame;
            blend = fBlend;
            inStartTime = startTime;
            inBreakTime = breakTime;
            baseSkill = skillData;
        }
    }

	/// <summary>
	/// Vertical state: NONE on the ground, RISE easing up, FALL easing down, LANDING after a jump
	/// landing, DOWN after a hit landing, and FALLATTACK moving by a fixed vector.
	/// </summary>
	public enum HittedAirStatusType
	{
		NONE,
		RISE,
		FALL,
		LANDING,
		DOWN,
        FALLATTACK,
	}

    /// <summary>
    /// CONTINUE means no action change; key-action code keeps scanning or retries on it.
    /// </summary>
    public enum SetAnimationReturnType
    {
        ESETANI_FAILED,
        ESETANI_CONTINUE,
        ESETANI_STAMINA_LACK,
        ESETANI_SUCCESS
    }

    /// <summary>
    /// Receives the held-key mask after each key-action scan.
    /// </summary>
    public delegate void OnAnimationKeyActionEndHandler(uint keyId);

	public delegate void OnTargetHitHandler();

	public delegate void OnAnimationCompleteHandler(ActionKind ompleteActionKind);
}
