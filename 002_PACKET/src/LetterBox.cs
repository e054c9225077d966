using UnityEngine;

/// <summary>
/// Keeps the game picture at most 16:9 wide and at least 4:3 tall: on screens outside that
/// range the cameras draw into a centred viewport (bars above/below or left/right).
/// </summary>
public class LetterBox : MonoBehaviour
{
    private const float MAX_ASPECT = 16f / 9f;
    private const float MIN_ASPECT = 4f / 3f;

    private static LetterBox _instance;

    private Rect _viewportRect = new Rect(0f, 0f, 1f, 1f);

    public static LetterBox instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LetterBox");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LetterBox>();
                _instance.Calculate();
            }

            return _instance;
        }
    }

    /// <summary>The part of the screen the cameras draw into, in viewport units (0..1).</summary>
    public Rect viewportRect
    {
        get { return _viewportRect; }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Calculate()
    {
        if (Screen.width <= 0 || Screen.height <= 0)
        {
            _viewportRect = new Rect(0f, 0f, 1f, 1f);
            return;
        }

        bool landscape = Screen.width >= Screen.height;
        float aspect = landscape ? (float)Screen.width / Screen.height : (float)Screen.height / Screen.width;
        float scale = 1f;
        if (aspect > MAX_ASPECT)
        {
            scale = MAX_ASPECT / aspect;
        }
        else if (aspect < MIN_ASPECT)
        {
            scale = aspect / MIN_ASPECT;
        }

        if (scale >= 1f)
        {
            _viewportRect = new Rect(0f, 0f, 1f, 1f);
        }
        else if (landscape == (aspect > MAX_ASPECT))
        {
            // Too wide: bars left and right.
            _viewportRect = new Rect((1f - scale) * 0.5f, 0f, scale, 1f);
        }
        else
        {
            // Too tall: bars above and below.
            _viewportRect = new Rect(0f, (1f - scale) * 0.5f, 1f, scale);
        }
    }

    /// <summary>Recomputes the viewport for the screen now and applies it to the scene's cameras.</summary>
    public void Refresh()
    {
        Calculate();
        Camera[] cameras = FindObjectsOfType<Camera>();
        for (int i = 0; i < cameras.Length; ++i)
        {
            ApplyCamera(cameras[i]);
        }
    }

    public void ApplyCamera(Camera cam)
    {
        if (cam != null)
        {
            cam.rect = _viewportRect;
        }
    }
}
