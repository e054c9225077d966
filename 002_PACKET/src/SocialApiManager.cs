using System;
using UnityEngine;

/// <summary>
/// Platform social services (achievements, leaderboards, video capture) behind the platform's
/// sign-in. Without a platform game service the sign-in fails and the UIs are not shown.
/// </summary>
public class SocialApiManager : MonoBehaviour
{
    private static SocialApiManager _instance = null;

    public static SocialApiManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SocialApiManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SocialApiManager>();
            }
            return _instance;
        }
    }

    private bool _initialized = false;
    private bool _loggedIn = false;

    public void InitSocialApiManager()
    {
        _initialized = true;
    }

    /// <summary>
    /// Signs in to the platform game service; the callback gets whether it worked.
    /// </summary>
    public void StartLogin(Action<bool> onFinished)
    {
        if (!_initialized)
        {
            InitSocialApiManager();
        }
        // No platform game service on this machine.
        _loggedIn = false;
        GLog.Debug.Log("SocialApiManager: no platform game service, not signed in");
        if (onFinished != null)
        {
            onFinished(_loggedIn);
        }
    }

    public void ShowAchievementsUI()
    {
        if (!_loggedIn)
        {
            StartLogin(null);
            return;
        }
    }

    public void ShowLeaderboardUI()
    {
        if (!_loggedIn)
        {
            StartLogin(null);
            return;
        }
    }

    public void ShowVideoCaptureOverlay()
    {
        if (!_loggedIn)
        {
            StartLogin(null);
            return;
        }
    }
}
