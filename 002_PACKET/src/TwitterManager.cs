using UnityEngine;

/// <summary>
/// Twitter sign-in and screenshot sharing. Nothing is sent from this machine: there is no
/// signed-in Twitter session, so a share is refused.
/// </summary>
public class TwitterManager : MonoBehaviour
{
    private static TwitterManager _instance = null;

    public static TwitterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("TwitterManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TwitterManager>();
            }
            return _instance;
        }
    }

    private bool _loggedIn = false;

    public TwitterManager GetInstance()
    {
        return this;
    }

    public bool IsLoggedIn()
    {
        return _loggedIn;
    }

    public void ShareScreenShot(byte[] screenshot)
    {
        if (screenshot == null || screenshot.Length == 0)
        {
            GLog.Debug.LogWarning("TwitterManager: no screenshot to share");
            return;
        }
        if (!IsLoggedIn())
        {
            GLog.Debug.Log("TwitterManager: not signed in, screenshot not shared");
            return;
        }
    }

    public void LogoutTwitter()
    {
        _loggedIn = false;
    }
}
