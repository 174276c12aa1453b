namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// From where a simulated target can be seen: FRONT_ONLY only from the side its up vector points
    /// to, FULLY_OMNIDIRECTIONAL from every side. ALWAYS_VISIBLE skips every visibility check.
    /// </summary>
    internal enum SimulatedVisibility
    {
        ALWAYS_VISIBLE = 0,
        FRONT_ONLY = 1,
        FULLY_OMNIDIRECTIONAL = 2
    }
}
