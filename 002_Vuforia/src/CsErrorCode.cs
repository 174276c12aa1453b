namespace Vuforia
{
    /// <summary>
    /// Why loading tiles or scenes failed: the file could not be read, or its content is not valid.
    /// </summary>
    internal enum CsErrorCode
    {
        ERROR_CODE_NONE = 0,
        ERROR_CODE_FILE_LOAD_FAILED = 1,
        ERROR_CODE_INVALID_FORMAT = 2
    }
}
