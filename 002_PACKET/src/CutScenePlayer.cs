using System;
using UnityEngine;

/// <summary>
/// A scripted scene of a stage: the battle camera pauses while it plays for duration seconds,
/// then it calls back and the camera comes back.
/// </summary>
public class CutScenePlayer : MonoBehaviour
{
    private static CutScenePlayer _playing;

    public float duration = 3f;
    public string endEventName = string.Empty;

    private Action _endCallback;
    private float _remainTime;
    private bool _isPlaying;

    public bool isPlaying
    {
        get { return _isPlaying; }
    }

    public void SetEndCallback(Action callback)
    {
        _endCallback = callback;
    }

    public void StartCutScene()
    {
        if (_playing != null && _playing != this)
            _playing.EndCutScene();

        _playing = this;
        _isPlaying = true;
        _remainTime = duration;
        if (CameraController.camera3d != null)
            CameraController.camera3d.PauseCameraForCutScene();
    }

    /// <summary>
    /// Ends the scene now playing, if any (skipping it).
    /// </summary>
    public static void StopPlayingCutScene()
    {
        if (_playing != null)
            _playing.EndCutScene();
    }

    void Update()
    {
        if (_isPlaying == false)
            return;

        _remainTime -= Time.deltaTime;
        if (_remainTime <= 0f)
            EndCutScene();
    }

    private void EndCutScene()
    {
        if (_isPlaying == false)
            return;

        _isPlaying = false;
        if (_playing == this)
            _playing = null;

        if (CameraController.camera3d != null)
            CameraController.camera3d.ResumeCameraForCutScene(endEventName);

        Action callback = _endCallback;
        _endCallback = null;
        if (callback != null)
            callback();
    }
}
