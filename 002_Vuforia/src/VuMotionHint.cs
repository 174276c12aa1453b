namespace Vuforia
{
    /// <summary>
    /// How a target is expected to move. Starts at 1, so zero is not a valid hint.
    /// </summary>
    internal enum VuMotionHint
    {
        STATIC = 1,
        ADAPTIVE = 2,
        DYNAMIC = 3
    }
}
