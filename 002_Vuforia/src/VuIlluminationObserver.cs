/*
 * Creates the native illumination observer, which adds no members beyond those of VuObserver.
 * Create passes a copy of the config to the engine factory and returns a wrapper only when the
 * result is SUCCESS; otherwise it returns null with the native error code left in error.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Config of the illumination observer, passed as const VuIlluminationConfig* to
    /// vuEngineCreateIlluminationObserver.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuIlluminationConfig
    {
        public VuBool activate;
    }
#endregion // structures

    /// <summary>
    /// Observer of the scene lighting; its observations carry the estimate.
    /// </summary>
    internal class VuIlluminationObserver : VuObserver, IVuIlluminationObserver
    {
#region public_methods
        internal static VuIlluminationObserver Create(VuEngine engine, VuIlluminationConfig config, out VuIlluminationCreationError error)
        {
            if (vuEngineCreateIlluminationObserver(engine.NativeHandle, out var nativeHandle, ref config, out error) == VuResult.SUCCESS)
            {
                // Overwrites the native out value so a successful creation always reports NONE.
                error = VuIlluminationCreationError.NONE;
                return new VuIlluminationObserver(engine, nativeHandle);
            }

            // Null on failure; error then holds the code the native factory wrote.
            return null;
        }
#endregion // public_methods

        private VuIlluminationObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateIlluminationObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuIlluminationConfig config, out VuIlluminationCreationError errorCode);
#endregion // PInvoke
    }
}
