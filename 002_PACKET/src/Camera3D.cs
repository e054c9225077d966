using UnityEngine;

/// <summary>
/// The battle/village 3D camera: registers itself with CameraController, owns the parent of the
/// spawned effects, the audio listener and the wall hiding, and drives the move layers each frame.
/// </summary>
public class Camera3D : Camera3DMove
{
    public Transform m_EffectList;

    private Transform _audioListenerTransform;
    private HideCompManager _hideCompManager;
    private float _radialBlurTime;

    public Transform audioListenerTransfrom
    {
        get { return _audioListenerTransform; }
    }

    public HideCompManager hideCompManager
    {
        get
        {
            if (_hideCompManager == null)
                _hideCompManager = new HideCompManager(this);
            return _hideCompManager;
        }
    }

    void Awake()
    {
        CameraController.camera3d = this;
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    void LateUpdate()
    {
        OnUpdate();
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (m_EffectList == null)
        {
            GameObject effectList = new GameObject("EffectList");
            m_EffectList = effectList.transform;
        }

        Transform listener = transform.Find("AudioListener");
        if (listener == null)
        {
            GameObject go = new GameObject("AudioListener");
            go.AddComponent<AudioListener>();
            listener = go.transform;
        }
        _audioListenerTransform = listener;
        ResetAudioListener();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (_radialBlurTime > 0f)
            _radialBlurTime -= Time.deltaTime;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (CameraController.camera3d == this)
            CameraController.camera3d = null;
    }

    /// <summary>
    /// Starts the camera on the given set-up, following the player from behind.
    /// </summary>
    public void InitCamera(CameraPropertyManager.CameraType cameraType)
    {
        InitCameraType = cameraType;
        switch (cameraType)
        {
            case CameraPropertyManager.CameraType.ARMY_TARGET:
            case CameraPropertyManager.CameraType.TARGET_FOCUS:
                SetCameraProperty(cameraPropertyManager.armyTargetCamera, false);
                break;
            case CameraPropertyManager.CameraType.DRAGON_TUTORIAL:
                SetCameraProperty(cameraPropertyManager.dragonTutorialCamera, false);
                break;
            case CameraPropertyManager.CameraType.VILLAGE:
            case CameraPropertyManager.CameraType.VILLAGE_TARGET:
                SetCameraProperty(cameraPropertyManager.villageTargetCamera, true);
                break;
            case CameraPropertyManager.CameraType.SCREEN_SHOT:
                SetCameraProperty(cameraPropertyManager.screenShotCamera, false);
                break;
            default:
                SetCameraProperty(cameraPropertyManager.armyFocusCamera, true);
                break;
        }
        CameraMoveStyle = CameraMoveStyle.Position;
    }

    /// <summary>
    /// Puts the audio listener back on the camera after a cut-scene borrowed it.
    /// </summary>
    public void ResetAudioListener()
    {
        if (_audioListenerTransform == null)
            return;

        _audioListenerTransform.parent = transform;
        _audioListenerTransform.localPosition = Vector3.zero;
        _audioListenerTransform.localRotation = Quaternion.identity;
    }

    public void PlaySound(AudioClip clip, Vector3 position, float volume)
    {
        if (clip == null || SoundManager.instance == null)
            return;

        GameObject go = new GameObject(clip.name);
        go.transform.position = position;
        SoundManager.instance.PlayClipAtTransform(clip, go.transform, volume);
        Destroy(go, clip.length);
    }

    /// <summary>
    /// Plays the background music after delay seconds at volume.
    /// </summary>
    public void SoundFadeIn(string bgmName, float delay, float volume)
    {
        if (SoundManager.instance == null || string.IsNullOrEmpty(bgmName))
            return;

        SoundManager.instance.PlayBgm(bgmName, volume, delay);
    }

    /// <summary>
    /// A short radial blur on a strong hit.
    /// </summary>
    public void PlayRadiurBlur()
    {
        _radialBlurTime = 0.2f;
    }
}
