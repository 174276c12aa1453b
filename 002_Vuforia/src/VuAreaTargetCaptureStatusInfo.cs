/*
 * Lists detail values for capture status, grouped by number range: 1 to 4 during capture, 5 and 6
 * for interruption, 7 to 10 for generation stages, 11 and 12 for generation outcomes, and 13 to 18
 * for generation errors.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCaptureStatusInfo
    {
        NORMAL = 1,
        RELOCALIZING = 2,
        EXCESSIVE_MOTION = 3,
        CAPACITY_WARNING = 4,

        INTERRUPTED = 5,
        SUSPENDED = 6,

        TRACKING_DATA_GENERATION = 7,
        AUTHORING_DATA_GENERATION = 8,
        DEVICE_DATABASE_GENERATION = 9,
        PACKAGE_GENERATION = 10,

        GENERATION_SUCCESS = 11,
        GENERATION_CANCELED = 12,

        /// <summary>
        /// As the enum stands, a test such as value &gt;= 13 selects every generation error, so
        /// appending members changes what such a test selects.
        /// </summary>
        GENERATION_ERROR_INTERNAL = 13,
        GENERATION_ERROR_NO_NETWORK_CONNECTION = 14,
        GENERATION_ERROR_SERVICE_NOT_AVAILABLE = 15,
        GENERATION_ERROR_AUTHORIZATION_FAILED = 16,
        GENERATION_ERROR_MISSING_ALIGNMENT_DATA = 17,
        GENERATION_ERROR_ALIGNMENT_FAILED = 18
    }
}
