/*
 * Declares an upload that can be started, cancelled and destroyed, each returning a bool, and that
 * exposes status and progress info.
 */
namespace Vuforia
{
    internal interface IVuValidationAreaCaptureUpload
    {
        bool Start();
        bool Cancel();
        bool Destroy();

        VuValidationAreaCaptureUploadStatus Status { get; }
        VuValidationAreaCaptureUploadStatusInfo StatusInfo { get; }
        VuValidationAreaCaptureUploadProgressInfo ProgressInfo { get; }
    }
}
