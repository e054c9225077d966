// Stand-in for the Unity engine: Debug, logging to the console (EngineLoop.LogWriter).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            // Each message goes to one text writer with a kind prefix and no stack trace, unlike
            // Unity, which records the log type separately and keeps a stack trace.
            string text = message == null ? "Null" : message.ToString();
            lock (EngineLoop.Exceptions)
            {
                (EngineLoop.LogWriter ?? Console.Out).WriteLine(kind == null ? text : kind + ": " + text);
            }
        }

        public static void Log(object message)
        {
            Write(null, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            EngineLoop.ErrorCount++;
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            EngineLoop.ErrorCount++;
            lock (EngineLoop.Exceptions)
            {
                EngineLoop.Exceptions.Add(exception);
            }
            Write("Exception", exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }
    }
}
