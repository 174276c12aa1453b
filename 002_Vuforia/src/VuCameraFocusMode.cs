namespace Vuforia
{
    /// <summary>
    /// Values start at 3 after UNKNOWN; FIXED is 7.
    /// </summary>
    internal enum VuCameraFocusMode
    {
        UNKNOWN = 1,
        TRIGGERAUTO = 3,
        CONTINUOUSAUTO,
        INFINITY,
        MACRO,
        FIXED,
        NORMAL = 2,
        VU_CAMERA_FOCUS_MODE_NORMAL = NORMAL,
        VU_CAMERA_FOCUS_MODE_TRIGGERAUTO = TRIGGERAUTO,
        VU_CAMERA_FOCUS_MODE_CONTINUOUSAUTO = CONTINUOUSAUTO,
        VU_CAMERA_FOCUS_MODE_INFINITY = INFINITY,
        VU_CAMERA_FOCUS_MODE_MACRO = MACRO
    }
}
