/*
 * Driver configuration errors start at 256, so DRIVER_CONFIG_FEATURE_NOT_SUPPORTED is 257.
 */
namespace Vuforia
{
    enum VuDriverConfigError
    {
        DRIVER_CONFIG_LOAD_ERROR = 256,

        DRIVER_CONFIG_FEATURE_NOT_SUPPORTED
    }
}
