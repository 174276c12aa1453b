using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector4F.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector4F
    {
        /// <summary>
        /// Sequential layout maps these fields one to one onto the native struct's memory, so
        /// their order and type must not change.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;

        public VuVector4F(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
