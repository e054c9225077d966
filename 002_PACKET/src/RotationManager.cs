using UnityEngine;

/// <summary>
/// Tracks the screen orientation, tells listeners when it changes and sizes NGUI roots so that
/// layouts designed for 1280x720 (landscape) or 720x1280 (portrait) fit the screen.
/// </summary>
public class RotationManager : MonoBehaviour
{
    public delegate void OrientationChangedListener();

    public enum GraphicLevel
    {
        High,
        Middle,
        Low,
    }

    public const int BASE_WIDTH = 1280;
    public const int BASE_HEIGHT = 720;
    private const string PREF_LOCK_ROTATION = "LOCK_ROTATION";

    private static RotationManager _instance;

    public OrientationChangedListener OnOrientationChanged;

    private bool _isLandscape = true;
    private bool _isLockRotation = false;
    private int _uirootWidth = BASE_WIDTH;
    private int _uirootHeight = BASE_HEIGHT;
    private GraphicLevel _graphicLevel = GraphicLevel.High;

    public static RotationManager Instance
    {
        get { return _instance; }
    }

    public bool isLandscape
    {
        get { return _isLandscape; }
    }

    public bool isLockRotation
    {
        get { return _isLockRotation; }
    }

    public int uirootWidth
    {
        get { return _uirootWidth; }
    }

    public int uirootHeight
    {
        get { return _uirootHeight; }
    }

    /// <summary>Screen pixels to UI-root units, horizontally.</summary>
    public float widthRatio
    {
        get { return Screen.width > 0 ? (float)_uirootWidth / Screen.width : 1f; }
    }

    public float heightRatio
    {
        get { return Screen.height > 0 ? (float)_uirootHeight / Screen.height : 1f; }
    }

    public GraphicLevel graphicLevel
    {
        get { return _graphicLevel; }
    }

    void Awake()
    {
        _instance = this;
        _isLandscape = ReadScreenIsLandscape();
        SetUIRootResolution();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Update()
    {
        // While unlocked, follow the device; a change re-lays the UI out through the listeners.
        if (_isLockRotation)
        {
            return;
        }

        bool landscape = ReadScreenIsLandscape();
        if (landscape != _isLandscape)
        {
            _isLandscape = landscape;
            OrientationChanged();
        }
    }

    private static bool ReadScreenIsLandscape()
    {
        return Screen.width >= Screen.height;
    }

    /// <summary>
    /// Recomputes the UI-root size for the current orientation and calls every listener.
    /// </summary>
    public void OrientationChanged()
    {
        SetUIRootResolution();

        if (OnOrientationChanged != null)
        {
            OnOrientationChanged();
        }
    }

    /// <summary>
    /// The UI root keeps the design height (720 landscape, 1280 portrait) and widens or narrows
    /// with the screen's aspect, so wide screens get a wider root.
    /// </summary>
    public void SetUIRootResolution()
    {
        int baseHeight = _isLandscape ? BASE_HEIGHT : BASE_WIDTH;
        int baseWidth = _isLandscape ? BASE_WIDTH : BASE_HEIGHT;
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        if (!_isLandscape && screenWidth > screenHeight)
        {
            int swap = screenWidth;
            screenWidth = screenHeight;
            screenHeight = swap;
        }

        if (screenWidth <= 0 || screenHeight <= 0)
        {
            _uirootWidth = baseWidth;
            _uirootHeight = baseHeight;
            return;
        }

        _uirootHeight = baseHeight;
        _uirootWidth = Mathf.RoundToInt(baseHeight * (float)screenWidth / screenHeight);
    }

    public void SetUIRootProperties(UIRoot root)
    {
        if (root == null)
        {
            return;
        }

        SetUIRootResolution();
        root.manualWidth = _uirootWidth;
        root.manualHeight = _uirootHeight;
    }

    /// <summary>Sizes a root that always stays landscape (tutorial screen, login).</summary>
    public void SetUIRootPropertiesLandscape(UIRoot root)
    {
        if (root == null)
        {
            return;
        }

        int width = Mathf.Max(Screen.width, Screen.height);
        int height = Mathf.Min(Screen.width, Screen.height);
        root.manualHeight = BASE_HEIGHT;
        root.manualWidth = height > 0 ? Mathf.RoundToInt(BASE_HEIGHT * (float)width / height) : BASE_WIDTH;
    }

    /// <summary>
    /// Scales a position laid out for the base resolution to the current UI root.
    /// </summary>
    public Vector3 CalcPosScreenRatio(float x, float y)
    {
        float baseWidth = _isLandscape ? BASE_WIDTH : BASE_HEIGHT;
        float baseHeight = _isLandscape ? BASE_HEIGHT : BASE_WIDTH;
        return new Vector3(x * _uirootWidth / baseWidth, y * _uirootHeight / baseHeight, 0f);
    }

    public void SetLockRotation(bool lockRotation, bool savePref)
    {
        _isLockRotation = lockRotation;
        if (lockRotation)
        {
            // A locked game always runs landscape.
            if (!_isLandscape)
            {
                _isLandscape = true;
                OrientationChanged();
            }
        }

        if (savePref)
        {
            SavePrefLockRotation();
        }
    }

    public void SetAutoRotation(bool savePref = false)
    {
        _isLockRotation = false;
        if (savePref)
        {
            SavePrefLockRotation();
        }
    }

    /// <summary>Locks in whatever orientation the screen has now, without saving it.</summary>
    public void LockCurrentRotationInstant()
    {
        _isLandscape = ReadScreenIsLandscape();
        _isLockRotation = true;
    }

    public void LockCurrentRotationSavePref()
    {
        LockCurrentRotationInstant();
        SavePrefLockRotation();
    }

    public void SavePrefLockRotation()
    {
        PlayerPrefs.SetInt(PREF_LOCK_ROTATION, _isLockRotation ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>1 when the player chose to lock rotation, 0 otherwise.</summary>
    public int GetPrefLockRotation()
    {
        return PlayerPrefs.GetInt(PREF_LOCK_ROTATION, 0);
    }

    public void RestoreLockRotationByPref()
    {
        if (GetPrefLockRotation() == 1)
        {
            LockCurrentRotationInstant();
        }
        else
        {
            SetAutoRotation();
        }
    }

    public void SetGraphicLevel(GraphicLevel level)
    {
        _graphicLevel = level;
    }
}
