// Stand-in for the Unity engine: Random (one shared generator).
namespace UnityEngine
{
    /// <summary>
    /// Draws every value from one unseeded System.Random, whose sequences differ from Unity's
    /// generator.
    /// </summary>
    public static class Random
    {
        static readonly System.Random s_rng = new System.Random();

        // 0..1 inclusive, as Unity's value.
        public static float value { get { return (float)(s_rng.Next(0, 16777217) / 16777216.0); } }

        // Float range includes max; int range excludes max (returns min when max <= min).
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return s_rng.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = (float)(s_rng.NextDouble() * 2.0 * System.Math.PI);
                float r = Mathf.Sqrt((float)s_rng.NextDouble());
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        /// <summary>
        /// Private here, though Unity exposes onUnitSphere publicly.
        /// </summary>
        static Vector3 onUnitSphere
        {
            get
            {
                float z = (float)(s_rng.NextDouble() * 2.0 - 1.0);
                float a = (float)(s_rng.NextDouble() * 2.0 * System.Math.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow((float)s_rng.NextDouble(), 1f / 3f); }
        }
    }
}
