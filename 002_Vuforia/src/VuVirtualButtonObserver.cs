/*
 * Creates and drives a native virtual button observer. A caller fills VuVirtualButtonConfig, and
 * Create flattens it into the sequential Internal layout, with the observer reduced to its native
 * handle, then passes it by reference to the engine. On success the returned handle is wrapped in
 * a VuVirtualButtonObserver tied to the engine. Getters read the native observer through
 * ValueAccessUtils on every access, and setters forward one value and report the engine's result
 * as a bool, so the managed side keeps no state beyond the handle held by the base class.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Virtual button on an area of an image target.
    /// </summary>
    internal class VuVirtualButtonConfig
    {
        /// <summary>
        /// Must be null or a VuObserver, because Internal.Create casts it to read its native
        /// handle.
        /// </summary>
        public IVuObserver observer = null;
        /// <summary>
        /// Starts as a default VuRectangle, with every field at its default value.
        /// </summary>
        public VuRectangle area = new VuRectangle();
        /// <summary>
        /// Defaults to TRUE, and the value is passed to the engine unchanged.
        /// </summary>
        public VuBool activate = VuBool.TRUE;
        /// <summary>
        /// Defaults to low sensitivity.
        /// </summary>
        public VuVirtualButtonSensitivity sensitivity = VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_LOW;

        /// <summary>
        /// Layout passed as const VuVirtualButtonConfig* to vuEngineCreateVirtualButtonObserver.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Field order and types must match the native struct, because the engine reads it
            /// through a pointer.
            /// </summary>
            public IntPtr observer;
            public VuRectangle area;
            public VuBool activate;
            public VuVirtualButtonSensitivity sensitivity;

            public static Internal Create(VuVirtualButtonConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    observer = ((VuObserver)config.observer)?.NativeHandle ?? IntPtr.Zero,
                    area = config.area,
                    activate = config.activate,
                    sensitivity = config.sensitivity
                };
            }
        }
    }
#endregion // structures

    internal class VuVirtualButtonObserver : VuObserver, IVuVirtualButtonObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public VuVirtualButtonSensitivity Sensitivity => ValueAccessUtils.GetEnumValue<VuVirtualButtonSensitivity>(mNativeHandle, vuVirtualButtonObserverGetSensitivity);

        /// <summary>
        /// The rectangle is returned by value, so editing the copy leaves the button unchanged;
        /// SetArea is the way to change it.
        /// </summary>
        public VuRectangle Area => ValueAccessUtils.GetStructValue<VuRectangle>(mNativeHandle, vuVirtualButtonObserverGetArea);

        /// <summary>
        /// Returns the raw native handle of the associated observer, not a managed wrapper.
        /// </summary>
        public IntPtr AssociatedObserver => ValueAccessUtils.GetPrimitiveValue<IntPtr>(mNativeHandle, vuVirtualButtonObserverGetAssociatedObserver);

        /// <summary>
        /// Returns true only when ToBool maps the engine's result to success.
        /// </summary>
        public bool SetSensitivity(VuVirtualButtonSensitivity sensitivity)
        {
            return ConversionUtils.ToBool(vuVirtualButtonObserverSetSensitivity(mNativeHandle, sensitivity));
        }

        /// <summary>
        /// The area is given in the target's coordinates.
        /// </summary>
        public bool SetArea(VuRectangle area)
        {
            // The parameter is already a copy, so passing it by reference for the native pointer
            // never changes the caller's rectangle.
            return ConversionUtils.ToBool(vuVirtualButtonObserverSetArea(mNativeHandle, ref area));
        }

        internal static VuVirtualButtonObserver Create(VuEngine engine, VuVirtualButtonConfig config, out VuVirtualButtonCreationError error)
        {
            // The flattened config is held in a local so it can be passed by ref for the length of
            // the native call.
            var nativeConfig = VuVirtualButtonConfig.Internal.Create(config);
            if (vuEngineCreateVirtualButtonObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuVirtualButtonCreationError.NONE;
                return new VuVirtualButtonObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from Create, which supplies a handle from a successful
        /// native call.
        /// </summary>
        private VuVirtualButtonObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// The config crosses as a pointer to the Internal struct, matching the native const
        /// parameter.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateVirtualButtonObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuVirtualButtonConfig.Internal config, out VuVirtualButtonCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObserverGetSensitivity(IntPtr observerHandle, out VuVirtualButtonSensitivity value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObserverGetArea(IntPtr observerHandle, out VuRectangle value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObserverGetAssociatedObserver(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObserverSetSensitivity(IntPtr observerHandle, VuVirtualButtonSensitivity sensitivity);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObserverSetArea(IntPtr observerHandle, [In] ref VuRectangle area);
#endregion // PInvoke
    }
}
