/*
 * Creates and queries a native barcode observer. Create copies the managed collection of barcode
 * types into a temporary native type set, points the sequential Internal config at that set and
 * asks the engine for the observer; the set is destroyed as soon as the call returns. Reading
 * ObservedTypes goes the other way: it fills a fresh native set and probes it once per enum value.
 * VuBarcodeTypeSet owns its native handle and is used inside a using block everywhere in this
 * code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Barcode detection for a set of barcode types.
    /// </summary>
    internal class VuBarcodeConfig
    {
        /// <summary>
        /// Defaults to an empty list; whatever collection is assigned is enumerated only once,
        /// during Create, so later changes do not reach an observer that already exists.
        /// </summary>
        public ICollection<VuBarcodeType> observedTypes = new List<VuBarcodeType>();
        public VuBarcodeDetectionMode detectionMode = VuBarcodeDetectionMode.SINGLE;
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuBarcodeConfig* to vuEngineCreateBarcodeObserver. observedTypes
        /// is a native barcode type set that lives only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr observedTypes;
            public VuBarcodeDetectionMode detectionMode;
            public VuBool activate;
        }
    }

    /// <summary>
    /// Native set of barcode types, created and destroyed by this wrapper.
    /// </summary>
    internal class VuBarcodeTypeSet : IDisposable
    {
        /// <summary>
        /// Written by the native create call in the constructor and reset to IntPtr.Zero by
        /// Dispose.
        /// </summary>
        private IntPtr mNativeHandle;

        public IntPtr NativeHandle => mNativeHandle;

        internal VuBarcodeTypeSet()
        {
            // A failed create throws, so callers never receive a set whose native create did not
            // succeed.
            if (vuBarcodeTypeSetCreate(out mNativeHandle) == VuResult.FAILED)
                throw new Exception("Failed to create barcode type set");
        }

        public bool Add(VuBarcodeType type)
        {
            // Adds one type; the native result is turned into true or false.
            return ConversionUtils.ToBool(vuBarcodeTypeSetAddElement(mNativeHandle, type));
        }

        public bool Contains(VuBarcodeType type)
        {
            // The native function returns a VuBool directly rather than a VuResult, and ToBool
            // accepts it.
            return ConversionUtils.ToBool(vuBarcodeTypeSetHasElement(mNativeHandle, type));
        }

        public void Dispose()
        {
            // Zeroing the handle after the destroy makes a second Dispose do nothing instead of
            // destroying the same native set twice.
            if (mNativeHandle != IntPtr.Zero)
                vuBarcodeTypeSetDestroy(mNativeHandle);
            mNativeHandle = IntPtr.Zero;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeTypeSetCreate(out IntPtr setHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeTypeSetAddElement(IntPtr setHandle, VuBarcodeType type);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuBool vuBarcodeTypeSetHasElement(IntPtr setHandle, VuBarcodeType type);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeTypeSetDestroy(IntPtr setHandle);
    }
#endregion // structures

    internal class VuBarcodeObserver : VuObserver, IVuBarcodeObserver
    {
#region public_methods
        /// <summary>
        /// Read anew on each access, in the order of VuBarcodeType.
        /// </summary>
        public IList<VuBarcodeType> ObservedTypes
        {
            get
            {
                using (var typeSet = new VuBarcodeTypeSet())
                {
                    // The native observer fills the empty set it is given; a failure throws rather
                    // than returning an empty list.
                    if (vuBarcodeObserverGetObservedTypes(mNativeHandle, typeSet.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve observed barcode types");

                    var types = new List<VuBarcodeType>();
                    // Membership is tested for every defined enum value, so a type the native set
                    // holds without a matching enum member never appears. For example, a set
                    // holding two types yields exactly those two, in enum order.
                    foreach (VuBarcodeType type in Enum.GetValues(typeof(VuBarcodeType)))
                    {
                        if (typeSet.Contains(type))
                            types.Add(type);
                    }

                    return types;
                }
            }
        }

        /// <summary>
        /// Each read asks the native observer again; nothing is cached.
        /// </summary>
        public VuBarcodeDetectionMode DetectionMode =>
            ValueAccessUtils.GetEnumValue<VuBarcodeDetectionMode>(mNativeHandle, vuBarcodeObserverGetDetectionMode);

        internal static VuBarcodeObserver Create(VuEngine engine, VuBarcodeConfig config, out VuBarcodeCreationError error)
        {
            using (var typeSet = new VuBarcodeTypeSet())
            {
                // Each configured type is copied into the native set; an empty collection gives an
                // empty set.
                foreach (var type in config.observedTypes)
                {
                    typeSet.Add(type);
                }

                // observedTypes carries only the handle, so the set must still exist when
                // vuEngineCreateBarcodeObserver runs; that is why this code sits inside the using
                // block.
                var nativeConfig = new VuBarcodeConfig.Internal
                {
                    observedTypes = typeSet.NativeHandle,
                    detectionMode = config.detectionMode,
                    activate = config.activate
                };

                // On success the error is set to NONE. On failure it holds the engine's code and
                // null is returned. In both cases the using block then destroys the type set.
                if (vuEngineCreateBarcodeObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
                {
                    error = VuBarcodeCreationError.NONE;
                    return new VuBarcodeObserver(engine, nativeHandle);
                }

                return null;
            }
        }
#endregion // public_methods

        private VuBarcodeObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateBarcodeObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuBarcodeConfig.Internal config, out VuBarcodeCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeObserverGetObservedTypes(IntPtr observerHandle, IntPtr typeSetHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeObserverGetDetectionMode(IntPtr observerHandle, out VuBarcodeDetectionMode detectionMode);
#endregion // PInvoke
    }
}
