/*
 * Sequential-layout pair of vectors, a center and an extent, describing an axis-aligned box in the
 * field order the native struct expects.
 */
using System.Runtime.InteropServices;

namespace Vuforia
{
    // Structure translated from the native equivalent (VuAABB.h)
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuAABB
    {
        public VuVector3F center;
        public VuVector3F extent;

        public VuAABB(VuVector3F center, VuVector3F extent)
        {
            this.center = center;
            this.extent = extent;
        }
    }
}
