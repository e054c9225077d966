using UnityEngine;

/// <summary>
/// Back-key handling for the web view that Overlay shows (notices, terms).
/// </summary>
public class WebViewManager : MonoBehaviour
{
    private static WebViewManager _instance = null;

    public static WebViewManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("WebViewManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<WebViewManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True while the terms (regulation) page is open; it has accept/deny instead of close.
    /// </summary>
    public bool IsRegulationWebView()
    {
        return Overlay.instance.IsRegulationWebView();
    }

    /// <summary>
    /// Declining the terms closes the page and ends the game.
    /// </summary>
    public void OnClickDenyRegulation()
    {
        Overlay.instance.OnClickWebViewDeny();
    }

    public void OnClickClose()
    {
        Overlay.instance.OnClickWebViewClose();
    }
}
