/*
 * Reads a VuMark observation's template info from the engine and returns it as managed data.
 * Create asks the engine to fill the private Internal struct and throws if the call reports
 * FAILED. It then copies the three native string pointers into managed strings and the geometry
 * fields by value, so the result no longer points into native memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// The template a VuMark instance was detected from.
    /// </summary>
    internal struct VuVuMarkObservationTemplateInfo
    {
        public string uniqueId;
        public string name;
        public string userData;
        public VuVector2F size;
        public VuAABB bbox;
        public VuVector2F origin;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuVuMarkObservationGetTemplateInfo; the strings are copied in
        /// Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr uniqueId;
            public IntPtr name;
            public IntPtr userData;
            /// <summary>
            /// The value fields follow the three pointers in the same order the native struct uses.
            /// </summary>
            public VuVector2F size;
            public VuAABB bbox;
            public VuVector2F origin;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObservationGetTemplateInfo(IntPtr observation, out Internal templateInfo);

        internal static VuVuMarkObservationTemplateInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other result goes on to read the struct.
            if (vuVuMarkObservationGetTemplateInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve VuMark template info");

            return new VuVuMarkObservationTemplateInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                userData = Marshal.PtrToStringAnsi(info.userData),
                size = info.size,
                bbox = info.bbox,
                origin = info.origin,
                poseOffset = info.poseOffset
            };
        }
    }
}
