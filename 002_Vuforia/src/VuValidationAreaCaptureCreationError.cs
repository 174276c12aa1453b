/*
 * Error codes for starting a validation area capture, with NONE as the zero default value.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureCreationError
    {
        NONE,
        INTERNAL,
        AUTOSTART_FAILED,
        FEATURE_NOT_SUPPORTED,
        INVALID_VALIDATION_AREA_OBSERVER,
        INVALID_CAPTURE_DIRECTORY,
        INVALID_SESSION_ID
    }
}
