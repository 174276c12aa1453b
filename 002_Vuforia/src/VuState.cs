/*
 * Wraps a native Vuforia state handle and exposes its observations, camera frame, camera
 * intrinsics and render state as managed objects that are created on first read and cached
 * afterwards. Each getter asks the native library through P/Invoke only while its cache field is
 * null, so later reads return the same object. The three camera-related getters return null when
 * the state has no camera frame. The constructor registers the state with its engine, and disposal
 * unregisters it, disposes the cached frame and observation list, then releases the native handle.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    class VuState : IVuState, System.IDisposable
    {

        readonly VuEngine mEngine;

        readonly ObservationManager mObservationManager;

        nint mNativeHandle;

        /// <summary>
        /// Null means the native library has not been asked yet; after the first read this holds
        /// its answer for the life of the object.
        /// </summary>
        bool? mHasCameraFrame;

        VuCameraFrame mCameraFrame;

        VuCameraIntrinsics mVuCameraIntrinsics;

        ObservationList<IVuObservation> mObservations;

        VuRenderState mRenderState;

        public VuEngine Engine => mEngine;

        public nint NativeHandle => mNativeHandle;

        public IList<IVuObservation> Observations
        {
            get
            {
                // The temporary native list is only needed while the managed ObservationList is
                // built, and the using block disposes it once that is done.
                if (mObservations == null)
                {
                    using (var vuObservationList = new VuObservationList())
                    {
                        // On failure this throws before mObservations is assigned, so it stays
                        // null and the next read asks the native library again.
                        if (vuStateGetObservations(mNativeHandle, vuObservationList.NativeHandle) == VuResult.FAILED)
                        {
                            throw new System.Exception("Failed to retrieve observations from state");
                        }

                        mObservations = new ObservationList<IVuObservation>(mObservationManager, vuObservationList);
                    }
                }

                return mObservations.Observations;
            }
        }

        /// <summary>
        /// Indicates if the state has an associated camera frame
        /// </summary>
        public bool HasCameraFrame
        {
            get
            {
                if (!mHasCameraFrame.HasValue)
                    mHasCameraFrame = ConversionUtils.ToBool(vuStateHasCameraFrame(mNativeHandle));

                return mHasCameraFrame.Value;
            }
        }

        /// <summary>
        /// Returns the associated camera frame
        /// </summary>
        public IVuCameraFrame CameraFrame
        {
            get
            {
                // A state without a camera frame yields null here rather than an exception.
                if (!HasCameraFrame)
                    return null;

                if (mCameraFrame == null)
                {
                    nint cameraFrameHandle;

                    if (vuStateGetCameraFrame(mNativeHandle, out cameraFrameHandle) == VuResult.FAILED)
                    {
                        throw new System.Exception("Failed to retrieve camera frame from state");
                    }
                    
                    // The frame is given this state as its owner, and Dispose disposes it before
                    // the state's own handle is released.
                    mCameraFrame = new VuCameraFrame(this, cameraFrameHandle);
                }

                return mCameraFrame;
            }
        }

        /// <summary>
        /// Returns the camera intrinsics associated to this state's frame
        /// </summary>
        public IVuCameraIntrinsics CameraIntrinsics
        {
            get
            {
                if (!HasCameraFrame)
                    return null;

                if (mVuCameraIntrinsics == null)
                {
                    // The native call fills this struct through the out parameter, and it is then
                    // wrapped in the managed intrinsics object.
                    VuCameraIntrinsics.Internal cameraIntrinsics;
                    if (vuStateGetCameraIntrinsics(mNativeHandle, out cameraIntrinsics) == VuResult.FAILED)
                    {
                        throw new System.Exception("Error on retrieving camera intrinsics from state");
                    }

                    mVuCameraIntrinsics = new VuCameraIntrinsics(cameraIntrinsics);
                }

                return mVuCameraIntrinsics;
            }
        }

        public IVuRenderState RenderState
        {
            get
            {
                if (!HasCameraFrame)
                    return null;

                if (mRenderState == null)
                {
                    // No native call is made here; the render state is built from this state
                    // object.
                    mRenderState = new VuRenderState(this);
                }

                return mRenderState;
            }
        }

        internal VuState(VuEngine engine, ObservationManager observationManager, nint nativeHandle)
        {
            mEngine = engine;
            mObservationManager = observationManager;
            mNativeHandle = nativeHandle;

            // This registration is paired with UnregisterState in Dispose, which runs on both the
            // explicit and the finalizer path.
            mEngine.RegisterState(this);
        }

        ~VuState()
        {
            // The finalizer passes false, so the native handle is still released but the managed
            // render-state and intrinsics fields are left alone.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the native handle is already zero, so the finalizer would
            // have no work to do.
            System.GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            // A zero handle marks the state as already disposed. For example, calling Dispose
            // twice unregisters, disposes children and releases the native state only once.
            if (mNativeHandle == System.IntPtr.Zero)
                return;

            mEngine.UnregisterState(this);

            if (mCameraFrame != null)
            {
                mCameraFrame.Dispose();
                mCameraFrame = null;
            }

            if (mObservations != null)
                mObservations.Dispose();
            mObservations = null;

            // The native state is released only after the frame and observations derived from it
            // have been disposed.
            vuStateRelease(mNativeHandle);
            mNativeHandle = System.IntPtr.Zero;

            // These two fields hold only managed objects with no native handle of their own here,
            // so they are cleared only on the explicit path.
            if (disposing)
            {
                mRenderState = null;
                mVuCameraIntrinsics = null;
            }
        }

        #region DLLIMPORT

        /// <summary>
        /// Returns the native boolean type, which HasCameraFrame converts with
        /// ConversionUtils.ToBool.
        /// </summary>
        [DllImport("VuforiaEngine", EntryPoint = "vuStateHasCameraFrame", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuBool vuStateHasCameraFrame(
            [In] nint stateHandle);

        [DllImport("VuforiaEngine", EntryPoint = "vuStateGetObservations", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateGetObservations(
            [In] nint stateHandle,
            [Out] nint listHandle);

        [DllImport("VuforiaEngine", EntryPoint = "vuStateGetImageTargetObservations", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateGetImageTargetObservations(
            [In] nint stateHandle,
            [Out] nint listHandle);

        [DllImport("VuforiaEngine", EntryPoint = "vuStateGetCameraFrame", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateGetCameraFrame(
            [In] nint stateHandle,
            [Out] out nint cameraFrameHandle);

        [DllImport("VuforiaEngine", EntryPoint = "vuStateGetCameraIntrinsics", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateGetCameraIntrinsics(
            [In] nint stateHandle,
            [Out] out VuCameraIntrinsics.Internal cameraIntrinsics);

        [DllImport("VuforiaEngine", EntryPoint = "vuStateRelease", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateRelease(
            [In] nint stateHandle);

        #endregion // DLLIMPORT
    }
}
