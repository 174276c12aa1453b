/*
 * Lists focus modes. NORMAL is set to 2 at the end, while TRIGGERAUTO is 3 and the rest follow
 * implicitly, making FIXED 7.
 */
namespace Vuforia
{
    internal enum VuCameraFocusMode
    {
        UNKNOWN = 1,
        TRIGGERAUTO = 3,
        CONTINUOUSAUTO,
        INFINITY,
        MACRO,
        FIXED,
        NORMAL = 2
    }
}
