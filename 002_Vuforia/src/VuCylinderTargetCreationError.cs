/*
 * Lists the reasons cylinder target creation can fail; the explicit 8 on the last member directly
 * follows DATABASE_XML_REQUIRED at 7.
 */
namespace Vuforia
{
    enum VuCylinderTargetCreationError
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
