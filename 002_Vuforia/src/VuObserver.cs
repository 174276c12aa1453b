using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Base of all native observers. Construction registers the observer with its engine under its
    /// native id; Dispose unregisters it and destroys the native observer.
    /// </summary>
    internal abstract class VuObserver : IVuObserver
    {
        #region Fields

        // Engine that created the observer and keeps it in its id dictionary
        protected readonly VuEngine mEngine;

        // Native observer handle; zero once the observer is destroyed
        protected IntPtr mNativeHandle;

        // Read once at construction, because it is the engine's dictionary key
        private readonly int mId;

        #endregion

        #region Properties

        /// <summary>
        /// Native observer handle
        /// </summary>
        public IntPtr NativeHandle => mNativeHandle;

        /// <summary>
        /// Unique id of the observer, as reported in its observations' ObserverId
        /// </summary>
        public int Id => mId;

        public VuObserverType ObserverType => ValueAccessUtils.GetEnumValue<VuObserverType>(mNativeHandle, vuObserverGetType);

        /// <summary>
        /// Not cached: every access calls into native code.
        /// </summary>
        public bool Activated => ConversionUtils.ToBool(vuObserverIsActivated(mNativeHandle));

        #endregion

        #region Constructor

        /// <summary>
        /// Called by the subclasses' Create functions once native creation has succeeded.
        /// </summary>
        protected VuObserver(VuEngine engine, IntPtr nativeHandle)
        {
            mEngine = engine;
            mNativeHandle = nativeHandle;
            mId = ValueAccessUtils.GetPrimitiveValue<int>(nativeHandle, vuObserverGetId);
            mEngine.RegisterObserver(this);
        }

        #endregion

        #region Public methods

        public bool Activate()
        {
            return ConversionUtils.ToBool(vuObserverActivate(mNativeHandle));
        }

        public bool Deactivate()
        {
            return ConversionUtils.ToBool(vuObserverDeactivate(mNativeHandle));
        }

        #endregion

        #region Dispose pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Subclasses release their own native registrations first and then call this. The zero
        /// handle makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mNativeHandle == IntPtr.Zero)
                return;

            mEngine.UnregisterObserver(this);
            vuObserverDestroy(mNativeHandle);
            mNativeHandle = IntPtr.Zero;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObserverGetId(IntPtr observerHandle, out int observerId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObserverGetType(IntPtr observerHandle, out VuObserverType observerType);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuBool vuObserverIsActivated(IntPtr observerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObserverActivate(IntPtr observerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObserverDeactivate(IntPtr observerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObserverDestroy(IntPtr observerHandle);

        #endregion
    }
}
