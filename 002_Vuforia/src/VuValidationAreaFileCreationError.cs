/*
 * Error codes for creating a validation area from a file; NONE is 0, the enum's default value.
 */
namespace Vuforia
{
    internal enum VuValidationAreaFileCreationError
    {
        NONE,
        INTERNAL,
        AUTOACTIVATION_FAILED,
        FEATURE_NOT_SUPPORTED_PLATFORM,
        FEATURE_NOT_SUPPORTED_LICENSE,
        PLUGIN_LOAD_ERROR,
        INVALID_AREA_NAME,
        FILE_LOAD_ERROR
    }
}
