/*
 * Creates a cylinder target observer from a database path and a target name, and exposes the
 * target's properties. Create converts the managed config into a sequential Internal layout whose
 * strings are marshalled as ANSI for the one engine call, then wraps the returned handle. Getters
 * go through ValueAccessUtils with the matching native getter and query again on every read.
 * Setters pass one value and turn the native result into a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Cylinder target from a device database.
    /// </summary>
    internal class VuCylinderTargetConfig
    {
        /// <summary>
        /// Copied into the Internal layout only in Create, so later changes do not reach an
        /// observer that already exists.
        /// </summary>
        public string databasePath = "";
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuCylinderTargetConfig* to vuEngineCreateCylinderTargetObserver.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// A plain field copy; the marshaller, not this method, produces the native ANSI
            /// strings when the struct is passed by ref.
            /// </summary>
            public static Internal Create(VuCylinderTargetConfig config)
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

    internal class VuCylinderTargetObserver : VuObserver, IVuCylinderTargetObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string TargetUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuCylinderTargetObserverGetTargetUniqueId);

        /// <summary>
        /// The string getters hand ValueAccessUtils.GetStringValue the native function that returns
        /// the string pointer.
        /// </summary>
        public string TargetName => ValueAccessUtils.GetStringValue(mNativeHandle, vuCylinderTargetObserverGetTargetName);

        /// <summary>
        /// Each dimension read is a fresh native query, so a value changed through the setters
        /// below shows up on the next read.
        /// </summary>
        public float TargetSideLength => ValueAccessUtils.GetPrimitiveValue<float>(mNativeHandle, vuCylinderTargetObserverGetTargetSideLength);

        public float TargetTopDiameter => ValueAccessUtils.GetPrimitiveValue<float>(mNativeHandle, vuCylinderTargetObserverGetTargetTopDiameter);

        public float TargetBottomDiameter => ValueAccessUtils.GetPrimitiveValue<float>(mNativeHandle, vuCylinderTargetObserverGetTargetBottomDiameter);

        /// <summary>
        /// The bounding box comes back as a copied VuAABB struct.
        /// </summary>
        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuCylinderTargetObserverGetAABB);

        /// <summary>
        /// The enum getters use GetEnumValue with the matching native getter.
        /// </summary>
        public VuTrackingOptimization TrackingOptimization => ValueAccessUtils.GetEnumValue<VuTrackingOptimization>(mNativeHandle, vuCylinderTargetObserverGetTrackingOptimization);

        public VuMotionHint MotionHint => ValueAccessUtils.GetEnumValue<VuMotionHint>(mNativeHandle, vuCylinderTargetObserverGetMotionHint);

        /// <summary>
        /// Setters report only success or failure and carry no native error code; after a false
        /// return, reading the property back shows the value currently in effect.
        /// </summary>
        public bool SetTargetSideLength(float sideLength)
        {
            return ConversionUtils.ToBool(vuCylinderTargetObserverSetTargetSideLength(mNativeHandle, sideLength));
        }

        public bool SetTargetTopDiameter(float topDiameter)
        {
            return ConversionUtils.ToBool(vuCylinderTargetObserverSetTargetTopDiameter(mNativeHandle, topDiameter));
        }

        public bool SetTargetBottomDiameter(float bottomDiameter)
        {
            return ConversionUtils.ToBool(vuCylinderTargetObserverSetTargetBottomDiameter(mNativeHandle, bottomDiameter));
        }

        /// <summary>
        /// Changes the optimization of an existing observer; the bool is the only sign of whether
        /// the change was accepted.
        /// </summary>
        public bool SetTrackingOptimization(VuTrackingOptimization optimization)
        {
            return ConversionUtils.ToBool(vuCylinderTargetObserverSetTrackingOptimization(mNativeHandle, optimization));
        }

        public bool SetMotionHint(VuMotionHint motionHint)
        {
            return ConversionUtils.ToBool(vuCylinderTargetObserverSetMotionHint(mNativeHandle, motionHint));
        }

        internal static VuCylinderTargetObserver Create(VuEngine engine, VuCylinderTargetConfig config, out VuCylinderTargetCreationError error)
        {
            // The conversion copies the managed fields into the struct that the native call reads.
            var nativeConfig = VuCylinderTargetConfig.Internal.Create(config);
            if (vuEngineCreateCylinderTargetObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuCylinderTargetCreationError.NONE;
                return new VuCylinderTargetObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Only Create calls this, after the engine has produced a handle.
        /// </summary>
        private VuCylinderTargetObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// The engine writes the error code through the out parameter, and Create passes it on to
        /// its own caller.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateCylinderTargetObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuCylinderTargetConfig.Internal config, out VuCylinderTargetCreationError errorCode);

        /// <summary>
        /// These getters return the string as a pointer, which ValueAccessUtils turns into a
        /// managed string.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTargetName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTargetSideLength(IntPtr observerHandle, out float value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTargetTopDiameter(IntPtr observerHandle, out float value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTargetBottomDiameter(IntPtr observerHandle, out float value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetAABB(IntPtr observerHandle, out VuAABB value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetTrackingOptimization(IntPtr observerHandle, out VuTrackingOptimization value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverGetMotionHint(IntPtr observerHandle, out VuMotionHint value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverSetTargetSideLength(IntPtr observerHandle, float sideLength);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverSetTargetTopDiameter(IntPtr observerHandle, float topDiameter);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverSetTargetBottomDiameter(IntPtr observerHandle, float bottomDiameter);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverSetTrackingOptimization(IntPtr observerHandle, VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObserverSetMotionHint(IntPtr observerHandle, VuMotionHint motionHint);
#endregion // PInvoke
    }
}
