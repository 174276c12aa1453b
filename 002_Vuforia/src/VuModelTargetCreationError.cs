/*
 * Lists the reasons model target creation can fail, numbered contiguously from 0 through 8, with
 * MEMORY_ALLOCATION_ERROR last.
 */
namespace Vuforia
{
    enum VuModelTargetCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        DATABASE_LOAD_ERROR,

        INVALID_TARGET_NAME,

        TARGET_NOT_FOUND,

        INVALID_SCALE,

        INVALID_GUIDE_VIEW_NAME,

        MEMORY_ALLOCATION_ERROR = 8
    }
}
