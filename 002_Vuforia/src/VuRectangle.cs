/*
 * Holds a rectangle given by two corner points, each a VuVector2F.
 */
namespace Vuforia
{
    internal struct VuRectangle
    {
        public VuVector2F topLeftCorner;
        public VuVector2F bottomRightCorner;
    }
}
