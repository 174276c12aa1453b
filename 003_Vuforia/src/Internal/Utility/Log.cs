namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// Static class for logging info, warnings and errors.
    /// Uses the Unity Debug class underneath to actually perform the logging.
    /// </summary>
    class Log
    {
        static ILogger sLogger;
        static LogLevel sLogLevel = VuforiaConfiguration.Instance.Vuforia.LogLevel;

        static bool IsErrorLevel => sLogLevel == LogLevel.ALL || sLogLevel == LogLevel.ERROR || sLogLevel == LogLevel.ERROR_AND_WARNING;
        static bool IsWarningLevel => sLogLevel == LogLevel.ALL || sLogLevel == LogLevel.ERROR_AND_WARNING;
        static bool IsInfoLevel => sLogLevel == LogLevel.ALL;
        static bool IsDebugLevel => sLogLevel == LogLevel.ALL;

        internal static ILogger Instance
        {
            private get => sLogger ?? (sLogger = new UnityLogger());
            set => sLogger = value;
        }

        internal static LogLevel LogLevel
        {
            get => sLogLevel;
            set => sLogLevel = value;
        }

        public static void Debug(string message)
        {
#if INTERNAL_DEBUG
            Instance.LogDebug(message);
#endif
        }

        public static void Info(string message)
        {
            if (IsInfoLevel)
                Instance.LogInfo(message);
        }

        public static void Warning(string message)
        {
            if (IsWarningLevel)
                Instance.LogWarning(message);
        }

        public static void Error(string message)
        {
            if (IsErrorLevel)
                Instance.LogError(message);
        }

        public static void Debug(string message, params object[] args)
        {
#if INTERNAL_DEBUG
            Instance.LogDebug(message, args);
#endif
        }

        public static void Info(string message, params object[] args)
        {
            if (IsInfoLevel)
                Instance.LogInfo(message, args);
        }

        public static void Warning(string message, params object[] args)
        {
            if (IsWarningLevel)
                Instance.LogWarning(message, args);
        }

        public static void Error(string message, params object[] args)
        {
            if (IsErrorLevel)
                Instance.LogError(message, args);
        }
    }
}
