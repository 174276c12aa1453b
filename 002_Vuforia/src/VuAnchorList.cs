/*
 * Binds the generic list wrapper to the Vuforia Engine anchor-list functions. The result is a list
 * whose elements come back from native code as plain ints.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuAnchorList : VuGenericList<int>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorListGetElement(IntPtr listHandle, int element, out int nativeElement);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorListDestroy(IntPtr listHandle);

        /// <summary>
        /// The four native functions go to the base in create, size, get-element, destroy order.
        /// Because the element type is already int, no per-element conversion override is supplied.
        /// </summary>
        internal VuAnchorList() : base(
            vuAnchorListCreate,
            vuAnchorListGetSize,
            vuAnchorListGetElement,
            vuAnchorListDestroy
            )
        {
        }
    }
}
