namespace Refit
{
    /// <summary>One prefix for everything the mod writes, so its lines are easy to find in the log.</summary>
    internal static class RefitLog
    {
        private const string Prefix = "[Refit] ";

        /// <summary>
        /// Warn and Error keep the same prefix but go to Unity's warning and error levels.
        /// </summary>
        public static void Info(string message) { UnityEngine.Debug.Log(Prefix + message); }
        public static void Warn(string message) { UnityEngine.Debug.LogWarning(Prefix + message); }
        public static void Error(string message) { UnityEngine.Debug.LogError(Prefix + message); }
    }
}
