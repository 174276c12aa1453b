namespace Vuforia
{
    /// <summary>
    /// Capture lifecycle stages, starting at 1.
    /// </summary>
    internal enum VuAreaTargetCaptureStatus
    {
        INITIALIZED = 1,
        PREPARING = 2,
        CAPTURING = 3,
        PAUSED = 4,
        STOPPED = 5,
        GENERATING = 6,
        VU_AREA_TARGET_CAPTURE_STATUS_INITIALIZED = INITIALIZED,
        VU_AREA_TARGET_CAPTURE_STATUS_PREPARING = PREPARING,
        VU_AREA_TARGET_CAPTURE_STATUS_CAPTURING = CAPTURING,
        VU_AREA_TARGET_CAPTURE_STATUS_PAUSED = PAUSED,
        VU_AREA_TARGET_CAPTURE_STATUS_STOPPED = STOPPED,
        VU_AREA_TARGET_CAPTURE_STATUS_GENERATING = GENERATING
    }
}
