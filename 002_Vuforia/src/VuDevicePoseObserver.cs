/*
 * Creates and controls the native device pose observer through P/Invoke into the VuforiaEngine
 * library. Create passes a config struct by reference to the engine's factory function and wraps
 * the returned handle only on success. StaticMode and SetStaticMode then go straight to the native
 * observer through the handle held by the VuObserver base, with nothing cached on the managed
 * side.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Config of the device pose observer, passed as const VuDevicePoseConfig* to
    /// vuEngineCreateDevicePoseObserver.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuDevicePoseConfig
    {
        /// <summary>
        /// The struct is laid out sequentially, so adding or reordering fields changes what the
        /// native factory reads.
        /// </summary>
        public VuBool activate;
    }
#endregion // structures

    internal class VuDevicePoseObserver : VuObserver, IVuDevicePoseObserver
    {
#region public_methods
        /// <summary>
        /// Read from the native observer on every access; unlike observation status, no value is
        /// kept here.
        /// </summary>
        public bool StaticMode => ValueAccessUtils.GetBoolValue(mNativeHandle, vuDevicePoseObserverGetStaticMode);

        public bool SetStaticMode(bool value)
        {
            // The VuResult of the native call becomes the return value; the mode is not read back
            // to confirm it.
            return ConversionUtils.ToBool(vuDevicePoseObserverSetStaticMode(mNativeHandle, ConversionUtils.ToVuBool(value)));
        }

        internal static VuDevicePoseObserver Create(VuEngine engine, VuDevicePoseConfig config, out VuDevicePoseCreationError error)
        {
            // config is a by-value parameter, so the ref passes this method's own copy and the
            // caller's struct is never changed.
            if (vuEngineCreateDevicePoseObserver(engine.NativeHandle, out var nativeHandle, ref config, out error) == VuResult.SUCCESS)
            {
                // As for the other observers, success always reports NONE.
                error = VuDevicePoseCreationError.NONE;
                return new VuDevicePoseObserver(engine, nativeHandle);
            }

            // On failure the caller gets null and error keeps the code the native call wrote, so
            // callers must check for null.
            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from Create with a handle the native factory returned.
        /// </summary>
        private VuDevicePoseObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateDevicePoseObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuDevicePoseConfig config, out VuDevicePoseCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDevicePoseObserverGetStaticMode(IntPtr observerHandle, out VuBool staticMode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDevicePoseObserverSetStaticMode(IntPtr observerHandle, VuBool staticMode);
#endregion // PInvoke
    }
}
