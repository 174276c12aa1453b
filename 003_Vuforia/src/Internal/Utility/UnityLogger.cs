/*
 * Sends log calls to Unity's Debug class; debug and info messages both go to Debug.Log, so they
 * look the same in the console.
 */
using UnityEngine;

namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// ILogger implementation that forwards to the Unity Debug class
    /// </summary>
    class UnityLogger : ILogger
    {
        public void LogDebug(string message)
        {
            Debug.Log(message);
        }

        public void LogInfo(string message)
        {
            Debug.Log(message);
        }

        public void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public void LogError(string message)
        {
            Debug.LogError(message);
        }

        public void LogDebug(string message, params object[] args)
        {
            // The args overloads use Unity's format methods, which take string.Format placeholders
            // such as "{0}".
            Debug.LogFormat(message, args);
        }

        public void LogInfo(string message, params object[] args)
        {
            Debug.LogFormat(message, args);
        }

        public void LogWarning(string message, params object[] args)
        {
            Debug.LogWarningFormat(message, args);
        }

        public void LogError(string message, params object[] args)
        {
            Debug.LogErrorFormat(message, args);
        }
    }
}
