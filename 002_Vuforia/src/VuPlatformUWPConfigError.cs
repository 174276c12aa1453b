/*
 * The single UWP platform configuration error has the value 1328.
 */
namespace Vuforia
{
    enum VuPlatformUWPConfigError
    {
        PLATFORM_UWP_CONFIG_INITIALIZATION_ERROR = 1328
    }
}
