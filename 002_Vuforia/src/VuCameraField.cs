using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// A platform camera setting that can be read and written by key.
    /// </summary>
    internal struct VuCameraField
    {
        public VuCameraFieldDataType type;
        public string key;

        /// <summary>
        /// Element layout of the native camera field list; the key is owned by the list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public VuCameraFieldDataType type;
            public IntPtr key;
        }
    }
}
