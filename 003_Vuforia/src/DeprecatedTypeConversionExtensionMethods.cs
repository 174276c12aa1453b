/*
 * Translates the current Session Recorder result enums into the obsolete RecordingStatus values,
 * so SessionRecorderBehaviour can keep raising its obsolete RecordingStatus events next to the
 * current ones. Each method is a single switch from one enum to the other. Values with no close
 * counterpart fall back to SOURCE_OPERATION_ERROR, and any value outside the listed cases throws
 * ArgumentOutOfRangeException.
 */
using System;

namespace Vuforia
{
    static class DeprecatedTypeConversionExtensionMethods
    {
        /// <summary>
        /// Maps the result of a start attempt. NONE means the recording began, so it becomes
        /// RUNNING; FILE_CREATION, for example, becomes STORAGE_LOCATION_RETRIEVAL_ERROR.
        /// </summary>
        public static RecordingStatus ToRecordingStatus(this RecordingStartError startError)
        {
            switch (startError)
            {
                case RecordingStartError.NONE:
                    return RecordingStatus.RUNNING;
                case RecordingStartError.ANOTHER_RECORDING_RUNNING:
                    return RecordingStatus.ANOTHER_RECORDING_RUNNING;
                case RecordingStartError.FILE_CREATION:
                    return RecordingStatus.STORAGE_LOCATION_RETRIEVAL_ERROR;
                case RecordingStartError.UNKNOWN_ORIENTATION:
                    return RecordingStatus.ORIENTATION_NOT_SUPPORTED;
                case RecordingStartError.DATA_SOURCE:
                    return RecordingStatus.SOURCE_OPERATION_ERROR;
                case RecordingStartError.INSUFFICIENT_FREE_SPACE:
                    return RecordingStatus.INSUFFICIENT_FREE_SPACE;
                case RecordingStartError.DATA_FLAGS_NOT_SUPPORTED:
                    return RecordingStatus.SOURCES_NOT_AVAILABLE;
                case RecordingStartError.UNITY_PLAYMODE_NOT_SUPPORTED:
                    return RecordingStatus.UNITY_PLAYMODE_NOT_SUPPORTED;
                // Fallback behaviour as it's not supported on the new API
                case RecordingStartError.INTERNAL:
                case RecordingStartError.ENGINE_NOT_RUNNING:
                case RecordingStartError.INVALID_STATUS:
                    return RecordingStatus.SOURCE_OPERATION_ERROR;
                default:
                    throw new ArgumentOutOfRangeException("startError", startError, null);
            }
        }

        /// <summary>
        /// Maps status info read during or after a recording: NORMAL becomes RUNNING and SUCCESS
        /// becomes STOPPED.
        /// </summary>
        public static RecordingStatus ToRecordingStatus(this RecordingStatusInfo statusInfo)
        {
            switch (statusInfo)
            {
                case RecordingStatusInfo.NORMAL:
                    return RecordingStatus.RUNNING;
                case RecordingStatusInfo.SUCCESS:
                    return RecordingStatus.STOPPED;
                // Internal and data-source failures both become SOURCE_OPERATION_ERROR, so this
                // mapping cannot be reversed.
                case RecordingStatusInfo.ERROR_INTERNAL:
                    return RecordingStatus.SOURCE_OPERATION_ERROR;
                case RecordingStatusInfo.ERROR_DATA_SOURCE:
                    return RecordingStatus.SOURCE_OPERATION_ERROR;
                case RecordingStatusInfo.ERROR_ORIENTATION_CHANGED:
                    return RecordingStatus.ORIENTATION_NOT_SUPPORTED;
                case RecordingStatusInfo.ERROR_INSUFFICIENT_FREE_SPACE:
                    return RecordingStatus.INSUFFICIENT_FREE_SPACE;
                default:
                    throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
            }
        }
    }
}
