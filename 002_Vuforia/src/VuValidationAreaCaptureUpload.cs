/*
 * Wraps one native upload handle from VuUploadController. Start and Cancel forward to the native
 * upload and report the result as a bool. Status, StatusInfo and ProgressInfo query the native
 * upload on every access. Destroy clears the stored handle only after the native destroy succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Wraps one native upload of captured validation data; the native upload lives until Destroy.
    /// </summary>
    internal class VuValidationAreaCaptureUpload : IVuValidationAreaCaptureUpload
    {
        #region Fields

        /// <summary>
        /// Set by the constructor; only a successful Destroy resets it, to IntPtr.Zero.
        /// </summary>
        private IntPtr mNativeHandle;

        #endregion

        #region Properties

        /// <summary>
        /// Each status property makes a fresh native call, so values follow the upload as it
        /// progresses.
        /// </summary>
        public VuValidationAreaCaptureUploadStatus Status =>
            ValueAccessUtils.GetEnumValue<VuValidationAreaCaptureUploadStatus>(mNativeHandle, vuValidationAreaCaptureUploadGetStatus);

        public VuValidationAreaCaptureUploadStatusInfo StatusInfo =>
            ValueAccessUtils.GetEnumValue<VuValidationAreaCaptureUploadStatusInfo>(mNativeHandle, vuValidationAreaCaptureUploadGetStatusInfo);

        /// <summary>
        /// Progress comes back as a whole struct through GetStructValue.
        /// </summary>
        public VuValidationAreaCaptureUploadProgressInfo ProgressInfo =>
            ValueAccessUtils.GetStructValue<VuValidationAreaCaptureUploadProgressInfo>(mNativeHandle, vuValidationAreaCaptureUploadGetProgressInfo);

        #endregion

        #region Constructor

        internal VuValidationAreaCaptureUpload(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Public methods

        public bool Start()
        {
            // The native result is reported as a bool through ConversionUtils.ToBool.
            return ConversionUtils.ToBool(vuValidationAreaCaptureUploadStart(mNativeHandle));
        }

        public bool Cancel()
        {
            // Forwards to the native cancel and reports its result as a bool.
            return ConversionUtils.ToBool(vuValidationAreaCaptureUploadCancel(mNativeHandle));
        }

        /// <summary>
        /// No other member may be used once this succeeds.
        /// </summary>
        public bool Destroy()
        {
            // On failure the handle stays as it was, so the wrapper keeps pointing at the native
            // upload and Destroy can be retried.
            if (vuValidationAreaCaptureUploadDestroy(mNativeHandle) != VuResult.SUCCESS)
                return false;

            mNativeHandle = IntPtr.Zero;
            return true;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadStart(IntPtr uploadHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadCancel(IntPtr uploadHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadDestroy(IntPtr uploadHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadGetStatus(IntPtr uploadHandle, out VuValidationAreaCaptureUploadStatus status);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadGetStatusInfo(IntPtr uploadHandle, out VuValidationAreaCaptureUploadStatusInfo statusInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureUploadGetProgressInfo(IntPtr uploadHandle, out VuValidationAreaCaptureUploadProgressInfo progressInfo);

        #endregion
    }
}
