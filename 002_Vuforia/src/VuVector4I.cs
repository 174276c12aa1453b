using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector4I.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector4I
    {
        /// <summary>
        /// Sequential layout maps these fields one to one onto the native struct's memory, so
        /// their order and type must not change.
        /// </summary>
        public int x;
        public int y;
        public int z;
        public int w;
    }
}
