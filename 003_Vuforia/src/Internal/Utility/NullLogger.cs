/*
 * An ILogger whose methods all discard their message and arguments. Use it where logging output
 * should be suppressed entirely.
 */
namespace Vuforia.Internal.Utility
{
    class NullLogger : ILogger
    {
        public void LogDebug(string message) { }
        public void LogInfo(string message) { }
        public void LogWarning(string message) { }
        public void LogError(string message) { }

        public void LogDebug(string message, params object[] args) { }
        public void LogInfo(string message, params object[] args) { }
        public void LogWarning(string message, params object[] args) { }
        public void LogError(string message, params object[] args) { }
    }
}
