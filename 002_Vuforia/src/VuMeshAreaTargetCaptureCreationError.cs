/*
 * Lists the reasons mesh area target capture creation can fail, numbered 0 through 5.
 */
namespace Vuforia
{
    enum VuMeshAreaTargetCaptureCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        FEATURE_NOT_SUPPORTED,

        INVALID_CAPTURE,

        SAME_SOURCE_NOT_SUPPORTED
    }
}
