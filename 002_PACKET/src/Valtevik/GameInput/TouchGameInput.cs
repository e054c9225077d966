/*
 * Turns touch events from ButtonManager into player actions and camera control. Init subscribes to
 * five gesture events and fills tables that map a sender button name to a handler. The five On*
 * entry points release everything when input is locked, ignore events while inactive, and
 * otherwise dispatch to the handler for that sender. Move-stick drags become a four-way _keyDirect
 * and a signed per-second _moveDirect, which Update turns into a synthetic slider drag each frame
 * to slide the camera. In portrait away from the home window, one stick also runs a one-handed
 * scheme whose state, hold timers and release flags choose between attack, evasion, special and
 * fatal skill. Screen-slider drags rotate the camera and detect swipes, and slider taps select,
 * lock on or navigate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Valtevik.GameInput
{
    public class TouchGameInput : BaseGameInput
    {
        /// <summary>
        /// Last stick direction on the XZ plane, with screen y moved into z. OnDragMove writes it
        /// for focus and target cameras, and releases clear it. It is static, so all instances
        /// share one value. Update uses it to face the player-controlled actor while running under
        /// the ARMY_FOCUS camera.
        /// </summary>
        public static Vector3 _lastMove = Vector3.zero;

        // Button List
        private Dictionary<string, PressHandler> _pressButtonHandlerList = new Dictionary<string, PressHandler>();
        /// <summary>
        /// Filled once by the Set*ButtonHandler calls in Init. Dictionary.Add throws on a duplicate
        /// key, so running Init a second time on the same instance would fail here.
        /// </summary>
        private Dictionary<string, ClickHandler> _clickButtonHandlerList = new Dictionary<string, ClickHandler>();
        private Dictionary<string, StationaryHandler> _stationaryButtonHandlerList = new Dictionary<string, StationaryHandler>();
        private Dictionary<string, DragHandler> _dragButtonHandlerList = new Dictionary<string, DragHandler>();
        private Dictionary<string, ReleaseHandler> _releaseButtonHandlerList = new Dictionary<string, ReleaseHandler>();

        /// <summary>
        /// UI camera, fetched lazily from MissionClearQuestHud.uiCamera. It converts button
        /// positions to screen pixels so the 40-pixel proximity tests are measured on screen.
        /// </summary>
        private Camera _camera;
        /// <summary>
        /// UI-root width divided by screen width, set in Init. It scales slider deltas, e.g. a root
        /// 1280 wide on a 2560-pixel screen gives 0.5, so a 100-unit drag rotates as 100 * 0.18 *
        /// 0.5 = 9.
        /// </summary>
        private float _widthRatio = 1.0f;
        /// <summary>
        /// Stick angle from forward, written by Vector2Direct and 0 when there is no input. It is
        /// folded into 0..90 except on the locked-on Overview path. DragSlider treats a positive
        /// value as sideways movement under the Position camera style.
        /// </summary>
        private int _moveAngle;
        private float _cameraRotationRate;
        /// <summary>
        /// Current four-way stick direction from Vector2Direct. It is reset to NONE when the move
        /// stick is released and is read by CheckKeyDirect and the evasion handlers.
        /// </summary>
        protected CameraDirection _keyDirect;

        /// <summary>
        /// True from slider press to slider release. LookAt and Overview rotation happens only
        /// while this is set and the drag is a real touch.
        /// </summary>
        private bool _isScreenSliderPressed = false;
        /// <summary>
        /// Set once a press has actually rotated a LookAt or Overview camera. A later release then
        /// keeps the current target in Overview instead of clearing it.
        /// </summary>
        private bool _isScreenSliderMoved = false;
        /// <summary>
        /// Reference point for slider deltas. Camera paths that consume a delta move it to the new
        /// position, so each delta is measured from the last applied position.
        /// </summary>
        private Vector3 _screenSliderPos = Vector3.zero;
        private bool _isEvasionKeyNeededToRelease = false;
        /// <summary>
        /// Signed horizontal amount per second, e.g. 650 or -650, or a value scaled by angle.
        /// Update multiplies it by frame time into a fake slider drag. 0 means no automatic camera
        /// slide.
        /// </summary>
        private int _moveDirect = 0;

        /// <summary>
        /// Sliding 0.3-second window of horizontal slider moves. _swipeDistance is the running sum
        /// of the entries still in the window. _isSwipe latches once the sum passes a threshold (20
        /// in the village, 50 for target switching) and stays set until the next slider press or
        /// village move press.
        /// </summary>
        private List<SwipeInfo> _swipeQueue = new List<SwipeInfo>();
        private float _swipeDistance = 0f;
        private bool _isSwipe = false;

        /// <summary>
        /// Layer bits for UnitCollision, HideAble and Unit, built in Init. Tap selection on slider
        /// release raycasts against these.
        /// </summary>
        private int _targetMask;
        /// <summary>
        /// Hold timers in seconds. Each is reset on its own press and advanced by Time.deltaTime in
        /// the stationary handlers. Code then compares the old and new values against a threshold
        /// so an action fires only on the frame the threshold is crossed.
        /// </summary>
        float _pressedTimeMoveKey = 0.0f;
        float _pressedTimeAttackKey = 0.0f;
        float _pressedTimeSpecialKey = 0.0f;
        /// <summary>
        /// Mask for the PropGround layer. Tap-to-move raycasts only hit ground on this layer.
        /// </summary>
        private int _groundLayer = 1 << LayerMask.NameToLayer("PropGround");
        /// <summary>
        /// Set when a quick tap started an attack or special that must still be ended.
        /// OnAnimationKeyActionEnd checks these flags and runs the matching release when the
        /// animation's key action finishes.
        /// </summary>
        private bool _isAttackKeyNeededToRelease = false;
        private bool _isSpecialKeyNeededToRelease = false;
        /// <summary>
        /// Special-button drag vector, snapped to one axis and clamped to 70. The magnitude is
        /// stored before clamping, so a release can still tell that a drag went past 70.
        /// </summary>
        private Vector3 _specialKeyDragDirection = Vector3.zero;
        private float _specialKeyDragMagnitude = 0f;
        /// <summary>
        /// Allows only one swipe lock-on attempt per slider press. It is cleared at the end of
        /// slider release.
        /// </summary>
        private bool _targetFinded = false;
        /// <summary>
        /// Ground marker for tap-to-move. It is created on first use and reused afterwards.
        /// </summary>
        private GameObject _mapIndicatorEffect = null;

        /// <summary>
        /// One-handed stick modes. STOP: held without moving past the move branch, where holding
        /// fires an attack. MOVE: dragged. EVASION: dragged far to the side and down.
        /// </summary>
        private enum OneHandMoveState
        {
            STOP,
            MOVE,
            EVASION,
        };

        private OneHandMoveState _oneHandMoveState = OneHandMoveState.STOP;

        /// <summary>
        /// True while the second move stick is the active one. It selects the second stick's button
        /// list and UI. OnPressMoveSecond sets it, and move release clears it.
        /// </summary>
        private bool _pressedRunSecond = false;

        /// <summary>
        /// Tutorial countdowns, decremented in Update while the stick or evasion is held. At zero
        /// each fires its tutorial event and is reset from the s_Tutorial values.
        /// </summary>
        public static float joystickMoveTime;
        public static float evasionPressTime;
        public static float s_TutorialJoystickMoveTime = 0.5f;
        public static float s_TutorialEvasionPressTime = 0.5f;


        #region Input Methods

        // Member variables for one handed moving
        private Vector3 _lastCenter, _lastPos;
        /// <summary>
        /// Unclamped distance of the latest portrait stick drag. Move release treats a drag over
        /// 150 finished within 0.3 seconds of hold as a flick that evades. The last drag arguments
        /// are kept in _lastCenter and _lastPos.
        /// </summary>
        private float _dragMoveDis = 0.0f;

        /// <summary>
        /// True while an attack-button drag is sliding along a guide line toward the special or
        /// fatal-skill button. UpdateButtons skips easing the attack button home while it is set.
        /// </summary>
        private bool _moveAttackButton = false;

        /// <summary>
        /// Must run before any touch events arrive. It subscribes to ButtonManager's five events,
        /// which Destroy removes again, and fills the handler tables. It expects RotationManager,
        /// ButtonManager and actor to be available.
        /// </summary>
        public override void Init()
        {
            ButtonManager.instance.pressHanders += OnPress;
            ButtonManager.instance.clickHandlers += OnClick;
            ButtonManager.instance.stationaryHandlers += OnStationary;
            ButtonManager.instance.dragHandlers += OnDrag;
            ButtonManager.instance.releaseHandlers += OnRelease;

            SetPressButtonHandler();
            SetClickButtonHandler();
            SetStationaryButtonHandler();
            SetDragButtonHandler();
            SetReleaseButtonHandler();

            // Integer UI width and Screen.width are both cast to float so the ratio keeps its
            // fraction.
            _widthRatio = (float)RotationManager.Instance.uirootWidth / (float)Screen.width;

            if (CameraController.camera3d != null)
            {
                _cameraRotationRate = 1 / (float)(90 - CameraController.camera3d.cameraPropertyManager.deadAngle);
            }

            // Bitwise OR joins the three layer bits into one mask, so a single cast tests all
            // three layers.
            _targetMask = (1 << LayerMask.NameToLayer("UnitCollision")
                            | 1 << LayerMask.NameToLayer("HideAble")
                            | 1 << LayerMask.NameToLayer("Unit")
                          );

            // Lets tap-started attacks and specials be ended when the animation's key action ends;
            // see OnAnimationKeyActionEnd.
            actor.actorController.SetAnimationKeyActionEndHandler(OnAnimationKeyActionEnd);
        }

        /// <summary>
        /// Handler signatures per gesture. Only press carries a position and only drag carries both
        /// the center and the current position.
        /// </summary>
        public delegate void PressHandler(Vector3 pos);
        public delegate void ClickHandler();
        public delegate void StationaryHandler();
        public delegate void DragHandler(Vector3 center, Vector3 pos);
        public delegate void ReleaseHandler();

        /// <summary>
        /// Eases HUD controls back toward their rest positions each frame. While no stick is held,
        /// both sticks' base and knob lerp home and the direction arrow hides. In landscape the
        /// attack button also returns home unless a drag is steering it. The factor is
        /// CONTROLLER_RETURN_SPEED * RealTime.deltaTime, e.g. 10 * 0.016 = 0.16 of the remaining
        /// gap per frame.
        /// </summary>
        private void UpdateButtons()
        {
            if (currentBattleHud != null)
            {
                if (!_pressedRun)
                {
                    List<Transform> buttonList = currentBattleHud.controlMoveUi.GetComponent<ButtonList>().m_ButtonList;
                    // The Base, Stick and Arrow entries are read by index, so a shorter list is
                    // skipped rather than indexed.
                    if (buttonList.Count >= 3)
                    {
                        buttonList[(int)ControlUiMode.Base].localPosition = Vector3.Lerp(buttonList[(int)ControlUiMode.Base].localPosition, currentBattleHud.controlMoveInitialCenterPos, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * RealTime.deltaTime);
                        buttonList[(int)ControlUiMode.Stick].localPosition = Vector3.Lerp(buttonList[(int)ControlUiMode.Stick].localPosition, Vector3.zero, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * RealTime.deltaTime);

                        if (buttonList[(int)ControlUiMode.Arrow].gameObject.activeSelf)
                            buttonList[(int)ControlUiMode.Arrow].gameObject.SetActive(false);
                    }
                    // The second stick exists only when the HUD built it, so it is eased only in
                    // that case.
                    if (currentBattleHud.makeControlMoveSecond)
                    {
                        buttonList = currentBattleHud.controlMoveUiSecond.GetComponent<ButtonList>().m_ButtonList;
                        if (buttonList.Count >= 3)
                        {
                            buttonList[(int)ControlUiMode.Base].localPosition = Vector3.Lerp(buttonList[(int)ControlUiMode.Base].localPosition, currentBattleHud.controlMoveInitialCenterPosSecond, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * RealTime.deltaTime);
                            buttonList[(int)ControlUiMode.Stick].localPosition = Vector3.Lerp(buttonList[(int)ControlUiMode.Stick].localPosition, Vector3.zero, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * RealTime.deltaTime);

                            if (buttonList[(int)ControlUiMode.Arrow].gameObject.activeSelf)
                                buttonList[(int)ControlUiMode.Arrow].gameObject.SetActive(false);
                        }
                    }
                }
                // Only the landscape attack button drifts home. _moveAttackButton keeps it in
                // place while a drag is sliding it toward another button.
                if (currentBattleHud.attackButton != null && !_moveAttackButton && RotationManager.Instance.isLandscape)
                {
                    Transform attckButtonTransform = currentBattleHud.attackButton.transform;
                    attckButtonTransform.localPosition = Vector3.Lerp(attckButtonTransform.localPosition, currentBattleHud.attackButtonInitialCenterPos, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * RealTime.deltaTime);
                }
            }
        }

        /// <summary>
        /// Per-frame work. With input locked it releases everything, runs only the HUD easing, and
        /// returns. Otherwise it turns a nonzero _moveDirect into a slider drag and faces the actor
        /// along _lastMove under the focus camera. It then eases the HUD controls and counts down
        /// the tutorial timers.
        /// </summary>
        public override void Update()
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                UpdateButtons();
                return;
            }


            // _moveDirect is per second, so the frame time turns it into an offset from
            // _screenSliderPos, e.g. 650 * 0.02 = 13 units right. Passing isTouchDrag false means
            // LookAt and Overview styles ignore it. The Position style and target cameras still
            // react.
            if (_moveDirect != 0)
            {
                float deltaTime = Time.smoothDeltaTime;
                // smoothDeltaTime is 0 while time is stopped. Only during an active screenshot
                // does the unscaled delta replace it, so the camera keeps sliding there.
                if (deltaTime == 0.0f)
                {
                    if (WindowScreenShot.isActiveScreenShot == true)    // 스크린샷 일때 카메라 움직이게 함.
                        deltaTime = TimerManager.instance.GetUnscaledDeltaTime();
                }

                Vector3 _move = new Vector3(_moveDirect * deltaTime + _screenSliderPos.x, _screenSliderPos.y, _screenSliderPos.z);
                DragSlider(_screenSliderPos, _move, false);
            }

            // Under ARMY_FOCUS, and while the camera is not force-moving, the running actor is
            // pointed along the stick vector every frame.
            if (_pressedRun && CameraController.camera3d != null
                && CameraController.camera3d.camForceMove == false
                && CameraController.camera3d.cameraProperty.cameraType == CameraPropertyManager.CameraType.ARMY_FOCUS)
            {
                Actor currentActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
                currentActor.actorController.rotation = _lastMove;
            }

            // 컨트롤 버튼 업데이트
            UpdateButtons();

            // The special knob only eases back to its origin while the special button is not held.
            if (!_pressedSpecial)
            {
                if (currentBattleHud != null && currentBattleHud.specialMove != null)
                {
                    currentBattleHud.specialMove.localPosition = Vector3.Lerp(currentBattleHud.specialMove.localPosition, Vector3.zero, GameManager.instance.gameSetupTable.CONTROLLER_RETURN_SPEED * Time.deltaTime);
                }
            }

            // Counts unscaled time so slow motion does not stretch the tutorial hold. When it
            // reaches zero the pass event fires and the timer is re-armed. If that event locked
            // input, the rest of the frame is skipped.
            if (_pressedRun && QuestManager.instance.IsTutorialMode() && joystickMoveTime > 0f)
            {
                joystickMoveTime -= Time.unscaledDeltaTime;
                if (joystickMoveTime <= 0f)
                {
                    EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TUTORIAL_JOYSTICK_PASS");
                    InitJoystickEvent();
                    if (gameInputManager.lockInput)
                        return;
                }
            }

            // Same countdown for holding evasion, using its own timer and pass event.
            if (_pressedEvasion && QuestManager.instance.IsTutorialMode() && evasionPressTime > 0f)
            {
                evasionPressTime -= Time.unscaledDeltaTime;
                if (evasionPressTime <= 0f)
                {
                    EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_TUTORIAL_RUN_PASS");
                    InitEvasionEvent();
                    if (gameInputManager.lockInput)
                        return;
                }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in Init. The handler tables themselves are left filled.
        /// </summary>
        public override void Destroy()
        {
            ButtonManager.instance.pressHanders -= OnPress;
            ButtonManager.instance.clickHandlers -= OnClick;
            ButtonManager.instance.stationaryHandlers -= OnStationary;
            ButtonManager.instance.dragHandlers -= OnDrag;
            ButtonManager.instance.releaseHandlers -= OnRelease;
        }

        /// <summary>
        /// Shared gate for presses. Locked input releases all controls instead of handling the
        /// press, and inactive input is ignored. Senders without a table entry are dropped. While
        /// auto-play is on, pressing any mapped control except the screen slider pauses the actor's
        /// AI, so camera drags do not stop auto mode.
        /// </summary>
        public void OnPress(string sender, int id, Vector3 pos)
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                return;
            }

            if (!active)
                return;

            PressHandler handler;
            if (_pressButtonHandlerList.TryGetValue(sender, out handler) == true)
            {
                if (MissionClearQuestHud.instance != null && MissionClearQuestHud.instance.IsAutoActive())
                {
                    if (sender != "Screen_Slider")
                    {
                        // Player Pressed Something Stop AI
                        actor.actorAi.PauseAI();
                    }
                }

                handler.Invoke(pos);
            }
        }

        /// <summary>
        /// SetClickButtonHandler adds nothing, so with these registrations a click only has the
        /// lock-release effect.
        /// </summary>
        public void OnClick(string sender, int id)
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                return;
            }

            if (!active)
                return;

            ClickHandler handler;
            if (_clickButtonHandlerList.TryGetValue(sender, out handler) == true)
            {
                handler.Invoke();
            }
        }

        /// <summary>
        /// Raised while a touch is held still. The handlers add Time.deltaTime on each call, so
        /// hold time grows with the number of calls.
        /// </summary>
        public void OnStationary(string sender, int id)
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                return;
            }

            if (!active)
                return;

            StationaryHandler handler;
            if (_stationaryButtonHandlerList.TryGetValue(sender, out handler) == true)
            {
                handler.Invoke();
            }
        }

        /// <summary>
        /// Same gating as press. A drag on any mapped control except the slider pauses the AI
        /// during auto-play.
        /// </summary>
        public void OnDrag(string sender, int id, Vector3 center, Vector3 pos)
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                return;
            }

            if (!active)
                return;

            DragHandler handler;
            if (_dragButtonHandlerList.TryGetValue(sender, out handler) == true)
            {
                if (active == true && MissionClearQuestHud.instance != null && MissionClearQuestHud.instance.IsAutoActive() == true)
                {
                    if (sender != "Screen_Slider")
                    {
                        // Player Dragged Something Stop AI
                        actor.actorAi.PauseAI();
                    }
                }

                handler.Invoke(center, pos);
            }
        }

        /// <summary>
        /// Releases are dispatched without pausing the AI, so lifting a finger alone does not
        /// interrupt auto-play.
        /// </summary>
        public void OnRelease(string sender, int id)
        {
            if (gameInputManager.lockInput)
            {
                ReleaseAll();
                return;
            }

            if (!active)
                return;

            ReleaseHandler handler;
            if (_releaseButtonHandlerList.TryGetValue(sender, out handler) == true)
            {
                handler.Invoke();
            }
        }

        #endregion

        #region Button Method

        /// <summary>
        /// Keys must match the sender names ButtonManager reports. A name missing from a table
        /// means that gesture is ignored for that button.
        /// </summary>
        private void SetPressButtonHandler()
        {
            _pressButtonHandlerList.Add("Control_Move", OnPressMove);
            _pressButtonHandlerList.Add("Control_Move_Second", OnPressMoveSecond);
            _pressButtonHandlerList.Add("Attack", OnPressAttack);
            _pressButtonHandlerList.Add("Evasion", OnPressEvasion);
            _pressButtonHandlerList.Add("Special", OnPressSpecial);
            _pressButtonHandlerList.Add("Screen_Slider", OnPressSlider);
        }

        private void SetClickButtonHandler()
        {
        }

        /// <summary>
        /// Only the two move sticks and the special button react to holding still.
        /// </summary>
        private void SetStationaryButtonHandler()
        {
            _stationaryButtonHandlerList.Add("Control_Move", OnStationaryMove);
            _stationaryButtonHandlerList.Add("Control_Move_Second", OnStationaryMoveSecond);
            _stationaryButtonHandlerList.Add("Special", OnStationarySpecial);
        }

        /// <summary>
        /// Special has no drag entry, so special drags arrive only through the zero-length call in
        /// OnPressSpecial.
        /// </summary>
        private void SetDragButtonHandler()
        {
            _dragButtonHandlerList.Add("Control_Move", OnDragMove);
            _dragButtonHandlerList.Add("Control_Move_Second", OnDragMoveSecond);
            _dragButtonHandlerList.Add("Attack", OnDragAttack);
            _dragButtonHandlerList.Add("Screen_Slider", OnDragSlider);
        }

        /// <summary>
        /// Release is the only gesture for the menu and tutorial buttons, which act on finger-up.
        /// </summary>
        private void SetReleaseButtonHandler()
        {
            _releaseButtonHandlerList.Add("Control_Move", OnReleaseControlMove);
            _releaseButtonHandlerList.Add("Control_Move_Second", OnReleaseControlMoveSecond);
            _releaseButtonHandlerList.Add("Attack", OnReleaseAttack);
            _releaseButtonHandlerList.Add("Evasion", OnReleaseEvasion);
            _releaseButtonHandlerList.Add("Special", OnReleaseSpecial);
            _releaseButtonHandlerList.Add("Screen_Slider", OnReleaseScreenSlider);
            _releaseButtonHandlerList.Add("BtnRestart", OnReleaseRestartButton);
            _releaseButtonHandlerList.Add("BtnExit", OnReleaseExitButton);
            _releaseButtonHandlerList.Add("BtnCancle", OnReleaseCancleButton);
            _releaseButtonHandlerList.Add("BtnSkillList", OnReleaseSkillButton);
            _releaseButtonHandlerList.Add("EvasionLeft", OnReleaseEvasionLeft);
            _releaseButtonHandlerList.Add("EvasionRight", OnReleaseEvasionRight);
            _releaseButtonHandlerList.Add("EvasionBack", OnReleaseEvasionBack);
        }

        /// <summary>
        /// Tap-to-move: casts a ray through the main camera at the last UI event position onto
        /// PropGround, up to 100 units. On a hit it sends the player-controlled actor there and
        /// shows the marker at the hit point. The marker is created once under the camera's effect
        /// list, then deactivated and reactivated each time so its components are enabled afresh.
        /// </summary>
        void CalcNavMovePosition()
        {
            if (Camera.main == null)
                return;

            Ray ray = Camera.main.ScreenPointToRay(new Vector3(UICamera.lastEventPosition.x, UICamera.lastEventPosition.y, 0));
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f, _groundLayer))
            {
                ActorController currentActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController;
                currentActor.CalcNavMovePosition(hit.point);

                if (_mapIndicatorEffect == null)
                {
                    _mapIndicatorEffect = GameObject.Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Map_Indicator")) as GameObject;
                    _mapIndicatorEffect.transform.parent = CameraController.camera3d.m_EffectList;
                }

                if (_mapIndicatorEffect != null)
                {
                    _mapIndicatorEffect.transform.position = hit.point;
                    _mapIndicatorEffect.SetActive(false);
                    _mapIndicatorEffect.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Variant without a raycast, used when a tapped NPC supplies the destination.
        /// </summary>
        void CalcNavMovePosition(Vector3 targetPos)
        {
            ActorController currentActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController;
            currentActor.CalcNavMovePosition(targetPos);
        }

        #region Press Button

        /// <summary>
        /// Starts holding a move stick: marks run as pressed and restarts the move hold timer. In
        /// landscape the knob snaps to the stick base. In portrait the village puts the stick under
        /// the finger, the one-handed attack timer and drag distance restart, and only the stick
        /// that was touched stays visible.
        /// </summary>
        private void OnPressMove(Vector3 pos)
        {
            if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
            {
                // Clearing the swipe latch lets a village stick release count as a tap for
                // navigation again.
                _isSwipe = false;
            }
            _pressedRun = true;
            _pressedTimeMoveKey = 0.0f;

            List<Transform> buttonList = currentBattleHud.controlMoveUi.GetComponent<ButtonList>().m_ButtonList;
            if (RotationManager.Instance.isLandscape)
            {
                buttonList[(int)ControlUiMode.Stick].localPosition = Vector3.zero;
            }
            else
            {
                if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
                {
                    buttonList[(int)ControlUiMode.Base].localPosition = pos;
                    buttonList[(int)ControlUiMode.Stick].localPosition = Vector3.zero;
                }
				_pressedTimeAttackKey = 0.0f;
                _isAttackKeyNeededToRelease = false;
                _dragMoveDis = 0f;
                // _pressedRunSecond is already set when this call came through OnPressMoveSecond,
                // which decides which stick UI is shown.
                if (_pressedRunSecond)
                {
                    if (currentBattleHud.makeControlMoveSecond)
                    {
                        currentBattleHud.controlMoveUi.gameObject.SetActive(false);
                        currentBattleHud.controlMoveUiSecond.gameObject.SetActive(true);
                    }
                }
                else
                {
                    currentBattleHud.controlMoveUi.gameObject.SetActive(true);
                    if (currentBattleHud.makeControlMoveSecond)
                        currentBattleHud.controlMoveUiSecond.gameObject.SetActive(false);
                }
            }

           
        }

        /// <summary>
        /// The flag must be set before OnPressMove runs so that it and later drags use the second
        /// stick's UI.
        /// </summary>
        private void OnPressMoveSecond(Vector3 pos)
        {
            _pressedRunSecond = true;
            OnPressMove(pos);
        }

        /// <summary>
        /// In landscape the attack button attacks on press. Portrait attacks come from the stick or
        /// attack-button drags instead.
        /// </summary>
        private void OnPressAttack(Vector3 pos)
        {
            if (RotationManager.Instance.isLandscape)
            {
                OnAttackBegin();
            }
        }

        /// <summary>
        /// In landscape with LookAt or Position camera styles, pressing evasion while the stick
        /// points left or right also sets _moveDirect to -650 or 650, so Update keeps sliding the
        /// camera. Overview leaves _moveDirect unchanged. It does nothing at all without a 3D
        /// camera.
        /// </summary>
        private void OnPressEvasion(Vector3 pos)
        {
            if (null == CameraController.camera3d) { return; }

            if (RotationManager.Instance.isLandscape)
            {
                switch (CameraController.camera3d.CameraMoveStyle)
                {
                    case CameraMoveStyle.LookAt:
                    case CameraMoveStyle.Position:
                        {
                            switch (_keyDirect)
                            {
                                case CameraDirection.LEFT:
                                    _moveDirect = -650;
                                    break;
                                case CameraDirection.RIGHT:
                                    _moveDirect = 650;
                                    break;
                            }
                        }
                        break;
                    case CameraMoveStyle.Overview:
                        {
                        }
                        break;
                }
                OnEvasionBegin();
            }
        }

        /// <summary>
        /// Treats the press as a zero-length drag. center gets the same x shift OnDragSpecial
        /// applies to pos, so the drag vector and magnitude start at 0 and the special knob snaps
        /// to its origin.
        /// </summary>
        private void OnPressSpecial(Vector3 pos)
        {
            _pressedTimeSpecialKey = 0.0f;
            _isSpecialKeyNeededToRelease = false;

            Vector3 center = pos;
            center.x = -(RotationManager.Instance.uirootWidth - center.x);
            OnDragSpecial(center, pos);
        }

        /// <summary>
        /// Resets all slider and swipe state for a new press, then runs a zero-length drag. That
        /// changes flags such as isCharacterMove but rotates nothing, since every rotation needs a
        /// nonzero delta.
        /// </summary>
        private void OnPressSlider(Vector3 pos)
        {
            _isScreenSliderPressed = true;
            _isScreenSliderMoved = false;
            _screenSliderPos = pos;
            _swipeQueue.Clear();
            _isSwipe = false;
            _swipeDistance = 0f;

            OnDragSlider(pos, pos);
        }

        #endregion

        /// <summary>
        /// Runs while a move stick is held still. In portrait away from home, STOP fires a
        /// one-handed attack when the hold first crosses HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON.
        /// MOVE and EVASION keep the run going, relative to the target when the camera targets one,
        /// otherwise forward. The village HUD reacts to holds of 0.1, 0.2 and 2 seconds.
        /// </summary>
        void OnStationaryMove()
        {
            if (false == _pressedRun)
            {
                return;
            }

            if (!RotationManager.Instance.isLandscape && !WindowManager.instance.IsHome())
            {
                switch (_oneHandMoveState)
                {
                    case OneHandMoveState.STOP:
                        // Crossing test: with a threshold of 0.5, a step from 0.49 to 0.506 fires
                        // once. On the next call the previous value is already 0.506, so it does
                        // not fire again.
                        float prevHoldingTime = _pressedTimeAttackKey;
                        _pressedTimeAttackKey += Time.deltaTime;

                        if (prevHoldingTime < GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON
                            && _pressedTimeAttackKey >= GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON)
                        {
                            // Cleared because this attack came from a hold. The later stick
                            // release then ends it instead of treating it as a tap.
                            _isAttackKeyNeededToRelease = false;
                            OnAttackBegin();

                            if (currentBattleHud != null)
                            {
                                currentBattleHud.SetAttackEffect();
                            }
                        }

                        break;
                    case OneHandMoveState.MOVE:
                    case OneHandMoveState.EVASION:
                        _pressedTimeAttackKey += Time.deltaTime;
                        CameraPropertyManager.CameraType cameraType = CameraController.camera3d.cameraProperty.cameraType;
                        // With a target camera and a target, the actor faces the target, or the
                        // camera's lock-on object if one is set. The stored stick vector is
                        // rotated by the negative of that angle before it goes to OnRunBegin.
                        if ((cameraType == CameraPropertyManager.CameraType.ARMY_TARGET || cameraType == CameraPropertyManager.CameraType.DRAGON_TUTORIAL)
                            && actor.HaveTarget())
                        {
                            Vector3 targetPos = actor.GetTargetTransform().position;
                            if (CameraController.camera3d.lockOnObject != null)
                            {
                                targetPos = CameraController.camera3d.lockOnObject.transform.position;
                            }
                            float angle = GameUtility.AngleXZ(CameraController.camera3d.transform.forward, targetPos - actor.transform.position);

                            actor.actorController.rotation = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;

                            OnRunBegin(_keyDirect, _keyDirect, (Quaternion.AngleAxis(-angle, Vector3.up) * _lastMove).normalized);
                            CameraController.camera3d.moveSideAngle = _moveAngle;
                        }
                        else
                        {
                            // Without a target the actor runs forward with a zero direction
                            // vector. Ghosts and the village also slide the camera left or right
                            // by the stick side.
                            actor.actorController.RunBegin(CameraDirection.FORWARD, CameraDirection.FORWARD, Vector3.zero, false);

                            if ((actor.actorType == ActorType.GHOST) || (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE))
                            {
                                switch (_keyDirect)
                                {
                                    case CameraDirection.LEFT:
                                        _moveDirect = -650;
                                        break;
                                    case CameraDirection.RIGHT:
                                        _moveDirect = 650;
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            if (VillageHud.instance != null)
            {
                // Each village threshold fires independently on the frame it is crossed. A step
                // from 0.09 to 0.11 only hides the control UI for 1 second. Crossing 0.2 turns the
                // main menu on, and crossing 2 hides it.
                float prevHoldingTimeMoveKey = _pressedTimeMoveKey;
                _pressedTimeMoveKey += Time.deltaTime;
                
                if (prevHoldingTimeMoveKey < 0.2f
                    && _pressedTimeMoveKey >= 0.2f)
                {
                    VillageHud.instance.SetMainMenuOnOff(true);
                }

                if (prevHoldingTimeMoveKey < 2f
                    && _pressedTimeMoveKey >= 2f)
                {
                    VillageHud.instance.HideMainMenu(true);
                }

                if (prevHoldingTimeMoveKey < 0.1f
                    && _pressedTimeMoveKey >= 0.1f)
                {
                    VillageHud.instance.HideControlMoveUi(1f);
                }
            }
            else if (!RotationManager.Instance.isLandscape)
            {
                // Outside the village in portrait the timer only counts. Move release uses it to
                // decide whether a long drag was a quick flick.
                _pressedTimeMoveKey += Time.deltaTime;
            }
        }

        /// <summary>
        /// Both sticks share the same hold logic and timers.
        /// </summary>
        void OnStationaryMoveSecond()
        {
            OnStationaryMove();
        }

        /// <summary>
        /// Holding special past HOLDING_TIME_FOR_SPECIAL_BUTTON starts it once. The flag is cleared
        /// so the release ends the special rather than starting a tap special.
        /// </summary>
        void OnStationarySpecial()
        {
            float prevHoldingTime = _pressedTimeSpecialKey;
            _pressedTimeSpecialKey += Time.deltaTime;

            if (prevHoldingTime < GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_SPECIAL_BUTTON
                && _pressedTimeSpecialKey >= GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_SPECIAL_BUTTON)
            {
                _isSpecialKeyNeededToRelease = false;
                OnSpecialBegin();
            }
        }

        /// <summary>
        /// pos.x is shifted by subtracting the UI root width from it, e.g. width 1280 and x 1200
        /// give -80. The drag is then snapped to its dominant axis, with ties going to the
        /// vertical, and clamped to 70. For example (30, -90) becomes (0, -90), magnitude 90, and
        /// the knob sits at (0, -70).
        /// </summary>
        void OnDragSpecial(Vector3 center, Vector3 pos)
        {
            pos.x = -(RotationManager.Instance.uirootWidth - pos.x);

            _specialKeyDragDirection = pos - center;
            float mX = Mathf.Abs(_specialKeyDragDirection.x);
            float mY = Mathf.Abs(_specialKeyDragDirection.y);
            if (mX > mY)
            {
                _specialKeyDragDirection.y = 0f;
            }
            else
            {
                _specialKeyDragDirection.x = 0f;
            }

            _specialKeyDragMagnitude = _specialKeyDragDirection.magnitude;
            if (_specialKeyDragMagnitude > 70f)
            {
                _specialKeyDragDirection.Normalize();
                _specialKeyDragDirection *= 70f;
            }

            if (currentBattleHud != null && currentBattleHud.specialMove != null)
            {
                currentBattleHud.specialMove.localPosition = _specialKeyDragDirection;
            }
        }

        /// <summary>
        /// Re-arms the tutorial stick timer. Update also calls this after the pass event fires.
        /// </summary>
        public static void InitJoystickEvent()
        {
            joystickMoveTime = s_TutorialJoystickMoveTime;
        }

        public static void InitEvasionEvent()
        {
            evasionPressTime = s_TutorialEvasionPressTime;
        }

        /// <summary>
        /// Core stick handling. It stores the arguments for CallDragMove, measures the finger's
        /// offset from the stick base, and places the knob and arrow. In landscape or at home it
        /// clamps the knob to 57 and stays in STOP. In portrait the one-handed logic picks special,
        /// fatal skill, evasion or move with attack. Finally the offset becomes an XZ direction,
        /// which sets _keyDirect and, per camera type, either _moveDirect or a target-relative run.
        /// </summary>
        void OnDragMove(Vector3 center, Vector3 pos)
        {
            _lastCenter = center;
            _lastPos = pos;

            if (null == CameraController.camera3d) { return; }
            // Drags are ignored while the camera is force-moving, except when the game is paused
            // with timeScale 0.
            if (CameraController.camera3d.camForceMove && Time.timeScale != 0f) { return; }

            List<Transform> buttonList;
            if (_pressedRunSecond)
            {
                buttonList = currentBattleHud.buttonListCompSecond.m_ButtonList;
            }
            else
            {
                buttonList = currentBattleHud.buttonListComp.m_ButtonList;
            }

            Vector3 baseScreenPos = buttonList[(int)ControlUiMode.Base].localPosition;
            // Offset in UI units from the stick base. Knob positions are divided by the base's x
            // scale to express them in the base's local space, e.g. an offset of 57 on a base
            // scaled 1.5 gives 38.
            Vector3 moveScreenPos = pos - baseScreenPos;

            float dis = moveScreenPos.magnitude;
            CameraController.camera3d.isCharacterMove = false;
            // Character movement is flagged only for a nonzero offset, so a drag back to the exact
            // center counts as stopped.
            if (moveScreenPos != Vector3.zero)
            {
                CameraController.camera3d.isCharacterMove = true;
            }

            // Display Arrow from stick
            if (!buttonList[(int)ControlUiMode.Arrow].gameObject.activeSelf)
                buttonList[(int)ControlUiMode.Arrow].gameObject.SetActive(true);
            // The arrow is rotated about z to the offset's angle from screen up.
            buttonList[(int)ControlUiMode.Arrow].localEulerAngles = new Vector3(0f, 0f, GameUtility.AngleXY(Vector3.up, moveScreenPos));

            // [ 토글 -> 원버튼 -> 원버튼 버튼은 붙인다.]
            if (RotationManager.Instance.isLandscape || ((!RotationManager.Instance.isLandscape) && ((WindowManager.instance.IsHome() == true))))
            {
                // Clamp example: an offset of (90, 120) is 150 long, so it becomes (34.2, 45.6).
                // The clamped vector is also the one used for the direction below.
                if (dis > 57f)
                {
                    moveScreenPos.Normalize();
                    moveScreenPos *= 57f;
                }

                buttonList[(int)ControlUiMode.Stick].localPosition = moveScreenPos / buttonList[(int)ControlUiMode.Base].localScale.x;
                _oneHandMoveState = OneHandMoveState.STOP;
            }
            else
            {
                // Portrait records the unclamped distance for the flick check and places the knob
                // unclamped. The branches below may clamp it to 45.
                _dragMoveDis = dis;
                buttonList[(int)ControlUiMode.Stick].localPosition = moveScreenPos / buttonList[(int)ControlUiMode.Base].localScale.x;

                var missionClearHud = currentBattleHud as MissionClearQuestHud;
                // The portrait path needs MissionClearQuestHud. Without it the method ends here,
                // before any direction or camera work.
                if (null == missionClearHud)
                {
                    return;
                }
                if (null == _camera)
                {
                    _camera = missionClearHud.uiCamera.gameObject.GetComponent<Camera>();
                }

#region FatalSkill
                var playerActor = actor as PlayerActor;
                // While attacking or holding a target, bringing the knob within 40 screen pixels
                // of the special button switches from attack to special and pins the knob onto
                // that button.
                if ((_pressedAttack || actor.HaveTarget())
                    && null != _camera && Vector3.Distance(_camera.WorldToScreenPoint(buttonList[(int)ControlUiMode.Stick].position), _camera.WorldToScreenPoint(missionClearHud.specialButton.transform.position)) < 40f)
                {
                    actor.actorController.AttackEnd();
                    actor.actorController.SpecialBegin();
                    buttonList[(int)ControlUiMode.Stick].position = missionClearHud.specialButton.transform.position;
                }
                else if (playerActor != null && playerActor.IsUsableFatalSkill() && null != _camera && null != missionClearHud && Vector3.Distance(_camera.WorldToScreenPoint(buttonList[(int)ControlUiMode.Stick].position), _camera.WorldToScreenPoint(missionClearHud.fatalSkillButtonPortrait.transform.position)) < 40f)
                {
                    actor.actorController.AttackEnd();
                    actor.actorController.SpecialEnd();
                    actor.actorController.RunEnd();
                    _oneHandMoveState = OneHandMoveState.STOP;
                    buttonList[(int)ControlUiMode.Stick].position = missionClearHud.fatalSkillButtonPortrait.transform.position;
                    if (missionClearHud.fatalSkillTouchEffect.activeSelf == false)
                    {
                        missionClearHud.fatalSkillTouchEffect.SetActive(true);
                    }
                    return;
                }
                // Evasion
                else if ((moveScreenPos.y < -110f)
                  && ((220f) < Mathf.Abs(moveScreenPos.x)))
                {
                    if (dis > 45f)
                    {
                        buttonList[(int)ControlUiMode.Stick].localPosition = (Vector3)(moveScreenPos.normalized * 45f) / buttonList[(int)ControlUiMode.Base].localScale.x;
                    }

                    if (0 > moveScreenPos.x) { moveScreenPos.x = -150f; }
                    else if (80 < moveScreenPos.x) { moveScreenPos.x = 150f; }

                    if (_pressedAttack)
                    {
                        actor.actorController.AttackEnd();
                        actor.actorController.SpecialEnd();
                    }

                    // OnEvasionBegin runs only on entry from STOP or MOVE, so staying in the zone
                    // does not restart the evasion.
                    if (_oneHandMoveState == OneHandMoveState.STOP || _oneHandMoveState == OneHandMoveState.MOVE)
                    {
                        _oneHandMoveState = OneHandMoveState.EVASION;
                        OnEvasionBegin();
                    }
                }
                else // 공격 버튼을 잠시 누르고 있는 상태에서 이동 개시
                {
                    // Any other portrait drag is movement. The knob clamps to 45 and a held
                    // special is ended.
                    if (dis > 45f)
                    {
                        buttonList[(int)ControlUiMode.Stick].localPosition = (Vector3)(moveScreenPos.normalized * 45f) / buttonList[(int)ControlUiMode.Base].localScale.x;
                    }

                    if (_pressedAttack)
                    {
                        actor.actorController.SpecialEnd();
                    }

                    // A short drag (under 70) that is made after the one-handed hold time has
                    // passed still counts as an attack while the stick is held.
                    if (_pressedRun && 70f > dis && GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON <= _pressedTimeAttackKey)
                    {
                        _isAttackKeyNeededToRelease = false;
                        OnAttackBegin();
                    }
                    else
                    {
                        // Drags of 70 or more, or made before the hold time is reached, end the
                        // attack, so moving the stick cancels a one-handed attack.
                        actor.actorController.AttackEnd();
                    }

                    // Entering MOVE from STOP or EVASION ends evasion once, so leaving the evasion
                    // zone stops dodging.
                    if (_oneHandMoveState == OneHandMoveState.STOP || _oneHandMoveState == OneHandMoveState.EVASION)
                    {
                        _oneHandMoveState = OneHandMoveState.MOVE;
                        OnEvasionEnd();
                    }
                }
#endregion
            }

            // Screen y is moved into z so the XZ-plane helpers treat up on the stick as forward.
            moveScreenPos.z = moveScreenPos.y;
            moveScreenPos.y = 0;

            // These are reset before Vector2Direct, which sets _moveAngle again as a side effect.
            _moveDirect = 0;
            _moveAngle = 0;
            _keyDirect = Vector2Direct(moveScreenPos);

            switch (CameraController.camera3d.cameraProperty.cameraType)
            {
                case CameraPropertyManager.CameraType.ARMY_FOCUS:
                case CameraPropertyManager.CameraType.SCREEN_SHOT:
                    // Focus camera: the actor runs forward on the spot unless evading, and Update
                    // turns it along _lastMove. Ghosts and the village mark the drag as a swipe
                    // and slide the camera by a fixed 650 to the stick side.
                    _lastMove = moveScreenPos;
                    if (_oneHandMoveState != OneHandMoveState.EVASION)
                    {
                        // for rotating at home UI
						actor.actorController.RunBegin(CameraDirection.FORWARD, CameraDirection.FORWARD, Vector3.zero, false);
                    }

                    if ((actor.actorType == ActorType.GHOST) || (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE))
                    {
                        _isSwipe = true;
                        switch (_keyDirect)
                        {
                            case CameraDirection.LEFT:
                                _moveDirect = -650;
                                break;
                            case CameraDirection.RIGHT:
                                _moveDirect = 650;
                                break;
                        }

                    }
                    else
                    {

                        // Elsewhere the slide speed grows with the angle from forward. With a dead
                        // angle of 30, a stick pointing back (degreeZ 180 with z < 0) gives 0. A
                        // stick 45 degrees right gives 324, and 120 degrees left gives -864.
                        float degreeZ = Mathf.Abs(GameUtility.AngleXZ(Vector3.forward, moveScreenPos));
                        if ((180 - CameraController.camera3d.cameraPropertyManager.deadAngle) < degreeZ && 0 > moveScreenPos.z)
                        {
                            _moveDirect = 0;
                        }
                        else if (90 > degreeZ)
                        {
                            _moveDirect = (int)(degreeZ * 7.2f);
                            if (moveScreenPos.x < 0)
                                _moveDirect *= -1;
                        }
                        else
                        {
                            _moveDirect = (int)(degreeZ * 7.2f);
                            if (moveScreenPos.x < 0)
                                _moveDirect *= -1;
                        }
                    }
                    break;
                case CameraPropertyManager.CameraType.ARMY_TARGET:
                case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                    // Target cameras need a target. The actor faces it, or the lock-on object if
                    // set, and runs in the stick direction rotated by the negative angle.
                    _lastMove = moveScreenPos;
                    if (actor.HaveTarget())
                    {
                        Vector3 targetPos = actor.GetTargetTransform().position;
                        if (CameraController.camera3d.lockOnObject != null)
                        {
                            targetPos = CameraController.camera3d.lockOnObject.transform.position;
                        }
                        float angle = GameUtility.AngleXZ(CameraController.camera3d.transform.forward, targetPos - actor.transform.position);

                        actor.actorController.rotation = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;

                        switch (CameraController.camera3d.CameraMoveStyle)
                        {
                            case CameraMoveStyle.LookAt:
                            case CameraMoveStyle.Position:
                                {
                                }
                                break;
                            case CameraMoveStyle.Overview:
                                {
                                }
                                break;
                        }

                        OnRunBegin(_keyDirect, _keyDirect, (Quaternion.AngleAxis(-angle, Vector3.up) * _lastMove).normalized);
                        CameraController.camera3d.moveSideAngle = _moveAngle;
                    }
                    else
                    {
                        // Without a target, the camera falls back to the armyFocusCamera property.
                        CameraController.camera3d.SetCameraProperty(CameraController.camera3d.cameraPropertyManager.armyFocusCamera, false, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replays the last stored stick drag, only while the stick is held and no attack is
        /// pressed.
        /// </summary>
        public void CallDragMove()
        {
            if (_pressedRun && !_pressedAttack)
                OnDragMove(_lastCenter, _lastPos);
        }

        /// <summary>
        /// The second stick reuses the same logic; _pressedRunSecond picks its button list.
        /// </summary>
        void OnDragMoveSecond(Vector3 center, Vector3 pos)
        {
            OnDragMove(center, pos);
        }

        /// <summary>
        /// Village swipe detection over a 0.3-second window. Moves of +8 at 0, 0.1 and 0.2 seconds
        /// sum to 24, over 20, so it is a swipe. If the third move came at 0.35 instead, the first
        /// is dropped (0.35 &gt; 0.3) and the sum is 16. Once latched it returns early until the
        /// next press.
        /// </summary>
        void OnDragSlider_Village(Vector3 screenMove)
        {
            if (true == _isSwipe)
            {
                return;
            }

            var currentTime = Time.time;

            // remove old item from queue
            while (0 < _swipeQueue.Count)
            {
                var item = _swipeQueue[0];
                if (0.3f < (currentTime - item.time))
                {
                    _swipeDistance -= item.distance;
                    _swipeQueue.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }

            _swipeDistance += screenMove.x;
            _swipeQueue.Add(new SwipeInfo(currentTime, screenMove.x));

            // A zero move cannot latch the swipe, even if older moves already push the sum past
            // 20.
            if (screenMove.x != 0f && Mathf.Abs(_swipeDistance) > 20f)
            {
                _isSwipe = true;
            }
        }

        void OnDragSlider(Vector3 center, Vector3 pos)
        {
            DragSlider(center, pos);
        }

        /**
         * @param isTouchDrag 스크린샷 시 움직임 제어를 위해서 사용.
         * */
        void DragSlider(Vector3 center, Vector3 pos, bool isTouchDrag = true)
        {

            // Applies a horizontal slider delta, measured from _screenSliderPos, to the camera. It
            // does nothing while a loading UI exists, a special camera runs or the camera is
            // force-moving. In the village the delta also feeds swipe detection. Focus cameras
            // rotate according to their move style, while target cameras use swipes over 50 to
            // switch lock-on.
            if (UILoadingBase.Instance != null)
            {
                return;
            }
            var camera = CameraController.camera3d;
            if (camera.runningSpecialCam == true)
            {
                return;
            }

            if (camera.camForceMove) { return; }

            Vector3 screenMove = pos - _screenSliderPos;

            if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
            {
                OnDragSlider_Village(screenMove);
            }

            switch (camera.cameraProperty.cameraType)
            {
                case CameraPropertyManager.CameraType.ARMY_FOCUS:
                case CameraPropertyManager.CameraType.SCREEN_SHOT:
                    switch (camera.CameraMoveStyle)
                    {
                        case CameraMoveStyle.LookAt:
                            {
                                if (screenMove.x != 0f)
                                {
                                    // LookAt only rotates for real touches while pressed, e.g. a
                                    // 100-unit delta with width ratio 0.5 applies 9. Synthetic
                                    // drags from Update are ignored here.
                                    if (isTouchDrag == true && _isScreenSliderPressed)
                                    {
                                        _screenSliderPos = pos;
                                        _isScreenSliderMoved = true;
                                        camera.ApplyLookAtCameraAxisY(screenMove.x * 0.18f * _widthRatio);
                                    }
                                }
                            }
                            break;
                        case CameraMoveStyle.Position:
                            {
                                // Position always takes the new reference point, so synthetic
                                // drags from Update accumulate frame by frame.
                                _screenSliderPos = pos;

                                CameraController.camera3d.isCharacterMove = false;
                                if (screenMove.x != 0f)
                                {
                                    // With sideways stick input, the delta is divided by 7 and
                                    // multiplied by moveRotate squared, e.g. 14 / 7 = 2, times 1.5
                                    // squared gives 4.5. Without it, the look-at axis turns by
                                    // 0.18 * width ratio per unit.
                                    if (_moveAngle > 0)
                                    {
                                        float damping = 7f;
                                        damping = screenMove.x / damping;
                                        damping = damping * camera.cameraPropertyManager.moveRotate * camera.cameraPropertyManager.moveRotate;
                                        camera.AddScreenAxisY(damping);
                                        camera.isCharacterMove = true;
                                    }
                                    else
                                    {
                                        camera.isRotatingByTouch = true;
                                        camera.AddLookAtAxisY(screenMove.x * 0.18f * _widthRatio);
                                    }
                                }
                            }
                            break;
                        case CameraMoveStyle.Overview:
                            {
                                if (isTouchDrag == true && _isScreenSliderPressed)
                                {
                                    _screenSliderPos = pos;
                                    _isScreenSliderMoved = true;
                                    camera.ApplyOverviewAxisY(screenMove.x * 0.18f * _widthRatio);
                                }
                            }
                            break;
                    }
                    break;
                case CameraPropertyManager.CameraType.ARMY_TARGET:
                case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                    {
                        switch (camera.CameraMoveStyle)
                        {
                            case CameraMoveStyle.LookAt:
                            case CameraMoveStyle.Position:
                                {
                                    // These styles do not rotate the camera here. A horizontal
                                    // drag only flags character movement and feeds swipe lock-on.
                                    _screenSliderPos = pos;

                                    CameraController.camera3d.isCharacterMove = false;
                                    if (screenMove.x != 0f)
                                    {
                                        if (_moveAngle > 0)
                                        {
                                            CameraController.camera3d.isCharacterMove = true;
                                        }
                                    }

                                    if (!_isSwipe)
                                    {
                                        var currentTime = Time.time;

                                        // remove old item from queue
                                        while (0 < _swipeQueue.Count)
                                        {
                                            var item = _swipeQueue[0];
                                            if (0.3f < (currentTime - item.time))
                                            {
                                                _swipeDistance -= item.distance;
                                                _swipeQueue.RemoveAt(0);
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }

                                        _swipeDistance += screenMove.x;
                                        _swipeQueue.Add(new SwipeInfo(currentTime, screenMove.x));

                                        // A target switch needs a nonzero move, no switch yet this
                                        // press, a windowed sum over 50, and a living player that
                                        // is not a ghost. A negative sum passes true, so the
                                        // search direction follows the swipe side.
                                        if (screenMove.x != 0f && _targetFinded == false && Mathf.Abs(_swipeDistance) > 50f && !actor.dead && actor.actorType != ActorType.GHOST)
                                        {
                                            if (null != CameraController.camera3d.lockOnObject)
                                            {
                                                Transform lockOnBone = null;
                                                ActorController target = BattleUtility.SwipeTarget(actor.transform.position, CameraController.camera3d.lockOnObject.transform, TeamCheckType.OtherTeam, actor, ref lockOnBone, (_swipeDistance < 0 ? true : false));
                                                if (target != null)
                                                {
                                                    // Both latches are set for any found target, even
                                                    // when CanLockOn refuses it, so a press makes at
                                                    // most one switch attempt.
                                                    _isSwipe = true;
                                                    _targetFinded = true;

                                                    if (CanLockOn(target.actor) == true)
                                                    {
                                                        camera.SetLockOn(target, lockOnBone);
                                                        if (ValtevikCamera.instance != null)
                                                        {
                                                            ValtevikCamera.instance.SetLockOn(target, lockOnBone);
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case CameraMoveStyle.Overview:
                                {
                                    if (screenMove.x != 0f)
                                    {
                                        if (isTouchDrag == true && _isScreenSliderPressed)
                                        {
                                            _screenSliderPos = pos;
                                            _isScreenSliderMoved = true;
                                            camera.ApplyOverviewAxisY(screenMove.x * 0.18f * _widthRatio);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Attack-button drag. pos is shifted by the UI root width and clamped. Above the button's
        /// rest height, the button follows a guide line toward the fatal-skill button (left) or the
        /// special button (right) while the finger stays within 50 of it. Reaching within 40 screen
        /// pixels of that button triggers it. Everywhere else the drag keeps attacking.
        /// </summary>
        public void OnDragAttack(Vector3 center, Vector3 pos)
        {

            var missionClearHud = currentBattleHud as MissionClearQuestHud;
            if (null == missionClearHud)
            {
                return;
            }
            if (null == _camera)
            {
                _camera = missionClearHud.uiCamera.gameObject.GetComponent<Camera>();
            }
            if (null == _camera)
            {
                return;
            }

            Transform attackButtonTransform = missionClearHud.attackButton.transform;

            pos.x = pos.x - RotationManager.Instance.uirootWidth;
            // Clamp examples: x -350 becomes -330 while -335 stays, and y 240 becomes 220 while
            // 225 stays.
            pos.x = -340f > pos.x ? -330f : pos.x;
            pos.y = 230f < pos.y ? 220f : pos.y;

            #region FatalSkill
            var playerActor = actor as PlayerActor;
            if (pos.y >= missionClearHud.attackButtonInitialCenterPos.y)
            {
                Vector3 specialButtonPos = missionClearHud.specialButton.transform.localPosition;
                Vector3 fatalButtonPos = missionClearHud.fatalSkillButtonPortrait.transform.localPosition;
                // Each slope is the negated ratio of that button's x offset to its y offset from
                // the attack button's rest position. The guide point keeps the finger's x and
                // takes y = rest.y - (x - rest.x) * slope; e.g. rest (0, 0), slope -0.5 and x -100
                // give y -50.
                float atkToSpeicalSlope = -(specialButtonPos.x - missionClearHud.attackButtonInitialCenterPos.x) / (specialButtonPos.y - missionClearHud.attackButtonInitialCenterPos.y);
                float atkToFatalSlope = -(fatalButtonPos.x - missionClearHud.attackButtonInitialCenterPos.x) / (fatalButtonPos.y - missionClearHud.attackButtonInitialCenterPos.y);

                if (pos.x < missionClearHud.attackButtonInitialCenterPos.x && playerActor != null && playerActor.IsUsableFatalSkill())
                {
                    Vector3 toFatalButtonPos = pos;
                    toFatalButtonPos.y = missionClearHud.attackButtonInitialCenterPos.y - (pos.x - missionClearHud.attackButtonInitialCenterPos.x) * atkToFatalSlope;
                    // The guide point shares the finger's x, so this tests only the vertical gap
                    // against 50.
                    if (50f > Vector3.Distance(toFatalButtonPos, pos))
                    {
                        _moveAttackButton = true;
                        attackButtonTransform.localPosition = toFatalButtonPos;
                        // On reaching the fatal button, all other actions end and the button is
                        // pinned there. The skill fires later, in OnReleaseAttack.
                        if (40f > Vector3.Distance(_camera.WorldToScreenPoint(attackButtonTransform.position), _camera.WorldToScreenPoint(missionClearHud.fatalSkillButtonPortrait.transform.position)))
                        {
                            actor.actorController.AttackEnd();
                            actor.actorController.SpecialEnd();
                            actor.actorController.RunEnd();
                            if (_pressedEvasion) { OnEvasionEnd(); }
                            attackButtonTransform.localPosition = fatalButtonPos;
                            if (missionClearHud.fatalSkillTouchEffect.activeSelf == false)
                            {
                                missionClearHud.fatalSkillTouchEffect.SetActive(true);
                            }
                        }
                        else
                        {
                            SetDragAttack();
                        }
                    }
                    else
                    {
                        _moveAttackButton = false;
                        SetDragAttack();
                    }
                }
                else if (pos.x > missionClearHud.attackButtonInitialCenterPos.x)
                {
                    Vector3 toSpecialButtonPos = pos;
                    toSpecialButtonPos.y = missionClearHud.attackButtonInitialCenterPos.y - (pos.x - missionClearHud.attackButtonInitialCenterPos.x) * atkToSpeicalSlope;
                    if (50f > Vector3.Distance(toSpecialButtonPos, pos))
                    {
                        _moveAttackButton = true;
                        attackButtonTransform.localPosition = toSpecialButtonPos;
                        // Reaching the special button starts the special at once and pins the
                        // attack button onto it.
                        if (40f > Vector3.Distance(_camera.WorldToScreenPoint(attackButtonTransform.position), _camera.WorldToScreenPoint(missionClearHud.specialButton.transform.position)))
                        {
                            actor.actorController.AttackEnd();
                            actor.actorController.SpecialBegin();
                            if (_pressedEvasion) { OnEvasionEnd(); }
                            attackButtonTransform.localPosition = specialButtonPos;
                        }
                        else
                        {
                            SetDragAttack();
                        }
                    }
                    else
                    {
                        _moveAttackButton = false;
                        SetDragAttack();
                    }
                }
                else
                {
                    _moveAttackButton = false;
                    SetDragAttack();
                }
            }
            else
            {
                _moveAttackButton = false;
                SetDragAttack();
            }
            #endregion
        }

        /// <summary>
        /// The special and evasion are ended before the attack is begun, so a drag back into the
        /// plain zone always returns to attacking.
        /// </summary>
        private void SetDragAttack()
        {
            actor.actorController.SpecialEnd();
            if (_pressedEvasion) { OnEvasionEnd(); }
            OnAttackBegin();
        }

        #region Release Button
        /// <summary>
        /// Clears every Button2D under the object named Screen2D, which is looked up by name on
        /// each call. It then releases the move stick, attack and evasion. Special and slider state
        /// are not touched here.
        /// </summary>
        public override void ReleaseAll()
        {
            base.ReleaseAll();

            GameObject screen2D = GameObject.Find("Screen2D");
            if (screen2D != null)
            {
                Button2D[] buttons = screen2D.transform.GetComponentsInChildren<Button2D>();
                foreach (Button2D button in buttons)
                {
                    button.Clear();
                }
            }

            OnReleaseControlMove();
            OnReleaseAttack();
            OnReleaseEvasion();
        }

        /// <summary>
        /// Stick release. In landscape or at home it resets the stick and ends the run, and the
        /// evasion if evading. In portrait it fires the fatal skill when the knob rests on its
        /// button, makes a tap attack after a quick still press, or ends everything, with a fast
        /// long flick performing a short evasion. Common resets, restoring the village menu and
        /// tap-to-move follow.
        /// </summary>
        public void OnReleaseControlMove()
        {

            if (null != CameraController.camera3d)
            {
                CameraController.camera3d.isCharacterMove = false;
            }

            // [ 토글 -> 원버튼 -> 원버튼 버튼은 붙인다.]
            if (RotationManager.Instance.isLandscape || ((!RotationManager.Instance.isLandscape) && ((WindowManager.instance.IsHome() == true))))
            {
                _pressedRunSecond = false;

                _isAttackKeyNeededToRelease = false;
                _pressedTimeAttackKey = 0.0f;

                _moveDirect = 0;
                _moveAngle = 0;

                _lastMove = Vector3.zero;

                if (_oneHandMoveState == OneHandMoveState.EVASION)
                {
                    OnEvasionEnd();
                }

                OnRunEnd();

                _oneHandMoveState = OneHandMoveState.STOP;
            }
            else
            {

                var missionClearHud = currentBattleHud as MissionClearQuestHud;
                if (null == _camera && null != missionClearHud)
                {
                    _camera = missionClearHud.uiCamera.gameObject.GetComponent<Camera>();
                }

                List<Transform> buttonList = currentBattleHud.buttonListComp.m_ButtonList;
                #region FatalSkill
                var playerActor = actor as PlayerActor;
                // FatalSkill
                if (_pressedAttack || actor.HaveTarget())
                {
                    if (playerActor != null && playerActor.IsUsableFatalSkill() && (null != _camera) && null != missionClearHud && 40f > Vector3.Distance(_camera.WorldToScreenPoint(buttonList[(int)ControlUiMode.Stick].position), _camera.WorldToScreenPoint(missionClearHud.fatalSkillButtonPortrait.transform.position)))
                    {
                        OnAttackEnd();
                        OnSpecialEnd();
                        OnRunEnd();
                        _oneHandMoveState = OneHandMoveState.STOP;
                        missionClearHud.OnClickFatalSkillButton();
                    }
                    else
                    {
                        // Tap attack: the stick stayed in STOP, no tap is pending, and it was
                        // released before the hold time, e.g. 0.2 s against a 0.5 s threshold. The
                        // flag makes OnAnimationKeyActionEnd call this again. By then _pressedRun
                        // is false, so that second call takes the cleanup branch.
                        if (_pressedRun && _oneHandMoveState == OneHandMoveState.STOP && !_isAttackKeyNeededToRelease && _pressedTimeAttackKey < GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON)
                        {
                            _isAttackKeyNeededToRelease = true;
                            OnAttackBegin();

                            if (null != missionClearHud)
                            {
                                missionClearHud.SetAttackEffect();
                            }
                        }
                        else
                        {
                            _isEvasionKeyNeededToRelease = false;
                            _isAttackKeyNeededToRelease = false;
                            _pressedTimeAttackKey = 0.0f;

                            _moveDirect = 0;
                            _moveAngle = 0;

                            _pressedAttack = false;

                            _lastMove = Vector3.zero;

                            OnAttackEnd();

                            // Evasion
                            if (null != missionClearHud && 0.3f > _pressedTimeMoveKey && 150f < _dragMoveDis)
                            {
                                OnEvasionBegin();
                                missionClearHud.StartCoroutine(CrtEvasionEnd());
                            }
                            else if (_oneHandMoveState == OneHandMoveState.EVASION)
                            {
                                OnEvasionEnd();
                            }

                            OnSpecialEnd();
                            OnRunEnd();

                            _oneHandMoveState = OneHandMoveState.STOP;
                        }
                    }
                }
                else
                {
                    // Without an attack or target, only the tap attack and cleanup choices remain;
                    // the fatal skill is not checked.
                    if (_pressedRun && _oneHandMoveState == OneHandMoveState.STOP && !_isAttackKeyNeededToRelease && _pressedTimeAttackKey < GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON)
                    {
                        _isAttackKeyNeededToRelease = true;
                        OnAttackBegin();

                        if (null != missionClearHud)
                        {
                            missionClearHud.SetAttackEffect();
                        }
                    }
                    else
                    {
                        _isEvasionKeyNeededToRelease = false;
                        _isAttackKeyNeededToRelease = false;
                        _pressedTimeAttackKey = 0.0f;

                        _moveDirect = 0;
                        _moveAngle = 0;

                        _pressedAttack = false;

                        _lastMove = Vector3.zero;

                        OnAttackEnd();

                        // Evasion
                        if (null != missionClearHud && 0.3f > _pressedTimeMoveKey && 150f < _dragMoveDis)
                        {
                            OnEvasionBegin();
                            missionClearHud.StartCoroutine(CrtEvasionEnd());
                        }
                        else if (_oneHandMoveState == OneHandMoveState.EVASION)
                        {
                            OnEvasionEnd();
                        }

                        OnSpecialEnd();
                        OnRunEnd();

                        _oneHandMoveState = OneHandMoveState.STOP;
                    }
                }
                #endregion
            }

            // Captured before clearing, so the village navigation below only follows a real stick
            // release.
            bool wasPressedRun = _pressedRun;
            _pressedRun = false;
            _pressedRunSecond = false;
            _pressedTimeMoveKey = 0.0f;
            _dragMoveDis = 0f;

            // The village shows both sticks again, then schedules them to hide after 0.4.
            if (VillageHud.instance != null)
            {
                VillageHud.instance.SetMainMenuOnOff(false);
                VillageHud.instance.HideMainMenu(false);

                currentBattleHud.controlMoveUi.gameObject.SetActive(true);
                if (currentBattleHud.makeControlMoveSecond) { currentBattleHud.controlMoveUiSecond.gameObject.SetActive(true); }

                VillageHud.instance.HideControlMoveUi(0.4f);
            }

            if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
            {
                // A village stick release that was not a swipe walks to the tapped ground point.
                if (wasPressedRun && false == _isSwipe)
                {
                    CalcNavMovePosition();
                }
            }

            _keyDirect = CameraDirection.NONE;
        }

        public void OnReleaseControlMoveSecond()
        {
            OnReleaseControlMove();
        }

        /// <summary>
        /// Ends the evasion only after three frames have passed, so one that begins and is released
        /// in a single call still runs briefly.
        /// </summary>
        private System.Collections.IEnumerator CrtEvasionEnd()
        {
            yield return null;
            yield return null;
            yield return null;

            OnEvasionEnd();
        }

        /// <summary>
        /// Releasing the attack button within 40 screen pixels of a usable fatal-skill button fires
        /// the skill, unless a tutorial widget is active. In every case the attack and special are
        /// then ended, and any evasion too. Without MissionClearQuestHud it only clears
        /// _moveAttackButton.
        /// </summary>
        void OnReleaseAttack()
        {
            _moveAttackButton = false;
            MissionClearQuestHud missionClearHud = currentBattleHud as MissionClearQuestHud;
            if (missionClearHud == null)
                return;

            // FatalSkill
            if (null == _camera)
            {
                _camera = missionClearHud.uiCamera.gameObject.GetComponent<Camera>();
            }
            #region FatalSkill
            var playerActor = actor as PlayerActor;
            if (_pressedAttack && null != missionClearHud && playerActor != null && playerActor.IsUsableFatalSkill() && false == GameManager.instance.IsTutorialWidgetActive(false) && 40f > Vector3.Distance(_camera.WorldToScreenPoint(missionClearHud.attackButton.transform.position), _camera.WorldToScreenPoint(missionClearHud.fatalSkillButtonPortrait.transform.position)))
            {
                actor.actorController.AttackEnd();
                actor.actorController.SpecialEnd();
                actor.actorController.RunEnd();
                if (_pressedEvasion) { OnEvasionEnd(); }
                missionClearHud.OnClickFatalSkillButton();
            }

            OnAttackEnd();
            actor.actorController.SpecialEnd();
            if (_pressedEvasion) { OnEvasionEnd(); }
            #endregion
        }

        /// <summary>
        /// Evasion ends as soon as its button is lifted.
        /// </summary>
        void OnReleaseEvasion()
        {
            OnEvasionEnd();
        }

        /// <summary>
        /// A tap, meaning no pending special and a press shorter than the hold time, starts a
        /// special. A drag over 70 gives it a direction by dominant axis, e.g. a stored vector (0,
        /// -70) from a 90-long drag gives BACK. Any other case, including the callback after a tap
        /// special, ends the special and resets its timer.
        /// </summary>
        void OnReleaseSpecial()
        {
            if (false == _isSpecialKeyNeededToRelease && _pressedTimeSpecialKey < GameManager.instance.gameSetupTable.HOLDING_TIME_FOR_SPECIAL_BUTTON)
            {
                if (_specialKeyDragMagnitude > 70f)
                {
                    CameraDirection direction = CameraDirection.NONE;
                    float mX = Mathf.Abs(_specialKeyDragDirection.x);
                    float mY = Mathf.Abs(_specialKeyDragDirection.y);
                    if (mX > mY)
                    {
                        if (_specialKeyDragDirection.x > 0f)
                        {
                            direction = CameraDirection.RIGHT;
                        }
                        else
                        {
                            direction = CameraDirection.LEFT;
                        }
                    }
                    else
                    {
                        if (_specialKeyDragDirection.y > 0f)
                        {
                            direction = CameraDirection.FORWARD;
                        }
                        else
                        {
                            direction = CameraDirection.BACK;
                        }
                    }

                    _isSpecialKeyNeededToRelease = true;
                    OnSpecialBegin(direction, direction);
                }
                else
                {
                    _isSpecialKeyNeededToRelease = true;
                    OnSpecialBegin();
                }
            }
            else
            {
                _isSpecialKeyNeededToRelease = false;
                _pressedTimeSpecialKey = 0.0f;
                OnSpecialEnd();
            }
        }

        /// <summary>
        /// In tutorial mode with a designated monster, lock-off is refused when the given actor is
        /// that monster, or, if it is not a monster at all, when its target is that monster.
        /// Otherwise it returns true.
        /// </summary>
        bool CanLockOff(Actor actor)
        {
            bool canLockOff = true;

            if (QuestManager.instance.IsTutorialMode() == true)
            {
                if (GameManager.instance.missionController != null)
                {
                    var tutorialMonster = GameManager.instance.missionController.teamManager.tutorialTargetMonster;
                    if (tutorialMonster != null)
                    {
                        var monsterActor = actor as MonsterActor;
                        if (monsterActor != null)
                        {
                            if (tutorialMonster == monsterActor)
                            {
                                canLockOff = false;
                            }
                        }
                        else
                        {
                            if (actor.DebugGetTarget() == tutorialMonster)
                            {
                                canLockOff = false;
                            }
                        }
                    }
                }
            }
            return canLockOff;
        }

        /// <summary>
        /// In tutorial mode with a designated monster, only that monster can be locked on; outside
        /// that case any actor can.
        /// </summary>
        bool CanLockOn(Actor monster)
        {
            bool canLockOn = true;
            if (QuestManager.instance.IsTutorialMode() == true)
            {
                if (GameManager.instance.missionController != null)
                {
                    var tutorialMonster = GameManager.instance.missionController.teamManager.tutorialTargetMonster;
                    if (tutorialMonster != null)
                    {
                        if (tutorialMonster == monster)
                        {
                            canLockOn = true;
                        }
                        else
                        {
                            canLockOn = false;
                        }
                    }
                }
            }
            return canLockOn;
        }

        /// <summary>
        /// Ends a slider press. The screenshot camera only stops rotating. If no swipe happened,
        /// the release is a tap: in the village it selects a user or NPC; elsewhere it first works
        /// touch-driven status effects, then locks on, then clears the target. A village tap that
        /// selects nothing walks there. _targetFinded is always cleared.
        /// </summary>
        void OnReleaseScreenSlider()
        {
            _isScreenSliderPressed = false;

            CameraController.camera3d.applyTouchRotation = false;

            if (CameraController.camera3d.cameraProperty.cameraType == CameraPropertyManager.CameraType.SCREEN_SHOT)
            {
                CameraController.camera3d.isRotatingByTouch = false;
                return;
            }

            if (!_isSwipe)
            {
                bool isLockOn = false;
                switch (CameraController.camera3d.cameraProperty.cameraType)
                {
                    case CameraPropertyManager.CameraType.ARMY_FOCUS:
                    case CameraPropertyManager.CameraType.ARMY_TARGET:
                    case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                    case CameraPropertyManager.CameraType.SCREEN_SHOT:
                        {
                            CameraController.camera3d.isRotatingByTouch = false;

                            bool isTargetTouched = false;

                            if (VillageHud.instance != null)
                            {
                                if ((Camera.main != null) && false == actor.dead && actor.actorType != ActorType.GHOST)
                                {
                                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(UICamera.lastEventPosition.x, UICamera.lastEventPosition.y, 0));
                                    // Physics.RaycastAll returns hits in no guaranteed order. The
                                    // first hit in the array with an ActorController or
                                    // Village_NPC wins, and an NPC tap also walks to that NPC.
                                    RaycastHit[] hitList = Physics.RaycastAll(ray, 100.0f, _targetMask);
                                    for (int i = 0; i < hitList.Length; ++i)
                                    {
                                        ActorController target = hitList[i].collider.GetComponent<ActorController>();
                                        if (target != null)
                                        {
                                            VillageHud.instance.ShowUserInfo(target);
                                            isLockOn = true;
                                            break;
                                        }

                                        Village_NPC npc = hitList[i].collider.GetComponent<Village_NPC>();
                                        if (null != npc)
                                        {
                                            VillageHud.instance.ShowUIByNpcID(npc.NpcID);
                                            CalcNavMovePosition(hitList[i].collider.transform.position);
                                            isLockOn = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ((Camera.main != null) && false == actor.dead && actor.actorType != ActorType.GHOST)
                                {
                                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(UICamera.lastEventPosition.x, UICamera.lastEventPosition.y, 0));
                                    // A 1-unit sphere cast makes small targets easier to tap than
                                    // a thin ray would.
                                    RaycastHit[] hitList = Physics.SphereCastAll(ray, 1.0f, 100.0f, _targetMask);

                                    bool isFounded = false;

                                    // find button of lock
                                    ActorController target = null;
                                    Transform lockOnBone = null;
                                    // This first pass visits every hit without stopping, so one
                                    // tap can lower the counters of several actors.
                                    for (int i = 0; i < hitList.Length; ++i)
                                    {
                                        target = hitList[i].collider.GetComponent<ActorController>();
                                        if (target == null)
                                        {
                                            // if lockOnBone, get actorController
                                            SubLockOnBone lockOnComp = hitList[i].collider.GetComponent<SubLockOnBone>();
                                            if (null != lockOnComp)
                                            {
                                                target = lockOnComp.actor.actorController;
                                                lockOnBone = lockOnComp.transform;
                                                var lockOnMonster = lockOnComp.actor as BossMonsterActor;
                                                if (lockOnMonster != null && lockOnMonster.IsPartsBreak(lockOnComp.gameObject.name))
                                                {
                                                    lockOnBone = null;
                                                }
                                            }
                                        }

                                        if (target == null) { continue; }

                                        switch (target.actor.actorType)
                                        {
                                            case ActorType.ARMY:
                                                {
                                                    var freeze = ET_Freeze.GetFreeze(target.actor);
                                                    if (freeze != null)
                                                    {
                                                        if (freeze.touchBreak)
                                                        {
                                                            //Freeze 상태이상 Actor 터칭 풀기.
                                                            isTargetTouched = true;
                                                            isFounded = true;
                                                            // Each tap removes one freeze point from an ARMY
                                                            // actor whose freeze can be broken by touch. In
                                                            // simulation mode the new value is also sent through
                                                            // SimulationManager.
                                                            freeze.SetFreezePoint(freeze.GetFreezePoint() - 1);
                                                            if (GameTestProperty.bSimulationMode == true)
                                                            {
                                                                SimulationManager.instance.SendStatusEffectTouch(target.actor.GetGUID(), freeze.statusEffectId, freeze.GetFreezePoint());
                                                            }
                                                        }
                                                    }
                                                }
                                                break;
                                            case ActorType.MONSTER:
                                                {
                                                    var tounchCountReviveStatusEffect = ET_ReviveByTouchCount.GetReviveByTounchCount(target.actor);
                                                    if (tounchCountReviveStatusEffect != null)
                                                    {
                                                        //해당 몬스터를 터치를 부활시키는 몬스터라면.
                                                        isTargetTouched = true;
                                                        isFounded = true;
                                                        tounchCountReviveStatusEffect.SetTouchPoint(tounchCountReviveStatusEffect.GetTouchPoint() - 1);
                                                    }
                                                }
                                                break;
                                            case ActorType.GHOST:
                                                {
                                                }
                                                break;
                                        }
                                    }

                                    // Lock-on runs only when no status effect was touched. The
                                    // loop stops at the first hit that passes IsAbleLockOn, even
                                    // if CanLockOn then refuses it.
                                    if (!isFounded)
                                    {
                                        for (int i = 0; i < hitList.Length; ++i)
                                        {
                                            target = hitList[i].collider.GetComponent<ActorController>();
                                            if (target == null)
                                            {
                                                // if lockOnBone, get actorController
                                                SubLockOnBone lockOnComp = hitList[i].collider.GetComponent<SubLockOnBone>();
                                                if (null != lockOnComp)
                                                {
                                                    target = lockOnComp.actor.actorController;
                                                    lockOnBone = lockOnComp.transform;
                                                    var lockOnMonster = lockOnComp.actor as BossMonsterActor;
                                                    if (lockOnMonster != null && lockOnMonster.IsPartsBreak(lockOnComp.gameObject.name))
                                                    {
                                                        lockOnBone = null;
                                                    }
                                                }
                                            }

                                            if (target == null) { continue; }

                                            if (BattleUtility.IsAbleLockOn(actor.transform.position, CameraController.camera3d.transform.forward, TeamCheckType.OtherTeam, actor, target.actor))
                                            {
                                                if (CanLockOn(target.actor) == true)
                                                {
                                                    if (GameManager.instance.missionController != null)
                                                    {
                                                        var tutorialMonster = GameManager.instance.missionController.teamManager.tutorialTargetMonster;
                                                        if (tutorialMonster != null)
                                                        {
                                                            if (tutorialMonster == target.actor)
                                                            {
                                                                EventManager.Instance.LatentTriggerCustomEvent("CUSTOMEVENT_LOCKON_TARGET_MONSTER");
                                                            }
                                                        }
                                                    }

                                                    CameraController.camera3d.SetLockOn(target, lockOnBone);
                                                    if (ValtevikCamera.instance != null)
                                                    {
                                                        ValtevikCamera.instance.SetLockOn(target, lockOnBone);
                                                    }
                                                    isTargetTouched = true;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // A tap that touched nothing clears a manual target. The breaks leave
                            // the switch early to keep the target in the deprecated dragon mode,
                            // or after an Overview rotation this press. It is also kept while the
                            // AI is active or the tutorial forbids lock-off.
                            if (!isTargetTouched)
                            {
                                if (actor.DebugGetTarget() != null)
                                {
                                    if (GameManager.instance.currentGameMode == GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED)
                                    {
                                        break;
                                    }

                                    if (_isScreenSliderMoved && CameraController.camera3d.CameraMoveStyle == CameraMoveStyle.Overview)
                                    {
                                        break;
                                    }

                                    if (MissionClearQuestHud.instance != null)
                                    {
                                        if (actor.actorAi.active == false && CanLockOff(actor) == true)
                                        {
                                            actor.SetTargetActor(null, null, false, true);
                                            CameraController.camera3d.SetLockOff();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }

                // A village tap that selected no one walks to the tapped ground.
                if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
                {
                    if (!isLockOn)
                    {
                        CalcNavMovePosition();
                    }
                }
            }// isSwipe

            _targetFinded = false;
        }

        /// <summary>
        /// Ignored while a message popup is showing or in simulation mode. Otherwise it asks for
        /// confirmation, and OnRestart runs only on yes.
        /// </summary>
        void OnReleaseRestartButton()
        {
            if (PopupManager.instance.IsMsgPopupActive()) { return; }
            if (GameTestProperty.bSimulationMode)
            {
                return;
            }
            PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_GiveUp"), TableManager.instance.GetStringData("GameUI_Common_Yes"), OnRestart, TableManager.instance.GetStringData("GameUI_Common_No"), null);
        }

        /// <summary>
        /// Stops if the quest's requireAP fails CheckKeyItem. Otherwise it clears all timers and
        /// deactivates AI and hits for every actor before hiding the restart UI and restarting, so
        /// nothing acts during the restart.
        /// </summary>
        void OnRestart()
        {
            if (QuestManager.instance.processQuestInfo != null &&
                StaticFunction.CheckKeyItem(QuestManager.instance.processQuestInfo.requireAP) == false)
            {
                return;
            }

            TimerManager.instance.ClearAllTimer();

            var allActor = GameManager.instance.currentGameModeController.teamManager.allActorList;
            if (allActor != null)
            {
                for (int i = 0; i < allActor.Count; ++i)
                {
                    allActor[i].actorAi.DeactiveAI(true);
                    allActor[i].SetIgnoreHit(true);
                }
            }

            if (MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.ShowRestartUI(false);

            QuestManager.instance.RestartMission(true);
        }

        /// <summary>
        /// A simulation host that cannot leave gets a notice instead. Colosseum PVP uses its own
        /// pause text, depending on the batch state.
        /// </summary>
        void OnReleaseExitButton()
        {
            if (PopupManager.instance.IsMsgPopupActive()) { return; }

            if (GameTestProperty.bSimulationMode && SimulationManager.instance.bHost && !SimulationManager.instance.CanHostOut())
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_HostRetireFail", "GameUI_Common_Yes", null);
                return;
            }

            string popupMessage = "GameUI_Popup_YesNo_GiveUp";
            if (QuestManager.instance != null && QuestManager.instance.GetMissionMode() == QuestManager.EMissionMode.UserPVP)
            {
                if (ColosseumManager.Instance.currColosseumState == ColosseumState.Batch)
                {
                    popupMessage = "GameUI_WindowColosseum_Batch_PauseMsg";
                }
                else
                {
                    popupMessage = "GameUI_WindowColosseum_PauseMsg";
                }
            }
            else
            {
                popupMessage = "GameUI_Popup_YesNo_GiveUp";
            }

            PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData(popupMessage), TableManager.instance.GetStringData("GameUI_Common_Yes"), OnGameExit, TableManager.instance.GetStringData("GameUI_Common_No"), null);
        }

        /// <summary>
        /// Same shutdown of timers and actors as OnRestart, then a forced game exit.
        /// </summary>
        void OnGameExit()
        {
            TimerManager.instance.ClearAllTimer();

            var allActor = GameManager.instance.currentGameModeController.teamManager.allActorList;
            if (allActor != null)
            {
                for (int i = 0; i < allActor.Count; ++i)
                {
                    allActor[i].actorAi.DeactiveAI(true);
                    allActor[i].SetIgnoreHit(true);
                }
            }

            if (MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.ShowRestartUI(false);

            QuestManager.instance.OnForcedGameOut();
        }

        void OnReleaseCancleButton()
        {
            if (MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.ShowRestartUI(false);
        }

        void OnReleaseSkillButton()
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_ComingSoon");
        }

        // for Tutorial
        void OnReleaseEvasionLeft()
        {
            // Fixed directions as if the stick were dragged 150 to the left or right, passed
            // through OnReleaseEvasion.
            OnReleaseEvasion(new Vector3(-150f, 0f, 0f));
        }

        void OnReleaseEvasionRight()
        {
            OnReleaseEvasion(new Vector3(150f, 0f, 0f));
        }

        /// <summary>
        /// During an attack or skill the evasion gets no direction. Otherwise it moves back, as a
        /// stick offset of (0, -100).
        /// </summary>
        void OnReleaseEvasionBack()
        {
            switch (actor.actorController.actionType)
            {
                case ActionType.ATTACK:
                case ActionType.SKILL:
                    {
                        OnReleaseEvasion(Vector3.zero);
                    }
                    break;
                default:
                    {
                        OnReleaseEvasion(new Vector3(0f, -100f, 0f));
                    }
                    break;
            }
        }

        /// <summary>
        /// Performs a one-shot evasion in a given stick direction, only with MissionClearQuestHud.
        /// Under a target camera with a target it also runs briefly, and the run ends three frames
        /// later. It ends a pressed attack and special, pauses AI during auto-play, and starts an
        /// evasion that ends three frames later.
        /// </summary>
        void OnReleaseEvasion(Vector3 moveDir)
        {
            if (MissionClearQuestHud.instance != null)
            {
                moveDir.z = moveDir.y;
                moveDir.y = 0;

                _moveDirect = 0;
                _moveAngle = 0;
                _keyDirect = Vector2Direct(moveDir);

                switch (CameraController.camera3d.cameraProperty.cameraType)
                {
                    case CameraPropertyManager.CameraType.ARMY_TARGET:
                    case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                        if (actor.HaveTarget())
                        {
                            Vector3 targetPos = actor.GetTargetTransform().position;
                            if (CameraController.camera3d.lockOnObject != null)
                            {
                                targetPos = CameraController.camera3d.lockOnObject.transform.position;
                            }
                            float angle = GameUtility.AngleXZ(CameraController.camera3d.transform.forward, targetPos - actor.transform.position);

                            actor.actorController.rotation = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;

                            OnRunBegin(_keyDirect, _keyDirect, (Quaternion.AngleAxis(-angle, Vector3.up) * moveDir).normalized);
                            CameraController.camera3d.moveSideAngle = _moveAngle;

                            MissionClearQuestHud.instance.StartCoroutine(CrtRunEnd());
                        }
                        break;
                }

                if (_pressedAttack)
                {
                    actor.actorController.AttackEnd();
                    actor.actorController.SpecialEnd();
                }

                // Player pressed something Stop AI
                if (MissionClearQuestHud.instance.IsAutoActive() == true)
                {
                    actor.actorAi.PauseAI();
                }

                OnEvasionBegin();
                MissionClearQuestHud.instance.StartCoroutine(CrtEvasionEnd());
            }
        }

        /// <summary>
        /// Ends the short run from OnReleaseEvasion after three frames.
        /// </summary>
        private System.Collections.IEnumerator CrtRunEnd()
        {
            yield return null;
            yield return null;
            yield return null;

            OnRunEnd();
        }


        #endregion

        #endregion

        #region Operation Method

        /// <summary>
        /// Classifies an XZ stick vector as a CameraDirection and stores its angle in _moveAngle. A
        /// zero vector gives NONE. With an Overview camera locked on, the result is judged against
        /// the actor's facing, rotated into the camera's frame. Otherwise the angle is folded into
        /// 0..90 and compared with the dead angle.
        /// </summary>
        protected CameraDirection Vector2Direct(Vector3 move)
        {
            if (move.x == 0f && move.z == 0f)
            {
                _moveAngle = 0;
                return CameraDirection.NONE;
            }

            if (null == CameraController.camera3d) { return CameraDirection.NONE; }

            _moveAngle = (int)Mathf.Abs(GameUtility.AngleXZ(Vector3.forward, move));

            Camera3D camera = CameraController.camera3d;

            if (actor != null && camera.CameraMoveStyle == CameraMoveStyle.Overview && camera.isLockOn)
            {
                Quaternion rotation = Quaternion.AngleAxis(-GameUtility.AngleXZ(Vector3.forward, camera.transform.forward), Vector3.up);
                float deadAngle = (int)Mathf.Abs(GameUtility.AngleXZ(move, rotation * actor.transform.forward));

                CameraDirection keyDirect = CameraDirection.NONE;
                // Near the actor's forward within the dead angle gives FORWARD, and near its back
                // gives BACK. Any other vector within 90 degrees of its right side gives RIGHT,
                // else LEFT.
                if (Mathf.Abs(deadAngle) < camera.cameraPropertyManager.deadAngle)
                {
                    keyDirect = CameraDirection.FORWARD;
                }
                else if (Mathf.Abs(deadAngle) > (180f - (float)camera.cameraPropertyManager.deadAngle))
                {
                    keyDirect = CameraDirection.BACK;
                }
                else if (90 > Mathf.Abs(GameUtility.AngleXZ(move, rotation * actor.transform.right)))
                {
                    keyDirect = CameraDirection.RIGHT;
                }
                else
                {
                    keyDirect = CameraDirection.LEFT;
                }

                return keyDirect;
            }
            else
            {
                // Folding example with a dead angle of 30: 150 becomes 30, which is not below 30,
                // so LEFT or RIGHT follows the sign of x. An angle of 20 with z < 0 gives BACK.
                if (90 < _moveAngle)
                {
                    _moveAngle = 180 - _moveAngle;
                }

                if (_moveAngle < CameraController.camera3d.cameraPropertyManager.deadAngle)
                {
                    if (move.z < 0)
                    {
                        return CameraDirection.BACK;
                    }
                    else
                    {
                        return CameraDirection.FORWARD;
                    }
                }
                else
                {
                    if (move.x < 0)
                    {
                        return CameraDirection.LEFT;
                    }
                    else
                    {
                        return CameraDirection.RIGHT;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when an animation key action ends. In landscape only a tap special is released. In
        /// portrait a pending tap attack or evasion triggers a stick release, and then a pending
        /// special is released.
        /// </summary>
        void OnAnimationKeyActionEnd(uint keyId)
        {
            if (RotationManager.Instance.isLandscape)
            {
                if (_isSpecialKeyNeededToRelease)
                {
                    OnReleaseSpecial();
                }
            }
            else
            {
                if (_isAttackKeyNeededToRelease || _isEvasionKeyNeededToRelease)
                {
                    OnReleaseControlMove();
                }

                if (_isSpecialKeyNeededToRelease)
                {
                    OnReleaseSpecial();
                }
            }
        }

        /// <summary>
        /// True when any requested direction equals _keyDirect. Since _keyDirect holds one value,
        /// at most one of the four flags can match.
        /// </summary>
        public override bool CheckKeyDirect(bool left, bool right, bool forward, bool back)
        {
            if (left && _keyDirect == CameraDirection.LEFT)
            {
                return true;
            }
            else if (right && _keyDirect == CameraDirection.RIGHT)
            {
                return true;
            }
            else if (forward && _keyDirect == CameraDirection.FORWARD)
            {
                return true;
            }
            else if (back && _keyDirect == CameraDirection.BACK)
            {
                return true;
            }
            return false;
        }

        #endregion

    }
}
