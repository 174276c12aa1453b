/*
 * Reports capture progress as one 64-bit count of captured samples.
 */
namespace Vuforia
{
    internal struct VuValidationAreaCaptureProgressInfo
    {
        #region PUBLIC_MEMBER_VARIABLES
        public long NumSamplesCaptured;
        #endregion // PUBLIC_MEMBER_VARIABLES
    }
}
