using System;
using UnityEngine;

/// <summary>
/// Starts the stage's cut-scene (the CutScenePlayer on this object or below it), by itself when
/// the stage starts if playOnStart is set.
/// </summary>
public class CutSceneStarter : MonoBehaviour
{
    public static CutSceneStarter instance { get; private set; }

    public bool playOnStart;

    private Action _endCallback;
    private bool _played;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (playOnStart)
            Play();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Called when the scene ends. A scene that started by itself gets the callback now; one
    /// waiting to be asked starts here. With no scene the callback runs at once.
    /// </summary>
    public void SetEndCallback(Action callback)
    {
        _endCallback = callback;
        CutScenePlayer player = GetComponentInChildren<CutScenePlayer>();
        if (player != null && player.isPlaying)
            player.SetEndCallback(callback);
        else if (_played == false || player == null)
            Play();
    }

    private void Play()
    {
        _played = true;
        CutScenePlayer player = GetComponentInChildren<CutScenePlayer>();
        if (player == null)
        {
            Action callback = _endCallback;
            _endCallback = null;
            if (callback != null)
                callback();
            return;
        }

        player.SetEndCallback(_endCallback);
        player.StartCutScene();
    }
}
