using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector2F.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector2F
    {
        /// <summary>
        /// Sequential layout maps these fields one to one onto the native struct's memory, so
        /// their order and type must not change.
        /// </summary>
        public float x;
        public float y;

        public VuVector2F(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
