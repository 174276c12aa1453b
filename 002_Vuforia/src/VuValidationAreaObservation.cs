/*
 * Reads a validation area observation from the native engine. Two plain structs, the area info and
 * the validation info, each have a private Internal layout and a Create method that fills that
 * layout from the observation handle and copies its strings and vertex array into managed memory.
 * VuValidationAreaObservation exposes status, area and validation info through nullable fields
 * that its base fills on demand. UnregisterObservation empties those fields before the base
 * unregisters.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// The validation area an observation belongs to.
    /// </summary>
    internal struct VuValidationAreaObservationAreaInfo
    {
        public string uniqueId;
        public string name;
        public VuVector3F size;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuValidationAreaObservationGetAreaInfo; the strings are copied in
        /// Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            /// <summary>
            /// Native string pointers; Create turns them into managed strings.
            /// </summary>
            public IntPtr uniqueId;
            public IntPtr name;
            public VuVector3F size;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObservationGetAreaInfo(IntPtr observation, out Internal areaInfo);

        /// <summary>
        /// Area info is rebuilt from the native observation on every call; nothing here keeps the
        /// Internal struct.
        /// </summary>
        internal static VuValidationAreaObservationAreaInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other result goes on to read the filled struct.
            if (vuValidationAreaObservationGetAreaInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve validation area info");

            // PtrToStringAnsi copies each string out of native memory and yields null for a zero
            // pointer.
            return new VuValidationAreaObservationAreaInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                size = info.size,
                poseOffset = info.poseOffset
            };
        }
    }

    /// <summary>
    /// Result of validating the area: the status, the classified label and where the viewer should
    /// stand for a better result.
    /// </summary>
    internal struct VuValidationAreaObservationValidationInfo
    {
        public VuValidationAreaObservationValidationStatus validationStatus;
        public string label;
        public float confidence;
        public VuVector3F recommendedViewerDirection;
        public float recommendedViewerAngle;
        public float recommendedViewerDistance;
        public long validationTimestamp;
        public VuVector2F[] vertices;

        /// <summary>
        /// Raw layout filled by vuValidationAreaObservationGetValidationInfo. vertices points to
        /// numVertices VuVector2F owned by the observation; they are copied in Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            /// <summary>
            /// Field order must match the native struct exactly, because the sequential layout is
            /// filled directly by the native call.
            /// </summary>
            public VuValidationAreaObservationValidationStatus validationStatus;
            public IntPtr label;
            public float confidence;
            public VuVector3F recommendedViewerDirection;
            public float recommendedViewerAngle;
            public float recommendedViewerDistance;
            public long validationTimestamp;
            public int numVertices;
            public IntPtr vertices;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObservationGetValidationInfo(IntPtr observation, out Internal validationInfo);

        /// <summary>
        /// Builds the managed copy in two steps: the vertex array first, then the remaining fields.
        /// </summary>
        internal static VuValidationAreaObservationValidationInfo Create(IntPtr observationHandle)
        {
            if (vuValidationAreaObservationGetValidationInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve validation info");

            // The managed array has exactly numVertices slots; with zero vertices it is empty and
            // the loop never reads the pointer.
            var vertices = new VuVector2F[info.numVertices];
            // The element size comes from the marshaler so the pointer steps match the native
            // layout.
            int vertexSize = Marshal.SizeOf<VuVector2F>();
            for (int i = 0; i < info.numVertices; ++i)
            {
                // Vertex i is read at the pointer plus i times vertexSize; for example, with a
                // vertexSize of 8, vertex 3 is read 24 bytes in.
                vertices[i] = Marshal.PtrToStructure<VuVector2F>(info.vertices + i * vertexSize);
            }

            return new VuValidationAreaObservationValidationInfo
            {
                validationStatus = info.validationStatus,
                label = Marshal.PtrToStringAnsi(info.label),
                confidence = info.confidence,
                recommendedViewerDirection = info.recommendedViewerDirection,
                recommendedViewerAngle = info.recommendedViewerAngle,
                recommendedViewerDistance = info.recommendedViewerDistance,
                validationTimestamp = info.validationTimestamp,
                vertices = vertices
            };
        }
    }

    /// <summary>
    /// Validation area observation with pose; its three info values are read from the native
    /// observation through the base helpers.
    /// </summary>
    internal class VuValidationAreaObservation : VuObservationWithPose, IVuValidationAreaObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaObservationGetStatusInfo(IntPtr observation,
            out VuValidationAreaObservationStatusInfo statusInfo);

        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuValidationAreaObservationStatusInfo? mStatusInfo;
        public VuValidationAreaObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuValidationAreaObservationGetStatusInfo);

        private VuValidationAreaObservationAreaInfo? mAreaInfo;
        /// <summary>
        /// Held in a nullable field passed by reference to GetStructValue together with the
        /// struct's own Create method.
        /// </summary>
        public VuValidationAreaObservationAreaInfo AreaInfo =>
            GetStructValue(ref mAreaInfo, VuValidationAreaObservationAreaInfo.Create);

        private VuValidationAreaObservationValidationInfo? mValidationInfo;
        /// <summary>
        /// Same pattern as AreaInfo; the vertex copy happens inside
        /// VuValidationAreaObservationValidationInfo.Create.
        /// </summary>
        public VuValidationAreaObservationValidationInfo ValidationInfo =>
            GetStructValue(ref mValidationInfo, VuValidationAreaObservationValidationInfo.Create);

        /// <summary>
        /// All three fields are cleared before the base call, so no value read from the old native
        /// observation is returned through them afterwards.
        /// </summary>
        public override void UnregisterObservation()
        {
            mStatusInfo = null;
            mAreaInfo = null;
            mValidationInfo = null;
            base.UnregisterObservation();
        }

        /// <summary>
        /// Internal and parameterless, so instances are made inside this assembly and get their
        /// native link through the base.
        /// </summary>
        internal VuValidationAreaObservation()
        {
        }
    }
}
