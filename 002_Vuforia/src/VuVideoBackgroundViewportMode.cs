/*
 * Video background viewport modes 1 to 4; PLATFORM_NATIVE's explicit 4 matches the implicit
 * sequence.
 */
namespace Vuforia
{
    internal enum VuVideoBackgroundViewportMode
    {
        SCALE_TO_FILL = 1,
        SCALE_TO_FIT,
        NATIVE_VIDEO,
        PLATFORM_NATIVE = 4
    }
}
