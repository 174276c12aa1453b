/*
 * Display orientations; NONE is zero, and the others are distinct powers of two.
 */
namespace Vuforia.Internal.NativeBridge
{
    public enum UWPDisplayOrientation
    {
        NONE = 0,
        LANDSCAPE = 1,
        PORTRAIT = 2,
        LANDSCAPE_FLIPPED = 4,
        PORTRAIT_FLIPPED = 8
    }
}
