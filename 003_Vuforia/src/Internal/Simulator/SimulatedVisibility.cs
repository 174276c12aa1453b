namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// From where a simulated target can be seen. The names come from two versions of the code:
    /// ABOVE_SURFACE_LEVEL is FRONT_ONLY (only from the side its up vector points to) and ANY_ANGLE
    /// is FULLY_OMNIDIRECTIONAL (from every side). ALWAYS_VISIBLE skips every visibility check.
    /// </summary>
    internal enum SimulatedVisibility
    {
        ALWAYS_VISIBLE = 0,
        FRONT_ONLY = 1,
        ABOVE_SURFACE_LEVEL = FRONT_ONLY,
        FULLY_OMNIDIRECTIONAL = 2,
        ANY_ANGLE = FULLY_OMNIDIRECTIONAL
    }
}
