/*
 * Declares a recording factory. It exposes default and supported data flags and the default frame
 * rate and image scale, creates recordings with an out error, lists them, and destroys or cleans
 * recorded data in bulk.
 */
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuSessionRecorderController
    {
        VuRecordingDataFlags DefaultDataFlags { get; }
        VuRecordingDataFlags SupportedDataFlags { get; }
        VuRecordingFrameRate DefaultFrameRate { get; }
        VuRecordingImageScale DefaultImageScale { get; }

        IVuRecording CreateRecording(VuRecordingConfig config, out VuRecordingCreationError error);
        IList<IVuRecording> GetRecordings();

        bool DestroyRecordings(bool deleteData);
        bool CleanRecordedData();
    }
}
