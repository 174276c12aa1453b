/*
 * Builds native image target observers from four kinds of source: a device database target, an
 * image file, an in-memory pixel buffer or a cloud recognition observation. Each source has a
 * managed config class with defaults and a nested Internal struct that mirrors the native layout.
 * The matching Create overload converts the config, passes it by reference to its own native
 * factory function and wraps the returned handle only on SUCCESS. After that, the observer's
 * properties and setters call the native observer through its handle on every access, and nothing
 * is cached on the managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Image target from a device database.
    /// </summary>
    internal class VuImageTargetConfig
    {
        public string databasePath = "";
        public string targetName = "";
        /// <summary>
        /// TRUE by default, the same default as in the other image target configs.
        /// </summary>
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuImageTargetConfig* to vuEngineCreateImageTargetObserver. The
        /// strings are ANSI copies valid only during the call.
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
            /// Copies field by field, so the public class can keep its defaults while the native
            /// call gets a sequential struct; changes made to config after this copy do not reach
            /// the native call.
            /// </summary>
            public static Internal Create(VuImageTargetConfig config)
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

    /// <summary>
    /// Image target generated from an image file.
    /// </summary>
    internal class VuImageTargetFileConfig
    {
        public string path = "";
        /// <summary>
        /// Defaults to 0 and is passed through unchanged; nothing on the managed side checks the
        /// width before the native call.
        /// </summary>
        public float targetWidth = 0.0f;
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuImageTargetFileConfig* to
        /// vuEngineCreateImageTargetObserverFromFileConfig.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string path;
            public float targetWidth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// Same copy as VuImageTargetConfig.Internal.Create, with the width carried over as
            /// given.
            /// </summary>
            public static Internal Create(VuImageTargetFileConfig config)
            {
                return new Internal
                {
                    path = config.path,
                    targetWidth = config.targetWidth,
                    targetName = config.targetName,
                    activate = config.activate
                };
            }
        }
    }

    /// <summary>
    /// Image target generated from pixels in memory. Only the pointer is passed; the pixels must
    /// stay valid during the create call.
    /// </summary>
    internal class VuImageTargetBufferConfig
    {
        /// <summary>
        /// Only the address is stored and the managed side neither allocates nor frees the pixels;
        /// for a managed array this means pinning it, for example with a GCHandle or a fixed block,
        /// until the create call returns.
        /// </summary>
        public IntPtr pixelBuffer = IntPtr.Zero;
        /// <summary>
        /// bufferFormat and bufferSize describe how pixelBuffer is read, so they must agree with
        /// the actual pixel data; RGB888 is only the default.
        /// </summary>
        public VuImagePixelFormat bufferFormat = VuImagePixelFormat.RGB888;
        /// <summary>
        /// A zero size by default, so a caller that sets only pixelBuffer passes a 0 by 0 image.
        /// </summary>
        public VuVector2I bufferSize = VuVector2I.Zero;
        public float targetWidth = 0.0f;
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuImageTargetBufferConfig* to
        /// vuEngineCreateImageTargetObserverFromBufferConfig.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr pixelBuffer;
            public VuImagePixelFormat bufferFormat;
            public VuVector2I bufferSize;
            public float targetWidth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;

            /// <summary>
            /// pixelBuffer is copied as a plain address; the pixels themselves are not copied.
            /// </summary>
            public static Internal Create(VuImageTargetBufferConfig config)
            {
                return new Internal
                {
                    pixelBuffer = config.pixelBuffer,
                    bufferFormat = config.bufferFormat,
                    bufferSize = config.bufferSize,
                    targetWidth = config.targetWidth,
                    targetName = config.targetName,
                    activate = config.activate
                };
            }
        }
    }

    /// <summary>
    /// Image target from a cloud recognition result. The observation must still be registered,
    /// that is, the call must happen while its list is alive.
    /// </summary>
    internal class VuImageTargetCloudObservationConfig
    {
        /// <summary>
        /// Internal.Create casts this to VuObservation to reach its native handle, so it must be an
        /// observation object this code base created.
        /// </summary>
        public IVuCloudImageTargetObservation observation = null;
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuImageTargetCloudObservationConfig* to
        /// vuEngineCreateImageTargetObserverFromCloudObservation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Native handle of the cloud observation, or IntPtr.Zero when observation is null.
            /// </summary>
            public IntPtr observation;
            public VuBool activate;

            public static Internal Create(VuImageTargetCloudObservationConfig config)
            {
                // Throws InvalidCastException for an observation that is not a native one.
                return new Internal
                {
                    observation = ((VuObservation)config.observation)?.NativeHandle ?? IntPtr.Zero,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    internal class VuImageTargetObserver : VuObserver, IVuImageTargetObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string TargetUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuImageTargetObserverGetTargetUniqueId);

        /// <summary>
        /// Like TargetUniqueID, read again from the native observer on every access.
        /// </summary>
        public string TargetName => ValueAccessUtils.GetStringValue(mNativeHandle, vuImageTargetObserverGetTargetName);

        /// <summary>
        /// Returned by value; each read copies the current native value.
        /// </summary>
        public VuVector2F TargetSize => ValueAccessUtils.GetStructValue<VuVector2F>(mNativeHandle, vuImageTargetObserverGetTargetSize);

        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuImageTargetObserverGetAABB);

        /// <summary>
        /// The enum crosses to and from native code as its underlying integer, in both this getter
        /// and SetTrackingOptimization.
        /// </summary>
        public VuTrackingOptimization TrackingOptimization =>
            ValueAccessUtils.GetEnumValue<VuTrackingOptimization>(mNativeHandle, vuImageTargetObserverGetTrackingOptimization);

        public VuMotionHint MotionHint => ValueAccessUtils.GetEnumValue<VuMotionHint>(mNativeHandle, vuImageTargetObserverGetMotionHint);

        /// <summary>
        /// The VuResult of the native call becomes the return value; scale is forwarded without any
        /// range check here.
        /// </summary>
        public bool SetTargetScale(float scale)
        {
            return ConversionUtils.ToBool(vuImageTargetObserverSetTargetScale(mNativeHandle, scale));
        }

        /// <summary>
        /// Same pattern as SetTargetScale, as is SetMotionHint below: the native result becomes the
        /// return value.
        /// </summary>
        public bool SetTrackingOptimization(VuTrackingOptimization optimization)
        {
            return ConversionUtils.ToBool(vuImageTargetObserverSetTrackingOptimization(mNativeHandle, optimization));
        }

        public bool SetMotionHint(VuMotionHint motionHint)
        {
            return ConversionUtils.ToBool(vuImageTargetObserverSetMotionHint(mNativeHandle, motionHint));
        }

        /// <summary>
        /// Overload for a database target; the four overloads differ only in config type, native
        /// factory and error enum.
        /// </summary>
        internal static VuImageTargetObserver Create(VuEngine engine, VuImageTargetConfig config, out VuImageTargetCreationError error)
        {
            // The Internal copy lives on this stack frame, so its marshalled strings only need to
            // last until the call below returns.
            var nativeConfig = VuImageTargetConfig.Internal.Create(config);
            // The native factory writes error on every path; only SUCCESS produces a wrapper.
            if (vuEngineCreateImageTargetObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // Reset to NONE so a success never carries a leftover code from the native out
                // value.
                error = VuImageTargetCreationError.NONE;
                return new VuImageTargetObserver(engine, nativeHandle);
            }

            // On failure the caller gets null, with error as the native side set it.
            return null;
        }

        /// <summary>
        /// Overload for an image file; it follows the database overload but uses the file-specific
        /// error codes.
        /// </summary>
        internal static VuImageTargetObserver Create(VuEngine engine, VuImageTargetFileConfig config, out VuImageTargetFileCreationError error)
        {
            var nativeConfig = VuImageTargetFileConfig.Internal.Create(config);
            if (vuEngineCreateImageTargetObserverFromFileConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuImageTargetFileCreationError.NONE;
                return new VuImageTargetObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Overload for pixels in memory; the buffer behind config.pixelBuffer is passed during
        /// this call, so it must stay valid until the call returns.
        /// </summary>
        internal static VuImageTargetObserver Create(VuEngine engine, VuImageTargetBufferConfig config, out VuImageTargetBufferCreationError error)
        {
            var nativeConfig = VuImageTargetBufferConfig.Internal.Create(config);
            if (vuEngineCreateImageTargetObserverFromBufferConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuImageTargetBufferCreationError.NONE;
                return new VuImageTargetObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Overload for a cloud observation; a cast failure in Internal.Create throws before any
        /// native call is made.
        /// </summary>
        internal static VuImageTargetObserver Create(VuEngine engine, VuImageTargetCloudObservationConfig config, out VuImageTargetCloudObservationCreationError error)
        {
            var nativeConfig = VuImageTargetCloudObservationConfig.Internal.Create(config);
            if (vuEngineCreateImageTargetObserverFromCloudObservation(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuImageTargetCloudObservationCreationError.NONE;
                return new VuImageTargetObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private; instances come only from a Create overload.
        /// </summary>
        private VuImageTargetObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// Each factory takes its config as [In] ref, so the marshaller copies the struct to native
        /// memory for the call and does not copy it back.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateImageTargetObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuImageTargetConfig.Internal config, out VuImageTargetCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateImageTargetObserverFromFileConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuImageTargetFileConfig.Internal config, out VuImageTargetFileCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateImageTargetObserverFromBufferConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuImageTargetBufferConfig.Internal config, out VuImageTargetBufferCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateImageTargetObserverFromCloudObservation(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuImageTargetCloudObservationConfig.Internal config, out VuImageTargetCloudObservationCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr targetId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetTargetName(IntPtr observerHandle, out IntPtr targetName);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetTargetSize(IntPtr observerHandle, out VuVector2F targetSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetAABB(IntPtr observerHandle, out VuAABB bbox);

        /// <summary>
        /// scale goes by value as a float; this observer has no matching getter for it.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverSetTargetScale(IntPtr observerHandle, float scale);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetTrackingOptimization(IntPtr observerHandle, out VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverSetTrackingOptimization(IntPtr observerHandle, VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverGetMotionHint(IntPtr observerHandle, out VuMotionHint motionHint);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObserverSetMotionHint(IntPtr observerHandle, VuMotionHint motionHint);
#endregion // PInvoke
    }
}
