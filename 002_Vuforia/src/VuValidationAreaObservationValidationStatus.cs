/*
 * Validation status of an observed area, numbered from NORMAL = 1 to UNRELIABLE_VIEWPOINT = 6.
 */
namespace Vuforia
{
    internal enum VuValidationAreaObservationValidationStatus
    {
        NORMAL = 1,
        NO_VALID_POSE,
        NOT_VISIBLE,
        UNDECIDABLE,
        UNTRAINED,
        UNRELIABLE_VIEWPOINT
    }
}
