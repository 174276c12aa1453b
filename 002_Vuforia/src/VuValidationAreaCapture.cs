/*
 * Wraps one native validation area capture handle from VuValidationAreaCaptureController. Start,
 * Stop, Pause and Resume each forward to the native call and report its result as a bool. The
 * properties query the native capture for status, progress, capture directory, session id and
 * guided flag on every access. Destroy is the only member that changes managed state: after it
 * succeeds, the stored handle becomes IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Wraps one native validation area capture; each member forwards to the matching native call.
    /// The native capture lives until Destroy.
    /// </summary>
    internal class VuValidationAreaCapture : IVuValidationAreaCapture
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor; only a successful Destroy changes it, to IntPtr.Zero.
        /// </summary>
        private IntPtr mNativeHandle;

        #endregion

        #region Properties

        /// <summary>
        /// None of these properties is cached; each read makes a fresh native call through
        /// ValueAccessUtils, so two reads can differ as the capture runs.
        /// </summary>
        public VuValidationAreaCaptureStatus Status =>
            ValueAccessUtils.GetEnumValue<VuValidationAreaCaptureStatus>(mNativeHandle, vuValidationAreaCaptureGetStatus);

        public VuValidationAreaCaptureStatusInfo StatusInfo =>
            ValueAccessUtils.GetEnumValue<VuValidationAreaCaptureStatusInfo>(mNativeHandle, vuValidationAreaCaptureGetStatusInfo);

        /// <summary>
        /// Read as a whole struct through GetStructValue, not as an enum like the two status
        /// properties above.
        /// </summary>
        public VuValidationAreaCaptureProgressInfo ProgressInfo =>
            ValueAccessUtils.GetStructValue<VuValidationAreaCaptureProgressInfo>(mNativeHandle, vuValidationAreaCaptureGetProgressInfo);

        /// <summary>
        /// The native call returns a string pointer, which GetStringValue turns into a managed
        /// string.
        /// </summary>
        public string CaptureDirectory => ValueAccessUtils.GetStringValue(mNativeHandle, vuValidationAreaCaptureGetCaptureDirectory);

        public string SessionId => ValueAccessUtils.GetStringValue(mNativeHandle, vuValidationAreaCaptureGetSessionId);

        /// <summary>
        /// The native VuBool is converted to a managed bool by GetBoolValue.
        /// </summary>
        public bool IsMarkedAsGuided => ValueAccessUtils.GetBoolValue(mNativeHandle, vuValidationAreaCaptureIsMarkedAsGuided);

        #endregion

        #region Constructor

        /// <summary>
        /// Internal, so captures are built by the controller around a handle it got from the native
        /// create call.
        /// </summary>
        internal VuValidationAreaCapture(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Public methods

        public bool Start()
        {
            // The native VuResult is reported as a bool through ConversionUtils.ToBool.
            return ConversionUtils.ToBool(vuValidationAreaCaptureStart(mNativeHandle));
        }

        /// <summary>
        /// The label name tags the captured data.
        /// </summary>
        public bool Stop(string labelName)
        {
            // labelName is marshalled as an ANSI string that lives only for the native call.
            return ConversionUtils.ToBool(vuValidationAreaCaptureStop(mNativeHandle, labelName));
        }

        public bool Pause()
        {
            return ConversionUtils.ToBool(vuValidationAreaCapturePause(mNativeHandle));
        }

        public bool Resume()
        {
            return ConversionUtils.ToBool(vuValidationAreaCaptureResume(mNativeHandle));
        }

        /// <summary>
        /// No other member may be used once this succeeds.
        /// </summary>
        public bool Destroy(bool deleteData)
        {
            // On failure the handle is left as it was, so the wrapper still refers to the native
            // capture and Destroy can be called again.
            if (vuValidationAreaCaptureDestroy(mNativeHandle, ConversionUtils.ToVuBool(deleteData)) != VuResult.SUCCESS)
                return false;

            // Clearing the handle happens only after the native destroy succeeds.
            mNativeHandle = IntPtr.Zero;
            return true;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureStart(IntPtr captureHandle);

        /// <summary>
        /// LPStr makes the marshaler pass an ANSI copy of the label, freed after the call.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureStop(IntPtr captureHandle, [In][MarshalAs(UnmanagedType.LPStr)] string labelName);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCapturePause(IntPtr captureHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureResume(IntPtr captureHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureDestroy(IntPtr captureHandle, VuBool deleteData);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureGetStatus(IntPtr captureHandle, out VuValidationAreaCaptureStatus status);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureGetStatusInfo(IntPtr captureHandle, out VuValidationAreaCaptureStatusInfo statusInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureGetProgressInfo(IntPtr captureHandle, out VuValidationAreaCaptureProgressInfo progressInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureGetCaptureDirectory(IntPtr captureHandle, out IntPtr captureDirectory);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureGetSessionId(IntPtr captureHandle, out IntPtr sessionId);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureIsMarkedAsGuided(IntPtr captureHandle, out VuBool markedAsGuided);

        #endregion
    }
}
