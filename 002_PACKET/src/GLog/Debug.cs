namespace GLog
{
    /// <summary>
    /// The game's log hooks. Each is a delegate field so a build can silence or redirect one
    /// channel; by default they write through the engine's console log.
    /// </summary>
    public static class Debug
    {
        public static GameLogHandler.LogFunction Log = new GameLogHandler.LogFunction(UnityEngine.Debug.Log);
        public static GameLogHandler.LogFunction LogWarning = new GameLogHandler.LogFunction(UnityEngine.Debug.LogWarning);
        public static GameLogHandler.LogFunction LogError = new GameLogHandler.LogFunction(UnityEngine.Debug.LogError);
    }
}
