namespace Vuforia
{
    public enum VuforiaEngineError
    {
        INVALID_LICENSE = 0x600,
        /// <summary>
        /// Follows INVALID_LICENSE, so its value is 0x601, which ToVuforiaEngineError depends on.
        /// </summary>
        CAMERA_DEVICE_LOST,
    }
} // namespace Vuforia
