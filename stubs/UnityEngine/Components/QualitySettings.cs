// Stand-in for the Unity engine: QualitySettings (values kept).
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_level = s_names.Length - 1;

        public static int antiAliasing { get; set; }

        public static void SetQualityLevel(int index)
        {
            s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
        }
    }
}
