namespace Vuforia
{
    internal enum CsResult
    {
        ERROR_FAILURE = 0,
        /// <summary>
        /// A default-initialized CsResult reads as failure.
        /// </summary>
        OK = 1
    }
}
