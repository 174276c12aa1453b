/*
 * Marshals area-target data between managed code and Vuforia Engine. VuAreaTargetCloudConfig holds
 * editable cloud settings and flattens them into a sequential Internal struct for native calls,
 * turning the observer into its native handle and the strings into ANSI pointers.
 * VuAreaTargetObservationTargetInfo goes the other way: it reads a native struct of raw pointers
 * and converts it to managed strings and bools. VuAreaTargetObservation exposes status and target
 * info, fetched through the base helpers on access and cleared on unregistration.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuAreaTargetCloudConfig : ICloneable
    {
        public IVuObserver devicePoseObserver;

        /// <summary>
        /// The strings default to empty rather than null, so Internal.Create passes an empty-string
        /// pointer unless a caller assigns null, which marshals as a null pointer.
        /// </summary>
        public string userAuth = "";
        public string secretAuth = "";
        public string targetId = "";
        public VuBool activate = VuBool.TRUE;
        public VuMatrix44F poseOffset = VuMatrix44F.Identity;
        public VuBool requiresExternalPositions = VuBool.FALSE;

        internal struct Internal
        {
            public static Internal Create(VuAreaTargetCloudConfig config)
            {
                var internalConfig = new Internal();
                // A null observer maps to IntPtr.Zero. A non-null observer that is not a
                // VuDevicePoseObserver makes the cast throw InvalidCastException.
                internalConfig.devicePoseObserver = ((VuDevicePoseObserver)config.devicePoseObserver)?.NativeHandle ?? IntPtr.Zero;
                internalConfig.userAuth = config.userAuth;
                internalConfig.secretAuth = config.secretAuth;
                internalConfig.targetId = config.targetId;
                internalConfig.activate = config.activate;
                internalConfig.poseOffset = config.poseOffset;
                // The managed name is requiresExternalPositions and the native one is
                // requireExternalPositions; for the native layout only the order and types of
                // Internal's fields matter.
                internalConfig.requireExternalPositions = config.requiresExternalPositions;

                return internalConfig;
            }

            public IntPtr devicePoseObserver;
            /// <summary>
            /// LPStr makes the marshaler pass each string as a null-terminated ANSI char pointer
            /// when Internal is handed to native code.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string userAuth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string secretAuth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetId;
            public VuBool activate;
            public VuMatrix44F poseOffset;
            public VuBool requireExternalPositions;
        }

        /// <summary>
        /// This is a shallow copy: the observer reference and the immutable strings are shared, so
        /// the clone points at the same observer object.
        /// </summary>
        public object Clone()
        {
            return new VuAreaTargetCloudConfig
            {
                devicePoseObserver = devicePoseObserver,
                userAuth = userAuth,
                secretAuth = secretAuth,
                targetId = targetId,
                activate = activate,
                poseOffset = poseOffset,
                requiresExternalPositions = requiresExternalPositions
            };
        }
    }

    internal struct VuAreaTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public VuVector3F size;
        public VuAABB bbox;
        public bool requiresExternalPositions;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// The native side hands back char pointers and a VuBool, so this mirror receives them raw
        /// before Create converts them.
        /// </summary>
        private struct Internal
        {
            public IntPtr uniqueId;
            public IntPtr name;
            public VuVector3F size;
            public VuAABB bbox;
            public VuBool requiresExternalPositions;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObservationGetTargetInfo(
            IntPtr observation,
            out Internal targetInfo
        );

        internal static VuAreaTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            // Only VuResult.FAILED throws; any other result is converted as a success.
            if (vuAreaTargetObservationGetTargetInfo(observationHandle, out var internalTargetInfo) == VuResult.FAILED)
            {
                throw new Exception("Failed to retrieve target info");
            }

            // PtrToStringAnsi copies the native text into managed strings and yields null for a
            // zero pointer; the pointers themselves are not kept.
            return new VuAreaTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(internalTargetInfo.uniqueId),
                name = Marshal.PtrToStringAnsi(internalTargetInfo.name),
                size = internalTargetInfo.size,
                bbox = internalTargetInfo.bbox,
                requiresExternalPositions = internalTargetInfo.requiresExternalPositions.ToBool(),
                poseOffset = internalTargetInfo.poseOffset
            };
        }
    }

    internal class VuAreaTargetObservation : VuObservationWithPose, IVuAreaTargetObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetObservationGetStatusInfo(IntPtr observation,
            out VuAreaTargetObservationStatusInfo statusInfo);


        private VuAreaTargetObservationStatusInfo? mStatusInfo;
        public VuAreaTargetObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuAreaTargetObservationGetStatusInfo);

        private VuAreaTargetObservationTargetInfo? mTargetInfo;
        public VuAreaTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuAreaTargetObservationTargetInfo.Create);

        public override void UnregisterObservation()
        {
            // Status and target info are cleared before the base unregisters, so no values read
            // from this handle outlive it.
            mStatusInfo = null;
            mTargetInfo = null;
            base.UnregisterObservation();
        }

        internal VuAreaTargetObservation()
        {
        }
    }
}
