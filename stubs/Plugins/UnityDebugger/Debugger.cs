// Stand-in for the UnityDebugger logging wrapper: forwards to UnityEngine.Debug, honouring LogLevel.
using UnityEngine;

namespace UnityDebugger
{
    // A level lets through messages at or above it.
    public enum LogLevel
    {
        All,
        Log,
        Warning,
        Error,
        Off
    }

    public static class Debugger
    {
        public static LogLevel LogLevel { get; set; }

        public static void Log(object message)
        {
            if (LogLevel <= LogLevel.Log)
            {
                Debug.Log(message);
            }
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            if (LogLevel <= LogLevel.Warning)
            {
                Debug.LogWarning(message);
            }
        }

        public static void LogWarning(object message, Object context)
        {
            if (LogLevel <= LogLevel.Warning)
            {
                Debug.LogWarning(message, context);
            }
        }

        public static void LogError(object message)
        {
            if (LogLevel <= LogLevel.Error)
            {
                Debug.LogError(message);
            }
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + message);
            }
        }

        // Called both as Debugger.AssertNotNull(obj, ...) and as obj.AssertNotNull(...).
        // A destroyed engine object counts as null.
        public static void AssertNotNull(this object obj, string name, Object context)
        {
            if (obj == null || (obj is Object unityObject && unityObject == null))
            {
                LogError("Assertion failed: " + name + " is null", context);
            }
        }
    }
}
