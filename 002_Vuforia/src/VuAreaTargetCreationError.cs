/*
 * Lists local area target creation errors, with NONE as 0. Values 5 to 8 cover database loading
 * and target lookup.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOACTIVATION_FAILED = 2,
        FEATURE_NOT_SUPPORTED = 3,
        INVALID_DEVICE_POSE_OBSERVER = 4,
        DATABASE_LOAD_ERROR = 5,
        INVALID_TARGET_NAME = 6,
        TARGET_NOT_FOUND = 7,
        REQUIRES_EXTERNAL_POSITIONS = 8
    }
}
