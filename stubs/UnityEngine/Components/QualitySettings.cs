// Stand-in for the Unity engine: QualitySettings (values kept).
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_level = s_names.Length - 1;

        public static int antiAliasing { get; set; }

        public static int GetQualityLevel() { return s_level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
        }
    }
}
