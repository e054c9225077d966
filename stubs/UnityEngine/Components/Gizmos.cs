// Stand-in for the Unity engine: Gizmos (editor drawing; draws nothing).
namespace UnityEngine
{
    public static class Gizmos
    {
        static Color s_color = Color.white;

        public static Color color { get { return s_color; } set { s_color = value; } }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
