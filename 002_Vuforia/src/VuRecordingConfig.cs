using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Settings of a new recording. The class has the native layout and is passed as
    /// const VuRecordingConfig* to vuSessionRecorderControllerCreateRecording.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuRecordingConfig
    {
        public VuRecordingDataFlags DataFlags = VuRecordingDataFlags.VIDEO;
        public VuRecordingFrameRate FrameRate = VuRecordingFrameRate.AUTO;
        public VuRecordingImageScale Scale = VuRecordingImageScale.AUTO;
        public VuRecordingFormat Format = VuRecordingFormat.DEFAULT;

        /// <summary>
        /// TRUE starts the recording right after creation.
        /// </summary>
        public VuBool Start = VuBool.FALSE;
    }
}
