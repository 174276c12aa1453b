/*
 * Describes a video mode by preset, integer resolution, float frame rate and pixel format.
 */
namespace Vuforia
{
    internal struct VuCameraVideoMode 
    {
        public VuCameraVideoModePreset presetMode;
        public VuVector2I resolution;
        public float frameRate;
        public VuImagePixelFormat format;
    }
}
