/*
 * Declares a recording with a path and a status. It starts with an out start error, stops, and is
 * destroyed with a choice of whether to delete its data.
 */
namespace Vuforia
{
    internal interface IVuRecording
    {
        string Path { get; }
        VuRecordingStatus Status { get; }
        VuRecordingStatusInfo StatusInfo { get; }

        bool Start(out VuRecordingStartError error);
        bool Stop();
        bool Destroy(bool deleteData);
    }
}
