/*
 * Binds the typed generic list wrapper to the Vuforia Engine hit-test-list functions. The native
 * list yields raw pointers, which are wrapped as VuHitTest objects and exposed through
 * IVuHitTestResults.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuHitTestList : VuGenericTypedList<VuHitTest, IntPtr>, IVuHitTestResults
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuHitTestListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuHitTestListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuHitTestListGetElement(IntPtr listHandle, int element, out IntPtr nativeElement);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuHitTestListDestroy(IntPtr listHandle);

        internal VuHitTestList() : base(
            vuHitTestListCreate,
            vuHitTestListGetSize,
            vuHitTestListGetElement,
            vuHitTestListDestroy
            )
        {
        }

        /// <summary>
        /// Each call builds a new VuHitTest around the pointer, so repeated reads of one index give
        /// distinct wrapper objects over the same native element.
        /// </summary>
        protected override VuHitTest GetElement(IntPtr nativeElement)
        {
            return new VuHitTest(nativeElement);
        }

        /// <summary>
        /// The explicit interface indexer forwards to the base typed indexer, so interface users
        /// get the same VuHitTest, typed as IVuHitTest.
        /// </summary>
        IVuHitTest IVuHitTestResults.this[int index] => this[index];
    }
}
