/*
 * Detail codes for upload status, from NORMAL = 1 to ERROR_AUTHORIZATION_FAILED = 6.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureUploadStatusInfo
    {
        NORMAL = 1,
        SUCCESS,
        CANCELED,
        ERROR_INTERNAL,
        ERROR_NO_NETWORK_CONNECTION,
        ERROR_AUTHORIZATION_FAILED
    }
}
