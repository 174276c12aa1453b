/*
 * Wraps a native list of representative image infos that
 * vuValidationAreaObserverGetRepresentativeImageInfos fills. The constructor hands four native
 * entry points to the generic typed list base. GetElement turns each raw Internal element that the
 * base reads into a managed VuRepresentativeImageInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Representative images of a validation area, filled by
    /// vuValidationAreaObserverGetRepresentativeImageInfos. Elements are read as structs; their
    /// images and label names are copied when an element is read.
    /// </summary>
    internal class VuRepresentativeImageInfoList : VuGenericTypedList<VuRepresentativeImageInfo, VuRepresentativeImageInfo.Internal>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRepresentativeImageInfoListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRepresentativeImageInfoListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRepresentativeImageInfoListGetElement(IntPtr listHandle, int element,
            out VuRepresentativeImageInfo.Internal imageInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRepresentativeImageInfoListDestroy(IntPtr listHandle);

        /// <summary>
        /// The entry points go to the base in the order create, get size, get element, destroy, so
        /// each must match the delegate the base expects in that position.
        /// </summary>
        internal VuRepresentativeImageInfoList() : base(
            vuRepresentativeImageInfoListCreate,
            vuRepresentativeImageInfoListGetSize,
            vuRepresentativeImageInfoListGetElement,
            vuRepresentativeImageInfoListDestroy)
        {
        }

        protected override VuRepresentativeImageInfo GetElement(VuRepresentativeImageInfo.Internal nativeElement)
        {
            // A new managed info is built from the raw element on every read, so two reads of the
            // same index give separate copies.
            return new VuRepresentativeImageInfo(nativeElement);
        }
    }
}
