/*
 * Lists the reasons mesh area target creation can fail; the deprecated MESH_FILE_LOAD_ERROR and
 * MESH_LOAD_ERROR both equal 4, so they compare equal.
 */
namespace Vuforia
{
    enum VuMeshAreaTargetCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        INVALID_OBSERVER,

        [System.Obsolete("This error is DEPRECATED, use MESH_LOAD_ERROR.")]
        MESH_FILE_LOAD_ERROR,

        MESH_LOAD_ERROR = 4,

        SAME_SOURCE_NOT_SUPPORTED
    }
}
