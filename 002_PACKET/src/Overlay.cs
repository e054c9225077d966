/*
 * Runs as one persistent overlay object, created on first use of instance or by Awake, which
 * builds its four child layers in code and turns them on and off. A fade is a coroutine that the
 * caller must start, and a version counter lets a newer fade, or a direct ActivateOverlay call,
 * stop one that is already running. The loading indicator is visible while either its key list or
 * its request list is non-empty, and every change goes through RefreshIndicator. Toasts count down
 * in Update using unscaled time. The web view's buttons depend on whether it is showing the terms
 * of use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The layer drawn over every screen: the black fade, the loading indicator (held by keys and by
/// pending requests), toast messages and the in-game web view.
/// </summary>
public class Overlay : MonoBehaviour
{
    /// <summary>
    /// ActivateOverlay uses these types; for the toast and the web view, only deactivation does
    /// anything there.
    /// </summary>
    public enum OverlayType
    {
        FADE_IN_OUT,
        LOADING_INDICATOR,
        TOAST_MESSAGE,
        WEB_VIEW,
    }

    /// <summary>
    /// Seconds of unscaled time before a toast hides itself.
    /// </summary>
    private const float TOAST_DURATION = 2.0f;
    /// <summary>
    /// PlayerPrefs key under which SetOpenDailyWebView saves the day, formatted as yyyyMMdd.
    /// </summary>
    private const string PREF_DAILY_WEBVIEW_DAY = "DailyNoticeWebViewDay";

    private static Overlay _instance;

    private GameObject _fadeObj;
    private UISprite _fadeSprite;
    private GameObject _indicatorObj;
    private UILabel _indicatorLabel;
    private GameObject _toastObj;
    private UILabel _toastLabel;
    private GameObject _webViewObj;
    private UILabel _webViewTitle;
    private UILabel _webViewUrl;

    /// <summary>
    /// Distinct keys; adding a key that is already held does nothing, and any key release clears
    /// the whole list.
    /// </summary>
    private readonly List<string> _indicatorKeys = new List<string>();
    /// <summary>
    /// Pending requests, held by reference; each one is removed on its own.
    /// </summary>
    private readonly List<object> _indicatorRequests = new List<object>();
    /// <summary>
    /// Seconds left for the current toast; at zero or below, Update does no countdown.
    /// </summary>
    private float _toastRemain;
    private bool _toastClickable = true;
    private bool _isRegulationWebView;
    private bool _openDailyWebView;
    /// <summary>
    /// Raised by every new fade and by a forced fade change; a running fade stops as soon as its
    /// captured version no longer matches.
    /// </summary>
    private int _fadeVersion;

    public static Overlay instance
    {
        get
        {
            // AddComponent runs Awake on the new active object right away, which sets _instance
            // and builds the children before the getter returns.
            if (_instance == null)
            {
                GameObject go = new GameObject("Overlay");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Overlay>();
            }

            return _instance;
        }
    }

    /// <summary>Touching the property is enough to create the overlay.</summary>
    public Overlay GetInstance()
    {
        return this;
    }

    void Awake()
    {
        // Whichever Overlay wakes last becomes the instance.
        _instance = this;
        BuildChildren();
    }

    void OnDestroy()
    {
        // Clears the reference only if it points to this one, so destroying a stale duplicate does
        // not drop the live instance.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void BuildChildren()
    {
        // Guards against building the children twice when Awake runs again.
        if (_fadeObj != null)
        {
            return;
        }

        _fadeObj = NGUITools.AddChild(gameObject);
        _fadeObj.name = "Fade";
        _fadeSprite = _fadeObj.AddComponent<UISprite>();
        _fadeSprite.color = Color.black;
        // Starts transparent and hidden; each fade begins from whatever alpha is current.
        _fadeSprite.alpha = 0f;
        _fadeObj.SetActive(false);

        _indicatorObj = NGUITools.AddChild(gameObject);
        _indicatorObj.name = "LoadingIndicator";
        _indicatorLabel = _indicatorObj.AddComponent<UILabel>();
        _indicatorLabel.text = "Loading...";
        _indicatorObj.SetActive(false);

        _toastObj = NGUITools.AddChild(gameObject);
        _toastObj.name = "Toast";
        _toastLabel = _toastObj.AddComponent<UILabel>();
        // The collider lets the toast receive the taps that OnClickToast handles.
        _toastObj.AddComponent<BoxCollider>();
        UIButton toastButton = _toastObj.AddComponent<UIButton>();
        EventDelegate.Set(toastButton.onClick, OnClickToast);
        _toastObj.SetActive(false);

        _webViewObj = NGUITools.AddChild(gameObject);
        _webViewObj.name = "WebView";
        GameObject title = NGUITools.AddChild(_webViewObj);
        title.name = "Title";
        _webViewTitle = title.AddComponent<UILabel>();
        GameObject url = NGUITools.AddChild(_webViewObj);
        url.name = "Url";
        _webViewUrl = url.AddComponent<UILabel>();
        // These names are looked up again in OpenWebView, so the two places must match.
        AddWebViewButton("BtnClose", OnClickWebViewClose);
        AddWebViewButton("BtnAccept", OnClickWebViewAccept);
        AddWebViewButton("BtnDeny", OnClickWebViewDeny);
        _webViewObj.SetActive(false);
    }

    private void AddWebViewButton(string name, EventDelegate.Callback callback)
    {
        GameObject go = NGUITools.AddChild(_webViewObj);
        go.name = name;
        go.AddComponent<BoxCollider>();
        UIButton button = go.AddComponent<UIButton>();
        EventDelegate.Set(button.onClick, callback);
    }

    void Update()
    {
        if (_toastRemain > 0f)
        {
            // Unscaled time keeps toasts timing out even while timeScale is 0.
            _toastRemain -= Time.unscaledDeltaTime;
            if (_toastRemain <= 0f)
            {
                DeactivateToastMessage();
            }
        }
    }

    public void OnOrientationChanged()
    {
        if (RotationManager.Instance != null && _fadeSprite != null)
        {
            // Stretches the fade sprite to the size of the rotated UI root so that it covers the
            // whole screen.
            _fadeSprite.width = RotationManager.Instance.uirootWidth;
            _fadeSprite.height = RotationManager.Instance.uirootHeight;
        }
    }

    public void ReloadFont()
    {
        UILabelExtensions.InitializeFont(_indicatorLabel);
        UILabelExtensions.InitializeFont(_toastLabel);
        UILabelExtensions.InitializeFont(_webViewTitle);
    }

    #region Fade

    /// <summary>Darkens the screen to black over the duration.</summary>
    public IEnumerator FadeOut(float duration = 0.5f)
    {
        return Fade(1f, duration, false);
    }

    /// <summary>Brings the screen back from black; the fade layer is hidden at the end unless told to stay.</summary>
    public IEnumerator FadeIn(float duration = 0.5f, bool hideOnEnd = true)
    {
        return Fade(0f, duration, hideOnEnd);
    }

    /// <summary>Takes the fade layer's alpha to the target over the duration; a later fade stops this one.</summary>
    private IEnumerator Fade(float target, float duration, bool hideOnEnd)
    {
        // If a FadeOut captures version 3 and a FadeIn starts, the counter becomes 4; the FadeOut
        // loop then exits on its next frame and skips its final assignment.
        int version = ++_fadeVersion;
        _fadeObj.SetActive(true);
        float start = _fadeSprite.alpha;
        float elapsed = 0f;
        while (elapsed < duration && version == _fadeVersion)
        {
            elapsed += Time.unscaledDeltaTime;
            // With duration 0.5 and 0.25 elapsed, alpha sits halfway between start and target; a
            // zero or negative duration never enters the loop, and the target is applied below.
            _fadeSprite.alpha = Mathf.Lerp(start, target, duration > 0f ? elapsed / duration : 1f);
            yield return null;
        }

        // Only the fade that is still current sets the exact target and may hide the layer.
        if (version == _fadeVersion)
        {
            _fadeSprite.alpha = target;
            if (hideOnEnd)
            {
                _fadeObj.SetActive(false);
            }
        }
    }

    public bool IsActiveFadeInOut()
    {
        // An active layer that is fully transparent does not count as fading.
        return _fadeObj != null && _fadeObj.activeSelf && _fadeSprite.alpha > 0f;
    }

    public void ActivateOverlay(OverlayType type, bool active)
    {
        switch (type)
        {
            case OverlayType.FADE_IN_OUT:
                // Raising the version stops any running fade coroutine, so it cannot overwrite
                // this immediate alpha.
                ++_fadeVersion;
                _fadeSprite.alpha = active ? 1f : 0f;
                _fadeObj.SetActive(active);
                break;
            case OverlayType.LOADING_INDICATOR:
                // Activation holds the key "Overlay"; deactivation clears every key, whichever key
                // was used to raise it.
                ActivateLoadingIndicator(active, "Overlay");
                break;
            case OverlayType.TOAST_MESSAGE:
                // Showing a toast needs a message, so only hiding one is handled here.
                if (!active)
                {
                    DeactivateToastMessage();
                }
                break;
            case OverlayType.WEB_VIEW:
                if (!active)
                {
                    CloseWebView();
                }
                break;
        }
    }

    #endregion

    #region Loading indicator

    /// <summary>
    /// The indicator stays up while any key or request holds it; the same key is counted once. A
    /// key's release takes every key down: the game raises two keys for a room join and releases
    /// one (RelayClient, JOIN_NEST_AFTER), and the waiting room's start releases with no key.
    /// </summary>
    public void ActivateLoadingIndicator(bool active, string key = "")
    {
        // A null key is treated the same as the empty key.
        if (key == null)
        {
            key = string.Empty;
        }

        if (active)
        {
            if (!_indicatorKeys.Contains(key))
            {
                _indicatorKeys.Add(key);
            }
        }
        else
        {
            // Held requests are untouched here, so the indicator stays up while any request is
            // still pending.
            _indicatorKeys.Clear();
        }

        RefreshIndicator();
    }

    public void ActivateLoadingIndicatorReq(object req)
    {
        // A null request is ignored, and the same request object is counted only once.
        if (req != null && !_indicatorRequests.Contains(req))
        {
            _indicatorRequests.Add(req);
        }

        RefreshIndicator();
    }

    public void DeactivateLoadingIndicatorReq(object req)
    {
        // Removing a request that is not held, or null, changes nothing apart from the refresh.
        _indicatorRequests.Remove(req);
        RefreshIndicator();
    }

    public void DeactivateLoadingIndicator_All()
    {
        _indicatorKeys.Clear();
        _indicatorRequests.Clear();
        RefreshIndicator();
    }

    public bool IsActiveLoadingIndicator()
    {
        return _indicatorKeys.Count > 0 || _indicatorRequests.Count > 0;
    }

    /// <summary>Per-frame sync of the indicator object with its holders.</summary>
    public void UpdatePushedLoadingIndicator()
    {
        RefreshIndicator();
    }

    private void RefreshIndicator()
    {
        // Before BuildChildren has run there is no object to switch.
        if (_indicatorObj == null)
        {
            return;
        }

        bool show = IsActiveLoadingIndicator();
        // SetActive is called only when visibility actually changes.
        if (_indicatorObj.activeSelf != show)
        {
            _indicatorObj.SetActive(show);
        }
    }

    #endregion

    #region Toast

    public void ActivateToastMessage(string message)
    {
        _toastLabel.text = message;
        _toastObj.SetActive(true);
        // A new toast replaces the previous text and restarts both the two-second timer and
        // tap-to-close.
        _toastRemain = TOAST_DURATION;
        _toastClickable = true;
        Debug.Log("[Toast] " + message);
    }

    public void ActivateToastMessageLocalized(string stringID)
    {
        ActivateToastMessage(LocalizeLabel.GetString(stringID));
    }

    public void DeactivateToastMessage()
    {
        // Setting zero stops Update's countdown as well as hiding the toast.
        _toastRemain = 0f;
        if (_toastObj != null)
        {
            _toastObj.SetActive(false);
        }
    }

    /// <summary>The current toast stays until it times out; a tap does not close it.</summary>
    public void DisableClickToastMessage()
    {
        _toastClickable = false;
    }

    /// <summary>Back button: closes a visible toast and reports that it used the press.</summary>
    public bool TryCloseToastMessage()
    {
        if (_toastObj != null && _toastObj.activeSelf)
        {
            DeactivateToastMessage();
            return true;
        }

        return false;
    }

    void OnClickToast()
    {
        if (_toastClickable)
        {
            DeactivateToastMessage();
        }
    }

    #endregion

    #region Web view

    public void WebView_OpenURL(string url, string titleStringID)
    {
        // The flag must be set before OpenWebView, which reads it to choose the buttons.
        _isRegulationWebView = false;
        OpenWebView(url, LocalizeLabel.GetString(titleStringID));
    }

    /// <summary>
    /// Terms of use: closes only through Accept (remembered in AcceptRegulation) or Deny.
    /// </summary>
    public void WebView_OpenURL_Regulation(string url)
    {
        _isRegulationWebView = true;
        OpenWebView(url, string.Empty);
    }

    private void OpenWebView(string url, string title)
    {
        _webViewTitle.text = title;
        _webViewUrl.text = url;
        _webViewObj.SetActive(true);
        // Normal pages show only Close; the terms show only Accept and Deny.
        _webViewObj.transform.Find("BtnClose").gameObject.SetActive(!_isRegulationWebView);
        _webViewObj.transform.Find("BtnAccept").gameObject.SetActive(_isRegulationWebView);
        _webViewObj.transform.Find("BtnDeny").gameObject.SetActive(_isRegulationWebView);
    }

    public bool IsActiveWebView()
    {
        return _webViewObj != null && _webViewObj.activeSelf;
    }

    public bool IsRegulationWebView()
    {
        return IsActiveWebView() && _isRegulationWebView;
    }

    public void CloseWebView()
    {
        _webViewObj.SetActive(false);
        // Both flags reset, so the next open starts as a plain page.
        _isRegulationWebView = false;
        _openDailyWebView = false;
    }

    public void OnClickWebViewClose()
    {
        // The day's notice goes first; the attendance waiting behind it shows once it is closed.
        bool dailyNotice = IsOpenDailyNoticeWebView();
        // The daily-notice state is read above because this call clears the flag.
        CloseWebView();
        if (dailyNotice)
        {
            WindowHome.LoginShowAttendanceWindow();
        }
    }

    public void OnClickWebViewAccept()
    {
        // Stored as 1 under AcceptRegulation; Save writes the prefs to disk immediately.
        PlayerPrefs.SetInt("AcceptRegulation", 1);
        PlayerPrefs.Save();
        CloseWebView();
    }

    /// <summary>Declining the terms ends the game.</summary>
    public void OnClickWebViewDeny()
    {
        CloseWebView();
        Application.Quit();
    }

    /// <summary>The notice opened from the village counts as today's daily notice.</summary>
    public void SetOpenDailyWebView()
    {
        _openDailyWebView = true;
        // Uses local time in the format year, month, day as eight digits.
        PlayerPrefs.SetString(PREF_DAILY_WEBVIEW_DAY, System.DateTime.Now.ToString("yyyyMMdd"));
    }

    public bool IsOpenDailyNoticeWebView()
    {
        // The flag alone is not enough; the web view must still be open.
        return _openDailyWebView && IsActiveWebView();
    }

    #endregion
}
