/*
 * Drives a Unity camera each frame with three movement rigs: a Position follow rig, a LookAt chase
 * rig that orbits the player, and a fixed-height Overview rig. On top of these it adds a forced
 * re-aim move, a slow-motion finishing shot, mission-start and cut-scene transitions, screen shake
 * and lock-on. OnUpdate is the per-frame entry: it applies shake, then runs either the forced move
 * or the rig for the current style. LookAt and Overview only run for the ARMY_TARGET,
 * DRAGON_TUTORIAL and ARMY_FOCUS camera types, and every other type falls back to Position. All
 * paths share the working property in _cameraProperty, which SetCameraProperty, target cameras and
 * lock-on calls rewrite and the update methods read to build a desired pose, pull it in front of
 * PropWall colliders by raycast, and ease the transform toward it with rates tuned per 60 fps
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valtevik.GameInput;
using UnityEngine;

/// <summary>
/// 3D 카메라이동 컨트롤러
/// </summary>
public class Camera3DMove : Camera3DSpeed
{
    /// <summary>
    /// Used as the catch-up rate for a short time after a special camera hands back to the
    /// army-target camera. ResetSkillCameraInterpolation restores the normal rate one scaled second
    /// later.
    /// </summary>
    private const float SKILL_CAMERA_INTERPOLATION = 5.0f;
    /// <summary>
    /// This value serves both as an easing rate fed to GetTimeRevision and as an angle in degrees:
    /// a pitch and a yaw limit elsewhere in this class. Changing 20 also changes those angles.
    /// </summary>
    private const float ARMY_FOCUS_INTERPOLATION = 20.0f;
    private const float ARMY_TARGET_INTERPOLATION = 30.0f;

    private CameraMoveStyle _cameraMoveStyle;
    /// <summary>
    /// Setting the style also primes its rig. LookAt guarantees at least 0.5 seconds of updates
    /// even if the player stands still. Overview opens a 0.5 second window in which the overview
    /// yaw copies the camera's current heading, so the switch does not jump.
    /// </summary>
    public CameraMoveStyle CameraMoveStyle
    {
        get { return _cameraMoveStyle; }
        set
        { 
            _cameraMoveStyle = value;

            switch (_cameraMoveStyle)
            {
                case CameraMoveStyle.LookAt:
                    m_lookAtUpdateTime = (0.5f > m_lookAtUpdateTime) ? (0.5f) : (m_lookAtUpdateTime);
                    break;
                case CameraMoveStyle.Position:
                    break;
                case CameraMoveStyle.Overview:
                    DirectSetOverviewCamera = true;
                    break;
            }
        }
    }
    public CameraPropertyManager.CameraType InitCameraType = CameraPropertyManager.CameraType.ARMY_FOCUS;
    
    /// <summary>
    /// Radius of the circle the LookAt eye keeps around the player. UpdateCameraObject_LookAt cuts
    /// it to 60% in portrait, scales it by 0.8 to 1.0 from nearby actors and by 1.2 under lock-on.
    /// SetLookAtVariables uses it as the look-ahead length.
    /// </summary>
    [SerializeField] private float LookAtDistance = 11;  //플레이어 기준, 카메라 설치거리.
    [SerializeField] private float LookAtUpdateSpeed = 3.2f; //카메라가 위치,방향을 업데이트하는 속도.
    private float LookAtMoveSpeed = 3.2f; //카메라가 위치,방향을 업데이트하는 속도.
    private float LookAtEyePosOffsetY = 4; //카메라의 위치 Y값 오프셋
    /// <summary>
    /// Not constant: UpdateCameraObject_LookAt eases it every update toward 1.0, or toward 1.7 when
    /// a nearby targetable actor is taller than 3.5, and adds it to the look-at point's height.
    /// </summary>
    private float LookAtTargetOffsetY = 1.0f; //카메라가 바라보는 위치 Y값 오프셋
    /// <summary>
    /// Player forward captured when a touch rotation starts. The touch yaw in m_lookAtAngle is
    /// applied relative to this captured direction, not to the player's current facing.
    /// </summary>
    private Vector3 m_touchedForward = Vector3.zero;
    private Vector3 m_vEyeTarget = Vector3.zero;
    private Vector3 m_vLookAtTarget = Vector3.zero;
    /// <summary>
    /// Player position from the previous LookAt or Overview update. When it equals the current
    /// position, the LookAt rig may stop updating once its timers run out.
    /// </summary>
    private Vector3 m_vPrevPlayerPos = Vector3.zero;
    /// <summary>
    /// Seconds the LookAt rig keeps updating while the player stands still without lock-on. The
    /// style setter, SetLockOff and the cut-scene resume raise it to wake the rig.
    /// </summary>
    private float m_lookAtUpdateTime = 3.0f;

    /// <summary>
    /// Overview geometry: the eye sits 15 units behind the player along m_overviewAxisY at an
    /// absolute world height of 8.2. It looks at the player's XZ position at absolute height 3.7,
    /// so neither height follows the player's Y.
    /// </summary>
    private float OverviewPosDistance = 15f;
    private float OverviewPosOffsetY = 8.2f;
    private float OverviewLookAtOffsetY = 3.7f;
    private float m_overviewUpdateTime = 0.5f;

    /// <summary>
    /// Holds the preset properties (army focus, army target, village, screen shot and others).
    /// _cameraProperty is the mutable working copy that every update path reads.
    /// </summary>
    CameraPropertyManager _cameraPropertyManager = new CameraPropertyManager();
    CameraPropertyManager.CameraProperty _cameraProperty = new CameraPropertyManager.CameraProperty();
    /// <summary>
    /// Bit mask for the PropWall layer, built in OnStart. All three rigs raycast only against this
    /// layer to keep the eye in front of walls.
    /// </summary>
    private int _layerMaskPropWall = 0;

    /// <summary>
    /// Set by EndScreenShotMode. The default branch of GetCameraObjectInfo treats it like one frame
    /// of touch rotation and then clears it.
    /// </summary>
    protected bool m_finishedScreenShot = false;
    /// <summary>
    /// The SCREEN_SHOT camera type reads axisX and heightRate from this object, so it has to be
    /// non-null whenever that type is active.
    /// </summary>
    protected ExtraCameraParameter _extCameraParmeter = null;

    private Vector3 m_vEyePos = new Vector3();
    private Vector3 m_vLookAtPos = new Vector3();

    Vector3 _lookAtTargetPos = Vector3.zero;

    /// <summary>
    /// Settling time for a forced move. UpdateCamForceMove counts it down only on frames where the
    /// camera is within tolerance of its target pose.
    /// </summary>
    float _camForceTimer = 0.25f;

    /// <summary>
    /// Shake state: remaining seconds, strength, and the length of each diagonal step.
    /// UpdateScreenShake only acts while all three are positive.
    /// </summary>
    float _screenShakeTime = 0.0f;
    float _screenShakeMove = 0.0f;
    float _screenShakeFrame = 0.0f;

    Camera _valtevikCamera = null;
    Transform _actorDataEditorTransform = null;

    /// <summary>
    /// While set, Position updates use fixed fast blend factors: 0.9 for the ARMY_FOCUS eye and 0.2
    /// for rotation. The forced move also uses a follow-speed minimum of 4 instead of 1.5.
    /// </summary>
    bool _isRotatingByTouch = false;
    bool _isCharacterMove = false;
    /// <summary>
    /// Yaw offset in degrees between the configured follow direction and where the camera actually
    /// points. It is recorded while idle and reapplied during touch rotation and player movement,
    /// so those branches start from the current view.
    /// </summary>
    float _armyfocusDeltaY = 0f;
    float _preScreenAxisY = 0f;
    
    /// <summary>
    /// Set by SetDefaultBackView for 0.3 seconds; UpdateCameraObject counts it down with
    /// Time.deltaTime and clears it.
    /// </summary>
    private bool _forceDefaultPosition = false;
    private float _forceDefaultTime = 0.0f;

    /// <summary>
    /// Transform position and lookAtPos saved when the preload camera is enabled and restored when
    /// it is disabled. SetMissionStartCamera reads the saved position as its return point and then
    /// overwrites it with the start shot.
    /// </summary>
    private Vector3 _oldPosPreloadCamera = Vector3.zero;
    private Vector3 _oldLookAtPreloadCamera = Vector3.zero;

    /// <summary>
    /// Uses a 0.05 second step, so the shake direction changes twenty times per second.
    /// </summary>
    public void PlayScreenShake(float time, float move)
    {
        PlayScreenShake(time, move, 0.05f);
    }

    public void PlayScreenShake(float time, float move, float frame)
    {
        // A request weaker than a shake still running is dropped, while equal strength replaces it
        // and restarts its time. UpdateScreenShake zeroes the strength when time runs out, so once
        // the shake has ended any request is accepted.
        if (_screenShakeMove > move)
            return;

        // A zero time, strength or step would never animate, and the step is used as a divisor, so
        // such requests are ignored.
        if (time == 0 || move == 0 || frame == 0)
            return;

        _screenShakeTime = time;
        _screenShakeMove = move;
        _screenShakeFrame = frame;
    }

    /// <summary>
    /// Adds a diagonal offset to the camera position each frame, timed with
    /// CameraController.camera3d.deltaTime. OnUpdate calls it before the style update, so the rig
    /// then eases on from the displaced position. While shaking it keeps m_forceUpdateTime at 1,
    /// which keeps an idle LookAt rig updating.
    /// </summary>
    void UpdateScreenShake()
    {
        if (_screenShakeTime > 0.0f && _screenShakeMove > 0.0f && _screenShakeFrame > 0.0f)
        {
            // 스크린 쉐이크 시간
            _screenShakeTime -= CameraController.camera3d.deltaTime;
            if (_screenShakeTime < 0.0f)
            {
                _screenShakeTime = 0.0f;
                _screenShakeMove = 0.0f;
            }

            // 쉐이크 방향 계산
            int angle = (int)(_screenShakeTime / _screenShakeFrame);
            // Remaining time divided by the step length picks one of four diagonals. For example,
            // 0.30 seconds left with a 0.05 step gives 6, and 6 mod 4 = 2 selects down-left.
            // Values 5, 4 and 3 then give up-right, up-left and down-right, so the camera jumps
            // between opposite corners.
            angle %= 4;
            Vector3 moveTempVector = Vector3.zero;
            switch (angle)
            {
                case 0: moveTempVector = transform.up - transform.right; break;
                case 1: moveTempVector = transform.up + transform.right; break;
                case 2: moveTempVector = -transform.up - transform.right; break;
                case 3: moveTempVector = -transform.up + transform.right; break;
            }

            // 방향 계산
            moveTempVector.Normalize();
            // The diagonal is normalized before scaling, so each frame moves the camera three
            // times the strength: a strength of 0.02 moves it 0.06 units.
            moveTempVector *= _screenShakeMove * 3;

            transform.position += moveTempVector;

            m_forceUpdateTime = 1.0f;
        }
        else
        {
            m_forceUpdateTime = 0.0f;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Nothing runs while Time.deltaTime is zero, so a paused game freezes shake, forced moves
        // and every rig.
        if (Time.deltaTime > 0.0f)
        {
            UpdateScreenShake();
            // A forced move takes over entirely, skipping the style logic and the mission-start
            // return.
            if (_camForceMove)
            {
                UpdateCamForceMove();
                SetLookAtVariables();
            }
            else
            {
                // The effective style is worked out without changing the stored CameraMoveStyle.
                // Switching back to a supported camera type therefore resumes the chosen rig on
                // its own.
                CameraMoveStyle tempCameraMoveStyle = this.CameraMoveStyle;

                switch (CameraMoveStyle)
                {
                    case CameraMoveStyle.LookAt:
                    switch (_cameraProperty.cameraType)
                    {
                        case CameraPropertyManager.CameraType.ARMY_TARGET:
                        case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                        case CameraPropertyManager.CameraType.ARMY_FOCUS:
                        {
                            //do nothing
                            break;
                        }
                        default:
                        {
                            tempCameraMoveStyle = CameraMoveStyle.Position;
                            break;
                        }
                    }
                    break;
                    case CameraMoveStyle.Position:
                    break;
                    case CameraMoveStyle.Overview:
                    switch (_cameraProperty.cameraType)
                    {
                        case CameraPropertyManager.CameraType.ARMY_TARGET:
                        case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                        case CameraPropertyManager.CameraType.ARMY_FOCUS:
                        {
                            //do nothing
                            break;
                        }
                        default:
                        {
                            tempCameraMoveStyle = CameraMoveStyle.Position;
                            break;
                        }
                    }
                    break;
                }

                switch (tempCameraMoveStyle)
                {
                    case CameraMoveStyle.LookAt:
                        UpdateCameraObject_LookAt();
                        lookAtPos = transform.position;
                        break;
                    case CameraMoveStyle.Position:
                    if (isCharacterMove)
                    {
                        // cameraCor수정(Proto 상태에서 고정화)[2014-11-05]
                        ChangeCamera_Dev_Proto();
                    }

                    // SetLookAtVariables copies the pose just produced into the LookAt rig's eye
                    // and look-at state, so a later switch to LookAt continues from here rather
                    // than from stale values.
                    UpdateCameraObject();
                    SetLookAtVariables();
                        break;
                    case CameraMoveStyle.Overview:
                    UpdateCameraObject_Overview();
                    lookAtPos = transform.position;
                    SetLookAtVariables();
                        break;
                }

                // MISSION_START is not a LookAt or Overview type, so this runs after the Position
                // update, whose MISSION_START branch leaves the transform alone. The glide back
                // only starts after SpawnDelayedGroup sets the flag.
                if (cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_START)
                {
                    if (_backToMissionStartPos)
                    {
                        UpdateMissionStartCamera();
                    }
                }
            }
        }
    }

    public UnityEngine.Camera valtevikCamera
    {
        get
        {
            // Looks up the Camera component on first access and caches it.
            if (_valtevikCamera == null)
                _valtevikCamera = GetComponent<Camera>();

            return _valtevikCamera;
        }
    }

    public Transform actorDataEditorTransform
    {
        get { return _actorDataEditorTransform; }
        set { _actorDataEditorTransform = value; }
    }

    public CameraPropertyManager cameraPropertyManager
    {
        get { return _cameraPropertyManager; }
    }

    public CameraPropertyManager.CameraProperty cameraProperty
    {
        get { return _cameraProperty; }
    }

    public bool isRotatingByTouch
    {
        set { _isRotatingByTouch = value; }
    }

    // cameraCor수정(Proto 상태에서 고정화)[2014-11-05]
    public bool isCharacterMove
    {
        get { return _isCharacterMove; }
        set { _isCharacterMove = value; }
    }

    private bool _forcePreloadCamera
    {
        get;
        set;
    }

    public int moveSideAngle
    {
        set { _moveSideAngle = value; }
    }

    public void SetPlayerControllerActor(Actor inActor)
    {
        // Null is ignored and the current player is kept. Otherwise the actor and its transform
        // are cached together, because most update paths need both.
        if (inActor == null)
            return;

        _player = inActor;
        _playerTrans = _player.transform;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // The mask is only built while it is still zero, so later starts reuse it.
        if (_layerMaskPropWall == 0)
            _layerMaskPropWall = 1 << LayerMask.NameToLayer("PropWall");

        // Portrait distance multipliers from the setup table. Position updates use the special one
        // while a special camera is active and the normal one otherwise.
        portraitDisNormal = GameManager.instance.gameSetupTable.PORTRAIT_CAMERA_DIS_NORMAL;
        portraitDisSpecial = GameManager.instance.gameSetupTable.PORTRAIT_CAMERA_DIS_SPECIAL;
        _scriptCamera = false;
    }

#region CAMERA_MOVE_FORCE

    public bool camForceMove
    {
        get { return _camForceMove; }
    }

    /// <summary>
    /// Starts a forced swing to a pose behind the player and turns the player to face targetPos on
    /// the XZ plane. Ignored in Overview style; needs a cached player transform.
    /// </summary>
    public void CamForceMove(Vector3 targetPos)
	{
        switch (this.CameraMoveStyle)
        {
            case CameraMoveStyle.Overview: return;
            case CameraMoveStyle.LookAt: break;
            case CameraMoveStyle.Position: break;
        }

        // Each call restarts the 0.25 second settling timer.
        _camForceTimer = 0.25f;
		_camForceMove = true;
		_camForcePos = targetPos;

        //마지막 입력방향 diection값 갱신
        TouchGameInput._lastMove = GameUtility.DirectionXZ(_camForcePos, _playerTrans.position);
        // The direction toward the target is also stored as the last input move, so input handling
        // continues from the new facing.
        _playerTrans.rotation = Quaternion.LookRotation(GameUtility.DirectionXZ(_camForcePos, _playerTrans.position), Vector3.up);
	}

    public void UpdateCamForceMove()
    {
        GetCameraObjectInfo_Force();

        // The forced move ends once the camera has spent a total of 0.25 seconds within 0.1 units
        // and 0.2 degrees of its target. Frames outside tolerance pause the countdown without
        // resetting it.
        if (Vector3.Distance(transform.position, _camTargetPos) < 0.1f && Quaternion.Angle(transform.rotation, _camTargetRot) < 0.2f)
        {
            _camForceTimer -= Time.deltaTime;

            if (_camForceTimer <= 0.0f)
            {
                _camForceMove = false;
                // Sets the follow yaw to the player's heading plus 180 degrees. The default follow
                // path rotates -Z by this yaw, which gives the player's forward, so the normal
                // camera takes the player's facing as its reference.
                _cameraProperty.screenAxisY = _playerTrans.rotation.eulerAngles.y + 180f;
            }
        }
    }

    /// <summary>
    /// Builds the forced-move target pose and eases toward it. The eye looks along forward from
    /// targetDistance behind targetPos. For ARMY_FOCUS in landscape, forward is -Z pitched down 20
    /// degrees and yawed to the player's facing, which puts the eye 8.8 × sin20 ≈ 3.0 above and 8.8
    /// × cos20 ≈ 8.3 behind a point 2 units over the player. Other camera types keep forward at
    /// plain -Z.
    /// </summary>
    private void GetCameraObjectInfo_Force()
    {
        float targetDistance = 8.8f;
        float lookAtAngleX = ARMY_FOCUS_INTERPOLATION;
        targetPos = _playerTrans.position;

        Vector3 forward = -Vector3.forward;
        float deltaY = GameUtility.AngleXZ(forward, _playerTrans.forward);
        targetPos.y += 2.0f;
        _protoFov = 0.0f;
        _protoHeight = 0.0f;

        // LookAt style sits farther back: 8.8 × 1.5 = 13.2 units.
        if (CameraMoveStyle == CameraMoveStyle.LookAt)
        {
            targetDistance *= 1.5f;
        }

        switch (_cameraProperty.cameraType)
        {
            case CameraPropertyManager.CameraType.ARMY_FOCUS:
            {
                // Portrait uses a steeper 25 degree pitch, 1.3 times the distance and a
                // ground-level target, and _protoHeight lifts the final eye by one unit.
                if (RotationManager.Instance.isLandscape == false)
                {
                    lookAtAngleX = 25f;
                    targetDistance *= 1.3f;
                    targetPos.y = 0.0f;
                    _protoFov = 1.9f;
                    _protoHeight = 1.0f;
                }

                forward = Quaternion.Euler(-lookAtAngleX, 0, 0) * forward;
                forward = Quaternion.Euler(0, deltaY, 0) * forward;

                break;
            }
        }

        forward.Normalize();
        // LookRotation needs a non-zero direction, so identity is used if forward collapses to
        // zero.
        if (forward.x != 0.0f || forward.y != 0.0f || forward.z != 0.0f)
            _camTargetRot = Quaternion.LookRotation(forward, Vector3.up);
        else
            _camTargetRot = Quaternion.identity;

        _camTargetPos = targetPos - forward * targetDistance;
        _camTargetPos += transform.right * _cameraProperty.offset;
        _camTargetPos.y += _protoHeight;

        float dist = GameUtility.DistanceXZ(transform.position, _camTargetPos);
        float moveDistMin = 1.5f;
        if (_isRotatingByTouch)
        {
            moveDistMin = 4f;
        }

        // _moveParamTarget switches with hysteresis. From below the minimum it jumps to the
        // minimum only when the eye is more than 3 units away horizontally, and otherwise goes to
        // 0. From at or above the minimum it drops to 0.1 when closer than 1.5 units.
        if (_moveParamTarget < moveDistMin)
        {
            if (dist > 3f)
            {
                _moveParamTarget = moveDistMin;
            }
            else
            {
                _moveParamTarget = 0f;
            }
        }
        else
        {
            if (dist < 1.5f)
            {
                _moveParamTarget = 0.1f;
            }
        }

        //	DEV : 프로토 카메라 설정은 몬스터특징인자 설정에서 바꾸면 시간을 많이 잡아 먹을 것 같아 코드로 조절....

        if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_FOCUS)
        {
            // ARMY_FOCUS overrides the hysteresis and always uses the minimum.
            _moveParamTarget = moveDistMin;
        }

        // moveparam : 카메라가 얼마나 빨리 따라 오는가 설정.

        _moveParam = Mathf.Lerp (_moveParam, _moveParamTarget, 0.01f);
        // _moveParam moves 1% toward its target per call, and Lerp and Slerp clamp the factor to
        // 1. At the default rate of 20 the factor equals _moveParam × 1.0, so any _moveParam of 1
        // or more lands the camera on target that frame, while a rate of 5 gives _moveParam ×
        // 0.25.
        float deltaFactor = _moveParam * (_armyCamInterpolation * 0.05f);
        transform.position = Vector3.Lerp (transform.position, _camTargetPos, deltaFactor);
        transform.rotation = Quaternion.Slerp (transform.rotation, _camTargetRot, deltaFactor);
    }
#endregion
    /// <summary>
    /// Re-centres the Position pivot on the player, including the player's height. OnUpdate calls
    /// it every Position frame while the character is moving.
    /// </summary>
    public void ChangeCamera_Dev_Proto()
    {
        if (_playerTrans != null)
        {
            lookAtPos = _playerTrans.position;
        }
    }

    private void UpdateCameraObject_Proto()
    {
        if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_START)
        {
            // cinema camera control
        }
        else if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_CLEAR)
        {
            valtevikCamera.fieldOfView += (_cameraProperty.fov - valtevikCamera.fieldOfView) * 0.1f;
        }
        else
        {
            float distance = _cameraProperty.distance + heightDist;
            if (RotationManager.Instance.isLandscape == false)
            {
                distance *= (ESpecialCam_Type.None != _specialCamType) ? portraitDisSpecial : portraitDisNormal;
            }

            if (_forceDefaultPosition == true)
            {
                _forceDefaultTime -= Time.deltaTime;

                if (0.0f >= _forceDefaultTime)
                {
                    _forceDefaultTime = 0.0f;
                    _forceDefaultPosition = false;
                }
            }

            {
                Vector3 forward = -transform.forward;
                forward.y = 0;
                GetCameraObjectInfo_Proto();

                _camTargetPos.y = Mathf.Clamp (_camTargetPos.y, 0.5f, _camTargetPos.y);
                switch (_cameraProperty.cameraType)
                {
                    case CameraPropertyManager.CameraType.VILLAGE:
                    case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                    if (RotationManager.Instance.isLandscape == true)
                    {
                        distance *= (RotationManager.Instance.uirootHeight / 720.0f);
                    }
                    transform.position = lookAtPos + forward * distance + transform.right * _cameraProperty.offset + Vector3.up * _cameraProperty.height;
                    break;

                    case CameraPropertyManager.CameraType.TARGET_FOCUS:
                    transform.position = lookAtPos + forward * distance + transform.right * _cameraProperty.offset + Vector3.up * _cameraProperty.height;
                    transform.rotation = _camTargetRot;
                    _protoFov = 0;
                    break;

                    default:
                    float moveDistMin = 1.5f;
                    if (_isRotatingByTouch)
                    {
                        moveDistMin = 4f;
                    }

                    if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_FOCUS)
                    {
                        _moveParamTarget = moveDistMin;
                    }
                    else
                    {
                        _moveParamTarget = 0.1f;
                    }

                    _moveParam = Mathf.Lerp(_moveParam, _moveParamTarget, 0.01f);
                    float deltaFactor = _moveParam * (_armyCamInterpolation * 0.05f);
                    transform.position = Vector3.Lerp(transform.position, _camTargetPos, deltaFactor);
                    transform.rotation = Quaternion.Slerp(transform.rotation, _camTargetRot, deltaFactor);
                    break;
                }
            }

            valtevikCamera.fieldOfView += _protoFov + (_cameraProperty.fov - valtevikCamera.fieldOfView) * 0.1f;
        }
    }

    private void GetCameraObjectInfo_Proto()
    {
        _camTargetPos = Vector3.zero;
        _camTargetRot = Quaternion.identity;

        SetPlayerTransform();

        if (_playerTrans == null)
            return;

        Vector3 playerPos = Vector3.zero;
        if (_playerTrans != null)
            playerPos = _playerTrans.position;
        else
            playerPos = Vector3.back;

        Vector3 lookAtTarget = Vector3.zero;
        Vector3 forward = Vector3.zero;
        float angleX = ARMY_FOCUS_INTERPOLATION;
        if (RotationManager.Instance.isLandscape == false)
            angleX = 25f;

        float height = _cameraProperty.height * 0.5f;
        float distance = _cameraProperty.distance;
        float angleY = 0f;

        switch (_cameraProperty.cameraType)
        {
            case CameraPropertyManager.CameraType.ARMY_TARGET:
                lookAtTarget = playerPos;
                forward = -Vector3.forward;

                if (_lockOnObject != null && _lockOnObject.transform != null)
                {
                    Vector3 monsterPos = _lockOnObject.transform.position;

                    var actorController = _lockOnObject.GetComponent<ActorController>();
                    if (actorController != null && actorController.lockOnBone != null)
                    {
                        monsterPos = actorController.transform.position + _lockOnBoneOffset;
                    }

                    Vector3 monsterDir = monsterPos - playerPos;
                    angleY = GameUtility.AngleXZ(forward, monsterDir);

                    Actor target = _player.DebugGetTarget();
                    if (target != null)
                    {
                        if (target.GetMonsterGrade() == MonsterGrade.BOSS || target.GetMonsterGrade() == MonsterGrade.LEADER || target.GetMonsterGrade() == MonsterGrade.BOSS_PC)
                        {
                            float monsterAngle = Vector3.Angle(monsterPos - transform.position, Vector3.up);
                            float monsterDist = GameUtility.DistanceXZ(monsterPos, playerPos);

                            angleX -= (90.0f - monsterAngle) * cameraPropertyManager.protoCamera.angleWeight;
                            angleX = Mathf.Clamp(angleX, cameraPropertyManager.protoCamera.angleLimitTop, cameraPropertyManager.protoCamera.angleLimitBottom);

                            height += (_player.actorController.characterController.radius * 10f - monsterDist) * cameraPropertyManager.protoCamera.heightByDistWeight;
                            height = Mathf.Clamp(height, 2.4f, cameraPropertyManager.protoCamera.heightLimit);

                            distance = cameraPropertyManager.protoCamera.distance;
                        }
                    }
                }
                break;

            case CameraPropertyManager.CameraType.ARMY_FOCUS:
                lookAtTarget = playerPos;
                forward = -Vector3.forward;

                if (GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
                {
                    List<BossMonsterActor> bossList = GameManager.instance.currentGameModeController.teamManager.GetBossList();
                    if (bossList != null)
                    {
                        for (int i = 0; i < bossList.Count; i++)
                        {
                            if (bossList[i].actorController.characterController.height > 4f)
                            {
                                angleX = 15f;
                                break;
                            }
                        }
                    }
                }
                break;

            case CameraPropertyManager.CameraType.TARGET_FOCUS:
                if (_targetActor == null || _targetActor.transform == null)
                {
                    ResetSpecialCameraProperty(ESpecialCam_Type.Target);
                    return;
                }

                _camTargetRot = Quaternion.Euler(_cameraProperty.lookAtAxisX, _cameraProperty.lookAtAxisY, 0.0f);
                lookAtPos = _targetActor.transform.position;
                return;

            case CameraPropertyManager.CameraType.VILLAGE:
                forward = Vector3.forward;
                angleX = 0f;
                break;

            case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                if (_userInfoTransform != null)
                {
                    _lookAtDist = 0;
                    lookAtPos = _userInfoTransform.position;
                    lookAtPos.y = 0;

                    forward = -Vector3.forward;
                    forward = Quaternion.Euler(-angleX, 0, 0) * forward;
                    forward = Quaternion.Euler(0, _cameraProperty.screenAxisY, 0) * forward;

                    _armyfocusDeltaY = GameUtility.AngleXZ(forward, transform.forward);
                    _camTargetRot = transform.rotation;
                    forward = transform.forward;
                }
                break;
        }

        if (angleX >= 90f)
        {
            if (angleX < 180f)
                angleX = 180f - angleX;
            else if (angleX < 270f)
                angleX = 540f - angleX;
        }

        float clampedDistance = Mathf.Clamp(distance, 3f, 10f);
        lookAtTarget.y += height;
        _protoFov = 0.0f;
        _protoHeight = 0.0f;

        if (_player.DebugGetTarget() != null && !GameTestProperty.bProtoCamera && isCharacterMove)
        {
            _cameraProperty.screenAxisY = 0f;
        }

        switch (_cameraProperty.cameraType)
        {
            case CameraPropertyManager.CameraType.ARMY_FOCUS:
            case CameraPropertyManager.CameraType.ARMY_TARGET:
                if (RotationManager.Instance.isLandscape == false)
                {
                    clampedDistance *= 1.3f;
                    lookAtTarget.y = 1.0f;
                    _protoFov = 1.9f;
                    _protoHeight = 1.0f;
                }

                forward = Quaternion.Euler(-angleX, 0, 0) * forward;
                forward = Quaternion.Euler(0, _cameraProperty.lookAtAxisY + angleY + _cameraProperty.screenAxisY, 0) * forward;
                break;

            case CameraPropertyManager.CameraType.VILLAGE:
                forward = Quaternion.Euler(angleX, 0, 0) * forward;
                _camTargetRot = Quaternion.LookRotation(forward, Vector3.up);
                return;
        }

        forward.Normalize();
        if (forward.x != 0.0f || forward.y != 0.0f || forward.z != 0.0f)
            _camTargetRot = Quaternion.LookRotation(forward, Vector3.up);
        else
            _camTargetRot = Quaternion.identity;

        _camTargetPos = lookAtTarget - forward * clampedDistance;
        _camTargetPos += transform.right * _cameraProperty.offset;
        _camTargetPos.y += _protoHeight;
    }

    /// <summary>
    /// Drops the cached player and resolves the new one. It then re-centres lookAtPos on that
    /// player at ground level and records the yaw offset between the configured follow direction
    /// and the current camera heading, so the default follow path keeps the current view. It
    /// returns with no player cached if the mode controller or player actor is missing.
    /// </summary>
    public void ChangePlayerCharacter()
    {
        _player = null;
        _playerTrans = null;

        if (GameManager.instance == null || GameManager.instance.currentGameModeController == null)
            return;

        SetPlayerTransform();

        if (_playerTrans == null)
            return;

        _lookAtDist = 0f;
        lookAtPos = _playerTrans.transform.position;
        lookAtPos.y = 0;

        Vector3 forward = Quaternion.Euler(-_cameraProperty.lookAtAxisX, 0, 0) * -Vector3.forward;
        forward = Quaternion.Euler(0, _cameraProperty.screenAxisY, 0) * forward;

        _lookAtDist = 0;
        _moveSideAngle = 0;
        _armyfocusDeltaY = 0f;
        _armyfocusDeltaY = GameUtility.AngleXZ(forward, transform.forward);
    }

#region CAMERA_MOVE_FOR_PROTO_ONLY
    private Vector3 targetPos;
    private Quaternion targetAngle;
    /// <summary>
    /// Pivot that the Position rig places the eye around. Save and restore paths store it together
    /// with the transform.
    /// </summary>
    private Vector3 lookAtPos;
    private float _lookAtDist = 0;
    private float _cameraLookAtAxisX = 0f;

    private float _protoFov = 0;
    private float _protoHeight = 0;

    private float _scriptAngleX = 0;
    private bool _scriptCamera = false;

    private int _moveSideAngle = 0;
    private float heightDist;
    /// <summary>
    /// SmoothDampAngle velocity carried between frames by the touch-rotation branch of
    /// GetCameraObjectInfo.
    /// </summary>
    private float angleVelocity;
    private Actor _player = null;
    private Transform _playerTrans = null;
    /// <summary>
    /// Filled in OnStart from the setup table; only used in portrait.
    /// </summary>
    private float portraitDisNormal = 0f;
    private float portraitDisSpecial = 0f;
#endregion
    /// <summary>
    /// Catch-up rate for the Position rig and the forced move. It is 20 by default, 30 after an
    /// ARMY_TARGET property is applied, 5 for one scaled second after a special camera hands back
    /// to the army-target camera, and 2 in ARMY_FOCUS while the mission is cleared.
    /// </summary>
    private float _armyCamInterpolation = Camera3DMove.ARMY_FOCUS_INTERPOLATION;

#region CAMERA_MOVE_DEV
    bool _camForceMove = false;
    Quaternion _camTargetRot = Quaternion.identity;
    /// <summary>
    /// Follow-speed multiplier for the forced move and the value it eases toward;
    /// GetCameraObjectInfo_Force sets the target with hysteresis.
    /// </summary>
    float _moveParamTarget = 2.0f;
    float _moveParam = 2.0f;

    /// <summary>
    /// Eye height for the ARMY_FOCUS and SCREEN_SHOT Position branches. It is recomputed every
    /// frame there and raised to 4.0 at the start of screen-shot mode if it is below 3.7.
    /// </summary>
    float _camHeightForceValue = 0;
    float _camHeightForceTargetValue = 0;

    /// <summary>
    /// Result of the viewport check in GetCameraObjectInfo: DOWN when the player sits too low on
    /// screen, UP when too high, NONE in between.
    /// </summary>
    enum CAMHEIGHT_FORCE {
        DOWN,
        NONE,
        UP,
    }
    CAMHEIGHT_FORCE _camHeightForce = CAMHEIGHT_FORCE.NONE;
    
    Vector3 _camForcePos = Vector3.zero;
    Vector3 _camTargetPos = Vector3.zero;

    /// <summary>
    /// All only makes sense as an argument to ResetSpecialCameraProperty, where it resets whichever
    /// special camera is active.
    /// </summary>
    public enum ESpecialCam_Type
    {
        None,
        Skill,
        Target,
        All
    }

    private Camera3DMove.ESpecialCam_Type _specialCamType = Camera3DMove.ESpecialCam_Type.None;
    private Actor _targetActor = null;
    /// <summary>
    /// Holds -1 when no interpolation-restore timer is pending.
    /// </summary>
    private int _skillCameraTimerKey = -1;

    /// <summary>
    /// Blocks new target cameras and special-camera resets while the finishing shot runs and for
    /// 0.5 seconds after it.
    /// </summary>
    bool _playingFinishCameraEffect = false;
    /// <summary>
    /// _backPos is where the mission-start camera glides to. _backToMissionStartPos turns that
    /// glide on one scaled second after SetMissionStartCamera.
    /// </summary>
    private Vector3 _backPos;
    private Quaternion _backRot;
    private bool _backToMissionStartPos = false;

    public Camera3DMove.ESpecialCam_Type specialCamType { get { return _specialCamType; } }

    /// <summary>
    /// Stays true while a special camera is active or the interpolation-restore timer is still
    /// pending.
    /// </summary>
    public bool runningSpecialCam
    {
        get { return Camera3DMove.ESpecialCam_Type.None != specialCamType || (-1 != _skillCameraTimerKey); }
    }

    public void SetSkillCameraProperty(CameraPropertyManager.CameraProperty cameraProperty)
    {
    }

    public Actor targetActor { get { return _targetActor; } }

    /// <summary>
    /// Switches to the TARGET_FOCUS camera on inTarget by copying six fields of the given property.
    /// Unless forced, it needs a NORMAL, WAVE or DEFENSE mission in progress with no finishing shot
    /// playing, and every objective of the current quest category cleared. For NORMAL missions
    /// inTarget must also be a monster the mission asks to kill. When all of this holds it also
    /// starts FinishCameraEffect.
    /// </summary>
    public void SetTargetCameraProperty(CameraPropertyManager.CameraProperty cameraProperty, Actor inTarget, bool unconditionalSetTargetCamera = false)
    {
        if (!unconditionalSetTargetCamera)
        {
            if (null == GameManager.instance.questManager.processMissionInfo)
                return;

            switch (GameManager.instance.questManager.processMissionInfo.missionType)
            {
                case MissionType.NORMAL:
                case MissionType.WAVE:
                case MissionType.DEFENSE:
                    break;
                default:
                    return;
            }

            if (_playingFinishCameraEffect)
                return;

            int processQuestDataCount = 0;
            QuestCategory processQuestCategory = QuestCategory.NONE;
            GameManager.instance.questManager.GetProcessQuestCategoryAndDataCount(out processQuestCategory, out processQuestDataCount);

            // Null objectives are skipped, so a category with zero entries or only null entries
            // counts as cleared.
            for (int i = 0; i < processQuestDataCount; i++)
            {
                var missionTypeData = GameManager.instance.questManager.processMissionInfo.GetMissionTypeData(processQuestCategory, i);
                if (null == missionTypeData)
                    continue;

                if (missionTypeData.IsClear() == false)
                    return;
            }

            if (null != GameManager.instance.questManager.processMissionInfo &&
                MissionType.NORMAL == GameManager.instance.questManager.processMissionInfo.missionType)
            {
                if (false == GameManager.instance.questManager.processMissionInfo.IsExistKillMonsterOfId(inTarget.GetMonsterId()))
                    return;
            }

            // StartCoroutine runs the coroutine up to its first wait right away, so the finishing
            // flag is already set when the property copy below runs. The coroutine's own later
            // calls pass true and skip these checks.
            StartCoroutine(FinishCameraEffect(inTarget));
        }

        // An active skill camera is reset first so its rate-restore timer starts. The copy below
        // then overwrites whatever property that reset applied.
        if (ESpecialCam_Type.Skill == _specialCamType)
            ResetSpecialCameraProperty(ESpecialCam_Type.Skill);

        _cameraProperty.distance = cameraProperty.distance;
        _cameraProperty.height = cameraProperty.height;
        _cameraProperty.offset = cameraProperty.offset;
        _cameraProperty.fov = cameraProperty.fov;
        _cameraProperty.lookAtAxisX = cameraProperty.lookAtAxisX;
        _cameraProperty.lookAtAxisY = cameraProperty.lookAtAxisY;
        _cameraProperty.cameraType = CameraPropertyManager.CameraType.TARGET_FOCUS;

        _targetActor = inTarget;
        _specialCamType = ESpecialCam_Type.Target;
    }

    /// <summary>
    /// Ends a special camera and returns to a normal one. The request is ignored unless it names
    /// the active type or All, a special camera is actually active, and no finishing shot is
    /// playing.
    /// </summary>
    public void ResetSpecialCameraProperty(ESpecialCam_Type inResetType)
    {
        if (inResetType != ESpecialCam_Type.All && inResetType != _specialCamType)
            return;
        
        if (ESpecialCam_Type.None == _specialCamType)
            return;

        if (_playingFinishCameraEffect)
            return;

        _targetActor = null;

        if (_specialCamType == ESpecialCam_Type.Skill) _skillCameraTimerKey = TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER,
            false,
            1.0f,
            false,
            ResetSkillCameraInterpolation, null);

        // The type must be None before the SetCameraProperty calls below, because
        // SetCameraProperty only copies into the working property when no special camera is
        // active.
        _specialCamType = ESpecialCam_Type.None;

        // With a target, the player goes back to the army-target camera, or the dragon tutorial
        // camera in that mode. Without a target, it returns to army focus with lockAngle set.
        if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().HaveTarget())
        {
            if (GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED == GameManager.instance.currentGameMode)
            {
                SetCameraProperty(_cameraPropertyManager.dragonTutorialCamera, false);
            }
            else
            { 
                SetCameraProperty(_cameraPropertyManager.armyTargetCamera, false);
                // Assigned after SetCameraProperty, so it overrides the 30 just set and gives a
                // slow catch-up until the timer callback restores the rate.
                _armyCamInterpolation = SKILL_CAMERA_INTERPOLATION;
            }
        }
        else
        {
            SetCameraProperty(_cameraPropertyManager.armyFocusCamera, true);
        }
    }

    /// <summary>
    /// Timer callback that restores the catch-up rate for the current camera type. It clears the
    /// key, which ends runningSpecialCam's timer condition.
    /// </summary>
    void ResetSkillCameraInterpolation(int timerId, object obj)
    {
        if (cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_TARGET)
            _armyCamInterpolation = Camera3DMove.ARMY_TARGET_INTERPOLATION;
        else
            _armyCamInterpolation = Camera3DMove.ARMY_FOCUS_INTERPOLATION;

        TimerManager.instance.RemoveTimer(_skillCameraTimerKey);
        _skillCameraTimerKey = -1;
    }

    public bool playingFinishCameraEffect { get { return _playingFinishCameraEffect; } }

    /// <summary>
    /// Plays the finishing shot on inTarget's death. It needs at least three cameras on the DIE
    /// action and uses entries 1 and 2. The manager time scale is set to 0.05 for three 0.036
    /// second waits and then back to 1.0.
    /// </summary>
    public IEnumerator FinishCameraEffect(Actor inTarget)
    {
        if (_playingFinishCameraEffect)
            yield break;

        var actorAction = inTarget.actorController.GetAction(ActionKind.DIE);
        if (actorAction.cameraList.Count < 3)
            yield break;

        _playingFinishCameraEffect = true;

        TimerManager.instance.timeScale = 0.05f;

        yield return new WaitForSeconds(0.036f);

        SetTargetCameraProperty(actorAction.cameraList[1].cameraObject, inTarget, true);

        yield return new WaitForSeconds(0.036f);

        SetTargetCameraProperty(actorAction.cameraList[2].cameraObject, inTarget, true);

        yield return new WaitForSeconds(0.036f);

        TimerManager.instance.timeScale = 1.0f;

        // The flag is cleared just long enough for ResetSpecialCameraProperty to pass its own
        // guard. It is then set again to shield the restored camera for half a second.
        _playingFinishCameraEffect = false;

        ResetSpecialCameraProperty(ESpecialCam_Type.Target);

        _playingFinishCameraEffect = true;

        yield return new WaitForSeconds(0.5f);

        _playingFinishCameraEffect = false;
    }
    
    // cameraCor수정(Proto 상태에서 고정화)[2014-11-05]
    public void SetScriptCamera(float angleX)
    {
        // The script pitch replaces the computed pitch in the lock-on and default follow branches
        // of GetCameraObjectInfo until SetNormalCameraByScript clears it.
        _scriptAngleX = angleX;
        _scriptCamera = true;
    }
    public void SetNormalCameraByScript()
    {
        _scriptCamera = false;
    }
#endregion

    public void SetDefaultBackView()
    {
        // Starts a 0.3 second window that UpdateCameraObject counts down.
        _forceDefaultPosition = true;
        _forceDefaultTime = 0.3f;
    }

    /// <summary>
    /// Calls with the current state do nothing. While enabled, the ARMY_FOCUS and SCREEN_SHOT
    /// Position branches place the eye relative to the mode controller's preload dummy and skip the
    /// floor clamp.
    /// </summary>
    public void SetPreloadCamera(bool bSet)
    {
        if (_forcePreloadCamera == bSet)
            return;

        _forcePreloadCamera = bSet;
        // Enabling saves position, lookAtPos and rotation (into _backRot). Disabling restores
        // position and lookAtPos only, not rotation.
        if (bSet)
        {
            _oldPosPreloadCamera = transform.position;
            _oldLookAtPreloadCamera = lookAtPos;

            _backRot = transform.rotation;
        }
        else
        {
            transform.position = _oldPosPreloadCamera;
            lookAtPos = _oldLookAtPreloadCamera;
        }
    }

    /// <summary>
    /// With forceUpdate, after the normal apply it snaps field of view and pose behind the player
    /// and turns off occlusion culling; with no player it only logs an error.
    /// </summary>
    public void SetCameraProperty(CameraPropertyManager.CameraProperty cameraProperty, bool lockAngle, bool forceUpdate)
    {
        SetCameraProperty(cameraProperty, lockAngle);

        if (forceUpdate)
        {
            var player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (player != null)
            {
                // The snap uses the working property after the copy, so if a special camera
                // blocked the copy, the old values are used.
                transform.GetComponent<Camera>().fieldOfView = _cameraProperty.fov;
                transform.GetComponent<Camera>().useOcclusionCulling = false;

                // Pitch comes from the property and yaw from the player's facing. The eye is
                // placed distance behind, height above and offset to the right along the new axes,
                // and lookAtPos becomes the player's ground position.
                transform.rotation = Quaternion.Euler(_cameraProperty.lookAtAxisX, GameUtility.AngleXZ(Vector3.forward, player.transform.forward), 0);
                transform.position = player.transform.position + -transform.forward * _cameraProperty.distance + transform.up * _cameraProperty.height + transform.right * _cameraProperty.offset;
                lookAtPos = player.transform.position;
                lookAtPos.y = 0.0f;

                if (cameraProperty.cameraType != CameraPropertyManager.CameraType.VILLAGE)
                    _cameraProperty.screenAxisY = GameUtility.AngleXZ(-Vector3.forward, player.transform.forward);
            }
            else
                GLog.Debug.LogError("SetCameraProperty ERROR! player is null!");
        }
    }

    /// <summary>
    /// Starts the mission intro shot. Needs a cached player transform, and reads the preload
    /// position saved earlier as the place to return to.
    /// </summary>
    public void SetMissionStartCamera()
    {
        _backPos = _oldPosPreloadCamera;
        _backToMissionStartPos = false;

        // The eye sits distance in front of the player at half the property height, looking back
        // at the player, and this spot replaces the saved preload position.
        transform.position = _playerTrans.position + _playerTrans.forward * _cameraProperty.distance + Vector3.up * _cameraProperty.height * 0.5f;
        Vector3 dir = _playerTrans.position - transform.position;
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        _oldPosPreloadCamera = transform.position;
        // MISSION_START makes UpdateCameraObject leave the transform alone. A one-second scaled
        // timer then enables the glide back to _backPos.
        cameraProperty.cameraType = CameraPropertyManager.CameraType.MISSION_START;

        TimerManager.instance.AddTimer(TimerManager.TimerType.SCALED_TIMER,
            false,
            1.0f,
            false,
            SpawnDelayedGroup, null);
    }

    /// <summary>
    /// Timer callback that starts the mission-start glide and removes its own timer.
    /// </summary>
    void SpawnDelayedGroup(int timerId, object obj)
    {
        _backToMissionStartPos = true;       
        TimerManager.instance.RemoveTimer(timerId);        
    }

    public void UpdateMissionStartCamera()
    {        
        // Vector3.Slerp blends direction and length about the world origin rather than along a
        // straight line. At 60 fps the factor is 2 × 0.017 = 0.034 per frame.
        transform.position = Vector3.Slerp(transform.position, _backPos, GetTimeRevision(2.0f));
        Vector3 dir = _playerTrans.position - transform.position;
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }

    /// <summary>
    /// Applies a preset camera property; once MISSION_CLEAR is active nothing replaces it here. The
    /// copy is skipped while a special camera is active, but the ARMY_TARGET rate switch and the
    /// ARMY_FOCUS side effects still happen.
    /// </summary>
    public void SetCameraProperty(CameraPropertyManager.CameraProperty cameraProperty, bool lockAngle = false)
    {
        if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_CLEAR)
            return;

        if (cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_FOCUS)
        {
            if (lockAngle)
            {
                // lockAngle takes the follow yaw from the current camera heading minus 5 degrees.
                _cameraProperty.screenAxisY = GameUtility.AngleXZ(-Vector3.forward, transform.forward) - 5;
            }
            
            // In LookAt style the pivot moves to the player at once.
            if (this.CameraMoveStyle == CameraMoveStyle.LookAt && _playerTrans != null)
            {
                lookAtPos = _playerTrans.position;
            }
        }

        if (cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_TARGET)
            _armyCamInterpolation = ARMY_TARGET_INTERPOLATION;

        if (ESpecialCam_Type.None == _specialCamType)
        {
            _cameraProperty.Set(cameraProperty);

            // The prototype test flag zeroes the screen angles for ARMY_TARGET after the copy.
            if (GameTestProperty.bProtoCamera && cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_TARGET)
            {
                _cameraProperty.screenAxisX = 0f;
                _cameraProperty.screenAxisY = 0f;
            }
        }
    }

    /// <summary>
    /// Position rig: scales height and distance for the situation, gets the target rotation and an
    /// updated pivot from GetCameraObjectInfo, then places the eye per camera type. After that it
    /// pulls the eye in front of PropWall, clamps it above the floor, and eases rotation and field
    /// of view. MISSION_START leaves everything alone, and MISSION_CLEAR only eases the field of
    /// view.
    /// </summary>
    private void UpdateCameraObject()
    {
        if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_START)
        {
            // cinema camera control
        }
        else if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.MISSION_CLEAR)
        {
            valtevikCamera.fieldOfView += (_cameraProperty.fov - valtevikCamera.fieldOfView) * 0.1f;
        }
        else
        {
            float height = _cameraProperty.height;
            float distance = _cameraProperty.distance;

            // Outside a skill camera the height is cut to 80%. A cleared mission then cuts height
            // to 0.8 × 0.6 = 48% and distance to 70%; otherwise distance grows by 20%.
            if (ESpecialCam_Type.Skill != _specialCamType)
            {
                height *= 0.8f;

                if (QuestManager.instance.IsClearMission())
                {
                    height *= 0.6f;
                    distance *= 0.7f;
                }
                else
                {
                    distance *= 1.2f;
                }
            }

            // Example in landscape, outside a skill camera and before clear: distance 10 becomes
            // 12, then 12 × 0.9 = 10.8.
            float distance2 = distance + heightDist;
            if (RotationManager.Instance.isLandscape == false && GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
            {
                distance2 *= 1.3f;
            }

            float specialCamFov = 0.0f;
            float fovInterpolation = 2.0f;
            // In portrait the distance also takes the portrait multiplier and × 0.3. The
            // field-of-view update adds 4.3 each frame, so it settles where 4.3 + (fov − current)
            // × 0.1 = 0, that is 43 degrees above the property value.
            if (RotationManager.Instance.isLandscape == true)
            {
                distance2 *= 0.9f;
            }
            else
            {
                distance2 *= (ESpecialCam_Type.None != _specialCamType) ? portraitDisSpecial : portraitDisNormal;
                distance2 *= 0.3f;
                specialCamFov = 4.3f;
                fovInterpolation = 1.2f;
            }

            if (_forceDefaultPosition == true)
            {
                _forceDefaultTime -= Time.deltaTime;

                if (0.0f >= _forceDefaultTime)
                {
                    _forceDefaultTime = 0.0f;
                    _forceDefaultPosition = false;
                }
            }

            Vector3 targetCameraPos;
            Quaternion targetCameraRot;

            // Called before the per-type placement because it moves lookAtPos and
            // _cameraLookAtAxisX, which the placement reads.
            GetCameraObjectInfo(out targetCameraPos, out targetCameraRot);

            Vector3 tempVector3 = transform.position;
            // The camera's backward direction is flattened but not normalized, so its length is
            // the cosine of the pitch: at a 30 degree pitch the horizontal offset is about 0.87 ×
            // distance2.
            Vector3 forward = -transform.forward;
            forward.y = 0;

            switch (_cameraProperty.cameraType)
            {
                case CameraPropertyManager.CameraType.VILLAGE:
                    if (RotationManager.Instance.isLandscape == true)
                    {
                        // Scales with the UI root height relative to 720, so a 1080 root gives 1.5
                        // times the distance.
                        distance2 *= (RotationManager.Instance.uirootHeight / 720.0f);
                    }
                    transform.position = lookAtPos + forward * distance2 + transform.right * _cameraProperty.offset + Vector3.up * height;
                    tempVector3 = transform.position;
                    break;
                case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                    if (RotationManager.Instance.isLandscape == true)
                    {
                        distance2 *= (RotationManager.Instance.uirootHeight / 720.0f);
                    }
                    else
                    {
                        // Portrait adds 8 units of distance, drops the side offset and lowers the
                        // eye by 0.5.
                        distance2 += 8f;
                    }
                    float offset = _cameraProperty.offset;
                    if (RotationManager.Instance.isLandscape == false)
                    {
                        offset = 0;
                    }
                    float localHeight = height;
                    if (RotationManager.Instance.isLandscape == false)
                    {
                        localHeight -= 0.5f;
                    }
                    transform.position = lookAtPos + forward * distance2 + transform.right * offset + Vector3.up * localHeight;
                    tempVector3 = transform.position;
                    break;

                case CameraPropertyManager.CameraType.ARMY_FOCUS:
                case CameraPropertyManager.CameraType.SCREEN_SHOT:
                    {
                        // Shallow pitches lower the eye: at pitch 5 the height factor is 1 − 10 ×
                        // 0.032 = 0.68, with a floor of 0.2. Below −10 the distance also grows, up
                        // to 20%: at −15 it is 1 + 5 × 0.02 = 1.1.
                        if (_cameraLookAtAxisX < 15)
                        {
                            float tempValue = Mathf.Clamp(1 - Mathf.Abs((15 - _cameraLookAtAxisX) * 0.032f), 0.2f, 1.0f);

                            height *= tempValue;

                            if (_cameraLookAtAxisX < -10)
                            {
                                tempValue = Mathf.Clamp(1 + Mathf.Abs((_cameraLookAtAxisX + 10) * 0.02f), 1.0f, 1.2f);
                                distance2 *= tempValue;
                            }
                        }

                        // In preload mode the eye is placed from the preload dummy using the
                        // unscaled property distance, and lookAtPos follows the dummy.
                        if (_forcePreloadCamera)
                        {
                            if (null != GameManager.instance.missionController)
                            {
                                GameObject preloadDummyParent = GameManager.instance.currentGameModeController.m_PreloadDummyParent;

                                if (null != preloadDummyParent)
                                {
                                    transform.position = preloadDummyParent.transform.position + -transform.forward * _cameraProperty.distance + transform.right * _cameraProperty.offset;
                                    tempVector3 = transform.position;
                                    lookAtPos = preloadDummyParent.transform.position;
                                }
                            }
                        }
                        else
                        {
                            // In landscape the eye height is the unscaled property height, halved
                            // once the mission is cleared, so the reductions above only take
                            // effect in portrait, where the scaled height is multiplied by 1.2.
                            if (RotationManager.Instance.isLandscape == true)
                            {
                                _camHeightForceValue = _cameraProperty.height;
                                if (QuestManager.instance.IsClearMission())
                                {
                                    _camHeightForceValue *= 0.5f;
                                }
                            }
                            else
                            {
                                _camHeightForceValue = height * fovInterpolation;

                                if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
                                {
                                    lookAtPos.y = -1.3f;
                                }
                            }

                            if (QuestManager.instance.IsClearMission())
                            {
                                _armyCamInterpolation = 2.0f;
                            }
                            
                            float focusOffset = _cameraProperty.offset;
                            if (RotationManager.Instance.isLandscape == false && GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
                            {
                                focusOffset = 0;
                            }

                            // Screen-shot mode places the eye at once, with its height scaled by
                            // the heightRate parameter.
                            if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.SCREEN_SHOT)
                            {
                                float heightRate = _extCameraParmeter.GetFloatValue("heightRate");
                                transform.position = lookAtPos + forward * distance2 + transform.right * focusOffset + Vector3.up * (_camHeightForceValue * heightRate);
                                tempVector3 = transform.position;
                            }
                            else
                            {
                                tempVector3 = lookAtPos + forward * distance2 + transform.right * focusOffset + Vector3.up * _camHeightForceValue;
                                // The eye blends 90% per frame while the player is rotating by
                                // touch. Otherwise the factor is GetTimeRevision of the catch-up
                                // rate, about 0.34 per frame at 60 fps for the default 20.
                                transform.position = Vector3.Slerp(transform.position,
                            tempVector3, _isRotatingByTouch ? 0.9f : GetTimeRevision(_armyCamInterpolation));
                            }
                        }
                    }
                    break;

                case CameraPropertyManager.CameraType.TARGET_FOCUS:
                    // Uses the raw property distance and height without any of the scaling above.
                    transform.position = lookAtPos + forward * _cameraProperty.distance + transform.right * _cameraProperty.offset + Vector3.up * _cameraProperty.height;
                    tempVector3 = transform.position;
                    break;

                case CameraPropertyManager.CameraType.ARMY_TARGET:
                case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                    // In landscape the height ends up 1.4 × 1.25 = 1.75 times its earlier value,
                    // before the pitch adjustment. Portrait only stores the height in
                    // _camHeightForceValue, which this branch does not read. Both orientations
                    // lengthen distance2 by 1.25.
                    if (RotationManager.Instance.isLandscape == true)
                    {
                        height *= 1.4f;
                    }
                    else
                    {
                        _camHeightForceValue = height;
                    }

                    distance2 *= (RotationManager.Instance.isLandscape) ? 1.25f : 1.25f;
                    height *= (RotationManager.Instance.isLandscape) ? 1.25f : 1.25f;

                    if (_cameraLookAtAxisX < 15)
                    {
                        float tempValue = Mathf.Clamp(1 - Mathf.Abs((15 - _cameraLookAtAxisX) * 0.032f), 0.2f, 1.0f);

                        height *= tempValue;

                        if (_cameraLookAtAxisX < -10)
                        {
                            tempValue = Mathf.Clamp(1 + Mathf.Abs((_cameraLookAtAxisX + 10) * 0.02f), 1.0f, 1.2f);
                            distance2 *= tempValue;
                        }
                    }

                    // _lookAtDist adds up to 2 extra units of distance; for example, a value of
                    // 0.5 adds 1.
                    tempVector3 = lookAtPos + forward * (distance2 + Mathf.Clamp(_lookAtDist * 2, 0.0f, 2.0f)) + transform.right * _cameraProperty.offset + Vector3.up * height;
                    Vector3 positionTemp = Vector3.Slerp(transform.position, tempVector3, GetTimeRevision(_armyCamInterpolation));
                    transform.position = positionTemp;
                    break;
            }

            // The wall check runs from the pivot toward the desired eye, not the smoothed one. The
            // nearest PropWall hit becomes the eye, at least 2.2 units high; with no hit the eye
            // stays where the smoothing put it.
            Vector3 direction = tempVector3 - lookAtPos;
            float rayDistance = Vector3.Distance(tempVector3, lookAtPos);

            RaycastHit[] hits = Physics.RaycastAll(lookAtPos, direction, rayDistance, _layerMaskPropWall);
            RaycastHit hit;

            Vector3 endPos = transform.position;
            if (hits.Length > 0)
            {
                hit = hits[0];

                for (int i = 1; i < hits.Length; i++)
                {
                    if (hits[i].distance < hit.distance)
                        hit = hits[i];
                }

                endPos = hit.point;
                endPos.y = Mathf.Clamp(endPos.y, 2.2f, endPos.y);
            }

            // In preload mode the eye is not moved here, so the preload placement stands.
            if (_forcePreloadCamera == false)
            {
                // Rector Proto 작업!!! 카메라가 위로 올라가면서, 바닥속에 박히는것을 해결하기 위해 값 조절!
                endPos.y = Mathf.Clamp(endPos.y, 0.8f, endPos.y);
                transform.position = endPos;
            }

            // Outside touch rotation the rate comes from rotateSpeed: 10 × 0.2 = 2 gives
            // GetTimeRevision(2) = 0.034 per frame at 60 fps, clamped to at most 1.
            float rotateMove = 0.2f;
            if (_isRotatingByTouch == false)
                rotateMove = Mathf.Clamp01(GetTimeRevision(_cameraProperty.rotateSpeed * rotateMove));

            // Only the army and screen-shot types ease their rotation; every other type snaps to
            // the computed rotation.
            switch (_cameraProperty.cameraType)
            {
                case CameraPropertyManager.CameraType.ARMY_FOCUS:
                case CameraPropertyManager.CameraType.ARMY_TARGET:
                case CameraPropertyManager.CameraType.SCREEN_SHOT:
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetCameraRot, rotateMove);
                    break;
                default:
                    transform.rotation = targetCameraRot;
                    break;
            }

            // VILLAGE_TARGET pins the field of view 3 degrees below the property; the others ease
            // 10% per frame, plus the portrait bias.
            switch (_cameraProperty.cameraType)
            {
                case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                    valtevikCamera.fieldOfView = _cameraProperty.fov - 3;
                    break;
                default:
                    valtevikCamera.fieldOfView += specialCamFov + (_cameraProperty.fov - valtevikCamera.fieldOfView) * 0.1f;
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves the player actor from the team manager only while none is cached. The cache lasts
    /// until ChangePlayerCharacter or SetPlayerControllerActor replaces it.
    /// </summary>
    private void SetPlayerTransform()
    {
        if (_player != null)
            return;

        if (GameManager.instance.currentGameModeController == null)
            return;

        _player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (_player != null)
        {
            _playerTrans = _player.transform;
        }
    }

    /// <summary>
    /// Computes the target rotation for the Position rig, moving lookAtPos and _cameraLookAtAxisX
    /// as side effects. With no player the outputs stay zero and identity. VILLAGE uses clamped
    /// screen angles, ARMY_TARGET and DRAGON_TUTORIAL track a lock-on object when there is one,
    /// TARGET_FOCUS aims at the target actor, VILLAGE_TARGET looks at the user-info actor, and all
    /// other cases use the default follow logic.
    /// </summary>
    private void GetCameraObjectInfo(out Vector3 cameraPos, out Quaternion cameraRot)
    {
        cameraPos = Vector3.zero;
        cameraRot = Quaternion.identity;

        SetPlayerTransform();

        if (_player == null || _playerTrans == null)
        {
            return;
        }

        heightDist = 0;

        targetPos = Vector3.zero;
        if (_playerTrans != null)
        {
            targetPos = _playerTrans.transform.position;
        }
        else
        {
            targetPos = Vector3.back;
        }

        if (!RotationManager.Instance.isLandscape && GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
        {
            // A portrait village pitch is 1.7 times the property value, so 20 becomes 34.
            _cameraLookAtAxisX = _cameraProperty.lookAtAxisX * 1.7f;
        }
        else
            _cameraLookAtAxisX = _cameraProperty.lookAtAxisX;

        // The height correction is off while the player is knocked into the air.
        if (ActorController.HittedAirStatusType.NONE != _player.actorController.hittedAirStatus)
        {
            _camHeightForce = CAMHEIGHT_FORCE.NONE;
        }
        else
        {
            // _valtevikCamera is read directly, so this branch stays inactive until valtevikCamera has
            // been accessed at least once.
            if (null != _valtevikCamera && RotationManager.Instance.isLandscape)
            {
                Vector3 screenPoint = _valtevikCamera.WorldToViewportPoint(targetPos);
                // Viewport Y below 0.1 means the player is near the bottom edge and gives DOWN,
                // above 0.2 gives UP, and between gives NONE. Coming from NONE, values in 0.09 to
                // 0.1 or 0.2 to 0.21 keep NONE, a narrow band that stops flicker at the edges.
                if (screenPoint.y < 0.1f)
                {
                    if (CAMHEIGHT_FORCE.NONE == _camHeightForce && screenPoint.y > 0.09f)
                        _camHeightForce = CAMHEIGHT_FORCE.NONE;
                    else
                        _camHeightForce = CAMHEIGHT_FORCE.DOWN;
                }
                else if (screenPoint.y > 0.2f)
                {
                    if (CAMHEIGHT_FORCE.NONE == _camHeightForce && screenPoint.y < 0.21f)
                        _camHeightForce = CAMHEIGHT_FORCE.NONE;
                    else
                        _camHeightForce = CAMHEIGHT_FORCE.UP;
                }
                else
                    _camHeightForce = CAMHEIGHT_FORCE.NONE;

                // Falling into DOWN ends an active skill camera.
                if (CAMHEIGHT_FORCE.DOWN == _camHeightForce && ESpecialCam_Type.Skill == _specialCamType)
                    ResetSpecialCameraProperty(ESpecialCam_Type.Skill);
            }
            else
            {
                _camHeightForce = CAMHEIGHT_FORCE.NONE;
            }
        }

        if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.VILLAGE)
        {
            // Yaw is clamped between targetOffsetX and targetOffsetY, and pitch between the
            // property's top and bottom limits; yaw is applied first, then pitch about the turned
            // right axis.
            _cameraProperty.screenAxisY = Mathf.Clamp(_cameraProperty.screenAxisY, _cameraProperty.targetOffsetX, _cameraProperty.targetOffsetY);
            _cameraProperty.screenAxisX = Mathf.Clamp(_cameraProperty.screenAxisX, _cameraProperty.angleLimitTop, _cameraProperty.angleLimitBottom);
            cameraRot = Quaternion.AngleAxis(_cameraProperty.screenAxisY + _cameraProperty.lookAtAxisY, Vector3.up);
            cameraRot = cameraRot * Quaternion.AngleAxis(_cameraProperty.screenAxisX + _cameraProperty.lookAtAxisX, Vector3.right);
        }
        else if ((
            _cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_TARGET ||
            _cameraProperty.cameraType == CameraPropertyManager.CameraType.DRAGON_TUTORIAL) &&
            _lockOnObject != null)
        {
            // During a homing animation both smoothing values become 20 instead of 0.6 and 10.
            float lookAtDistanceWeight = 0.6f;
            float lookAtAngleInterpolation = 10f;
            if (_player.actorController.IsHomingAnimation())
            {
                lookAtDistanceWeight = Camera3DMove.ARMY_FOCUS_INTERPOLATION;
                lookAtAngleInterpolation = Camera3DMove.ARMY_FOCUS_INTERPOLATION;
            }

            // LockOn 지오메트리를 따라서 바라보도록....
            if (_lockOnObject.transform != null)
            {
                Vector3 monsterPos;
                monsterPos = _lockOnObject.transform.position;

                var actorController = _lockOnObject.GetComponent<ActorController>();
                if (actorController != null)
                {
                    if (actorController.lockOnBone != null)
                    {
                        monsterPos = actorController.lockOnBone.position;
                    }
                }

                float distanceDelta = 0f;

                Vector3 monsterDir = monsterPos - targetPos;
                // The lock holds while the lock point is within LockOnProperty.lockOnLimitDistance
                // of the player and above −1 in world Y. Otherwise it is dropped, except for a PvP
                // player.
                if (LockOnProperty.lockOnLimitDistance > monsterDir.magnitude && monsterPos.y > -1.0f)
                {
                    Vector3 lookAtE = transform.eulerAngles;
                    float deltaY = lookAtE.y;
                    float distanceDeltaY = GameUtility.AngleXZ(transform.forward, _playerTrans.forward);
                    distanceDeltaY = Mathf.Abs(distanceDeltaY);
                    float limitAngle = Camera3DMove.ARMY_FOCUS_INTERPOLATION;
                    // Yaw eases 20% of the way toward the player's heading each update, halved to
                    // 10% when camera and player headings already differ by less than 40 degrees.
                    float rotMove = 0.2f;
                    if (distanceDeltaY < (limitAngle * 2f))
                    {
                        rotMove *= 0.5f;
                    }
                    Vector3 tempE = transform.eulerAngles;
                    // 플레이어 정렬각 * 계수(0.2) 만큼 회전합니다.
                    deltaY = Mathf.LerpAngle(tempE.y, _playerTrans.eulerAngles.y, rotMove);

                    // distanceDelta is a fresh local each call, so SmoothDamp starts from zero
                    // velocity every update.
                    _lookAtDist = Mathf.SmoothDamp(_lookAtDist, 0, ref distanceDelta, lookAtDistanceWeight);
                    lookAtPos = Vector3.Slerp(lookAtPos, targetPos, GetTimeRevision(lookAtAngleInterpolation * 1.0f));
                    // Pitch starts at 15 degrees. For a boss, leader or BOSS_PC target it drops by
                    // (90 − angle of the lock point from up) × angleWeight × 0.5 (0.6 with the
                    // prototype flag) and is then clamped. A lock point 30 degrees above
                    // horizontal gives angle 60, so pitch falls by 30 × angleWeight × 0.5.
                    _cameraLookAtAxisX = 15f;
                    Actor target = _player.DebugGetTarget();

                    if (target != null)
                    {
                        if (target.GetMonsterGrade() == MonsterGrade.BOSS || target.GetMonsterGrade() == MonsterGrade.LEADER || target.GetMonsterGrade() == MonsterGrade.BOSS_PC)
                        {
                            Vector3 direction;
                            float monsterAngle;
                            direction = monsterPos - targetPos;
                            monsterAngle = Vector3.Angle(direction, Vector3.up);
                            float weight = 0.5f;
                            if (GameTestProperty.bProtoCamera)
                                weight = 0.6f;

                            _cameraLookAtAxisX -= (90.0f - monsterAngle) * (cameraPropertyManager.protoCamera.angleWeight * weight);
                            _cameraLookAtAxisX = Mathf.Clamp(_cameraLookAtAxisX, cameraPropertyManager.protoCamera.angleLimitTop, cameraPropertyManager.protoCamera.angleLimitBottom);
                        }
                    }

                    // cameraCor수정(Proto 상태에서 고정화)[2014-11-05]
                    if (_scriptCamera)
                    {
                        _cameraLookAtAxisX = _scriptAngleX;
                    }

                    cameraRot = Quaternion.Euler(_cameraLookAtAxisX, deltaY, 0);

                    Vector3 direction2 = targetPos - lookAtPos;
                    // The pivot is also pulled toward the player by 1% of (squared distance − 5)
                    // when that lies in (0, 50]. At 3 units apart this gives 9 − 5 = 4, a 0.04
                    // unit step; beyond about 7.4 units the pull stops.
                    float distance = direction2.sqrMagnitude - 5.0f;

                    if (distance > 0.0f && distance <= 50.0f)
                    {
                        lookAtPos = lookAtPos + direction2.normalized * (distance * 0.01f);
                    }
                }
                else if (!_player.IsPvpPlayer())
                {
                    SetLockOff();
                }
            }
            else
            {
                SetLockOff();
            }
        }
        else if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.TARGET_FOCUS)
        {
            // A missing target ends the target camera, and the rotation returned this frame stays
            // identity.
            if (_targetActor == null || _targetActor.transform == null)
            {
                ResetSpecialCameraProperty(ESpecialCam_Type.Target);
                return;
            }

            cameraRot = Quaternion.Euler(_cameraProperty.lookAtAxisX, _cameraProperty.lookAtAxisY, 0.0f);
            lookAtPos = _targetActor.transform.position;
        }
        else if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.VILLAGE_TARGET)
        {
            if (_userInfoTransform != null)
            {
                _lookAtDist = 0;
                lookAtPos = _userInfoTransform.position;
                lookAtPos.y = 0;
                cameraRot = Quaternion.Euler(_cameraProperty.lookAtAxisX, _cameraProperty.lookAtAxisY, 0);
            }
        }
        else
        {
            // Any lock-on left over once the camera type no longer tracks it is released.
            if (_isLockOn)
            {
                SetLockOff();
            }

            if (_scriptCamera)
            {
                _cameraLookAtAxisX = _scriptAngleX;
            }

            if (_playerTrans != null)
            {
                _lookAtDist = 0;
                ActionType aniType = ActionType.IDLE;

                var action = _player.actorController.GetAction();
                if (action != null)
                    aniType = GameResource.AniKind2AniType(action.aniKind);

                // While the player's current action is a move, the pivot snaps to the player's
                // ground position. Otherwise it follows only when more than 1 unit away, at about
                // 0.17 per frame at 60 fps.
                if (ActionType.MOVE == aniType)
                {
                    lookAtPos = _playerTrans.transform.position;
                    lookAtPos.y = 0;
                }
                else
                {
                    _lookAtTargetPos = _playerTrans.transform.position;
                    _lookAtTargetPos.y = 0;

                    if( GameUtility.DistanceXZ(_lookAtTargetPos, lookAtPos) > 1)
                    {
                        lookAtPos = Vector3.Slerp(lookAtPos, _lookAtTargetPos, GetTimeRevision(10.0f));
                        lookAtPos.y = 0;
                    }
                }

                // The configured follow direction: -Z pitched by the camera pitch and yawed by
                // screenAxisY.
                Vector3 forward = -Vector3.forward;
                forward = Quaternion.Euler(-_cameraLookAtAxisX, 0, 0) * forward;
                forward = Quaternion.Euler(0, _cameraProperty.screenAxisY, 0) * forward;

                #region CAMERA_MOVE_VILLAGE_POINT_FIXED
                if (_isRotatingByTouch || m_finishedScreenShot)
                {// 조작했을 때
                    // Touch rotation, or the first update after a screen shot, adds the stored yaw
                    // offset and eases the yaw with SmoothDampAngle. Its smooth time is
                    // GetTimeRevision(3), about 0.05 seconds at 60 fps, and during screen-shot
                    // mode LerpAngle is used instead. This branch writes transform.rotation
                    // itself.
                    _preScreenAxisY = _cameraProperty.screenAxisY;
                    
                    // 카메라 Y축 + 오른,왼쪽끼리에 따른 회전 정렬 계산 = TargetAngle
                    forward = Quaternion.Euler(0, _armyfocusDeltaY, 0) * forward;

                    // 카메라 회전각 = CameraAngle
                    float deltaY = Mathf.SmoothDampAngle(transform.eulerAngles.y, Quaternion.LookRotation(forward, Vector3.up).eulerAngles.y, ref angleVelocity, GetTimeRevision(3f));
                    if (WindowScreenShot.isActiveScreenShot)
                    {
                        deltaY = Mathf.LerpAngle(transform.eulerAngles.y, Quaternion.LookRotation(forward, Vector3.up).eulerAngles.y, GetTimeRevision(3.0f));
                    }

                    cameraRot = Quaternion.Euler(_cameraLookAtAxisX, deltaY, 0);
                    transform.rotation = cameraRot;

                    // 조작하고 있을 때
                    if (m_finishedScreenShot)
                        m_finishedScreenShot = false;

                }

                // 플레이어가 움직일 때
                else if (isCharacterMove)
                {
                    // 조작중이 아닐 때 플레이어를 따라가도록 화면 Y각 값이 변화되면 forward를 변화시킴.
                    // 카메라가 플레이어의 방향을 향하도록 회전되도록 처리.
                    if (_cameraProperty.screenAxisY != _preScreenAxisY)
                    {
                        _preScreenAxisY = _cameraProperty.screenAxisY;
                    }

                    // 계속해서 플레이어 방향으로 카메라 정렬.
                    forward = Quaternion.Euler(0, _armyfocusDeltaY, 0) * forward;

                    // 플레이어 방향과 플레이어 정렬 X축을 우선으로 설정함.
                    float deltaY = Mathf.LerpAngle(transform.eulerAngles.y, Quaternion.LookRotation(forward, Vector3.up).eulerAngles.y, GetTimeRevision(3.0f));
                    // While the character moves, the yaw eases about 5% per frame at 60 fps toward
                    // the same offset heading.
                    cameraRot = Quaternion.Euler(_cameraLookAtAxisX, deltaY, 0);
                    transform.rotation = cameraRot;

                }   // end - 플레이어가 움직일 때

                else
                {
                    // When idle the yaw holds. During a non-idle action outside a cleared mission
                    // and screen-shot mode, a camera more than 20 degrees off the player's heading
                    // snaps to it, since LerpAngle is given 1.
                    float deltaY = transform.eulerAngles.y;

                    if ((aniType != ActionType.IDLE) && (false == QuestManager.instance.IsClearMission()) &&
                        false == WindowScreenShot.isActiveScreenShot)
                    {
                        float distanceDeltaY = GameUtility.AngleXZ(transform.forward, _playerTrans.forward);
                        float limitAngle = Camera3DMove.ARMY_FOCUS_INTERPOLATION;
                        if (Mathf.Abs(distanceDeltaY) > limitAngle)
                        {
                            // 플레이어 정렬각으로 회전합니다.
                            deltaY = Mathf.LerpAngle(transform.eulerAngles.y, _playerTrans.eulerAngles.y, 1.0f);
                        }
                    }

                    #region CameraLook_Orientiation_AotomaticRot
                    // Recording the offset here lets the touch and move branches reuse the current
                    // heading instead of snapping back to screenAxisY.
                    _preScreenAxisY = _cameraProperty.screenAxisY;

                    // Player방향과 각의 차이를 체크.
                    _armyfocusDeltaY = GameUtility.AngleXZ(forward, transform.forward);

                    // 스크린샷모드일 때 
                    if (_cameraProperty.cameraType == CameraPropertyManager.CameraType.SCREEN_SHOT)
                    {
                        // SCREEN_SHOT takes its pitch from the axisX parameter without easing.
                        // Otherwise the rotation eases about 8.5% per frame at 60 fps.
                        _cameraLookAtAxisX = _extCameraParmeter.GetFloatValue("axisX");
                        cameraRot = Quaternion.Euler(_cameraLookAtAxisX, deltaY, 0);
                    }
                    else
                    {
                        cameraRot = Quaternion.Slerp(transform.rotation, Quaternion.Euler(_cameraLookAtAxisX,
                            deltaY,
                            0), GetTimeRevision(5.0f));
                    }

                    forward = transform.forward;
                    #endregion
                }   // end - ELSE
                #endregion
            }
        }
    }

    /// <summary>
    /// Turns a per-60fps-frame rate into a blend factor: min(dt × r × 60, r) × 0.017. At 60 fps r =
    /// 3 gives 0.051. At 120 fps it gives half that, 0.0255. At 20 fps the product 9 is capped to
    /// 3, so the factor stays 0.051 and slow frames do not speed up the blend.
    /// </summary>
    float GetTimeRevision(float inTargetRevision)
    {
        float deltaTime = Time.deltaTime;
        //보정치 제한.
        return Mathf.Min(deltaTime * inTargetRevision * 60.0f, inTargetRevision) * 0.017f;
    }

    #region LOOK_AT_CAMERA
    /// <summary>
    /// Asks for a one-frame snap of the LookAt rig; the player is resolved first so the snap has a
    /// pivot.
    /// </summary>
    public bool DirectSetLookAtCamera
    {
        set
        { 
            SetPlayerTransform();
            m_directSetLookAtCamera = value;
        }
    }

    /// <summary>
    /// Clearing it sets the eye target to the current eye, so the automatic swing resumes from
    /// where the touch left the camera.
    /// </summary>
    public bool applyTouchRotation
    {
        set 
        { 
            m_applyTouchRotation = value;
            if (m_applyTouchRotation == false)
            {
                m_vEyeTarget = m_vEyePos;
            }
        }
    }

    private bool m_directSetLookAtCamera = false;

    /// <summary>
    /// LookAt rig: keeps an eye point on a circle of lookAtDistance around the player and a
    /// smoothed look-at point near the player or toward the lock target. It sizes the circle from
    /// nearby actors, pulls the eye in front of PropWall, and moves the transform directly or
    /// gradually depending on snap and touch state.
    /// </summary>
    private void UpdateCameraObject_LookAt()
    {        
        float deltaTime = Time.deltaTime;
        // deltaTime is capped at 0.05 seconds so one long frame cannot overshoot CalculatePos,
        // which does not clamp its step.
        deltaTime = (0.05f < deltaTime) ? (0.05f) : (deltaTime);

        SetPlayerTransform();
        if (_player == null || _playerTrans == null) 
        {
            return;
        }

        Vector3 playerPos = _playerTrans.position;

        //LockOn 타겟이 제대로 있는가 체크
        if (null != _lockOnObject)
        {
            //PVP에서 LockOn해도 챠지는 안됨. 취소만 되도록.
            if (false == _player.IsPvpPlayer())
            {
                Vector3 monsterPos;
                monsterPos = _lockOnObject.transform.position;

                var actorController = _lockOnObject.GetComponent<ActorController>();
                if (actorController != null)
                {
                    if (actorController.lockOnBone != null)
                    {
                        monsterPos = actorController.lockOnBone.position;
                    }
                }

                // Outside PvP the lock is dropped when the lock point is beyond
                // LockOnProperty.lockOnLimitDistance or below −1 in world Y; in PvP this check is
                // skipped.
                Vector3 monsterDir = monsterPos - playerPos;
                if (LockOnProperty.lockOnLimitDistance < monsterDir.magnitude ||    //타격치가 너무 멀리떨어져있거나, 
                    monsterPos.y < -1.0f)   //높이가 너무높게 있으면 Lock취소
                {
                    SetLockOff();
                }
            }
        }
        else if (_isLockOn)
        {
            SetLockOff();
        }

        //LockOn타격이 없고, 플레이어가 움직이지 않았는가 체크
        if (null == _lockOnObject && m_vPrevPlayerPos == playerPos)
        {
            // With no lock-on and a player that has not moved, the rig counts down
            // m_lookAtUpdateTime. It stops once that timer and m_forceUpdateTime are both spent
            // and no touch rotation is active, and the camera then stays put until the player
            // moves, a lock starts or a caller raises a timer.
            if (false == m_applyTouchRotation && 0.0f >= m_lookAtUpdateTime && 0.0f >= m_forceUpdateTime)
            {
                m_lookAtUpdateTime = 0.0f;
                return;
            }
            m_lookAtUpdateTime -= deltaTime;
        }
        m_forceUpdateTime -= deltaTime;

        float lookAtDistance = LookAtDistance;
        float eyePosOffsetY = LookAtEyePosOffsetY;
        float lookAtTargetOffsetY = 0.3f;       //LockOnModeOff에서는 로컬 자동회전의 역목적도 가진다.
        float lookAtUpdateSpeed = LookAtUpdateSpeed + 1.2f;
        float moveUpdateSpeed = LookAtMoveSpeed;

        // Portrait shortens the circle to 60%: 11 becomes 6.6.
        if (!RotationManager.Instance.isLandscape) lookAtDistance *= 0.6f;

        List<Actor> _allActorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
        // Scans targetable actors other than the player and no-lock-on NPCs within twice
        // lookAtDistance. distMax ends as the farthest such distance and tallHeight as the tallest
        // character height among them. distMin stays fixed as the search bound.
        float distMin = lookAtDistance * 2.0f;  //가장 가까운 타격거리정보(최대치는 두배로설정)
        float distMax = -1.0f;                  //가장 먼 타격거리정보
        float tallHeight = 0.0f;                //가장 키가 큰 호스트 몬스터 높이정보
        if (_allActorList != null)
        {
            for (int i = 0; i < _allActorList.Count; i++)
            {
                Actor actor = _allActorList[i];
                if (actor == null) continue;
                if (null == actor.actorController) continue;
                if (false == actor.actorController.IsTargetable()) continue;
                if (actor.transform == _playerTrans) continue;  //플레이어 스킵
                if (actor.noLockOn) continue;   //no lock on NPC 스킵

                float dist = Vector3.Distance(actor.transform.position, playerPos);
                if (distMax < dist && distMin > dist)
                {
                    distMax = dist;
                }
                if (distMin > dist)
                {
                    if (distMax < dist)
                    {
                        distMax = dist;
                    }

                    if (null != actor.actorController.characterController)
                    {
                        if (tallHeight < actor.actorController.characterController.height)
                        {
                            tallHeight = actor.actorController.characterController.height;
                        }
                    }
                }
            }
        }
        // If any actor was in range, the circle scales by their farthest distance over
        // lookAtDistance, clamped to 0.8 to 1.0. With lookAtDistance 11, a farthest actor at 9.9
        // gives 0.9 and a radius of 9.9, while one at only 5 clamps to 0.8 and gives 8.8.
        if (distMin > distMax && -1.0f < distMax)
        {
            float rate = distMax / lookAtDistance;
            rate = (0.8f > rate) ? (0.8f) : ((1.0f < rate) ? (1.0f) : (rate));
            lookAtDistance *= rate;
        }
        //호스트 몬스터 높이값 소요오프셋 보정값
        float tallHeightOffsetY = 1.0f;
        // The target height eases toward its goal at deltaTime × 1.8 per update, about 3% per
        // frame at 60 fps.
        if (3.5f < tallHeight)
        {
            tallHeightOffsetY = 1.7f;
        }
        LookAtTargetOffsetY += (tallHeightOffsetY - LookAtTargetOffsetY) * (deltaTime * 1.8f);   //보정계산

        if (null != _lockOnObject)
        {
            //바라볼 방향
            Vector3 monsterPos = _lockOnObject.transform.position;

            var actorController = _lockOnObject.GetComponent<ActorController>();
            if (actorController != null)
            {
                if (actorController.lockOnBone != null)
                {
                    monsterPos = actorController.lockOnBone.position;
                }
            }
            //LockOn:타겟시선방향 조정
            lookAtDistance *= 1.2f;
            // With lock-on the eye backs off 20% and the look point sits 30% of the way from the
            // player to the lock point. Without it both easing speeds rise 20% and the look point
            // is 1 unit ahead of and 1 unit above the player.
            m_vLookAtTarget = playerPos + (monsterPos - playerPos) * lookAtTargetOffsetY;
        }
        else
        {
            lookAtUpdateSpeed *= 1.2f;
            moveUpdateSpeed *= 1.2f;
            m_vLookAtTarget = playerPos + (_playerTrans.forward * 1.0f) + (_playerTrans.up * 1.0f);
        }
        m_vPrevPlayerPos = _playerTrans.position;
        m_vLookAtTarget.y += LookAtTargetOffsetY;

        // CalculatePos moves a fraction dt × speed of the gap, cut to three decimals: at dt 0.016
        // and speed 5.28 the fraction is 0.084.
        m_vLookAtPos = CalculatePos(m_vLookAtPos, m_vLookAtTarget, lookAtUpdateSpeed, deltaTime);

        Vector3 forward  = _playerTrans.forward;
        forward.y = 0.0f;
        Vector3 right = _playerTrans.right;
        right.y = 0.0f;
        Vector3 camForward = transform.forward;
        camForward.y = 0.0f;

        // Touch rotation swings the eye around the player by m_lookAtAngle from the forward
        // captured at touch start. Because the step is passed as 0.5 / speed, the eye covers about
        // half the remaining gap each frame.
        if (m_applyTouchRotation)
        {
            // 화면 터치에 의해 시점이 변경된 경우
            m_vEyeTarget = playerPos + (Quaternion.AngleAxis(m_lookAtAngle, Vector3.up) * (-m_touchedForward * lookAtDistance));
            m_vEyePos = CalculatePos(m_vEyePos, m_vEyeTarget, moveUpdateSpeed, 0.5f / moveUpdateSpeed);
            m_vEyePos.y = m_vLookAtPos.y + eyePosOffsetY;
        }
        else
        {
            // 화면 터치에 의해 시점이 변경되지 않은 경우, 자동으로 캐릭터 등 뒤를 바라보게 됨
            float vectorAngle = Vector3.Angle(forward, camForward);
            // Without touch the eye returns behind the player, but the swing is limited. Under
            // lock-on it is capped at 60 degrees. Otherwise angles up to 45 stay, 45 to 90 become
            // 45, 90 to 150 become 90, and anything above 150 is left as is.
            m_lookAtAngle = vectorAngle;

            if (null != _lockOnObject)
            {
                float maxLookAtAngleWhenLockOn = 60.0f;
                if (maxLookAtAngleWhenLockOn < vectorAngle)
                {
                    vectorAngle = maxLookAtAngleWhenLockOn;
                }
            }
            else
            {
                float maxRot = 150.0f;
                float longRot = 90.0f;
                float middleRot = 45.0f;
                if (maxRot < vectorAngle)
                {
                }
                else
                {
                    if (longRot < vectorAngle)
                    {
                        vectorAngle = longRot;
                    }
                    else
                    {
                        if (middleRot < vectorAngle)
                        {
                            vectorAngle = middleRot;
                        }
                    }
                }
            }
            // The side follows the camera: when its forward is within 90 degrees of the player's
            // right, the eye swings positive, otherwise negative. m_lookAtAngle takes the same
            // sign, so a later touch starts from this side.
            if (90.0f > Vector3.Angle(right, camForward))
            {
                m_vEyeTarget = playerPos + (Quaternion.AngleAxis(vectorAngle, Vector3.up) * (-forward * lookAtDistance));
            }
            else
            {
                m_vEyeTarget = playerPos + (Quaternion.AngleAxis(-vectorAngle, Vector3.up) * (-forward * lookAtDistance));
                m_lookAtAngle *= -1.0f;
            }

            // Copying the eye height first keeps the easing horizontal; the eased target is then
            // pushed back onto the lookAtDistance circle around the player.
            m_vEyePos.y = m_vEyeTarget.y;
            m_vEyeTarget = CalculatePos(m_vEyePos, m_vEyeTarget, moveUpdateSpeed, deltaTime);
            //NOTE: 수치의 높낮이를 조절하면 점점 커지는 값으로 인해 조절 하지 못함
            //카메라가 지향하는 정확한 중앙삼각지대의 거리= distance(eyeTarget - playerPosition) = lookAtDistance
            //eyeTarget.y는 변조가 적용된 임시값 이므로 사용하지 말고 eyePos.y를 사용해야함(Important!!!!!!!!!!)
            m_vEyePos = playerPos + (m_vEyeTarget - playerPos).normalized * lookAtDistance;
            m_vEyePos.y = m_vLookAtPos.y + eyePosOffsetY;
        }

        Vector3 direction = m_vEyePos - m_vLookAtPos;
        float distance = Vector3.Distance(m_vEyePos, m_vLookAtPos);

        RaycastHit[] hits = Physics.RaycastAll(m_vLookAtPos, direction, distance, _layerMaskPropWall);
        RaycastHit hit;

        // The nearest PropWall hit between look point and eye replaces the eye; unlike the
        // Position rig there is no height clamp here.
        Vector3 endPos = m_vEyePos;
        if (hits.Length > 0)
        {
            hit = hits[0];

            for (int i = 1; i < hits.Length; i++)
            {
                if (hits[i].distance < hit.distance)
                    hit = hits[i];
            }

            endPos = hit.point;
        }

        // Gradual blend factor cut to three decimals: dt 0.016 × 5.28 = 0.084 of the gap per frame
        // without lock-on.
        float apLimit = deltaTime * lookAtUpdateSpeed;
        apLimit = (int)(apLimit * 1000.0f) * 0.001f;
        // A direct set snaps look point and eye once, using the current m_lookAtAngle around the
        // player's forward, and then clears itself.
        if (m_directSetLookAtCamera)
        {
            m_directSetLookAtCamera = false;

            m_vLookAtPos = m_vLookAtTarget;
            m_vEyeTarget = playerPos + (Quaternion.AngleAxis(m_lookAtAngle, Vector3.up) * (-forward * lookAtDistance));
            m_vEyePos = m_vEyeTarget;
            m_vEyePos.y = m_vLookAtPos.y + eyePosOffsetY;

            transform.position = m_vEyePos;
        }
        else if (m_applyTouchRotation)
        {
            transform.position = endPos;    //최종값 직접넣기
        }
        else
        {
            // 부드럽게 감
            transform.position += (endPos - transform.position) * apLimit;    //보간값
        }

        transform.LookAt(m_vLookAtPos);

        float specialCamFov = 0.0f;
        if (RotationManager.Instance.isLandscape == true)
        {
             specialCamFov = 0.0f;
        }
        else
        {
            specialCamFov = 4.3f;
        }

        switch (_cameraProperty.cameraType)
        {
            case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                valtevikCamera.fieldOfView = _cameraProperty.fov - 3;
                break;
            default:
                valtevikCamera.fieldOfView += specialCamFov + (_cameraProperty.fov - valtevikCamera.fieldOfView) * 0.1f;
                break;
        }
    }

    private float m_lookAtAngle = 0.0f;
    /// <summary>
    /// Only acts in LookAt style. The first call of a touch captures the player's forward as the
    /// reference, and each call adds axisY × deltaTime × rotateSpeed degrees. Touch mode stays on
    /// until applyTouchRotation is set false.
    /// </summary>
    public void ApplyLookAtCameraAxisY(float axisY)
    {
        if (CameraMoveStyle == CameraMoveStyle.LookAt)
        {
            if (false == m_applyTouchRotation && null != _playerTrans)
            {
                m_touchedForward = _playerTrans.forward;    //터치때문에 자동회전이 기준잡기
            }
            m_applyTouchRotation = true;
            m_lookAtAngle += (axisY * deltaTime * _cameraProperty.rotateSpeed);     //각도변화값
        }
    }

    bool m_applyTouchRotation = false;
    float m_forceUpdateTime = 0.0f;

    /// <summary>
    /// Seeds the LookAt state from the current transform: eye at the camera and look target
    /// LookAtDistance straight ahead, with the look point eased toward it.
    /// </summary>
    void SetLookAtVariables()
    {
        m_vEyePos = transform.position;
        m_vEyeTarget = m_vEyePos;
        m_vLookAtTarget = m_vEyePos + transform.forward * LookAtDistance;

        m_vLookAtPos = CalculatePos(m_vLookAtPos, m_vLookAtTarget, LookAtUpdateSpeed, deltaTime);
    }

    /// <summary>
    /// Step not clamped to 1; a product below 0.001 truncates to zero and the point does not move.
    /// </summary>
    private Vector3 CalculatePos(Vector3 from, Vector3 to, float multiValue, float deltaTime)
    {
        multiValue = deltaTime * multiValue;
        multiValue = (int)(multiValue * 1000.0f) * 0.001f;
        return from + (to - from) * multiValue;
    }
    #endregion

    #region OVERVIEW_CAMERA
    private bool m_directSetOverviewCamera = false;
    /// <summary>
    /// Setting true restarts the 0.5 second window in which the overview yaw copies the camera
    /// heading.
    /// </summary>
    public bool DirectSetOverviewCamera
    {
        set 
        { 
            m_directSetOverviewCamera = value;
            if (m_directSetOverviewCamera)
                m_overviewUpdateTime = 0.5f;
        }
    }

    float m_overviewAxisY = 0.0f;
    /// <summary>
    /// Overview rig: places the eye at fixed world heights behind the player along a stored yaw,
    /// pulls it in front of PropWall, and lowers the look point as the eye is pulled in. Field of
    /// view is fixed per orientation.
    /// </summary>
    void UpdateCameraObject_Overview()
	{
        float deltaTime = Time.deltaTime;
        deltaTime = (0.05f < deltaTime) ? (0.05f) : (deltaTime);
        
        SetPlayerTransform();
        if (_player == null || _playerTrans == null) 
        {
            return;
        }

        Vector3 playerPos = _playerTrans.position;

        //LockOn 타겟이 제대로 있는가 체크
        if (null != _lockOnObject)
        {
            //PVP에서 LockOn해도 챠지는 안됨. 취소만 되도록.
            if (false == _player.IsPvpPlayer())
            {
                Vector3 monsterPos;
                monsterPos = _lockOnObject.transform.position;

                var actorController = _lockOnObject.GetComponent<ActorController>();
                if (actorController != null)
                {
                    if (actorController.lockOnBone != null)
                    {
                        monsterPos = actorController.lockOnBone.position;
                    }
                }

                Vector3 monsterDir = monsterPos - playerPos;
                if (LockOnProperty.lockOnLimitDistance < monsterDir.magnitude ||    //타격치가 너무 멀리떨어져있거나, 
                    monsterPos.y < -1.0f)   //높이가 너무높게 있으면 Lock취소
                {
                    SetLockOff();
                }
            }
        }
        else if (_isLockOn)
        {
            SetLockOff();
        }

        //LockOn이 없을때 Overview Camera 회전처리
        if (m_directSetOverviewCamera)
        {
            // During the direct-set window the yaw copies the camera's current XZ heading, so the
            // switch keeps the view. The flag clears on the first update after the window runs
            // out, and from then on only ApplyOverviewAxisY changes the yaw.
            if (0.0f >= m_overviewUpdateTime)
            {
                m_directSetOverviewCamera = false;
            }
            else
            {
                m_overviewUpdateTime -= deltaTime;
            }
            m_overviewAxisY = GameUtility.AngleXZ(Vector3.forward, transform.forward);
        }

        //카메라 위치, 바라볼 방향 계산
        Vector3 camPosition = playerPos + (Quaternion.AngleAxis(m_overviewAxisY, Vector3.up) * (-Vector3.forward * OverviewPosDistance));
        // Both heights are absolute world Y, not relative to the player.
        camPosition.y = OverviewPosOffsetY;
        Vector3 camLookAt = playerPos;
        camLookAt.y = OverviewLookAtOffsetY;

        //공통처리
        m_vPrevPlayerPos = _playerTrans.position;

        //타격검사 및 결과
        Vector3 direction = camPosition - camLookAt;
        float distance = Vector3.Distance(camPosition, camLookAt);

        // The nearest PropWall hit between the look point and the eye becomes the eye, with no
        // height clamp.
        RaycastHit[] hits = Physics.RaycastAll(camLookAt, direction, distance, _layerMaskPropWall);
        RaycastHit hit;

        Vector3 endPos = camPosition;
        if (hits.Length > 0)
        {
            hit = hits[0];

            for (int i = 1; i < hits.Length; i++)
            {
                if (hits[i].distance < hit.distance)
                    hit = hits[i];
            }

            endPos = hit.point;
        }
        transform.position = endPos;

        float currentCamDist, newCamDist;
        Vector3 diff;
        diff = camLookAt - camPosition;
        currentCamDist = diff.magnitude;
        newCamDist = (camLookAt - endPos).magnitude;
        // When a wall pulls the eye in, the look point drops toward height 1 in proportion to the
        // distance lost. With the defaults the full distance is about 15.66; a hit at 10.44 loses
        // a third, giving 3.7 − 2.7 / 3 = 2.8.
        if (currentCamDist > newCamDist)
            camLookAt.y = OverviewLookAtOffsetY - (OverviewLookAtOffsetY - 1) * (currentCamDist - newCamDist) / currentCamDist;

        transform.LookAt(camLookAt);


        //FOV처리
      if (RotationManager.Instance.isLandscape == true)
        {
            // Fixed field of view: 42 degrees in landscape, 65 in portrait.
            valtevikCamera.fieldOfView = 42;
        }
        else
        {
            valtevikCamera.fieldOfView = 65;
        }
    }

    /// <summary>
    /// Adds raw degrees, with no deltaTime scaling, and only in Overview style.
    /// </summary>
    public void ApplyOverviewAxisY(float axisY)
    {
        if (CameraMoveStyle == CameraMoveStyle.Overview)
        {
            m_overviewAxisY += axisY;   //각도 변화값
        }
    }
    #endregion

	/// <summary>
	/// Adds next to the camera type's integer value modulo 4, first lifting a negative step into 0
	/// to 3 by adding 4s. From value 1, next −1 becomes 3 and gives (1 + 3) % 4 = 0, so only the
	/// first four CameraType values are reachable.
	/// </summary>
	public void NextStyle ( int next )
	{
		for ( ; next < 0; next += 4 );

        _cameraProperty.cameraType = (CameraPropertyManager.CameraType)(((int)_cameraProperty.cameraType + next) % 4);
	}

	public void SetFieldOfView ( int fov )
	{
		_cameraProperty.fov = fov;
	}

    /// <summary>
    /// Positive move brings the camera closer by twice move: 0.5 shortens the distance by 1 unit.
    /// </summary>
    public void SetDistance(float move)
    {
        _cameraProperty.distance -= move * 2;
    }

    /// <summary>
    /// Scaled by deltaTime and rotateSpeed, unlike AddScreenAxisY, which adds raw degrees.
    /// </summary>
    public void AddLookAtAxisY( float axisY )
	{
		_cameraProperty.screenAxisY += axisY * deltaTime * _cameraProperty.rotateSpeed;
	}

    public void AddScreenAxisY(float axisY)
    {
        _cameraProperty.screenAxisY += axisY;
    }

    /// <summary>
    /// Pitch offset is kept between −7 and 0 degrees.
    /// </summary>
    public void AddScreenAxisX(float axisY)
    {
        _cameraProperty.screenAxisX += axisY;
        _cameraProperty.screenAxisX = Mathf.Clamp(_cameraProperty.screenAxisX, -7f, 0f);
    }

    #region LOCK_ON
    GameObject _lockOnObject = null;
    bool _isLockOn = false;

    /// <summary>
    /// Offset from the locked unit's root to the chosen lock point, captured when the lock starts.
    /// </summary>
    private Vector3 _lockOnBoneOffset = Vector3.zero;

    public GameObject lockOnObject
    {
        get { return _lockOnObject; }
    }

    public bool isLockOn { get { return _isLockOn; } }

    /// <summary>
    /// Refused while ET_SetLockOnToOff.IsEnable reports true for the player, and for a null unit.
    /// The lock point is the sub transform if given, else the unit's lockOnBone, else the unit
    /// itself.
    /// </summary>
    public void SetLockOn(ActorController unit, Transform subLockOnTransform = null)
    {
        if (ET_SetLockOnToOff.IsEnable(GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor()))
            return;

        if (unit == null)
            return;
        
        if (subLockOnTransform == null)
        {
            if (unit.lockOnBone != null)
                _lockOnObject = unit.lockOnBone.gameObject;
            else
                _lockOnObject = unit.gameObject;
        }
        else
        {
            _lockOnObject = subLockOnTransform.gameObject;
        }
        
        _isLockOn = true;

        _lockOnBoneOffset = _lockOnObject.transform.position - unit.transform.position;

        MissionClearQuestHud.instance.SetLockOn(unit, subLockOnTransform);

        if (GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED == GameManager.instance.currentGameMode)
        {
            SetCameraProperty(_cameraPropertyManager.dragonTutorialCamera, false);
        }
        else
        {
            SetCameraProperty(_cameraPropertyManager.armyTargetCamera, false);
        }
        
        // The player's target gets the lock point's transform, and a cached player then turns to
        // face it.
        GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().SetTargetActor(unit.actor, _lockOnObject.transform, false, true);

        if (_player != null && null != _player.actorController)
        {
            _player.actorController.RotateToLookDirect(_lockOnObject.transform.position - _player.transform.position);
        }
    }

    /// <summary>
    /// Clears the lock, returns to army focus with lockAngle set, and has the mission controller,
    /// if any, re-run its drag move.
    /// </summary>
    public void SetLockOff()
    {
        _lockOnObject = null;
        _lockOnBoneOffset = Vector3.zero;
        _isLockOn = false;

        // Keeps the LookAt rig updating for at least 0.5 seconds after the lock ends.
        m_lookAtUpdateTime = (0.5f > m_lookAtUpdateTime) ? (0.5f) : (m_lookAtUpdateTime);
        SetCameraProperty(_cameraPropertyManager.armyFocusCamera, true);
        
        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.SetLockOff();

        {
            MissionClearQuestModeController missionController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;

            if (null != missionController)
            {
                missionController.gameInputManager.CallDragMove();
            }
        }
    }
    #endregion

    Transform _userInfoTransform = null;
    public Transform userInfoTransform { get { return _userInfoTransform; } }

    Vector3 _prevActorPosition = Vector3.zero;
    /// <summary>
    /// Moves the given actor to the player spawn position, remembering where it was, and switches
    /// to the village target camera. One immediate update places the camera this frame;
    /// actorController must be non-null.
    /// </summary>
    public void SetUserInfoOn(ActorController actorController)
    {
        _userInfoTransform = actorController.transform;
        _prevActorPosition = _userInfoTransform.position;

        _userInfoTransform.position = GameManager.instance.playerData.GetPlayerSpawnPosition();
        SetCameraProperty(_cameraPropertyManager.villageTargetCamera, true);

        OnUpdate();
    }

    /// <summary>
    /// Returns the actor to its remembered position and switches back to army focus; must follow
    /// SetUserInfoOn, since it uses the stored transform.
    /// </summary>
    public void SetUserInfoOff()
    {
        _userInfoTransform.position = _prevActorPosition;

        _userInfoTransform = null;
        SetCameraProperty(_cameraPropertyManager.armyFocusCamera, true);

        // Sixty updates in a row let the eased blends settle within this frame instead of gliding
        // back. Each call uses the same Time.deltaTime, and none runs if it is zero.
        for (int i = 0; i < 60; i++)
        {
            OnUpdate();
        }
    }

    /// <summary>
    /// Snaps the eye around inPosition at ground level using the unscaled property distance, height
    /// and offset, keeping the current rotation.
    /// </summary>
    public void SetCharacterPreviewOff(Vector3 inPosition)
    {
        lookAtPos = inPosition;
        lookAtPos.y = 0;

        float distance2 = _cameraProperty.distance + heightDist;

        Vector3 forward = -transform.forward;
        forward.y = 0;

        transform.position = lookAtPos + forward * distance2 + transform.right * _cameraProperty.offset + Vector3.up * _cameraProperty.height;
    }

    /// <summary>
    /// parameter must be non-null, because its axisX and heightRate values are written right after
    /// the screen-shot property is applied.
    /// </summary>
    public void SetScreenShotMode(ExtraCameraParameter parameter)
    {
        SetExtCameraParameter(parameter);

        SetCameraProperty(_cameraPropertyManager.screenShotCamera, false);
        _extCameraParmeter.SetFloatValue("axisX", _cameraProperty.lookAtAxisX);
        _extCameraParmeter.SetFloatValue("heightRate", 1f);

        // 화면 촬영 상태에서는 높이값이 일정하게 유지
        if (_camHeightForceValue < 3.7f)
            _camHeightForceValue = 4.0f;

        CameraController.camera3d.isRotatingByTouch = false;
    }

    /// <summary>
    /// The finished flag makes the next default follow update reuse the touch branch once; the
    /// cleared parameters must not be needed by a SCREEN_SHOT type after this.
    /// </summary>
    public void EndScreenShotMode()
    {
        m_finishedScreenShot = true;
        SetExtCameraParameter(null);
    }
    
    public void SetExtCameraParameter(ExtraCameraParameter parameter)
    {
        _extCameraParmeter = parameter;
    }

    bool m_bSaved = false;
    Vector3 m_OldPosition;
    Vector3 m_OldLookAt;
    Quaternion m_OldRotation;
    
    /// <summary>
    /// Disables this component and stores position, rotation and pivot until RestoreCameraPosition.
    /// </summary>
    public void SaveCameraPosition()
    {        
        enabled = false;        
        m_bSaved = true;

        m_OldPosition = transform.position;
        m_OldRotation = transform.rotation;
        m_OldLookAt = lookAtPos; 
    }

    /// <summary>
    /// Restores only once per save and then re-enables the component.
    /// </summary>
    public void RestoreCameraPosition()
    {
        if (!m_bSaved)
            return;

        m_bSaved = false;
        transform.position = m_OldPosition;
        transform.rotation = m_OldRotation;
        lookAtPos = m_OldLookAt;

        enabled = true;      
    }

    Vector3 m_OldLookAtTargetPos;
    
    bool _isPlayingCutScene = false;

    /// <summary>
    /// Disables this component, hides the game HUD, locks mission input and clears message popups
    /// and any queued merged-recover popup before the cut scene.
    /// </summary>
    public void PauseCameraForCutScene()
    {
        enabled = false;
        if (MissionClearQuestHud.instance != null)
        {
            MissionClearQuestHud.instance.ShowGameUI(false, false);
            MissionClearQuestHud.instance.screenWatchingRecover.gameObject.SetActive(false);
        }

        {
            MissionClearQuestModeController missionController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;

            if (null != missionController)
            {
                missionController.gameInputManager.lockInput = true;
            }
        }

        if (PopupManager.instance.IsMsgPopupActive())
            PopupManager.instance.ClearAll();

        var recoverPopup = PopupManager.instance.GetPopupInQueue<Popup_MergedRecover>(null);
        if (recoverPopup != null)
            recoverPopup.ForceClose();

        _isPlayingCutScene = true;
    }

    /// <summary>
    /// Works out the army-focus pose to return to, then starts a one-second blend to it from the
    /// current pose.
    /// </summary>
    public void ResumeCameraForCutScene(string triggerEventName)
    {
        Vector3 tempVector3 = transform.position;
        Quaternion tempQuaternion = transform.rotation;

        // The forced update snaps the transform to army focus. The pose is then recomputed around
        // lookAtPos and captured as the blend target, and the transform is put back so the
        // coroutine can blend from where the cut scene left it.
        SetCameraProperty(cameraPropertyManager.armyFocusCamera, false, true);
        float distance2 = _cameraProperty.distance + heightDist;

        Vector3 forward = -transform.forward;
        forward.y = 0;

        transform.position = lookAtPos + forward * distance2 + transform.right * _cameraProperty.offset + Vector3.up * _cameraProperty.height;
        Vector3 targetPosition = transform.position;
        Quaternion targetQuaternion = transform.rotation;

        transform.position = tempVector3;
        transform.rotation = tempQuaternion;

        _isPlayingCutScene = false;

        StartCoroutine(ResetCameraTransformForCutScene(targetPosition, targetQuaternion, triggerEventName));
    }

    /// <summary>
    /// Blends the transform toward the target each frame, then after one second re-enables the
    /// camera, restores HUD and input, and fires the named event.
    /// </summary>
    private IEnumerator ResetCameraTransformForCutScene(Vector3 targetPosition, Quaternion targetQuaternion, string eventName)
    {
        // Keeps the LookAt rig updating for 3 seconds after the camera is re-enabled.
        m_lookAtUpdateTime = 3.0f;

        MissionClearQuestModeController missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (null != missionClearQuestModeController)
        {
            missionClearQuestModeController.StartDelayActiveAI();
        }

        float currentTime = Time.time;

        while (true)
        {
            // Blend rates are fractions of deltaTime: at 1/60 that is 5% of the rotation gap and
            // about 3.3% of the position gap per frame.
            yield return new WaitForEndOfFrame();

            transform.rotation = Quaternion.Slerp(transform.rotation, targetQuaternion, deltaTime * 3.0f);
            transform.position = Vector3.Lerp(transform.position, targetPosition, deltaTime * 2.0f);

            // After one second of Time.time everything is restored; the blend stops there even if
            // the target pose has not been reached.
            if (currentTime + 1.0f < Time.time)
            {
                enabled = true;

                if (MissionClearQuestHud.instance != null)
                {
                    MissionClearQuestHud.instance.ShowGameUI(true, false);
                    MissionClearQuestHud.instance.OnOrientationChanged();
                    MissionClearQuestHud.instance.CheckGhostMode();
                }

                if (null != missionClearQuestModeController)
                {
                    missionClearQuestModeController.gameInputManager.lockInput = false;
                }

                if (null != EventManager.Instance)
                {
                    EventManager.Instance.LatentTriggerCustomEvent(eventName);
                }

                break;
            }
        }
    }

    public bool IsPlayingCutScene()
    {
        return _isPlayingCutScene;
    }
}
