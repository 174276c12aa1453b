/*
 * Converts a native integer init error code to VuforiaInitError through a fixed table. Codes 0 to
 * 4 map to general errors, 256 to 258 to driver configuration, 512 to 519 to license
 * configuration, and 1296 to 1298 to Android platform errors.
 */
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Core
{
    static class VuforiaInitErrorUtil
    {
        public static VuforiaInitError ToVuforiaInitError(int vuErrorCode)
        {
            // Codes are matched exactly, so values falling between the ranges, such as 5 or 259,
            // hit the default case.
            switch (vuErrorCode)
            {
                case 0: return VuforiaInitError.NONE;
                case 1: return VuforiaInitError.DEVICE_NOT_SUPPORTED;
                case 2: return VuforiaInitError.PERMISSION_ERROR;
                case 3: return VuforiaInitError.LICENSE_ERROR;
                case 4: return VuforiaInitError.INITIALIZATION;
                case 256: return VuforiaInitError.DRIVER_CONFIG_LIBRARY_NOT_FOUND;
                case 257: return VuforiaInitError.DRIVER_CONFIG_LOAD_ERROR;
                case 258: return VuforiaInitError.DRIVER_CONFIG_FEATURE_NOT_SUPPORTED;
                case 512: return VuforiaInitError.LICENSE_CONFIG_MISSING_KEY;
                case 513: return VuforiaInitError.LICENSE_CONFIG_INVALID_KEY;
                case 514: return VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_PERMANENT;
                case 515: return VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_TRANSIENT;
                case 516: return VuforiaInitError.LICENSE_CONFIG_BAD_REQUEST;
                case 517: return VuforiaInitError.LICENSE_CONFIG_KEY_CANCELED;
                case 518: return VuforiaInitError.LICENSE_CONFIG_PRODUCT_TYPE_MISMATCH;
                case 519: return VuforiaInitError.LICENSE_CONFIG_UNKNOWN;
                case 1296: return VuforiaInitError.PLATFORM_ANDROID_CONFIG_INITIALIZATION_ERROR;
                case 1297: return VuforiaInitError.PLATFORM_ANDROID_CONFIG_INVALID_ACTIVITY;
                case 1298: return VuforiaInitError.PLATFORM_ANDROID_CONFIG_INVALID_JAVA_VM;
                // An unlisted code throws instead of mapping to an unknown value, so callers must
                // pass only listed codes or catch the exception.
                default: throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
