/*
 * Lists anchor creation errors. NONE is 0, so a default value reads as NONE.
 */
namespace Vuforia
{
    internal enum VuAnchorCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOACTIVATION_FAILED = 2,
        INVALID_DEVICE_POSE_OBSERVER = 3
    }
}
