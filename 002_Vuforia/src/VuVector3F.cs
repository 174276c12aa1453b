using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector3F.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector3F
    {
        /// <summary>
        /// Sequential layout maps these fields one to one onto the native struct's memory, so
        /// their order and type must not change.
        /// </summary>
        public float x;
        public float y;
        public float z;

        public VuVector3F(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
