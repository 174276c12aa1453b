/*
 * Groups a viewport, the camera image size and the vBTextureSize for a video background view.
 */
namespace Vuforia
{
    internal struct VuVideoBackgroundViewInfo
    {
        public VuVector4I viewport;
        public VuVector2I cameraImageSize;
        public VuVector2I vBTextureSize;
    }
}
