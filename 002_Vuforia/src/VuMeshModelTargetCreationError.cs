/*
 * Lists the reasons mesh model target creation can fail; SAME_SOURCE_NOT_SUPPORTED is pinned at 5,
 * which leaves 4 undeclared.
 */
namespace Vuforia
{
    enum VuMeshModelTargetCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        INVALID_OBSERVER,

        SAME_SOURCE_NOT_SUPPORTED = 5
    }
}
