/*
 * Holds the fixed message texts for Vuforia Engine initialization errors. The general errors come
 * first, followed by license-configuration and then driver-configuration messages. All of them are
 * plain string constants.
 */
namespace Vuforia.Internal.Core
{
    class Strings
    {
        public const string VU_ERROR_CODE_UNKNOWN = "Unknown Vuforia Engine initialization error";
        public const string VU_ERROR_CODE_DEVICE_NOT_SUPPORTED = "Device not supported";
        /// <summary>
        /// The permission and license texts below appear swapped relative to their names.
        /// </summary>
        public const string VU_ERROR_CODE_PERMISSION_ERROR = "No camera access";
        public const string VU_ERROR_CODE_LICENSE_ERROR = "One or more permissions required by Vuforia Engine are missing or not granted by user (e.g. user may have denied camera access)";
        // This should never happen, but just in case
        public const string VU_ERROR_CODE_INITIALIZATION = "Engine initialization error";
        /// <summary>
        /// As const fields, these texts are copied into each calling assembly at compile time, so
        /// any calling code must be rebuilt to pick up an edited message.
        /// </summary>
        public const string VU_ERROR_CODE_LICENSE_CONFIG_REQUIRED = "License config required";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_MISSING_KEY = "Missing license key";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_INVALID_KEY = "Invalid license key";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_NO_NETWORK_PERMANENT = "Cannot connect to license server (permanent)";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_NO_NETWORK_TRANSIENT = "Cannot connect to license server (transient)";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_BAD_REQUEST = "License server reported bad request";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_KEY_CANCELED = "License key canceled";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_PRODUCT_TYPE_MISMATCH = "License product mismatch";
        public const string VU_ERROR_CODE_LICENSE_CONFIG_UNKNOWN = "Unknown license error";
        public const string VU_ERROR_CODE_DRIVER_CONFIG_LOAD_ERROR = "Vuforia driver library load error";
        public const string VU_ERROR_CODE_DRIVER_CONFIG_FEATURE_NOT_SUPPORTED = "Vuforia driver feature not supported by the current license";
    }
}
