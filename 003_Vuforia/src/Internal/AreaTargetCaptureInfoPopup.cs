/*
 * Turns area-target capture events into short text popups by passing a message and 1.5f to the
 * inherited ShowPopup. Covered events are creation errors, capture start, live status info,
 * generation errors, generation completion and relocalization. Four nested constant classes hold
 * the texts. Private lookup methods map each error enum to its text and fall back to a generic
 * message for values without their own case. Error handlers return early on NONE, so a successful
 * step shows nothing. The overlay canvas calls OnRelocalizationStarted directly.
 */
using UnityEngine;

namespace Vuforia.Internal
{
    internal class AreaTargetCaptureInfoPopup : InfoPopup
    {
        /// <summary>
        /// Texts for the moment a capture begins; only the PREPARING and CAPTURING statuses have
        /// one.
        /// </summary>
        private static class StatusStrings
        {
            public const string PREPARING = "Preparing capture.";

            public const string CAPTURING = "Capturing.";
        }

        /// <summary>
        /// Texts keyed by AreaTargetCaptureStatusInfo values. They serve both the live status
        /// updates during capture and the outcome of generation. UNKNOWN is the fallback when a
        /// generation outcome has no dedicated text.
        /// </summary>
        private static class StatusInfoStrings
        {
            public const string RELOCALIZING = "Relocalizing! Go to a previously scanned area.";
            public const string EXCESSIVE_MOTION = "Excessive motion!";
            public const string CAPACITY_WARNING = "Capture size limit reached! It is removing old data to make room for new data and should be stopped soon.";
            public const string INTERRUPTED = "The capture is unable to add new data, should be stopped soon.";
            public const string SUSPENDED = "The capture was paused automatically.";

            public const string GENERATION_SUCCESS = "Target generation successful.";
            public const string GENERATION_CANCELED = "Capture cancelled!";
            public const string GENERATION_ERROR_INTERNAL = "ERROR: Internal.";
            public const string GENERATION_ERROR_NO_NETWORK_CONNECTION = "ERROR: No network connection.";
            public const string GENERATION_ERROR_SERVICE_NOT_AVAILABLE = "ERROR: service not available.";
            public const string GENERATION_ERROR_AUTHORIZATION_FAILED = "ERROR: Authorization failed.";
            public const string UNKNOWN = "Unknown error:\nPlease check the logs for more info.";
        }

        /// <summary>
        /// Texts for failures while creating a capture. INTERNAL is returned for any error value
        /// that has no case of its own in GetCaptureCreationErrorMessage.
        /// </summary>
        private static class CreationErrorStrings
        {
            public const string INTERNAL = "ERROR: Internal error occured!";

            public const string AUTOSTART_FAILED = "ERROR: Failed to start automatically";
            public const string FEATURE_NOT_SUPPORTED = "ERROR: Feature not supported!";
            public const string MULTIPLE_INSTANCES_NOT_SUPPORTED = "ERROR: Another capture is already in progress!";
            public const string INVALID_DEVICE_POSE_OBSERVER = "ERROR: Invalid Device Pose Observer!";
        }

        /// <summary>
        /// Texts for failures to start target generation. INTERNAL is the fallback in
        /// GetCaptureGenerationErrorMessage.
        /// </summary>
        private static class GenerationErrorStrings
        {
            public const string INTERNAL = "ERROR: Internal error occured!";

            public const string ENGINE_NOT_RUNNING = "ERROR: Cannot start generation. Engine is not running!";
            public const string INVALID_STATUS = "ERROR: Cannot start generation. Invalid Capture status!";
            public const string INSUFFICIENT_DATA = "ERROR: Insufficient data! Capture has not yet created an initial reconstruction of the environment!";
            public const string MISSING_AUTHENTICATION = "ERROR: Authentication details are missing!";
            public const string INVALID_OUTPUT_DIRECTORY = "ERROR: Output directory does not exists or cannot be written to!";
            public const string INVALID_TARGET_NAME = "ERROR: Invalid target name!";
            public const string DATABASE_GENERATION_REQUIRED = "ERROR: Generation of Database required!";
            public const string AUTHORING_FILES_GENERATION_REQUIRED = "ERROR: Genration of Authoring Files required!";
        }

