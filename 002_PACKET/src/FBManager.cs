using UnityEngine;

/// <summary>
/// Facebook sign-in and screenshot sharing. Nothing is sent from this machine: there is no
/// signed-in Facebook session, so a share is refused.
/// </summary>
public class FBManager : MonoBehaviour
{
    private static FBManager _instance = null;

    public static FBManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("FBManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FBManager>();
            }
            return _instance;
        }
    }

    private bool _initialized = false;
    private bool _loggedIn = false;

    public void InitFacebook()
    {
        _initialized = true;
    }

    public bool IsLoggedIn()
    {
        return _initialized && _loggedIn;
    }

    public void ShareScreenShot(byte[] screenshot)
    {
        if (screenshot == null || screenshot.Length == 0)
        {
            GLog.Debug.LogWarning("FBManager: no screenshot to share");
            return;
        }
        if (!IsLoggedIn())
        {
            GLog.Debug.Log("FBManager: not signed in, screenshot not shared");
            return;
        }
    }

    public void LogoutFacebook()
    {
        _loggedIn = false;
    }
}
