/*
 * Detail codes for capture status, numbered from NORMAL = 1.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureStatusInfo
    {
        NORMAL = 1,
        VALIDATION_AREA_NOT_ACTIVE,
        VALIDATION_AREA_ASSOCIATED_OBSERVER_NOT_OBSERVED,
        VALIDATION_AREA_NOT_VISIBLE,
        EXCESSIVE_MOTION,
        MOTION_NEEDED,
        /// <summary>
        /// The explicit 7 equals the implicit next value, so the later members run 8 to 11.
        /// </summary>
        SUSPENDED = 7,
        SUCCESS,
        ERROR_INTERNAL,
        ERROR_VALIDATION_AREA_DESTROYED,
        ERROR_INSUFFICIENT_FREE_SPACE
    }
}
