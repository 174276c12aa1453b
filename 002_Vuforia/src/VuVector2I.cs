using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector2I.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector2I
    {
        /// <summary>
        /// Sequential layout maps these fields one to one onto the native struct's memory, so
        /// their order and type must not change.
        /// </summary>
        public int x;
        public int y;

        public VuVector2I(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static VuVector2I Zero
        {
            get { return new VuVector2I(0, 0); }
        }
    }
}
