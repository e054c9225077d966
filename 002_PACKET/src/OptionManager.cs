/*
 * Keeps three player options (frame rate, graphics level and anti-aliasing) as small integer codes
 * in PlayerPrefs and turns each code into Unity settings. Awake reads all three with fallbacks and
 * applies them. The SavePref methods store a new code and apply it when asked. The graphics code
 * also sets the quality level, a village user count, and the RotationManager level when one
 * exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 옵션설정을 관리합니다. 어느 씬에서나 이 인스턴스에 접근할수 있습니다.
/// </summary>
public class OptionManager : MonoBehaviour {

	public const string KEY_OPTION_GRAPHICS = "option_graphics";
	public const string KEY_OPTION_FPS = "option_fps";
	public const string KEY_OPTION_ANTI_ALIASING = "option_anti_aliasing";

	static OptionManager _instance;
	
	/// <summary>
	/// 인스턴스에 접근할수 있습니다.
	/// </summary>
	/// <value>The instance.</value>
	public static OptionManager instance {
		// Looks for an existing OptionManager in the loaded scenes first and only builds a new
		// GameObject when none is found, so the getter never returns null.
		get {
			// 만약 인스턴스가 비어있다면,  
			if(_instance == null)
			{
				// 인스턴스를 찾아보고,   
				_instance = FindObjectOfType(typeof(OptionManager)) as OptionManager;
				
				// 만약 찾지 못했다면 강제로 생성합니다.
				if(_instance == null)
				{
					_instance = new GameObject("OptionManager", typeof(OptionManager)).GetComponent<OptionManager>();
				}
			}
			
			// 인스턴스를 반환합니다.  
			return _instance;
		}
	}

    /// <summary>
    /// These are the option codes as read from or written to PlayerPrefs; setting them directly
    /// neither saves nor applies anything.
    /// </summary>
    public int optionFPS { get; set; }
    public int optionAntiAliasing { get; set; }
    public int optionGraphics { get; set; }

    // optionGraphics values: 0 high, 1 normal, 2 low (see ApplyGraphics).
    public static class GraphicsOption
    {
        public const int NORMAL = 1;
        public const int LOW = 2;
    }

    /// <summary>
    /// Only ApplyGraphics sets this: 12 for code 0, 8 for code 1 and 5 for code 2. It stays 0 until
    /// a known code has been applied.
    /// </summary>
    public int villageUserCount { get; private set; }

	// 모든 초기화가 이루어지기 전에 호출된다. 
	void Awake () {
        // Anti-aliasing loads after graphics because SetQualityLevel switches to that level's
        // settings, including its anti-aliasing, which would otherwise replace the saved choice.
        LoadPrefFPS(true);
        LoadPrefGraphics(true);
        LoadPrefAntiAliasing(true);
	}

	/// <summary>
	/// Returns the shared instance, which may be a different object from the one this is called on.
	/// </summary>
	public OptionManager GetInstance()
	{
		return instance;
	}

    public void SavePrefFPS( int value, bool applyOption )
    {
        optionFPS = value;
        PlayerPrefs.SetInt(KEY_OPTION_FPS, value);
        if (applyOption)
            ApplyFPS();
    }

    public void SavePrefAntiAliasing(int value, bool applyOption)
    {
        optionAntiAliasing = value;
        PlayerPrefs.SetInt(KEY_OPTION_ANTI_ALIASING, value);
        if (applyOption)
            ApplyAntiAliasing();
    }

    public void SavePrefGraphics( int value, bool applyOption )
    {
        optionGraphics = value;
        PlayerPrefs.SetInt(KEY_OPTION_GRAPHICS, value);
        if (applyOption)
        {
            // Anti-aliasing is applied again after the quality level changes, because the new
            // level brings its own anti-aliasing value.
            ApplyGraphics();
            ApplyAntiAliasing();
        }
    }
    void LoadPrefFPS(bool applyOption)
    {
        // With nothing saved the code is 1, which ApplyFPS turns into 24 frames per second.
        // Graphics also default to 1 (user count 8, quality level 0), and anti-aliasing defaults
        // to 0.
        optionFPS = PlayerPrefs.GetInt(KEY_OPTION_FPS, 1);
        if (applyOption)
            ApplyFPS();
    }

    void LoadPrefAntiAliasing( bool applyOption )
    {
        optionAntiAliasing = PlayerPrefs.GetInt(KEY_OPTION_ANTI_ALIASING, 0);
        if (applyOption)
            ApplyAntiAliasing();
    }

    void LoadPrefGraphics( bool applyOption )
    {
        optionGraphics = PlayerPrefs.GetInt(KEY_OPTION_GRAPHICS, 1);
        if (applyOption)
            ApplyGraphics();
    }

    void ApplyFPS()
    {
        // Code 0 gives 30 fps, and codes 1 and 2 both give 24. Any other code leaves the current
        // target frame rate unchanged.
        switch (optionFPS)
        {
            case 0:
                Application.targetFrameRate = 30;
                break;
            case 1:
                Application.targetFrameRate = 24;
                break;
            case 2:
                Application.targetFrameRate = 24;
                break;
            default:
                break;
        }
    }

    void ApplyAntiAliasing()
    {
        // Codes 0, 1 and 2 become 0, 2 and 4 samples; any other code leaves the current setting.
        switch (optionAntiAliasing)
        {
            case 0:
                QualitySettings.antiAliasing = 0;
                break;
            case 1:
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                QualitySettings.antiAliasing = 4;
                break;
        }
    }

    void ApplyGraphics()
    {
        // Each level sets the user count, then the RotationManager level if that singleton exists,
        // then the quality level (0 for high and normal, 1 for low). Unknown codes change nothing.
        switch( optionGraphics )
        {
            case 0:
                villageUserCount = 12;

                if (RotationManager.Instance != null) 
                {
                    RotationManager.Instance.SetGraphicLevel(RotationManager.GraphicLevel.High);
                }
                QualitySettings.SetQualityLevel(0);
                break;
            
            case 1:
                villageUserCount = 8;
           

                if (RotationManager.Instance != null) 
                {
                    RotationManager.Instance.SetGraphicLevel(RotationManager.GraphicLevel.Middle);
                }
                QualitySettings.SetQualityLevel(0);
                break;

            case 2:
                villageUserCount = 5;


                if (RotationManager.Instance != null) 
                {
                    RotationManager.Instance.SetGraphicLevel(RotationManager.GraphicLevel.Low);
                }
                QualitySettings.SetQualityLevel(1);
                break;

            default :
                break;
        }
    }
}
