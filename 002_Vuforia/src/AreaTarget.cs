/*
 * Wraps the native Vuforia Engine area target observer for C#. VuAreaTargetConfig holds the
 * managed settings, and its nested Internal struct copies them into a sequential layout with the
 * pose observer reduced to a raw handle. The Create methods pass that struct by reference to the
 * engine's creation calls and wrap the returned handle only on success. Property getters query the
 * native observer through ValueAccessUtils on every read, and the position setters negate x before
 * forwarding.
 */
using System;
using System.Runtime.InteropServices;
namespace Vuforia
{
#region structures
    // @note MARSHALLING IDENTICAL - Lifetime managed directly by the user
    // host <-> device marshalling identical
    [StructLayout(LayoutKind.Sequential)]
    internal class VuAreaTargetConfig : ICloneable
    {
        /// <summary>
        /// Internal.Create casts this to VuDevicePoseObserver, so any other IVuObserver
        /// implementation throws InvalidCastException there; null is sent as IntPtr.Zero.
        /// </summary>
        public IVuObserver devicePoseObserver = null;
        public string databasePath = "";
        public string targetName = "";
        public VuBool activate = VuBool.TRUE;
        public VuMatrix44F poseOffset = VuMatrix44F.Identity;
        public VuBool requiresExternalPositions = VuBool.FALSE;

        /// <summary>
        /// Field order and types must match the native struct, because sequential layout maps
        /// fields by position rather than by name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr devicePoseObserver;
            /// <summary>
            /// Marshalled as a pointer to a null-terminated ANSI string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            public VuBool activate;
            public VuMatrix44F poseOffset;
            /// <summary>
            /// The name differs from the managed field requiresExternalPositions, which is harmless
            /// since only layout position matters to the native side.
            /// </summary>
            public VuBool requireExternalPositions;

            /// <summary>
            /// Copies each setting one to one; the only conversion is the observer object becoming
            /// its native handle.
            /// </summary>
            public static Internal Create(VuAreaTargetConfig config)
            {
                Internal nativeConfig = new Internal();
                nativeConfig.devicePoseObserver =
                    ((VuDevicePoseObserver)config.devicePoseObserver)?.NativeHandle ?? IntPtr.Zero;
                nativeConfig.databasePath = config.databasePath;
                nativeConfig.targetName = config.targetName;
                nativeConfig.activate = config.activate;
                nativeConfig.poseOffset = config.poseOffset;
                nativeConfig.requireExternalPositions = config.requiresExternalPositions;

                return nativeConfig;
            }
        }

        /// <summary>
        /// A shallow copy: the pose observer reference is shared with the original, while the
        /// strings are immutable and the struct values are copied.
        /// </summary>
        public object Clone()
        {
            return new VuAreaTargetConfig
            {
                devicePoseObserver = this.devicePoseObserver,
                databasePath = databasePath,
                targetName = targetName,
                activate = this.activate,
                poseOffset = this.poseOffset,
                requiresExternalPositions = this.requiresExternalPositions
            };
        }
    }
#endregion // structures

    internal class VuAreaTargetObserver : VuObserver, IVuAreaTargetObserver
    {
#region public_methods
        /// <summary>
        /// Nothing is cached; each read makes a fresh native call on the current handle.
        /// </summary>
        public string TargetUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuAreaTargetObserverGetTargetUniqueId);

        public string TargetName => ValueAccessUtils.GetStringValue(mNativeHandle, vuAreaTargetObserverGetTargetName);

        public VuVector3F TargetSize => ValueAccessUtils.GetStructValue<VuVector3F>(mNativeHandle, vuAreaTargetObserverGetTargetSize);

        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuAreaTargetObserverGetAABB);

        public bool RequiresExternalPositions => ValueAccessUtils.GetBoolValue(mNativeHandle, vuAreaTargetObserverRequiresExternalPositions);

        /// <summary>
        /// On success, error is overwritten with NONE and a wrapper is returned. On failure the
        /// method returns null and error keeps whatever code the native call wrote, so callers
        /// should check it.
        /// </summary>
        internal static VuAreaTargetObserver Create(VuEngine engine, VuAreaTargetConfig config, out VuAreaTargetCreationError error)
        {
            var nativeConfig = VuAreaTargetConfig.Internal.Create(config);
            if (vuEngineCreateAreaTargetObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                error = VuAreaTargetCreationError.NONE;
                return new VuAreaTargetObserver(engine, nativeHandle);
            }

            return null;
        }

        /// <summary>
        /// Same contract as the other overload, but for a cloud configuration and its own error
        /// enum.
        /// </summary>
        internal static VuAreaTargetObserver Create(VuEngine engine, VuAreaTargetCloudConfig config, out VuAreaTargetCloudCreationError error)
        {
            var nativeConfig = VuAreaTargetCloudConfig.Internal.Create(config);
            if (vuEngineCreateAreaTargetObserverFromCloudConfig(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) ==
                VuResult.SUCCESS)
            {
                error = VuAreaTargetCloudCreationError.NONE;
                return new VuAreaTargetObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from the Create methods, which construct one only after
        /// the native call reports SUCCESS.
        /// </summary>
        private VuAreaTargetObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }
#region public_methods
        public bool SetExternal2DPosition(VuVector2F position, float horizontalAccuracy)
        {
            // Only x changes sign: (2.5, 1.0) is forwarded as (-2.5, 1.0). The native result is
            // returned as a bool through ToBool.
            position = new VuVector2F(-1 * position.x,position.y);
            return vuAreaTargetObserverSetExternalPositionFrom2D(mNativeHandle,position,horizontalAccuracy).ToBool();
        }
        
        public bool SetExternal3DPosition(VuVector3F position, float horizontalAccuracy, float verticalAccuracy)
        {
            // As in the 2D case, only x is negated, so (1, 2, 3) is sent as (-1, 2, 3) with both
            // accuracies passed unchanged.
            position = new VuVector3F(-1 * position.x,position.y,position.z);
            return vuAreaTargetObserverSetExternalPositionFrom3D(mNativeHandle,position,horizontalAccuracy,verticalAccuracy).ToBool();
        }
#endregion // public_methods
#region PInvoke
        /// <summary>
        /// Every import binds to the VuforiaEngine library with the Cdecl calling convention.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateAreaTargetObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuAreaTargetConfig.Internal config, out VuAreaTargetCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateAreaTargetObserverFromCloudConfig(IntPtr engineHandle, out IntPtr observerHandle,[In] ref VuAreaTargetCloudConfig.Internal config, out VuAreaTargetCloudCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr targetId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverGetTargetName(IntPtr observerHandle,out IntPtr targetName);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverGetTargetSize(IntPtr observerHandle, out VuVector3F targetSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverGetAABB(IntPtr observerHandle, out VuAABB bbox);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverRequiresExternalPositions(IntPtr observerHandle, out VuBool requiresExternalPositions);
        
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverSetExternalPositionFrom2D(IntPtr observerHandle, VuVector2F position, float horizontalAccuracy);
        
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObserverSetExternalPositionFrom3D(IntPtr observerHandle, VuVector3F position, float horizontalAccuracy, float verticalAccuracy);
#endregion // PInvoke
    }
}
