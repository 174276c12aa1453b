/*
 * Declares ModelTargetTrackingMode with DEFAULT, CAR and SCAN, implicitly numbered 0 to 2.
 */
namespace Vuforia.Internal
{
    internal enum ModelTargetTrackingMode
    {
        DEFAULT,
        CAR,
        SCAN
    }
} // namespace Vuforia.Internal
