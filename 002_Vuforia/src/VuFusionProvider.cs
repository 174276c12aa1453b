/*
 * The fusion provider platform and type enums both start at 1; the explicit 5 on OPEN_GL directly
 * follows PLATFORM_SENSOR_FUSION at 4.
 */
namespace Vuforia
{
    enum VuFusionProviderPlatformType
    {
        UNKNOWN = 1,

        ARKIT,

        ARCORE,

        WINDOWS_HOLOGRAPHIC,

        LUMIN,

        EXTERNAL
    }

    enum VuFusionProviderType
    {
        UNKNOWN = 1,

        VISION_ONLY,

        SENSOR_FUSION,

        PLATFORM_SENSOR_FUSION,

        OPEN_GL = 5
    }
}
