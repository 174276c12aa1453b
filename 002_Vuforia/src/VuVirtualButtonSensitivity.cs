namespace Vuforia
{
    /// <summary>
    /// How readily a virtual button reports a press. Starts at 1.
    /// </summary>
    internal enum VuVirtualButtonSensitivity
    {
        VIRTUALBUTTON_SENSITIVITY_HIGH = 1,
        VIRTUALBUTTON_SENSITIVITY_MEDIUM = 2,
        VIRTUALBUTTON_SENSITIVITY_LOW = 3
    }
}
