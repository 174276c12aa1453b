/*
 * iOS platform configuration errors start at 1360, so INVALID_APP_GROUP is 1361.
 */
namespace Vuforia
{
    enum VuPlatformiOSConfigError
    {
        PLATFORM_IOS_CONFIG_INITIALIZATION_ERROR = 1360,

        PLATFORM_IOS_CONFIG_INVALID_APP_GROUP
    }
}
