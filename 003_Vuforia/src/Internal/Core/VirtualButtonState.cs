namespace Vuforia.Internal.Core
{
    /// <summary>
    /// The state of a virtual button as its observation reports it.
    /// </summary>
    internal enum VirtualButtonState
    {
        RELEASED,
        PRESSED,
        NOT_OBSERVED
    }
}
