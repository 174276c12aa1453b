/*
 * Tracks upload progress as uploaded-versus-total pairs, counted both in samples and in bytes, all
 * as 64-bit integers.
 */
namespace Vuforia
{
    internal struct VuValidationAreaCaptureUploadProgressInfo
    {
        #region PUBLIC_MEMBER_VARIABLES
        public long NumSamplesUploaded;
        public long NumSamplesTotal;
        public long NumBytesUploaded;
        public long NumBytesTotal;
        #endregion // PUBLIC_MEMBER_VARIABLES
    }
}
