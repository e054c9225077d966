/*
 * Plays a special-skill intro cutscene for a player actor. Init loads a camera prefab, hides the
 * main camera and game UI, darkens the environment, slows the game timer and tints the caster's
 * materials. Update drives the camera clip by real time, swaps the caster's face, and raises a
 * warning shader value. When the clip ends, Update destroys the component, and OnDestroy undoes
 * each change and notifies a mission-clear quest mode controller. Init must be called after the
 * component is added, because Update does nothing until Init has set the animation.
 */
using UnityEngine;
using System;

public class FatalIntroDirecting : MonoBehaviour
{
    // ------------------------------------------------------------------------------------------------
    // cache
    Camera _gameCamera;

    // ------------------------------------------------------------------------------------------------
    // private
    private PlayerActor _playerActor;// 시전자
    private SpecialSkillData _data;
    private GameObject _fatalIntroRootGo;
    private Animation _introCamAnimation;
    private Camera _introCamera;
    private float _animationTime = 0f;
    private bool _face2Changed = false;
    /// <summary>
    /// Fog state from before the cutscene, which OnDestroy restores.
    /// </summary>
    private bool _prevFogState = false;
    /// <summary>
    /// The intro camera's field of view from its prefab, used as the landscape value.
    /// </summary>
    private float _fovLandscape;
    Renderer[] _renderers;
    /// <summary>
    /// The warning shader value currently applied to the caster's materials, eased toward the 0.8
    /// target that Init sets.
    /// </summary>
    float _currentWarningValue = 0;
    float _targetWarningValue = 0;

    void Update()
    {
        // Stays null until Init has loaded the camera prefab, so nothing runs before that.
        if (null != _introCamAnimation)
        {
            // 진행된 시간 계산
            float delta = Time.unscaledDeltaTime;
            _animationTime += delta;

            AnimationState aniState = _introCamAnimation[_data.introCamAni];

            aniState.normalizedTime = (_animationTime / aniState.length);
            _introCamAnimation.Sample();

            // Switches to the second face once, after faceTime1 seconds, and only when a second
            // face is set.
            if ((false == _face2Changed) && (_animationTime > _data.faceTime1) && (false == string.IsNullOrEmpty(_data.faceMat2)))
            {
                _face2Changed = true;
                _playerActor.characterData.GetActorBody().SetFacePrefab(_data.faceMat2, false);
            }

            // 애니메이션 끝났는지 판정
            bool isEnd = (1 <= aniState.normalizedTime);

            // warning shader 변화값 계산
            if (null != _renderers)
            {
                // Eases toward the target at twice the frame time, then snaps to it once within
                // 0.01 so the value stops changing.
                float newValue = Mathf.Lerp(_currentWarningValue, _targetWarningValue, delta * 2.0f);
                if ((false == isEnd) &&
                    ((_targetWarningValue - newValue) < 0.01f)) // 충분히 다 올라왔으면 없애줌
                    newValue = _targetWarningValue;

                // The value never passes the 0.8 target, so this holds on the end frame and resets
                // the materials to 0 before the object is destroyed.
                if ((true == isEnd) && // 애니메이션 끝났을 때는
                    ((newValue - _targetWarningValue) < 0.01f)) // 충분히 다 내려갔으면 0으로 만들어줌
                    newValue = 0;

                // Materials are written only when the value has changed.
                if (_currentWarningValue != newValue)
                {
                    _currentWarningValue = newValue;
                    for (int i = 0; i < _renderers.Length; i++)
                    {
                        Renderer renderer = _renderers[i];
                        if (null == renderer)
                            continue;

                        for (int j = 0; j < renderer.materials.Length; j++)
                        {
                            Material material = renderer.materials[j];
                            material.SetFloat("_WarningValue", _currentWarningValue);
                        }
                    }
                }
            }

            if (isEnd)
            {
                // Destroying this component triggers OnDestroy, which restores the scene state.
                GameObject.Destroy(this);
                GameObject.Destroy(_fatalIntroRootGo);
            }
        }
    }

