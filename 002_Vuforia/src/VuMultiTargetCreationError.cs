/*
 * Lists the reasons multi target creation can fail; the explicit 7 directly follows ASSEMBLY_ERROR
 * at 6.
 */
namespace Vuforia
{
    enum VuMultiTargetCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        DATABASE_LOAD_ERROR,

        INVALID_TARGET_NAME,

        TARGET_NOT_FOUND,

        ASSEMBLY_ERROR,

        MEMORY_ALLOCATION_ERROR = 7
    }
}
