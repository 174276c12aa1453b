namespace Vuforia
{
    using Vuforia.Internal;

    public enum LogLevel
    {
        /// <summary>
        /// Shows all logs
        /// </summary>
        ALL,
        /// <summary>
        /// Show logs of level warning or greater
        /// </summary>
        ERROR_AND_WARNING,
        /// <summary>
        /// Show only error logs
        /// </summary>
        ERROR,
        /// <summary>
        /// Show no logs
        /// </summary>
        NONE
    }
}