    public void Init(PlayerActor playerActor)
    {
        _playerActor = playerActor;
        // Reads the special skill data currently set on the caster; without that data or a camera
        // prefab name, the component removes itself.
        _data = _playerActor.GetCurrentSpecialSkillData();

        _animationTime = 0f;
        _face2Changed = false;

        if ((null == playerActor) || (null == _data) || (string.IsNullOrEmpty(_data.introCamPrefab)))
        {
            GameObject.Destroy(this);
            return;
        }

        // From here the cutscene takes over: touch input is locked, the environment is darkened
        // and the game UI is hidden, and OnDestroy undoes all of it.
        GameUtility.LockTouch(true);

        _prevFogState = RenderSettings.fog;
        EnvironmentScript.Instance.EnvironmentToPitchDark(true);
        if (null != MissionClearQuestHud.instance)
            MissionClearQuestHud.instance.ShowGameUI(false, false);

        Transform audioListenerTransform = CameraController.camera3d.audioListenerTransfrom;

        // The main camera is hidden here and reactivated in OnDestroy.
        _gameCamera = Camera.main;
        _gameCamera.gameObject.SetActive(false);

        string path = "FX/FX_Prefab/cutscene/" + _data.introCamPrefab;
        GameObject prefab = jRes.LoadData_FX<GameObject>(path);
        if (null != prefab)
        {
            GameObject camGameObject = GameObject.Instantiate(prefab) as GameObject;
            _fatalIntroRootGo = new GameObject("FatalIntroDirecting");
            // The root sits at the caster's ground position, with y forced to 0, and takes the
            // caster's facing; the camera rig is turned 180 degrees inside it.
            Vector3 appliedPos = playerActor.transform.position;
            appliedPos.y = 0;
            _fatalIntroRootGo.transform.localPosition = appliedPos;
            _fatalIntroRootGo.transform.localRotation = playerActor.transform.rotation;
            _fatalIntroRootGo.transform.localScale = Vector3.one;

            camGameObject.transform.parent = _fatalIntroRootGo.transform;
            camGameObject.transform.localPosition = Vector3.zero;
            camGameObject.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            camGameObject.transform.localScale = Vector3.one;

            _introCamAnimation = camGameObject.GetComponent<Animation>();
            _introCamera = camGameObject.GetComponentInChildren<Camera>();
            _fovLandscape = _introCamera.fieldOfView;
            // The prefab's own listener is removed, and the game's listener is moved onto the rig,
            // facing opposite the rig's forward direction.
            AudioListener audioListener = _introCamera.GetComponent<AudioListener>();
            if (null != audioListener)
                GameObject.Destroy(audioListener);

            audioListenerTransform.parent = camGameObject.transform;
            audioListenerTransform.localPosition = Vector3.zero;
            audioListenerTransform.forward = camGameObject.transform.forward * -1;

            if (null != _introCamera)
                LetterBox.instance.ApplyCamera(_introCamera);

            RenderSettings.fog = false;

            // Applies the orientation-dependent field of view right away.
            OnOrientationChanged();

            _playerActor.characterData.GetActorBody().SetFacePrefab(_data.faceMat1, false);

            // Enum.Parse throws if introAniKind is not an ActionKind name.
            ActionKind kind = (ActionKind)Enum.Parse(typeof(ActionKind), _data.introAniKind);
            _playerActor.actorController.SetAnimation(kind);

            _renderers = _playerActor.actorController.GetComponentsInChildren<Renderer>();
            _currentWarningValue = 0;
            // Every material on the caster gets the skill colour, and Update then raises
            // _WarningValue from 0 toward 0.8.
            _targetWarningValue = 0.8f;
            Color color = ET_SpecialSkillEffect.GetSpecialSkillColor(_playerActor);
            for (int i = 0; i < _renderers.Length; i++)
            {
                Renderer renderer = _renderers[i];
                if (null == renderer)
                    continue;

                for (int j = 0; j < renderer.materials.Length; j++)
                {
                    Material material = renderer.materials[j];
                    material.SetColor("_WarningColor", color);
                }
            }

            // Slows the game timer to 1% while the caster's controller ignores the time scale.
            TimerManager.instance.timeScale = 0.01f;
            _playerActor.actorController.ignoreTimeScale = true;
        }
        else
        {
            GameObject.Destroy(this);
        }
    }

    public void OnOrientationChanged()
    {
        if (null != _introCamera && _introCamera != null)
        {
            // In portrait the field of view is widened by 35 degrees, so a landscape value of 40
            // becomes 75.
            _introCamera.fieldOfView = RotationManager.Instance.isLandscape ? _fovLandscape : _fovLandscape + 35;
        }
    }

    void OnDestroy()
    {
        if (_introCamera != null)
        {
            // Removes the camera rig through the camera's parent object.
            Destroy(_introCamera.transform.parent.gameObject);
            _introCamera = null;
        }

        if (null != MissionClearQuestHud.instance)
        {
            // 미션 완료가 되지 않았을 경우에만 UI를 다시 표시
            if (QuestManager.instance.IsClearMission() == false)
                MissionClearQuestHud.instance.ShowGameUI(true, false);
        }

        EnvironmentScript.Instance.EnvironmentToPitchDark(false);
        if (null != _gameCamera)
            _gameCamera.gameObject.SetActive(true);
        if (CameraController.camera3d != null)
            CameraController.camera3d.ResetAudioListener();

        RenderSettings.fog = _prevFogState;

        // Restores the caster's face after the face swaps made during the cutscene.
        _playerActor.characterData.GetActorBody().RestoreFacePrefab();

        // Resets the timer to normal speed rather than to any earlier value.
        TimerManager.instance.timeScale = 1f;
        _playerActor.actorController.ignoreTimeScale = false;

        GameUtility.LockTouch(false);

        if (null != _fatalIntroRootGo)
            GameObject.Destroy(_fatalIntroRootGo);

        // Only a mission-clear quest mode controller is told that the cutscene has ended.
        MissionClearQuestModeController missionClearQuestModeController = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (null != missionClearQuestModeController)
            missionClearQuestModeController.OnEndFatalIntroDirecting(_playerActor);
    }
} // the end of class FatalIntroDirecting
