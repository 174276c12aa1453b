/*
 * Integer codes for iOS interface orientations, with zero meaning the orientation is unknown.
 */
namespace Vuforia.Internal.NativeBridge
{
    public enum iOSInterfaceOrientation : int
    {
        UNKNOWN = 0,
        PORTRAIT = 1,
        PORTRAIT_UPSIDEDOWN = 2,
        LANDSCAPE_RIGHT = 3,
        LANDSCAPE_LEFT = 4,
    }
}
