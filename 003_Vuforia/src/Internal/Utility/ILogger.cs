namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// The sink that Log writes to; the params overloads take a format string.
    /// </summary>
    interface ILogger
    {
        void LogDebug(string message);
        void LogInfo(string message);
        void LogWarning(string message);
        void LogError(string message);

        void LogDebug(string message, params object[] args);
        void LogInfo(string message, params object[] args);
        void LogWarning(string message, params object[] args);
        void LogError(string message, params object[] args);
    }
}
