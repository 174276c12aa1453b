using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// Mesh of an area target capture in progress.
    /// </summary>
    internal class VuMeshAreaTargetCaptureConfig
    {
        public IVuAreaTargetCapture capture = null;
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuMeshAreaTargetCaptureConfig* to vuEngineCreateMeshObserverFromAreaTargetCaptureConfig.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr capture;
            public VuBool activate;

            public static Internal Create(VuMeshAreaTargetCaptureConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    capture = ((VuAreaTargetCapture)config.capture)?.NativeHandle ?? IntPtr.Zero,
                    activate = config.activate
                };
            }
        }
    }

    /// <summary>
    /// Mesh of an area target, read from its occlusion mesh file.
    /// </summary>
    internal class VuMeshAreaTargetConfig
    {
        public IVuAreaTargetObserver areaTargetObserver = null;
        public string occlusionMeshPath = "";
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuMeshAreaTargetConfig* to vuEngineCreateMeshObserverFromAreaTargetConfig.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr areaTargetObserver;
            [MarshalAs(UnmanagedType.LPStr)]
            public string occlusionMeshPath;
            public VuBool activate;

            public static Internal Create(VuMeshAreaTargetConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    areaTargetObserver = ((VuAreaTargetObserver)config.areaTargetObserver)?.NativeHandle ?? IntPtr.Zero,
                    occlusionMeshPath = config.occlusionMeshPath,
                    activate = config.activate
                };
            }
        }
    }

    /// <summary>
    /// Mesh of a model target.
    /// </summary>
    internal class VuMeshModelTargetConfig
    {
        public IVuModelTargetObserver modelTargetObserver = null;
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuMeshModelTargetConfig* to vuEngineCreateMeshObserverFromModelTargetConfig.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr modelTargetObserver;
            public VuBool activate;

            public static Internal Create(VuMeshModelTargetConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    modelTargetObserver = ((VuModelTargetObserver)config.modelTargetObserver)?.NativeHandle ?? IntPtr.Zero,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    /// <summary>
    /// Observer of the mesh of another source; its observations carry the mesh blocks.
    /// </summary>
    internal class VuMeshObserver : VuObserver, IVuMeshObserver
    {
#region public_methods
        internal static VuMeshObserver Create(VuEngine engine, VuMeshAreaTargetCaptureConfig config, out VuMeshAreaTargetCaptureCreationError error)
        {
            var nativeConfig = VuMeshAreaTargetCaptureConfig.Internal.Create(config);
            if (vuEngineCreateMeshObserverFromAreaTargetCaptureConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuMeshAreaTargetCaptureCreationError.NONE;
                return new VuMeshObserver(engine, nativeHandle);
            }

            return null;
        }

        internal static VuMeshObserver Create(VuEngine engine, VuMeshAreaTargetConfig config, out VuMeshAreaTargetCreationError error)
        {
            var nativeConfig = VuMeshAreaTargetConfig.Internal.Create(config);
            if (vuEngineCreateMeshObserverFromAreaTargetConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuMeshAreaTargetCreationError.NONE;
                return new VuMeshObserver(engine, nativeHandle);
            }

            return null;
        }

        internal static VuMeshObserver Create(VuEngine engine, VuMeshModelTargetConfig config, out VuMeshModelTargetCreationError error)
        {
            var nativeConfig = VuMeshModelTargetConfig.Internal.Create(config);
            if (vuEngineCreateMeshObserverFromModelTargetConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuMeshModelTargetCreationError.NONE;
                return new VuMeshObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        private VuMeshObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateMeshObserverFromAreaTargetCaptureConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuMeshAreaTargetCaptureConfig.Internal config, out VuMeshAreaTargetCaptureCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateMeshObserverFromAreaTargetConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuMeshAreaTargetConfig.Internal config, out VuMeshAreaTargetCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateMeshObserverFromModelTargetConfig(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuMeshModelTargetConfig.Internal config, out VuMeshModelTargetCreationError errorCode);
#endregion // PInvoke
    }
}
