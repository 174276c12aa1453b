/*
 * Observation status codes where two ASSOCIATED_OBSERVER_ names alias NOT_OBSERVED (2) and
 * RELOCALIZING (3), so each pair shares one value.
 */
namespace Vuforia
{
    internal enum VuValidationAreaObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        ASSOCIATED_OBSERVER_NOT_OBSERVED = NOT_OBSERVED,
        RELOCALIZING,
        ASSOCIATED_OBSERVER_RELOCALIZING = RELOCALIZING
    }
}
