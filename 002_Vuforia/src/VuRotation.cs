/*
 * Lists four rotation angles numbered 1 to 4; zero, the default value, names none of them.
 */
namespace Vuforia
{
    internal enum VuRotation
    {
        ANGLE_0 = 1,
        ANGLE_90 = 2,
        ANGLE_180 = 3,
        ANGLE_270 = 4
    }
}
