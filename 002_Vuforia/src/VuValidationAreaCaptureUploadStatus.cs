/*
 * Upload states numbered implicitly from INITIALIZED = 1 to STOPPED = 4.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureUploadStatus
    {
        INITIALIZED = 1,
        SCHEDULED,
        UPLOADING,
        STOPPED
    }
}
