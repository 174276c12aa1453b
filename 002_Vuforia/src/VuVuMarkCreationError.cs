/*
 * Creation error codes with NONE at 0; MEMORY_ALLOCATION_ERROR's explicit 8 equals the value it
 * would get implicitly.
 */
namespace Vuforia
{
    internal enum VuVuMarkCreationError
    {
        NONE,
        INTERNAL,
        AUTOACTIVATION_FAILED,
        DATABASE_LOAD_ERROR,
        INVALID_TARGET_NAME,
        TARGET_NOT_FOUND,
        INVALID_SCALE,
        DATABASE_XML_REQUIRED,
        MEMORY_ALLOCATION_ERROR = 8
    }
}
