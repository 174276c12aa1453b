/*
 * Lumin platform configuration errors start at 1344 and run to 1346.
 */
namespace Vuforia
{
    enum VuPlatformLuminConfigError
    {
        PLATFORM_LUMIN_CONFIG_INITIALIZATION_ERROR = 1344,

        PLATFORM_LUMIN_CONFIG_INVALID_ACTIVITY,

        PLATFORM_LUMIN_CONFIG_INVALID_JAVA_VM,
    }
}
