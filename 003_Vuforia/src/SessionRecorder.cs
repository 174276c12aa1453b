/*
 * Wraps a native session-recording controller and keeps at most one current recording. Each start
 * destroys the previous recording, builds a configuration, creates and starts a new recording, and
 * maps the native error codes to RecordingStartError. Stop, share, status and path calls act on
 * that current recording and return defaults when there is none. When the engine deinitializes,
 * the controller and recording references are dropped and the handler removes itself.
 */
using System;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    public class SessionRecorder : ISessionRecorder
    {
        IVuSessionRecorderController mController;
        IVuRecording mCurrentRecording;

        /// <summary>
        /// Private parameterless constructor, so outside code cannot create an instance without a
        /// controller.
        /// </summary>
        SessionRecorder() { }

        internal SessionRecorder(IVuSessionRecorderController controller)
        {
            mController = controller;
            // Subscribing here lets the instance release its native references when the engine
            // deinitializes; the handler unsubscribes itself, so it runs at most once per
            // instance.
            CoreDependencies.Instance.Engine.OnVuforiaDeInitialized += OnVuforiaDeInitialized;
        }

        void OnVuforiaDeInitialized()
        {
            mController = null;
            mCurrentRecording = null;
            CoreDependencies.Instance.Engine.OnVuforiaDeInitialized -= OnVuforiaDeInitialized;
        }

        /// <inheritdoc/>
        public RecordingStartError StartRecording(bool captureSensors = true, bool captureAudio = false)
        {
            // Editor play mode is refused before anything native is touched, so an existing
            // recording is left as it was.
            if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                return RecordingStartError.UNITY_PLAYMODE_NOT_SUPPORTED;
            }

            // With no previous recording the null-conditional yields null, and null == false is
            // false, so only a Destroy that actually returns false aborts with INTERNAL.
            if (mCurrentRecording?.Destroy(false) == false)
            {
                return RecordingStartError.INTERNAL;
            }

            // Default sources are always included. Sensors and audio are added only when both
            // requested and reported as supported. For example, captureAudio true on a device
            // without AUDIO support leaves that flag off rather than failing creation.
            RecordingSource sources = GetDefaultSources();

            if (captureSensors && GetSupportedSources().HasFlag(RecordingSource.SENSORS))
            {
                sources |= RecordingSource.SENSORS;
            }

            if (captureAudio && GetSupportedSources().HasFlag(RecordingSource.AUDIO))
            {
                sources |= RecordingSource.AUDIO;
            }

            var recordingConfig = new VuRecordingConfig
            {
                DataFlags = sources.ToVuRecordingDataFlags(),
                Start = 0
            };

            mCurrentRecording = mController.CreateRecording(
                recordingConfig,
                out VuRecordingCreationError creationResult);

            // This creation error has its own result code; every other non-NONE creation error
            // collapses into INTERNAL below.
            if (creationResult == VuRecordingCreationError.DATA_FLAGS_NOT_SUPPORTED)
            {
                return RecordingStartError.DATA_FLAGS_NOT_SUPPORTED;
            }

            if (creationResult != VuRecordingCreationError.NONE)
            {
                return RecordingStartError.INTERNAL;
            }

            // Creation can succeed while starting fails, so the start status is converted and
            // returned on its own.
            mCurrentRecording.Start(out VuRecordingStartError startResult);

            return startResult.ToRecordingStartError();
        }

        /// <inheritdoc/>
        [Obsolete("SessionRecorder.Start is obsolete and will be removed soon. Please use SessionRecorder.StartRecording instead.")]
        public RecordingStatus Start(bool captureSensors = true, bool captureAudio = false) =>
            StartRecording(captureSensors, captureAudio).ToRecordingStatus();

        /// <summary>
        /// Takes raw native flags, frame rate, scale and format, and does not filter the flags
        /// against the supported set. Otherwise it follows the same destroy, create and start
        /// sequence as StartRecording.
        /// </summary>
        internal RecordingStartError Start(
            VuRecordingDataFlags dataFlags,
            VuRecordingFrameRate frameRate,
            VuRecordingImageScale imageScale,
            VuRecordingFormat format)
        {
            if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                return RecordingStartError.UNITY_PLAYMODE_NOT_SUPPORTED;
            }

            if (mCurrentRecording?.Destroy(false) == false)
            {
                return RecordingStartError.INTERNAL;
            }

            var recordingConfig = new VuRecordingConfig
            {
                DataFlags = dataFlags,
                FrameRate = frameRate,
                Scale = imageScale,
                Format = format,
                Start = 0
            };

            mCurrentRecording = 
                mController.CreateRecording(recordingConfig, out VuRecordingCreationError creationResult);

            if (creationResult == VuRecordingCreationError.DATA_FLAGS_NOT_SUPPORTED)
            {
                return RecordingStartError.DATA_FLAGS_NOT_SUPPORTED;
            }

            if (creationResult != VuRecordingCreationError.NONE)
            {
                return RecordingStartError.INTERNAL;
            }

            mCurrentRecording.Start(out var startStatus);
            return startStatus.ToRecordingStartError();
        }

        /// <inheritdoc/>
        public void StopRecording() => mCurrentRecording?.Stop();

        [Obsolete("SessionRecorder.Stop is obsolete and will be removed soon. Please use SessionRecorder.StopRecording instead.")]
        public void Stop() => StopRecording();

        /// <inheritdoc/>
        public bool ShareRecording() =>
            mCurrentRecording is not null &&
            mCurrentRecording.Status ==VuRecordingStatus.STOPPED &&
            VuforiaShare.Share(mCurrentRecording.Path);

        /// <inheritdoc/>
        public bool Clean()
        {
            // The current recording reference is kept when the controller reports failure, so
            // status and path queries still describe it.
            if (!mController.CleanRecordedData())
            {
                return false;
            }

            mCurrentRecording = null;

            return true;
        }

        /// <inheritdoc/>
        public RecordingStatus GetRecordingStatus() => mCurrentRecording is null
            ? RecordingStatus.INITIALIZED
            : mCurrentRecording.Status.ToRecordingStatus();

        /// <inheritdoc/>
        public RecordingStatusInfo GetRecordingStatusInfo() => mCurrentRecording is null
            ? RecordingStatusInfo.NORMAL
            : mCurrentRecording.StatusInfo.ToRecordingStatusInfo();

        /// <inheritdoc/>
        public RecordingSource GetDefaultSources() => mController.DefaultDataFlags.ToRecordingSource();

        /// <inheritdoc/>
        public RecordingSource GetSupportedSources () => mController.SupportedDataFlags.ToRecordingSource();

        /// <summary>
        /// Returns the native flags unconverted, for internal callers that build a configuration
        /// directly.
        /// </summary>
        internal VuRecordingDataFlags GetSupportedSourcesInternal() => mController.SupportedDataFlags;

        /// <inheritdoc/>
        [Obsolete("SessionRecorder.GetDeviceCapabilities is obsolete and will be removed soon. Please use SessionRecorder.GetDefaultSources instead.")]
        public RecordingSources GetDeviceCapabilities()
        {
            // Camera is reported only when both VIDEO and CAMERA_METADATA are default sources. For
            // example, defaults of VIDEO and SENSORS give Camera false and Sensors true.
            var defaultSources = GetDefaultSources();

            return new RecordingSources
            {
                Camera = defaultSources.HasFlag(RecordingSource.VIDEO) && defaultSources.HasFlag(RecordingSource.CAMERA_METADATA),
                Sensors = defaultSources.HasFlag(RecordingSource.SENSORS),
                Audio = defaultSources.HasFlag(RecordingSource.AUDIO)
            };
        }

        /// <inheritdoc/>
        public string GetRecordingPath() => mCurrentRecording?.Path;
    }
}
