namespace Vuforia
{
    /// <summary>
    /// State of a virtual button in an observation. Starts at 1.
    /// </summary>
    internal enum VuVirtualButtonState
    {
        VU_VIRTUAL_BUTTON_RELEASED = 1,
        VU_VIRTUAL_BUTTON_PRESSED = 2,
        VU_VIRTUAL_BUTTON_NOT_OBSERVED = 3
    }
}
