using UnityEngine;

namespace Refit.Features
{
    /// <summary>
    /// Writes info and warning lines to the log without a stack trace, so the
    /// log stays small and cheap to write. Errors and exceptions keep theirs.
    /// Switching off restores the two previous settings.
    /// </summary>
    internal sealed class LogStackTraces : RefitFeature
    {
        private StackTraceLogType previousLog;
        private StackTraceLogType previousWarning;

        public override string Name { get { return "LogStackTraces"; } }
        public override string Title { get { return "Lean log lines"; } }
        public override string Description { get { return "Info and warning lines are logged without a stack trace. Errors and exceptions keep theirs."; } }

        protected override void Enable()
        {
            previousLog = Application.GetStackTraceLogType(LogType.Log);
            previousWarning = Application.GetStackTraceLogType(LogType.Warning);
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
            RefitLog.Info("LogStackTraces: info and warning stack traces off (were " + previousLog + ", " + previousWarning + ")");
        }

        protected override void Disable()
        {
            Application.SetStackTraceLogType(LogType.Log, previousLog);
            Application.SetStackTraceLogType(LogType.Warning, previousWarning);
        }
    }
}
