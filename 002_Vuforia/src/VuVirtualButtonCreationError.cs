namespace Vuforia
{
    /// <summary>
    /// NONE is 0 and means success.
    /// </summary>
    internal enum VuVirtualButtonCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOACTIVATION_FAILED = 2,
        INVALID_OBSERVER = 3,
        INVALID_AREA = 4
    }
}
