/*
 * Error and status enums for image targets created from buffers, files, databases and cloud
 * observations. The creation error enums start at NONE 0, while the observation status info starts
 * at NORMAL 1. In VuImageTargetCreationError, the explicit 8 on MEMORY_ALLOCATION_ERROR directly
 * follows DATABASE_XML_REQUIRED at 7, so the numbering stays contiguous.
 */
namespace Vuforia
{
    enum VuImageTargetBufferCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        FEATURE_NOT_SUPPORTED,

        INVALID_DATA,

        INVALID_FORMAT,

        INVALID_SIZE,

        INVALID_TARGET_WIDTH,

        INVALID_TARGET_NAME
    }

    enum VuImageTargetCloudObservationCreationError
    {
        NONE,

        INTERNAL,

        INVALID_SCALE
    }

    enum VuImageTargetCreationError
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

    enum VuImageTargetFileCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        FEATURE_NOT_SUPPORTED,

        FILE_LOAD_ERROR,

        INVALID_TARGET_WIDTH,

        INVALID_TARGET_NAME
    }

    enum VuImageTargetObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        RELOCALIZING
    }
}
