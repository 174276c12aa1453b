using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Target infos of a device database, filled by vuEngineGetDatabaseTargetInfo. The names are
    /// owned by the list and copied when an element is read.
    /// </summary>
    internal class VuDatabaseTargetInfoList : VuGenericTypedList<VuDatabaseTargetInfo, VuDatabaseTargetInfo.Internal>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDatabaseTargetInfoListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDatabaseTargetInfoListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDatabaseTargetInfoListGetElement(IntPtr listHandle, int element,
            out VuDatabaseTargetInfo.Internal targetInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDatabaseTargetInfoListDestroy(IntPtr listHandle);

        /// <summary>
        /// Creates and owns a new native list.
        /// </summary>
        internal VuDatabaseTargetInfoList() : base(
            vuDatabaseTargetInfoListCreate,
            vuDatabaseTargetInfoListGetSize,
            vuDatabaseTargetInfoListGetElement,
            vuDatabaseTargetInfoListDestroy)
        {
        }

        protected override VuDatabaseTargetInfo GetElement(VuDatabaseTargetInfo.Internal nativeElement)
        {
            return new VuDatabaseTargetInfo
            {
                observerType = nativeElement.observerType,
                name = Marshal.PtrToStringAnsi(nativeElement.name)
            };
        }
    }
}
