using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// The user data of the Unity driver config: the callbacks the driver calls, marshalled as
    /// function pointers. The delegates must live as long as the driver, which the owning
    /// UnityDriverUserData ensures.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DriverData
    {
        public DriverCreatedHandler DriverCreatedHandler;
        public GetDriverConfigHandler GetDriverConfigHandler;
    }

    /// <summary>
    /// Called once the driver exists, with its handle.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void DriverCreatedHandler(IntPtr driverPtr);

    /// <summary>
    /// Called by the driver to get its UnityDriverConfig written into the buffer it passes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void GetDriverConfigHandler(IntPtr buffer);
}
