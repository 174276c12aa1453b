/*
 * Lists exposure modes. UNKNOWN is 1 and the rest follow implicitly, so TRIGGERAUTO is 2 and FIXED
 * is 4.
 */
namespace Vuforia
{
    internal enum VuCameraExposureMode
    {
        UNKNOWN = 1,
        TRIGGERAUTO,
        CONTINUOUSAUTO,
        FIXED
    }
}
