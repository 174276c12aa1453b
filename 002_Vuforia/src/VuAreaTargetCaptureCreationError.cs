/*
 * Lists area target capture creation errors. NONE is 0, so a default out value reads as NONE.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCaptureCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOSTART_FAILED = 2,
        FEATURE_NOT_SUPPORTED = 3,
        MULTIPLE_INSTANCES_NOT_SUPPORTED = 4,
        INVALID_DEVICE_POSE_OBSERVER = 5
    }
}
