/*
 * Declares a capture that is driven by Start, Pause, Resume and Stop. It exposes status, progress,
 * a capture directory, a session id and a guided flag, and Destroy can delete the captured data.
 */
namespace Vuforia
{
    internal interface IVuValidationAreaCapture
    {
        bool Start();
        /// <summary>
        /// Stop takes a label name, while Start, Pause and Resume take nothing.
        /// </summary>
        bool Stop(string labelName);
        bool Pause();
        bool Resume();

        bool Destroy(bool deleteData);

        VuValidationAreaCaptureStatus Status { get; }
        VuValidationAreaCaptureStatusInfo StatusInfo { get; }
        VuValidationAreaCaptureProgressInfo ProgressInfo { get; }
        string CaptureDirectory { get; }
        string SessionId { get; }
        bool IsMarkedAsGuided { get; }
    }
}
