namespace Vuforia
{
    /// <summary>
    /// Why a capture could not be created. Mirrors VuAreaTargetCaptureCreationError.
    /// </summary>
    public enum AreaTargetCaptureCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOSTART_FAILED = 2,
        FEATURE_NOT_SUPPORTED = 3,
        MULTIPLE_INSTANCES_NOT_SUPPORTED = 4,
        INVALID_DEVICE_POSE_OBSERVER = 5
    }

    /// <summary>
    /// Why the generation of a target could not start. Mirrors VuAreaTargetCaptureGenerationError.
    /// </summary>
    public enum AreaTargetCaptureGenerationError
    {
        NONE = 0,
        INTERNAL = 1,
        ENGINE_NOT_RUNNING = 2,
        INVALID_STATUS = 3,
        INSUFFICIENT_DATA = 4,
        MISSING_AUTHENTICATION = 5,
        INVALID_OUTPUT_DIRECTORY = 6,
        INVALID_TARGET_NAME = 7,
        AUTHORING_FILES_GENERATION_REQUIRED = 8,
        DATABASE_GENERATION_REQUIRED = 9
    }

    /// <summary>
    /// The life cycle of a capture. Mirrors VuAreaTargetCaptureStatus.
    /// </summary>
    public enum AreaTargetCaptureStatus
    {
        INITIALIZED = 1,
        PREPARING = 2,
        CAPTURING = 3,
        PAUSED = 4,
        STOPPED = 5,
        GENERATING = 6
    }

    /// <summary>
    /// Details of the status: capture conditions, generation steps and generation results. Mirrors
    /// VuAreaTargetCaptureStatusInfo.
    /// </summary>
    public enum AreaTargetCaptureStatusInfo
    {
        NORMAL = 1,
        RELOCALIZING = 2,
        EXCESSIVE_MOTION = 3,
        CAPACITY_WARNING = 4,
        INTERRUPTED = 5,
        SUSPENDED = 6,
        TRACKING_DATA_GENERATION = 7,
        AUTHORING_DATA_GENERATION = 8,
        DEVICE_DATABASE_GENERATION = 9,
        PACKAGE_GENERATION = 10,
        GENERATION_SUCCESS = 11,
        GENERATION_CANCELED = 12,
        GENERATION_ERROR_INTERNAL = 13,
        GENERATION_ERROR_NO_NETWORK_CONNECTION = 14,
        GENERATION_ERROR_SERVICE_NOT_AVAILABLE = 15,
        GENERATION_ERROR_AUTHORIZATION_FAILED = 16
    }
}
