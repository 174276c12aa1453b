/*
 * Describes a camera region as a 2D center point plus a single float extent.
 */
namespace Vuforia
{
    internal struct VuCameraRegionOfInterest 
    {
        public VuVector2F center;
        public float extent;
    }
}
