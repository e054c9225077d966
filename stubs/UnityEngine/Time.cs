// Stand-in for the Unity engine: Time, advanced by the frame loop a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        private static float s_LevelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        // Game time is simulated: real time is the unscaled time of the frames run so far.
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        static Time()
        {
            ResetTime();
        }

        internal static void ResetTime()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            smoothDeltaTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            s_LevelLoadTime = 0f;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
            // No smoothing is done: smoothDeltaTime simply equals deltaTime, whereas Unity
            // averages it over recent frames.
            smoothDeltaTime = deltaTime;
        }

        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixed(float frameDelta)
        {
            deltaTime = frameDelta;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = time;
        }
    }
}
