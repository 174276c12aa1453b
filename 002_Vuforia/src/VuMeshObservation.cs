using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Starts at 1. LIMITED is 2.
    /// </summary>
    enum VuMeshObservationStatus
    {
        NORMAL = 1,

        LIMITED
    }

    enum VuMeshObservationStatusInfo
    {
        NORMAL = 1,

        NOT_OBSERVED,

        RELOCALIZING,

        MISSING_DATA,

        WRONG_SCALE
    }

    /// <summary>
    /// One block of an observed mesh. Blocks keep their id across observations; the version grows
    /// whenever the block's geometry changes.
    /// </summary>
    internal struct VuMeshObservationBlock
    {
        public int id;
        public int version;
        public VuMesh mesh;
        public VuMatrix44F transform;
        public VuAABB bbox;

        /// <summary>
        /// Element layout of the native block list. mesh points to a VuMesh whose buffers stay
        /// owned by the observation until its state is released.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public int id;
            public int version;
            public IntPtr mesh;
            public VuMatrix44F transform;
            public VuAABB bbox;
        }

        internal static VuMeshObservationBlock Create(Internal nativeBlock)
        {
            return new VuMeshObservationBlock
            {
                id = nativeBlock.id,
                version = nativeBlock.version,
                mesh = Marshal.PtrToStructure<VuMesh>(nativeBlock.mesh),
                transform = nativeBlock.transform,
                bbox = nativeBlock.bbox
            };
        }
    }

    /// <summary>
    /// The mesh blocks of one mesh observation, copied out of the native block list.
    /// </summary>
    internal struct VuMeshObservationInfo
    {
        public IList<VuMeshObservationBlock> meshes;

        /// <summary>
        /// Raw layout filled by vuMeshObservationGetInfo: a block list owned by the observation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr meshes;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMeshObservationGetInfo(IntPtr observation, out Internal info);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMeshObservationBlockListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMeshObservationBlockListGetElement(IntPtr listHandle, int element,
            out VuMeshObservationBlock.Internal block);

        internal static VuMeshObservationInfo Create(IntPtr observationHandle)
        {
            if (vuMeshObservationGetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve mesh observation info");

            if (vuMeshObservationBlockListGetSize(info.meshes, out int size) == VuResult.FAILED)
                throw new Exception("Failed to retrieve mesh block count");

            var meshes = new List<VuMeshObservationBlock>(size);
            for (int i = 0; i < size; ++i)
            {
                if (vuMeshObservationBlockListGetElement(info.meshes, i, out var block) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve mesh block");
                meshes.Add(VuMeshObservationBlock.Create(block));
            }

            return new VuMeshObservationInfo { meshes = meshes };
        }
    }

    internal class VuMeshObservation : VuObservationWithPose, IVuMeshObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMeshObservationGetStatusInfo(IntPtr observation,
            out VuMeshObservationStatusInfo statusInfo);

        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuMeshObservationStatusInfo? mStatusInfo;
        public VuMeshObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuMeshObservationGetStatusInfo);

        private VuMeshObservationInfo? mInfo;
        public VuMeshObservationInfo Info => GetStructValue(ref mInfo, VuMeshObservationInfo.Create);

        public override void UnregisterObservation()
        {
            mStatusInfo = null;
            mInfo = null;
            base.UnregisterObservation();
        }

        internal VuMeshObservation()
        {
        }
    }
}
