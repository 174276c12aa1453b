namespace Vuforia.Internal.NativeBridge
{
    using System;

    /// <summary>
    /// Native memory handed to the engine as a driver's user data; it stays valid until Dispose.
    /// </summary>
    internal interface INativeEngineDriverUserData : IDisposable
    {
        IntPtr UserDataPtr { get; }
    }
}
