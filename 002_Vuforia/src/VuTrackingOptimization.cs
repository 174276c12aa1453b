/*
 * Selects a tracking optimization mode, numbered from 1 so that the default 0 matches no member.
 */
namespace Vuforia
{
    internal enum VuTrackingOptimization
    {
        DEFAULT = 1,
        LOW_FEATURE_OBJECTS = 2,
        AR_CONTROLLER = 3
    }
}