        public void OnCaptureCreationError(AreaTargetCaptureCreationError creationError)
        {
            // NONE means creation succeeded, so no popup is shown. Every other value is turned
            // into a message, and unlisted values show the generic internal error.
            if (creationError == AreaTargetCaptureCreationError.NONE)
            {
                return;
            }

            ShowPopup(GetCaptureCreationErrorMessage(creationError), 1.5f);
        }

        public void OnCaptureStarted(AreaTargetCaptureStatus status)
        {
            // Stops every coroutine running on this component before the start message is shown.
            // None of the other handlers here do this.
            StopAllCoroutines();

            // Only PREPARING and CAPTURING produce a popup; any other status falls through the
            // switch and shows nothing.
            switch (status)
            {
                case AreaTargetCaptureStatus.PREPARING:
                    ShowPopup(StatusStrings.PREPARING, 1.5f);
                    break;
                case AreaTargetCaptureStatus.CAPTURING:
                    ShowPopup(StatusStrings.CAPTURING, 1.5f);
                    break;
            }
        }

        public void OnCaptureStatusInfoUpdated(AreaTargetCaptureStatusInfo statusInfo)
        {
            // Only these four status-info values produce a popup; every other value is ignored
            // here. Generation outcomes are handled by OnGenerationCompleted instead.
            switch (statusInfo)
            {
                case AreaTargetCaptureStatusInfo.RELOCALIZING:
                    ShowPopup(StatusInfoStrings.RELOCALIZING, 1.5f);
                    break;
                case AreaTargetCaptureStatusInfo.EXCESSIVE_MOTION:
                    ShowPopup(StatusInfoStrings.EXCESSIVE_MOTION, 1.5f);
                    break;
                case AreaTargetCaptureStatusInfo.CAPACITY_WARNING:
                    ShowPopup(StatusInfoStrings.CAPACITY_WARNING, 1.5f);
                    break;
                case AreaTargetCaptureStatusInfo.INTERRUPTED:
                    ShowPopup(StatusInfoStrings.INTERRUPTED, 1.5f);
                    break;
            }
        }

        public void OnGenerationError(AreaTargetCaptureGenerationError generationError)
        {
            // Same pattern as creation errors: NONE returns early, and any other value goes
            // through the lookup with INTERNAL as the fallback.
            if (generationError == AreaTargetCaptureGenerationError.NONE)
            {
                return;
            }

            ShowPopup(GetCaptureGenerationErrorMessage(generationError), 1.5f);
        }

        public void OnGenerationCompleted(AreaTargetCaptureStatus status, AreaTargetCaptureStatusInfo statusInfo)
        {
            // The status argument is not read; the message depends on statusInfo alone. Success
            // and cancellation have fixed texts. Any other value, error or not, goes through
            // GetErrorMessage. For example, RELOCALIZING arriving here would show the UNKNOWN
            // text.
            switch (statusInfo)
            {
                case AreaTargetCaptureStatusInfo.GENERATION_SUCCESS:
                    ShowPopup(StatusInfoStrings.GENERATION_SUCCESS, 1.5f);
                    break;
                case AreaTargetCaptureStatusInfo.GENERATION_CANCELED:
                    ShowPopup(StatusInfoStrings.GENERATION_CANCELED, 1.5f);
                    break;
                default:
                    ShowPopup(GetErrorMessage(statusInfo), 1.5f);
                    break;
            }
        }

        public void OnRelocalizationStarted()
        {
            // Reuses the RELOCALIZING status text. The overlay canvas calls this only while its
            // capture-started flag is set.
            ShowPopup(StatusInfoStrings.RELOCALIZING, 1.5f);
        }

