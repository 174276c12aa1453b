/*
 * Lists video mode presets. DEFAULT is 1, so OPTIMIZE_SPEED is 2 and OPTIMIZE_QUALITY is 3.
 */
namespace Vuforia
{
    internal enum VuCameraVideoModePreset
    {
        DEFAULT = 1,
        OPTIMIZE_SPEED,
        OPTIMIZE_QUALITY
    }
}
