/*
 * Adapts a native list of observation handles to VuGenericList by passing it the VuforiaEngine
 * list functions.
 */
using System;
using System.Runtime.InteropServices;
using Vuforia;

namespace Vuforia
{
  internal class VuObservationList : VuGenericList<IntPtr>
  {
    /// <summary>
    /// Creates a new native list and passes a destroy function, so this wrapper owns that list.
    /// </summary>
    public VuObservationList() : base(vuObservationListCreate, vuObservationListGetSize,
      vuObservationListGetElement, vuObservationListDestroy)
    {
    }

    /// <summary>
    /// Wraps an existing native list; no destroy function is passed, so that list is not destroyed
    /// through this wrapper.
    /// </summary>
    public VuObservationList(IntPtr nativeHandle) : base(nativeHandle, vuObservationListGetSize,
      vuObservationListGetElement)
    {
    }

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern VuResult vuObservationListCreate(out IntPtr listHandle);

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern VuResult vuObservationListGetSize(IntPtr listHandle, out int size);

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern VuResult vuObservationListGetElement(IntPtr listHandle, int element,
      out IntPtr observationHandle);

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern VuResult vuObservationListDestroy(IntPtr listHandle);
  }
}
