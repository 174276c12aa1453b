namespace Vuforia
{
    /// <summary>
    /// Starts at 1. EXTENDED_TRACKED is 4.
    /// </summary>
    enum VuObservationPoseStatus
    {
        NO_POSE = 1,

        LIMITED,

        TRACKED,

        EXTENDED_TRACKED
    }
}
