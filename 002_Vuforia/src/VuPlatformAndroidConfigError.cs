/*
 * Android platform configuration errors start at 1296, so INVALID_JAVA_VM is 1298.
 */
namespace Vuforia
{
    enum VuPlatformAndroidConfigError
    {
        PLATFORM_ANDROID_CONFIG_INITIALIZATION_ERROR = 1296,

        PLATFORM_ANDROID_CONFIG_INVALID_ACTIVITY,

        PLATFORM_ANDROID_CONFIG_INVALID_JAVA_VM,
    }
}
