/*
 * Error codes for creating a capture upload; NONE is the zero default value.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureUploadCreationError
    {
        NONE,
        INTERNAL,
        AUTOSTART_FAILED,
        FEATURE_NOT_SUPPORTED,
        INVALID_SOURCE_DIRECTORY,
        EMPTY_SOURCE_DIRECTORY,
        MISSING_AUTHENTICATION
    }
}
