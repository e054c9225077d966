// Stand-in for the Unity engine: RenderSettings (scene lighting and fog values kept).
namespace UnityEngine
{
    public static class RenderSettings
    {
        static Color s_ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        static float s_ambientIntensity = 1f;
        static Color s_fogColor = Color.gray;

        public static Color ambientLight { get { return s_ambientLight; } set { s_ambientLight = value; } }
        public static float ambientIntensity { get { return s_ambientIntensity; } set { s_ambientIntensity = value; } }
        public static bool fog { get; set; }
        public static Color fogColor { get { return s_fogColor; } set { s_fogColor = value; } }
    }
}
