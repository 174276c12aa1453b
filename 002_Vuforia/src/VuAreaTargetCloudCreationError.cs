/*
 * Lists cloud area target creation errors, with NONE as 0. Besides target and setup failures, 7 to
 * 11 and 13 cover network and service problems.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCloudCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        AUTOACTIVATION_FAILED = 2,
        FEATURE_NOT_SUPPORTED = 3,
        TARGET_NOT_FOUND = 4,
        REQUIRES_EXTERNAL_POSITIONS = 5,
        AUTHENTICATION_FAILED = 6,
        /// <summary>
        /// Network failures are split by cause across 7 to 11, with NETWORK_ERROR at 11 as the
        /// general case.
        /// </summary>
        NETWORK_TIMEOUT = 7,
        NETWORK_CERTIFICATE_ERROR = 8,
        NETWORK_DOMAIN_NAME_RESOLUTION_FAILED = 9,
        NO_NETWORK_CONNECTION = 10,
        NETWORK_ERROR = 11,
        TARGET_NOT_READY = 12,
        SERVICE_NOT_AVAILABLE = 13,
        SAME_SOURCE_NOT_SUPPORTED = 14,
        INVALID_DEVICE_POSE_OBSERVER = 15
    }
}
