/*
 * Error codes for creating a validation area from a buffer; NONE is 0, the default value of the
 * enum.
 */
namespace Vuforia
{
    internal enum VuValidationAreaBufferCreationError
    {
        NONE,
        INTERNAL,
        AUTOACTIVATION_FAILED,
        FEATURE_NOT_SUPPORTED_PLATFORM,
        FEATURE_NOT_SUPPORTED_LICENSE,
        PLUGIN_LOAD_ERROR,
        INVALID_AREA_NAME,
        INVALID_DATA,
        INVALID_SIZE
    }
}
