// Stand-in for Unity's engine settings and services: plain values that start at Unity's
// defaults, and a log that writes each line to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum StackTraceLogType { None, ScriptOnly, Full }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        private static readonly Dictionary<LogType, StackTraceLogType> stackTraceLogTypes = new Dictionary<LogType, StackTraceLogType>();

        public static bool isFocused { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static StackTraceLogType GetStackTraceLogType(LogType logType)
        {
            return stackTraceLogTypes.TryGetValue(logType, out StackTraceLogType value) ? value : StackTraceLogType.ScriptOnly;
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
            stackTraceLogTypes[logType] = stackTraceType;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public static class Time
    {
        public static float unscaledTime { get; set; }
        public static float unscaledDeltaTime { get; set; } = 1f / 60f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
    }

    public static class Physics
    {
        public static bool reuseCollisionCallbacks { get; set; }
    }

    public static class Resources
    {
        /// <summary>Nothing here loads assets, so there is never anything to unload.</summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        /// <summary>Like Unity's log, each line is followed by its stack trace unless that is set to None for its type.</summary>
        private static void Write(LogType logType, object message)
        {
            string prefix = logType == LogType.Log ? "" : logType + ": ";
            Console.WriteLine(prefix + message);
            if (Application.GetStackTraceLogType(logType) == StackTraceLogType.None) return;
            // Skips Write and the Log method that called it.
            foreach (var frame in new System.Diagnostics.StackTrace(2).GetFrames())
            {
                var method = frame.GetMethod();
                // Like ScriptOnly, the runtime's own frames are left out.
                if (method?.DeclaringType != null && !method.DeclaringType.FullName.StartsWith("System.", StringComparison.Ordinal)) Console.WriteLine("  at " + method.DeclaringType.FullName + "." + method.Name);
            }
        }
    }
}
