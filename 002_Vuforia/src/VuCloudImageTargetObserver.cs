/*
 * Wraps a native cloud image target observer. Create asks the engine for a native observer and, on
 * success, the private constructor pins the instance with a GCHandle and registers two static
 * callbacks with the native side, passing that handle as client data. When native code reports
 * observations or a query error, the static callbacks recover the instance from the handle and
 * forward to whichever managed handlers RegisterHandlers last stored, together with the stored
 * client data. Dispose unregisters the native callbacks before freeing the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuCloudImageTargetObserver : VuObserver, IVuCloudImageTargetObserver
    {
        /// <summary>
        /// Cdecl delegate shapes of the two native callbacks; static methods of these types are
        /// what native code calls back into.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void VuCloudImageTargetObservationsHandlerNative(
            IntPtr observations, IntPtr clientData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void VuCloudImageTargetQueryErrorHandlerNative(VuCloudImageTargetQueryError queryError,
            IntPtr clientData);

        private ObservationManager mObservationManager;
        private VuCloudImageTargetObservationsHandler mObservationsHandler;
        private VuCloudImageTargetQueryErrorHandler mErrorHandler;

        /// <summary>
        /// Passed back unchanged as the last argument of both managed handlers on every callback.
        /// </summary>
        private object mCallbacksClientData;
        /// <summary>
        /// Its IntPtr form is the client data given to native code, which is how the static
        /// callbacks find this instance.
        /// </summary>
        private GCHandle mInstanceHandle;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateCloudImageTargetObserver(IntPtr engineHandle,
            out IntPtr observerHandle, [In] VuCloudImageTargetConfig config,
            out VuCloudImageTargetCreationError errorCode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCloudImageTargetObserverRegisterHandlers(IntPtr observerHandle,
            VuCloudImageTargetObservationsHandlerNative observationHandler,
            VuCloudImageTargetQueryErrorHandlerNative errorHandler, IntPtr clientData);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuBool vuCloudImageTargetObserverIsRequesting(IntPtr observerHandle);

        public bool Requesting => ConversionUtils.ToBool(vuCloudImageTargetObserverIsRequesting(mNativeHandle));

        internal static VuCloudImageTargetObserver Create(VuEngine engine, ObservationManager observationManager,
            VuCloudImageTargetConfig config, out VuCloudImageTargetCreationError error)
        {
            IntPtr observerHandle;
            // On failure null is returned and error keeps whatever code the native call wrote.
            if (vuEngineCreateCloudImageTargetObserver(engine.NativeHandle, out observerHandle, config,
                    out error) ==
                VuResult.SUCCESS)
            {
                // On success the native error output is overwritten with NONE.
                error = VuCloudImageTargetCreationError.NONE;
                return new VuCloudImageTargetObserver(engine, observationManager, observerHandle);
            }

            return null;
        }

        /// <summary>
        /// Kept in fields so the delegate stays reachable while native code holds a function
        /// pointer made from it; a delegate that is only a temporary could be collected while
        /// native code still calls it.
        /// </summary>
        private VuCloudImageTargetObservationsHandlerNative mNativeObservationHandler =
            new VuCloudImageTargetObservationsHandlerNative(HandleObservations);

        private VuCloudImageTargetQueryErrorHandlerNative mNativeQueryErrorHandler =
            new VuCloudImageTargetQueryErrorHandlerNative(HandleQueryError);

        private VuCloudImageTargetObserver(VuEngine engine, ObservationManager observationManager,
            IntPtr nativeHandle) : base(engine, nativeHandle)
        {
            mObservationManager = observationManager;
            // Allocated before registration because its pointer is the client data native code
            // will hand back to the callbacks.
            mInstanceHandle = GCHandle.Alloc(this);
            if (!ConversionUtils.ToBool(vuCloudImageTargetObserverRegisterHandlers(mNativeHandle,
                    mNativeObservationHandler, mNativeQueryErrorHandler, GCHandle.ToIntPtr(mInstanceHandle))))
            {
                throw new Exception("Failed to register handlers");
            }
        }
        
        [MonoPInvokeCallback(typeof(VuCloudImageTargetObservationsHandlerNative))]
        private static void HandleObservations(IntPtr observationsHandle, IntPtr clientData)
        {
            var clientDataHandle = GCHandle.FromIntPtr(clientData);
            var observer = (VuCloudImageTargetObserver)clientDataHandle.Target;
            // When no managed handler is set, the native list is never wrapped.
            var observationsHandler = observer.mObservationsHandler;
            if (observationsHandler != null)
            {
                // Both wrappers are disposed as soon as the handler returns, so the handler gets
                // the observations only for the length of this call.
                using (var observationList = new VuObservationList(observationsHandle))
                {
                    using (var observations = new ObservationList<IVuCloudImageTargetObservation>(
                               observer.mObservationManager, observationList))
                    {
                        observationsHandler(observations.Observations, observer.mCallbacksClientData);
                    }
                }
            }
        }
        
        [MonoPInvokeCallback(typeof(VuCloudImageTargetQueryErrorHandlerNative))]
        private static void HandleQueryError(VuCloudImageTargetQueryError error, IntPtr clientData)
        {
            var clientDataHandle = GCHandle.FromIntPtr(clientData);
            var observer = (VuCloudImageTargetObserver)clientDataHandle.Target;
            // Does nothing if no error handler has been set.
            observer.mErrorHandler?.Invoke(error, observer.mCallbacksClientData);
        }

        protected override void Dispose(bool disposing)
        {
            if (mNativeHandle != IntPtr.Zero)
            {
                // Clearing the native handlers first means no callback can arrive carrying a
                // pointer to the handle freed below.
                vuCloudImageTargetObserverRegisterHandlers(mNativeHandle, null, null, IntPtr.Zero);
            }

            if (mInstanceHandle.IsAllocated)
            {
                mInstanceHandle.Free();
            }

            mObservationsHandler = null;
            mErrorHandler = null;
            // Dropping the delegates is done only after native registration was cleared above.
            mNativeObservationHandler = null;
            mNativeQueryErrorHandler = null;

            base.Dispose(disposing);
        }

        public bool RegisterHandlers(VuCloudImageTargetObservationsHandler observationHandler,
            VuCloudImageTargetQueryErrorHandler errorHandler,
            object clientData)
        {
            // Only stores the handlers; native registration happened once in the constructor, so a
            // replacement takes effect from the next callback. Always returns true.
            mObservationsHandler = observationHandler;
            mErrorHandler = errorHandler;
            mCallbacksClientData = clientData;
            return true;
        }
    }
}
