/*
 * Four view orientations numbered 1 to 4; the default value 0 names no orientation.
 */
namespace Vuforia
{
    internal enum VuViewOrientation
    {
        LANDSCAPE_LEFT = 1,
        PORTRAIT = 2,
        LANDSCAPE_RIGHT = 3,
        PORTRAIT_UPSIDEDOWN = 4
    }
}
