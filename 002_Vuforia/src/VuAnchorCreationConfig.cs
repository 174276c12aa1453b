/*
 * Holds the pose used to create an anchor as a single VuMatrix44F field.
 */
namespace Vuforia
{
    internal struct VuAnchorCreationConfig
    {
        public VuMatrix44F pose;
    }
}
