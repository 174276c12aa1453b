/*
 * Gives managed access to the engine's platform controller, whose handle is fetched once in
 * Create. The fusion provider getters read from the native controller on every access. The setters
 * pass the view orientation or an app coordinate system pointer straight through, and each reports
 * the native result as a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Platform settings of the engine: the fusion provider in use, the view orientation and, on
    /// holographic devices, the app's coordinate system.
    /// </summary>
    internal class VuPlatformController : VuController, IVuPlatformController
    {
#region public_methods
        /// <summary>
        /// Unlike FusionProviderPlatformType, this getter goes through ValueAccessUtils and returns
        /// a non-nullable enum.
        /// </summary>
        public VuFusionProviderType FusionProviderType =>
            ValueAccessUtils.GetEnumValue<VuFusionProviderType>(mNativeHandle, vuPlatformControllerGetFusionProviderType);

        /// <summary>
        /// Null when the native call fails, which it does when no platform fusion provider is in use.
        /// </summary>
        public VuFusionProviderPlatformType? FusionProviderPlatformType
        {
            get
            {
                // Any result other than SUCCESS gives null and the out value is dropped, so
                // callers check HasValue rather than catching an exception.
                if (vuPlatformControllerGetFusionProviderPlatformType(mNativeHandle, out var platformType) == VuResult.SUCCESS)
                    return platformType;

                return null;
            }
        }

        /// <summary>
        /// The orientation goes to the native function unchanged, with no check made here.
        /// </summary>
        public bool SetViewOrientation(VuViewOrientation orientation)
        {
            return ConversionUtils.ToBool(vuPlatformControllerSetViewOrientation(mNativeHandle, orientation));
        }

        /// <summary>
        /// The pointer is a platform coordinate system object of the app, passed on unchanged.
        /// </summary>
        public bool SetHolographicAppCoordinateSystem(IntPtr appSpecifiedCS)
        {
            return ConversionUtils.ToBool(vuPlatformControllerSetHolographicAppCoordinateSystem(mNativeHandle, appSpecifiedCS));
        }

        /// <summary>
        /// Same as SetHolographicAppCoordinateSystem, except that the pointer goes to a separate
        /// native function taking an IUnknown. Neither method does any reference counting on the
        /// pointer.
        /// </summary>
        public bool SetHolographicAppCoordinateSystemFromIUnknown(IntPtr appSpecifiedCSIUnknown)
        {
            return ConversionUtils.ToBool(vuPlatformControllerSetHolographicAppCoordinateSystemFromIUnknown(mNativeHandle, appSpecifiedCSIUnknown));
        }

        internal static VuPlatformController Create(VuEngine engine)
        {
            // Throws on any result other than SUCCESS. Since the constructor is private and called
            // only here, every VuPlatformController holds a handle the engine returned.
            if (vuEngineGetPlatformController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve platform controller");

            return new VuPlatformController(engine, nativeHandle);
        }
#endregion // public_methods

        private VuPlatformController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetPlatformController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuPlatformControllerGetFusionProviderType(IntPtr controllerHandle, out VuFusionProviderType fusionProviderType);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuPlatformControllerGetFusionProviderPlatformType(IntPtr controllerHandle, out VuFusionProviderPlatformType platformType);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuPlatformControllerSetViewOrientation(IntPtr controllerHandle, VuViewOrientation orientation);

        /// <summary>
        /// appSpecifiedCS is passed as a raw pointer with no marshaling, so the managed side never
        /// touches the object it points to.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuPlatformControllerSetHolographicAppCoordinateSystem(IntPtr controllerHandle, IntPtr appSpecifiedCS);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuPlatformControllerSetHolographicAppCoordinateSystemFromIUnknown(IntPtr controllerHandle, IntPtr appSpecifiedCSIUnknown);
#endregion // PInvoke
    }
}