        private string GetErrorMessage(AreaTargetCaptureStatusInfo statusInfo)
        {
            // Four generation error values map to specific texts. Anything else returns UNKNOWN,
            // which tells the user to check the logs.
            switch (statusInfo)
            {
                case AreaTargetCaptureStatusInfo.GENERATION_ERROR_INTERNAL:
                    return StatusInfoStrings.GENERATION_ERROR_INTERNAL;
                case AreaTargetCaptureStatusInfo.GENERATION_ERROR_AUTHORIZATION_FAILED:
                    return StatusInfoStrings.GENERATION_ERROR_AUTHORIZATION_FAILED;
                case AreaTargetCaptureStatusInfo.GENERATION_ERROR_NO_NETWORK_CONNECTION:
                    return StatusInfoStrings.GENERATION_ERROR_NO_NETWORK_CONNECTION;
                case AreaTargetCaptureStatusInfo.GENERATION_ERROR_SERVICE_NOT_AVAILABLE:
                    return StatusInfoStrings.GENERATION_ERROR_SERVICE_NOT_AVAILABLE;
                default:
                    return StatusInfoStrings.UNKNOWN;
            }
        }

        private string GetCaptureCreationErrorMessage(AreaTargetCaptureCreationError creationError)
        {
            // Four creation errors have their own text. Every other value, including NONE if a
            // caller passed it, returns the generic INTERNAL message.
            switch (creationError)
            {
                case AreaTargetCaptureCreationError.AUTOSTART_FAILED:
                    return CreationErrorStrings.AUTOSTART_FAILED;
                case AreaTargetCaptureCreationError.FEATURE_NOT_SUPPORTED:
                    return CreationErrorStrings.FEATURE_NOT_SUPPORTED;
                case AreaTargetCaptureCreationError.MULTIPLE_INSTANCES_NOT_SUPPORTED:
                    return CreationErrorStrings.MULTIPLE_INSTANCES_NOT_SUPPORTED;
                case AreaTargetCaptureCreationError.INVALID_DEVICE_POSE_OBSERVER:
                    return CreationErrorStrings.INVALID_DEVICE_POSE_OBSERVER;
                default:
                    return CreationErrorStrings.INTERNAL;
            }
        }

        private string GetCaptureGenerationErrorMessage(AreaTargetCaptureGenerationError generationError)
        {
            // Eight generation errors have their own text. Any other value, NONE included, returns
            // the generic INTERNAL message.
            switch (generationError)
            {
                case AreaTargetCaptureGenerationError.ENGINE_NOT_RUNNING:
                    return GenerationErrorStrings.ENGINE_NOT_RUNNING;
                case AreaTargetCaptureGenerationError.INVALID_STATUS:
                    return GenerationErrorStrings.INVALID_STATUS;
                case AreaTargetCaptureGenerationError.INSUFFICIENT_DATA:
                    return GenerationErrorStrings.INSUFFICIENT_DATA;
                case AreaTargetCaptureGenerationError.MISSING_AUTHENTICATION:
                    return GenerationErrorStrings.MISSING_AUTHENTICATION;
                case AreaTargetCaptureGenerationError.INVALID_OUTPUT_DIRECTORY:
                    return GenerationErrorStrings.INVALID_OUTPUT_DIRECTORY;
                case AreaTargetCaptureGenerationError.INVALID_TARGET_NAME:
                    return GenerationErrorStrings.INVALID_TARGET_NAME;
                case AreaTargetCaptureGenerationError.DATABASE_GENERATION_REQUIRED:
                    return GenerationErrorStrings.DATABASE_GENERATION_REQUIRED;
                case AreaTargetCaptureGenerationError.AUTHORING_FILES_GENERATION_REQUIRED:
                    return GenerationErrorStrings.AUTHORING_FILES_GENERATION_REQUIRED;
                default:
                    return GenerationErrorStrings.INTERNAL;
            }
        }
    }
}
