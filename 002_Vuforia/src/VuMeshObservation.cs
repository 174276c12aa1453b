namespace Vuforia
{
    /// <summary>
    /// Starts at 1. LIMITED is 2.
    /// </summary>
    enum VuMeshObservationStatus
    {
        NORMAL = 1,

        LIMITED
    }

    enum VuMeshObservationStatusInfo
    {
        NORMAL = 1,

        NOT_OBSERVED,

        RELOCALIZING,

        MISSING_DATA,

        WRONG_SCALE
    }
}
