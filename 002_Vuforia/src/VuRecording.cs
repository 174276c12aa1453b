/*
 * Declares the session recording enums and VuRecording, a thin wrapper over one native recording
 * handle. Its properties query the native recording on every read, with no caching, so they
 * reflect the current native state. Start and Stop drive the recording. Destroy releases it,
 * optionally deleting the recorded data, and then zeroes the handle so that later calls pass
 * IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    enum VuRecordingCreationError
    {
        NONE,

        DATA_FLAGS_NOT_SUPPORTED,

        AUTOSTART_FAILED,

        FORMAT_NOT_SUPPORTED
    }

    /// <summary>
    /// Each member is a distinct bit, so data kinds combine with |; for example, VIDEO |
    /// DEVICE_POSE is 0x9.
    /// </summary>
    [Flags]
    enum VuRecordingDataFlags
    {
        VIDEO = 0x1,

        CAMERA_METADATA = 0x2,

        SENSORS = 0x4,

        DEVICE_POSE = 0x8,

        AUDIO = 0x10,

        DEPTH = 0x20,

        MESH = 0x40
    }

    enum VuRecordingFormat
    {
        DEFAULT = 1,

        /// <summary>
        /// BENCHMARKING is pinned at 9, so the values 2 through 8 are not declared.
        /// </summary>
        BENCHMARKING = 9
    }

    enum VuRecordingFrameRate
    {
        AUTO = 1,

        FULL,

        HALF
    }

    enum VuRecordingImageScale
    {
        AUTO = 1,

        FULL,

        HALF
    }

    enum VuRecordingStartError
    {
        NONE,

        INTERNAL,

        ANOTHER_RECORDING_RUNNING,

        ENGINE_NOT_RUNNING,

        INVALID_STATUS,

        FILE_CREATION,

        UNKNOWN_ORIENTATION,

        DATA_SOURCE,

        INSUFFICIENT_FREE_SPACE
    }

    enum VuRecordingStatus
    {
        INITIALIZED = 1,

        RUNNING,

        STOPPED
    }

    /// <summary>
    /// This enum starts at 0 with NORMAL, while VuRecordingStatus starts at 1.
    /// </summary>
    enum VuRecordingStatusInfo
    {
        NORMAL,

        SUCCESS,

        ERROR_INTERNAL,

        ERROR_ORIENTATION_CHANGED,

        ERROR_DATA_SOURCE,

        ERROR_INSUFFICIENT_FREE_SPACE
    }

    enum VuRecordingVideoEncodingQuality
    {
        HIGH = 1,

        MEDIUM
    }

    /// <summary>
    /// A session recording created by the session recorder controller. The native recording
    /// lives until Destroy.
    /// </summary>
    internal class VuRecording : IVuRecording
    {
        #region Fields

        /// <summary>
        /// A successful Destroy sets this to IntPtr.Zero.
        /// </summary>
        private IntPtr mNativeHandle;

        #endregion

        #region Properties

        /// <summary>
        /// Folder or file the recording writes to.
        /// </summary>
        public string Path => ValueAccessUtils.GetStringValue(mNativeHandle, vuRecordingGetPath);

        /// <summary>
        /// Each read is a fresh native call, so two reads can differ while the recording runs.
        /// </summary>
        public VuRecordingStatus Status => ValueAccessUtils.GetEnumValue<VuRecordingStatus>(mNativeHandle, vuRecordingGetStatus);

        public VuRecordingStatusInfo StatusInfo =>
            ValueAccessUtils.GetEnumValue<VuRecordingStatusInfo>(mNativeHandle, vuRecordingGetStatusInfo);

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the handle as given; no native call happens until a member is used.
        /// </summary>
        internal VuRecording(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Public methods

        public bool Start(out VuRecordingStartError error)
        {
            // On success, error is forced to NONE whatever the native call wrote; on failure, the
            // native value is returned unchanged along with false.
            if (vuRecordingStart(mNativeHandle, out error) == VuResult.SUCCESS)
            {
                error = VuRecordingStartError.NONE;
                return true;
            }

            return false;
        }

        public bool Stop()
        {
            // Unlike Start, this gives no error detail, only whether the native stop succeeded.
            return ConversionUtils.ToBool(vuRecordingStop(mNativeHandle));
        }

        /// <summary>
        /// No other member may be used once this succeeds.
        /// </summary>
        public bool Destroy(bool deleteData)
        {
            // deleteData is converted to VuBool for the native call; on failure the handle is left
            // unchanged and false is returned.
            if (vuRecordingDestroy(mNativeHandle, ConversionUtils.ToVuBool(deleteData)) != VuResult.SUCCESS)
                return false;

            mNativeHandle = IntPtr.Zero;
            return true;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingStart(IntPtr recordingHandle, out VuRecordingStartError error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingStop(IntPtr recordingHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingDestroy(IntPtr recordingHandle, VuBool deleteData);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingGetPath(IntPtr recordingHandle, out IntPtr path);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingGetStatus(IntPtr recordingHandle, out VuRecordingStatus status);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRecordingGetStatusInfo(IntPtr recordingHandle, out VuRecordingStatusInfo statusInfo);

        #endregion
    }
}
