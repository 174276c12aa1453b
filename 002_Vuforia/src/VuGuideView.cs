/*
 * Exposes a native model target guide view and the list type that enumerates guide views.
 * VuGuideView keeps a raw handle and answers every property by calling the native getter again, so
 * values always reflect the current native state, and SetPose writes a new pose back.
 * VuGuideViewList hands its four native list functions to the generic list base and turns each
 * element handle into a new VuGuideView through GetElement. No member here frees a native guide
 * view.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// A guide view of a model target. The native guide view belongs to its observer and is valid
    /// as long as the observer.
    /// </summary>
    internal class VuGuideView : IVuGuideView
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and zeroed by Dispose; every member passes it to native code
        /// without a check, so calls after Dispose send IntPtr.Zero.
        /// </summary>
        private IntPtr mNativeHandle;

        #endregion

        #region Properties

        public string Name => ValueAccessUtils.GetStringValue(mNativeHandle, vuGuideViewGetName);

        /// <summary>
        /// Each access copies the native intrinsics into a new managed wrapper.
        /// </summary>
        public IVuCameraIntrinsics CameraIntrinsics =>
            new VuCameraIntrinsics(ValueAccessUtils.GetStructValue<VuCameraIntrinsics.Internal>(mNativeHandle, vuGuideViewGetIntrinsics));

        /// <summary>
        /// Returned as a value copy; changing it has no effect on the guide view until it is passed
        /// to SetPose.
        /// </summary>
        public VuMatrix44F Pose => ValueAccessUtils.GetStructValue<VuMatrix44F>(mNativeHandle, vuGuideViewGetPose);

        /// <summary>
        /// The image belongs to the guide view and is replaced when the pose changes.
        /// </summary>
        public IVuImage Image => new VuImage(ValueAccessUtils.GetPrimitiveValue<IntPtr>(mNativeHandle, vuGuideViewGetImage), false);

        public bool IsImageOutdated => ValueAccessUtils.GetBoolValue(mNativeHandle, vuGuideViewIsImageOutdated);

        #endregion

        #region Constructor

        internal VuGuideView(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Public methods

        public bool SetPose(VuMatrix44F pose)
        {
            // pose is this method's own copy passed by reference for the [In] ref signature; true
            // means the native call reported success.
            return ConversionUtils.ToBool(vuGuideViewSetPose(mNativeHandle, ref pose));
        }

        /// <summary>
        /// Drops the handle; the native guide view stays with its observer.
        /// </summary>
        public void Dispose()
        {
            mNativeHandle = IntPtr.Zero;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewGetName(IntPtr guideViewHandle, out IntPtr name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewGetIntrinsics(IntPtr guideViewHandle, out VuCameraIntrinsics.Internal intrinsics);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewGetPose(IntPtr guideViewHandle, out VuMatrix44F pose);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewSetPose(IntPtr guideViewHandle, [In] ref VuMatrix44F pose);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewGetImage(IntPtr guideViewHandle, out IntPtr image);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewIsImageOutdated(IntPtr guideViewHandle, out VuBool outdated);

        #endregion
    }

    /// <summary>
    /// List of guide view handles filled by vuModelTargetObserverGetGuideViews.
    /// </summary>
    internal class VuGuideViewList : VuGenericTypedList<VuGuideView, IntPtr>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewListGetElement(IntPtr listHandle, int element, out IntPtr guideViewHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuGuideViewListDestroy(IntPtr listHandle);

        /// <summary>
        /// The generic base receives the create, size, get-element and destroy functions and uses
        /// them to manage the native list.
        /// </summary>
        internal VuGuideViewList() : base(vuGuideViewListCreate, vuGuideViewListGetSize, vuGuideViewListGetElement, vuGuideViewListDestroy)
        {
        }

        /// <summary>
        /// Each call makes a new wrapper, so two reads of the same element give distinct objects
        /// sharing one native guide view.
        /// </summary>
        protected override VuGuideView GetElement(IntPtr nativeElement)
        {
            return new VuGuideView(nativeElement);
        }
    }
}
