/*
 * Wraps a native multi target observer. VuMultiTargetConfig holds the database path, target name
 * and activation flag, and converts them into a sequential Internal struct that Create passes by
 * reference to the native create call. A wrapper is returned only when that call succeeds. After
 * that, the getters read each value from the native observer through mNativeHandle and the two
 * setters forward straight to it, with nothing cached in the class.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Multi target from a device database.
    /// </summary>
    internal class VuMultiTargetConfig
    {
        /// <summary>
        /// Empty strings by default; a null path or name would reach the native call as a null
        /// pointer.
        /// </summary>
        public string databasePath = "";
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuMultiTargetConfig* to vuEngineCreateMultiTargetObserver.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Native layout is two string pointers followed by a VuBool, in this order. Reordering
            /// the fields changes what the native side reads.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// Copies references only; the ANSI conversion happens when the struct is marshaled for
            /// the create call.
            /// </summary>
            public static Internal Create(VuMultiTargetConfig config)
            {
                return new Internal
                {
                    databasePath = config.databasePath,
                    targetName = config.targetName,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    /// <summary>
    /// Because the constructor is private, instances exist only through Create, and each holds a
    /// handle from a successful native create call.
    /// </summary>
    internal class VuMultiTargetObserver : VuObserver, IVuMultiTargetObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string TargetUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuMultiTargetObserverGetTargetUniqueId);

        public string TargetName => ValueAccessUtils.GetStringValue(mNativeHandle, vuMultiTargetObserverGetTargetName);

        /// <summary>
        /// The struct getters return copies, so editing the returned VuVector3F or VuAABB does not
        /// change the observer.
        /// </summary>
        public VuVector3F TargetSize => ValueAccessUtils.GetStructValue<VuVector3F>(mNativeHandle, vuMultiTargetObserverGetTargetSize);

        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuMultiTargetObserverGetAABB);

        public VuTrackingOptimization TrackingOptimization => ValueAccessUtils.GetEnumValue<VuTrackingOptimization>(mNativeHandle, vuMultiTargetObserverGetTrackingOptimization);

        public VuMotionHint MotionHint => ValueAccessUtils.GetEnumValue<VuMotionHint>(mNativeHandle, vuMultiTargetObserverGetMotionHint);

        /// <summary>
        /// Both setters hand the value to the native function unchanged and turn its VuResult into
        /// a bool with ConversionUtils.ToBool.
        /// </summary>
        public bool SetTrackingOptimization(VuTrackingOptimization optimization)
        {
            return ConversionUtils.ToBool(vuMultiTargetObserverSetTrackingOptimization(mNativeHandle, optimization));
        }

        public bool SetMotionHint(VuMotionHint motionHint)
        {
            return ConversionUtils.ToBool(vuMultiTargetObserverSetMotionHint(mNativeHandle, motionHint));
        }

        internal static VuMultiTargetObserver Create(VuEngine engine, VuMultiTargetConfig config, out VuMultiTargetCreationError error)
        {
            // A local copy is needed because the native function takes the struct by ref.
            var nativeConfig = VuMultiTargetConfig.Internal.Create(config);
            if (vuEngineCreateMultiTargetObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuMultiTargetCreationError.NONE;
                return new VuMultiTargetObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        private VuMultiTargetObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// These signatures must match the native functions and also the delegates the
        /// ValueAccessUtils helpers expect, because the getters pass them as method groups.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateMultiTargetObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuMultiTargetConfig.Internal config, out VuMultiTargetCreationError errorCode);

        /// <summary>
        /// The name and unique ID come back as a native char pointer in an out IntPtr, which
        /// GetStringValue converts to a string.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetTargetName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetTargetSize(IntPtr observerHandle, out VuVector3F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetAABB(IntPtr observerHandle, out VuAABB value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetTrackingOptimization(IntPtr observerHandle, out VuTrackingOptimization value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverGetMotionHint(IntPtr observerHandle, out VuMotionHint value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverSetTrackingOptimization(IntPtr observerHandle, VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObserverSetMotionHint(IntPtr observerHandle, VuMotionHint motionHint);
#endregion // PInvoke
    }
}
