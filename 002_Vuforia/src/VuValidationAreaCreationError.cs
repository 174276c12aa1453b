/*
 * Error codes for creating a validation area; NONE is the zero default.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCreationError
    {
        NONE,
        INTERNAL,
        AUTOACTIVATION_FAILED,
        DATABASE_LOAD_ERROR,
        INVALID_AREA_NAME,
        INVALID_AREA_NOT_FOUND
    }
}
