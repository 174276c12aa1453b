// Stand-in for Unity: Debug, the console log.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message to the console with its level ("[Log] ...", "[Warning] ...",
    /// "[Error] ...", "[Exception] ...") and raises Player.Logged.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Player.Log("Log", Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Player.Log("Log", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Player.Log("Warning", Text(message));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Player.Log("Warning", string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Player.Log("Error", Text(message));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Player.Log("Error", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Player.Log("Exception", exception.ToString());
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
