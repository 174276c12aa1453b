namespace Vuforia
{
    /// <summary>
    /// Tracking mode of a model target. Starts at 1, so zero is not a valid mode.
    /// </summary>
    internal enum VuModelTargetTrackingMode
    {
        DEFAULT = 1,
        CAR = 2,
        SCAN = 3
    }
}
