/*
 * Wraps a native Vuforia observation handle and reads its data through the VuforiaEngine library.
 * RegisterObservation stores the handle; every getter and helper then passes it to native calls.
 * The observer id, and any enum or struct values that subclasses read through the helpers, are
 * cached in nullable fields after the first read. UnregisterObservation, which Dispose calls only
 * while a handle is held, clears the handle and the cached observer id.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Vuforia;

namespace Vuforia
{
  internal abstract class VuObservation : IVuObservation
  {
    private protected delegate TStruct CreateStructDelegate<TStruct>(IntPtr nativeHandle)
      where TStruct : struct;

    protected IntPtr mNativeHandle = IntPtr.Zero;

    // OK to be lazy-initialized based on underlying observation instance creation parameters
    private int? mObserverId;
    public IntPtr NativeHandle => mNativeHandle;

    /// <summary>
    /// The first read after registration calls native code; later reads return the cached id until
    /// UnregisterObservation resets it.
    /// </summary>
    public int ObserverId =>
      mObserverId ?? (mObserverId = vuObservationGetObserverId(mNativeHandle)).Value;

    /// <summary>
    /// Not cached: each read makes a fresh native call.
    /// </summary>
    public VuObservationType ObservationType =>
      ValueAccessUtils.GetEnumValue<VuObservationType>(mNativeHandle, vuObservationGetType);

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern VuResult vuObservationGetType(IntPtr observation,
      out VuObservationType observationType);

    [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
    private static extern int vuObservationGetObserverId(IntPtr observation);

    public static VuObservationType GetObservationType(IntPtr nativeHandle)
    {
      return ValueAccessUtils.GetEnumValue<VuObservationType>(nativeHandle, vuObservationGetType);
    }

    public virtual void RegisterObservation(IntPtr nativeHandle)
    {
      mNativeHandle = nativeHandle;
    }

    public virtual void UnregisterObservation()
    {
      mNativeHandle = IntPtr.Zero;
      mObserverId = null;
    }

    /// <summary>
    /// After the first call the handle is zero, so repeated Dispose calls do nothing.
    /// </summary>
    public void Dispose()
    {
      if (mNativeHandle != IntPtr.Zero)
        UnregisterObservation();
    }

    protected VuObservation()
    {
    }

    /// <summary>
    /// The caller owns the nullable cache field: when it is null, the native value is read and
    /// stored in it; otherwise the stored value is returned.
    /// </summary>
    private protected T GetEnumValue<T>([CanBeNull] ref T? enumValue,
      ValueAccessUtils.GetEnumValueDelegate<T> callback) where T : struct, IConvertible
    {
      return (enumValue ?? (enumValue =
        ValueAccessUtils.GetEnumValue(mNativeHandle,
          callback))).Value;
    }

    /// <summary>
    /// The same caching applies here: the delegate runs only while infoValue is null.
    /// </summary>
    private protected T GetStructValue<T>([CanBeNull] ref T? infoValue,
      CreateStructDelegate<T> createDelegate)
      where T : struct
    {
      return (infoValue ?? (infoValue = createDelegate(mNativeHandle))).Value;
    }
  }
}
