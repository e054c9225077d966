using UnityEngine;

/// <summary>
/// The light set-up of a stage (ambient colour, creature rim light, shadows) and the darkening
/// used while a boss appears or a fatal skill plays.
/// </summary>
public class EnvironmentScript : MonoBehaviour
{
    [System.Serializable]
    public class EnvironmentInfo
    {
        public Color CreatureRimLightColor = new Color(0.6f, 0.6f, 0.7f, 1f);
        public float CreatureRimLightRange = 3f;
        public float CreatureRimLightIntensity = 1f;
        public Vector3 CreatureRimLightDirection = new Vector3(0f, 1f, -1f);
        public float ShadowLength = 1f;
        public float ShadowRotation;
    }

    private const float DARK_RATE = 0.4f;
    private const float PITCH_DARK_RATE = 0.1f;

    public static EnvironmentScript Instance { get; private set; }

    public EnvironmentInfo m_stageEnvironment = new EnvironmentInfo();

    private Color _baseAmbient;
    private bool _dark;
    private bool _pitchDark;

    void Awake()
    {
        Instance = this;
        _baseAmbient = RenderSettings.ambientLight;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void EnvironmentToDark(bool dark)
    {
        _dark = dark;
        Apply();
    }

    public void EnvironmentToPitchDark(bool dark)
    {
        _pitchDark = dark;
        Apply();
    }

    /// <summary>
    /// A new base colour of the stage (the zone's object colour).
    /// </summary>
    public void EnvironmentToColor(Color color)
    {
        _baseAmbient = color;
        Apply();
    }

    private void Apply()
    {
        float rate = _pitchDark ? PITCH_DARK_RATE : (_dark ? DARK_RATE : 1f);
        RenderSettings.ambientLight = new Color(_baseAmbient.r * rate, _baseAmbient.g * rate, _baseAmbient.b * rate, _baseAmbient.a);
    }
}
