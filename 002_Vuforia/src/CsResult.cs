namespace Vuforia
{
    internal enum CsResult
    {
        ERROR_FAILURE = 0,
        /// <summary>
        /// OK and CS_RESULT_SUCCESS are two spellings of success that callers test alike, so they
        /// share one value; a default-initialized CsResult reads as failure.
        /// </summary>
        OK = 1,
        CS_RESULT_SUCCESS = OK
    }
}
