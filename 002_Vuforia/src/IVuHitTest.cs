/*
 * Declares a hit test result that exposes only a VuMatrix44F pose.
 */
namespace Vuforia
{
    internal interface IVuHitTest
    {
        VuMatrix44F Pose { get; }
    }
}
