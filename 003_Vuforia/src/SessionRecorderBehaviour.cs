/*
 * Wraps the engine's Session Recorder, reached through VuforiaBehaviour.Instance, as a scene
 * component whose public methods start, stop, clean and share recordings, log the outcome and
 * raise UnityEvents. Awake keeps one instance per scene and enables the overlay or the holographic
 * canvas, or disables both on Magic Leap. StartRecording and StopRecording store the engine status
 * in mCurrentStatus. Update then polls the engine each frame and raises the stop events itself
 * when a RUNNING recording ends without StopRecording. Each start and stop raises an obsolete
 * RecordingStatus event, converted by the extension methods, and then its current replacement.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// <para>
    /// Implements Session Recorder functionality.
    /// </para>
    /// <para>
    /// Session Recorder allows recording the input data of an AR experience, such as the image data
    /// from the device camera and the data from the device sensors.
    /// </para>
    /// </summary>
    public class SessionRecorderBehaviour : VuforiaMonoBehaviour
    {
        // Internal access until the next major version change.
        [SerializeField]
        internal bool ShowCleanButton = true;

        // Internal access until the next major version change.
        [SerializeField] [Tooltip("Show a popup to share the recording in a different application.")]
        internal bool EnableSharing = true;

        /// <summary>
        /// StartRecording asks for sensor data only when this is set and GetSupportedSources
        /// reports SENSORS; otherwise it records the camera alone.
        /// </summary>
        [Tooltip("When disabled, Vuforia only records the Camera feed. It is recommended to leave this option enabled.")]
        [SerializeField] internal bool RecordSensorsData = true;

        /// <summary>
        /// SetupUI enables this canvas on non-holographic devices and disables it on holographic
        /// ones.
        /// </summary>
        [SerializeField]
        // Internal access until the next major version change.
        internal Canvas OverlayCanvas;
        /// <summary>
        /// SetupUI enables this canvas instead of OverlayCanvas on holographic devices. On Magic
        /// Leap, Awake disables both canvases.
        /// </summary>
        [SerializeField]
        // Internal access until the next major version change.
        internal Canvas HolographicCanvas;

        /// <summary>
        /// Receives the start result converted by ToRecordingStatus. It is raised just before
        /// OnStartRecording on every start attempt, whether or not the attempt succeeds.
        /// </summary>
        [SerializeField]
        [Obsolete("OnRecordingStarted is obsolete and will be removed soon. Please use OnStartRecording instead")]
        public StartRecordingEvent OnRecordingStarted = new StartRecordingEvent();
        /// <summary>
        /// Receives the stop info converted by ToRecordingStatus. It is raised together with
        /// OnStopRecording, both from StopRecording and when UpdateRecordingStatus sees a recording
        /// end.
        /// </summary>
        [SerializeField]
        [Obsolete("OnRecordingStopped is obsolete and will be removed soon. Please use OnStopRecording instead")]
        public StopRecordingEvent OnRecordingStopped = new StopRecordingEvent();
        /// <summary>
        /// Receives the raw RecordingStartError, which is NONE when the recording started.
        /// </summary>
        [SerializeField]
        public RecordingStartedEvent OnStartRecording = new RecordingStartedEvent();
        /// <summary>
        /// Receives the RecordingStatusInfo read after the stop; StopRecording logs the saved path
        /// when it is SUCCESS.
        /// </summary>
        [SerializeField]
        public RecordingStoppedEvent OnStopRecording = new RecordingStoppedEvent();

        /// <summary>
        /// Receives the result of Clean. It is also false when cleaning was refused because a
        /// recording is running.
        /// </summary>
        [SerializeField]
        public CleanStorageEvent OnStorageCleaned = new CleanStorageEvent();
        /// <summary>
        /// Receives the share result. It is false when no STOPPED recording exists or the engine
        /// call failed.
        /// </summary>
        [SerializeField]
        public ShareRecordingEvent OnShareRequested = new ShareRecordingEvent();

        /// <summary>
        /// Awake sets this object's active state from ShowCleanButton, except on Magic Leap, where
        /// Awake returns before reaching that step.
        /// </summary>
        [SerializeField]
        // Internal access until the next major version change.
        internal GameObject CleanButton;

        /// <summary>
        /// Last engine status this component saw. UpdateRecordingStatus compares it with the
        /// engine's current status to detect a change from RUNNING to something else.
        /// </summary>
        private RecordingStatus mCurrentStatus;

        #region MONOBEHAVIOUR_METHODS

        private void Awake()
        {
            // The count includes this component, so a count above one means another instance is
            // present and this one removes itself.
            if (FindObjectsOfType<SessionRecorderBehaviour>().Length > 1)
            {
                Log.Error("A Scene can contain only one instance of SessionRecoderBehaviour. " +
                          "Destroying this Component.");
                DestroyImmediate(this);
                // Stops Awake at once, so no UI is set up for a component that has already been
                // destroyed.
                return;
            }

            // On Magic Leap, Awake returns after disabling the canvases, so CleanButton is left
            // untouched and SetupUI is never called.
            if (VuforiaRuntimeUtilities.IsMagicLeapDevice())
            {
                Log.Warning(
                    "The default UI is not available on Magic Leap. " +
                    "Please create your own custom UI to interact with the SessionRecorderBehaviour.");

                if (OverlayCanvas != null)
                {
                    OverlayCanvas.enabled = false;
                }

                if (HolographicCanvas != null)
                {
                    HolographicCanvas.enabled = false;
                }

                return;
            }

            if (CleanButton != null)
            {
                CleanButton.SetActive(ShowCleanButton);
            }

            // SetupUI handles either canvas being null, so one assigned canvas is enough.
            if (OverlayCanvas != null || HolographicCanvas != null)
            {
                // Setup the UI to work for either Overlay or Holograhpic
                SetupUI();
            }
        }

        /// <summary>
        /// Polls every frame so the stop events still fire when a recording ends without
        /// StopRecording, for example with ERROR_ORIENTATION_CHANGED.
        /// </summary>
        private void Update()
        {
            // Only Update Recording status if the engine is running.
            if (CoreDependencies.Instance.Engine.IsRunning
                && mCurrentStatus != RecordingStatus.INITIALIZED)
            {
                UpdateRecordingStatus();
            }
        }

        /// <summary>
        /// Stops a recording that is still running when the component is destroyed. It calls the
        /// engine directly rather than this StopRecording, so no stop events or logs are raised
        /// here.
        /// </summary>
        void OnDestroy()
        {
            // The conditions are checked in order, so SessionRecorder is queried only when
            // VuforiaBehaviour exists and Vuforia is initialized.
            if (VuforiaBehaviour.Instance != null
                && VuforiaApplication.Instance.IsInitialized
                && VuforiaBehaviour.Instance.SessionRecorder.GetRecordingStatus() == RecordingStatus.RUNNING)
            {
                VuforiaBehaviour.Instance.SessionRecorder.StopRecording();
            }
        }

        #endregion

        /// <summary>
        /// Start recording.
        /// <para>
        /// Sets up resources needed for Session Recording and starts the Session Recording process.
        /// </para>
        /// </summary>
        public void StartRecording()
        {
            // A local copy, so a missing sensor capability affects this call only and leaves the
            // serialized setting unchanged.
            var shouldUseSensors = RecordSensorsData;
            // HasFlag tests the SENSORS bit of the supported sources. A device reporting only
            // camera support makes this branch run whenever RecordSensorsData is set.
            if (!VuforiaBehaviour.Instance.SessionRecorder.GetSupportedSources()
                .HasFlag(RecordingSource.SENSORS)
                && shouldUseSensors)
            {
                Log.Warning("The device does not support recording sensors data. Only camera data will be recorded.");
                shouldUseSensors = false;
            }
            // Any result other than NONE is logged through GetErrorMessage. Because NONE never
            // reaches that call, its throwing NONE case is not hit from here.
            RecordingStartError result = VuforiaBehaviour.Instance.SessionRecorder.StartRecording(shouldUseSensors, false);
            if (result == RecordingStartError.NONE)
            {
                Log.Info(
                    string.Format("Started recording {0}",
                        shouldUseSensors ? "with sensor data." : "without sensor data."));
            }
            else
            {
                Log.Error(GetErrorMessage(result));
            }

            // Reads the status back from the engine rather than deriving it from result, so Update
            // compares against what the engine reports.
            mCurrentStatus = GetRecordingStatus();

            // Both start events fire even when the start failed, the obsolete one first.
            OnRecordingStarted.Invoke(result.ToRecordingStatus());
            OnStartRecording.Invoke(result);
        }

        /// <summary>
        /// Stop recording.
        /// <para>
        /// Stops Session Recording.
        /// </para>
        /// </summary>
        public void StopRecording()
        {
            // After the stop request, status and status info are read back to choose the log
            // message and the event arguments.
            VuforiaBehaviour.Instance.SessionRecorder.StopRecording();

            var recordingStatus = GetRecordingStatus();
            var recordingStatusInfo = GetRecordingStatusInfo();
            // STOPPED with SUCCESS logs the saved path, and STOPPED with any other info logs that
            // info's error text. Any status other than STOPPED means the stop did not take effect.
            if (recordingStatus == RecordingStatus.STOPPED)
            {
                if (recordingStatusInfo == RecordingStatusInfo.SUCCESS)
                {
                    Log.Info(string.Format("Recording stopped. Recording saved at path: {0}", GetRecordingPath()));
                }
                else
                {
                    Log.Error(GetErrorMessage(recordingStatusInfo));
                }
            }
            else
            {
                Log.Error("Did not stop recording. Please check the log for more info.");
            }

            OnRecordingStopped.Invoke(recordingStatusInfo.ToRecordingStatus());
            OnStopRecording.Invoke(recordingStatusInfo);

            // Storing the new status keeps UpdateRecordingStatus from raising the stop events a
            // second time on the next frame.
            mCurrentStatus = recordingStatus;
        }

        /// <summary>
        /// Cleans up the files used during Session Recording.
        /// <para>This will also cleanup the saved Recordings.</para>
        /// </summary>
        public void CleanStorage()
        {
            // Cleaning is refused while a recording is RUNNING. OnStorageCleaned fires in both
            // branches, with false when cleaning was refused.
            if (VuforiaBehaviour.Instance.SessionRecorder.GetRecordingStatus() != RecordingStatus.RUNNING)
            {
                bool result = VuforiaBehaviour.Instance.SessionRecorder.Clean();
                if (result)
                {
                    Log.Info("Storage cleaned.");
                }
                else
                {
                    Log.Error("Error while cleaning storage. Check the log for more info.");
                }

                OnStorageCleaned.Invoke(result);
            }
            else
            {
                Log.Error("Storage cannot be cleaned while recording. Please stop recording, then try again.");
                OnStorageCleaned.Invoke(false);
            }
        }

        /// <summary>
        /// Prompts the user to share the last recording with an external application, if one has been recorded.
        /// </summary>
        public void ShareRecording()
        {
            bool shareResult = false;
            // Sharing runs only when the engine status is STOPPED. Otherwise shareResult stays
            // false, but the event still fires.
            if (VuforiaBehaviour.Instance.SessionRecorder.GetRecordingStatus() == RecordingStatus.STOPPED)
            {
                shareResult = VuforiaBehaviour.Instance.SessionRecorder.ShareRecording();
                if (!shareResult)
                {
                    Log.Error("Error while sharing the recording. Check the log for more info.");
                }
            }
            else
            {
                Log.Error("Sharing is only possible after a recording has been saved successfully");
            }

            OnShareRequested.Invoke(shareResult);
        }

        /// <summary>
        /// Gets the recording status.
        /// <para>
        /// This method is used to get the Session Recording status.
        /// </para>
        /// </summary>
        /// <returns>The RecordingStatus</returns>
        public RecordingStatus GetRecordingStatus()
        {
            // Queries the engine on each call rather than returning the cached mCurrentStatus.
            return VuforiaBehaviour.Instance.SessionRecorder.GetRecordingStatus();
        }

        /// <summary>
        /// Detail on how a recording ended or whether it is still going; it is read after a stop to
        /// pick the log text and the stop-event arguments.
        /// </summary>
        private RecordingStatusInfo GetRecordingStatusInfo()
        {
            return VuforiaBehaviour.Instance.SessionRecorder.GetRecordingStatusInfo();
        }

        /// <summary>
        /// Returns the supported data sources for the current device.
        /// <para>
        /// This method is used to get the recording sources (Camera and/or Device Sensors) available for the device.
        /// </para>
        /// </summary>
        /// <returns>The RecordingSource</returns>
        public RecordingSource GetSupportedSources()
        {
            return VuforiaBehaviour.Instance.SessionRecorder.GetSupportedSources();
        }

        /// <summary>
        /// Returns the default recording sources for the device.
        /// <para>Some devices can record camera and sensors data, and others only camera data.</para>
        /// </summary>
        /// <returns>The default RecordingSource for the device.</returns>
        public RecordingSource GetDefaultSources()
        {
            return VuforiaBehaviour.Instance.SessionRecorder.GetDefaultSources();
        }

        /// <summary>
        /// Returns the supported data sources for the current device.
        /// </summary>
        /// <returns>The RecordingSources</returns>
        [Obsolete("SessionRecorderBehaviour.GetDeviceCapabilities is obsolete and will be removed soon. Please " +
                  "use SessionRecorderBehaviour.GetSupportedSources instead.")]
        public RecordingSources GetDeviceCapabilities()
        {
            return VuforiaBehaviour.Instance.SessionRecorder.GetDeviceCapabilities();
        }

        /// <summary>
        /// Returns the location where the Session Recording captures are saved.
        /// </summary>
        /// <returns>The path to the recording files.</returns>
        public string GetRecordingPath()
        {
            return VuforiaBehaviour.Instance.SessionRecorder.GetRecordingPath();
        }

        /// <summary>
        /// Asks the XR bridge whether the device is holographic, enables the matching canvas,
        /// disables the other and passes this component to that canvas's setup script. A missing
        /// canvas or script skips the setup without an error.
        /// </summary>
        internal void SetupUI()
        {
            bool isHolographic = Vuforia.UnityRuntimeCompiled.UnityRuntimeCompiledFacade.Instance.UnityXRBridge.
                                IsHolographicDevice();

            if (OverlayCanvas != null)
                OverlayCanvas.enabled = !isHolographic;
            if (HolographicCanvas != null)
                HolographicCanvas.enabled = isHolographic;

            if (isHolographic)
            {
                // GetComponent is called only on an assigned canvas, so a null HolographicCanvas
                // leaves the script reference null.
                var holographicCanvasScript = HolographicCanvas != null
                    ? HolographicCanvas.GetComponent<SessionRecorderHolographicCanvas>()
                    : null;
                if (holographicCanvasScript != null)
                {
                    holographicCanvasScript.SetupHolographicCanvas(this);
                }
            }
            else
            {
                var overlayCanvasScript = OverlayCanvas != null
                    ? OverlayCanvas.GetComponent<SessionRecorderOverlayCanvas>()
                    : null;
                if (overlayCanvasScript != null)
                {
                    overlayCanvasScript.SetupOverlayCanvas(this);
                }
            }
        }

        /// <summary>
        /// Raises the stop events only on a change from RUNNING to any other status, and logs an
        /// error only when the info is not SUCCESS. For example, if the previous status was RUNNING
        /// and the engine now reports STOPPED with ERROR_INSUFFICIENT_FREE_SPACE, both stop events
        /// fire and the disk-space message is logged.
        /// </summary>
        internal void UpdateRecordingStatus()
        {
            var recordingStatus = GetRecordingStatus();

            if (mCurrentStatus == RecordingStatus.RUNNING
                && recordingStatus != RecordingStatus.RUNNING)
            {
                var recordingStatusInfo = GetRecordingStatusInfo();

                OnRecordingStopped.Invoke(recordingStatusInfo.ToRecordingStatus());
                OnStopRecording.Invoke(recordingStatusInfo);

                if (recordingStatusInfo != RecordingStatusInfo.SUCCESS)
                {
                    Log.Error(GetErrorMessage(recordingStatusInfo));
                }
            }

            // Always updated, so later frames with the same status raise nothing.
            mCurrentStatus = recordingStatus;
        }

        /// <summary>
        /// Turns a start error into log text. NONE throws ArgumentException because it describes no
        /// failure.
        /// </summary>
        private static string GetErrorMessage(RecordingStartError startError)
        {
            switch (startError)
            {
                case RecordingStartError.NONE:
                    throw new ArgumentException("Invalid argument: status is not an error state.");
                case RecordingStartError.INTERNAL:
                    return "Session Recorder unknown error:\nPlease check the logs for more info.";
                case RecordingStartError.ANOTHER_RECORDING_RUNNING:
                    return "Session Recorder error: Another recording is already running.";
                case RecordingStartError.ENGINE_NOT_RUNNING:
                    return "Session Recorder error:\nCannot start recording while the engine is not running.";
                case RecordingStartError.INVALID_STATUS:
                    return "Session Recorder error:\nThe recording is in an invalid status.";
                case RecordingStartError.FILE_CREATION:
                    return "Session Recorder error: Cannot start the recording because the output file could not be created.";
                case RecordingStartError.UNKNOWN_ORIENTATION:
                    return "Session Recorder error: Unknown orientation.";
                case RecordingStartError.DATA_SOURCE:
                    return "Session Recorder error: Could not record some requested sources.";
                case RecordingStartError.INSUFFICIENT_FREE_SPACE:
                    return "Session Recorder error: Insufficient free disk space.";
                case RecordingStartError.DATA_FLAGS_NOT_SUPPORTED:
                    return "Session Recorder error: Sources unavailable.";
                case RecordingStartError.UNITY_PLAYMODE_NOT_SUPPORTED:
                    return "Session Recorder error: Recording is not supported from Unity Editor Play Mode.";
                default:
                    throw new ArgumentOutOfRangeException("startError", startError, null);
            }
        }

        /// <summary>
        /// Turns a status info into log text. NORMAL and SUCCESS throw because they describe no
        /// failure.
        /// </summary>
        private static string GetErrorMessage(RecordingStatusInfo statusInfo)
        {
            switch (statusInfo)
            {
                case RecordingStatusInfo.NORMAL:
                case RecordingStatusInfo.SUCCESS:
                    throw new ArgumentException("Invalid argument: status is not an error state.");
                case RecordingStatusInfo.ERROR_INTERNAL:
                    return "Session Recorder unknown error:\nPlease check the logs for more info.";
                case RecordingStatusInfo.ERROR_ORIENTATION_CHANGED:
                    return "Session Recorder error: Cannot change orientation while recording.";
                case RecordingStatusInfo.ERROR_INSUFFICIENT_FREE_SPACE:
                    return "Session Recorder error: Insufficient free disk space.";
                case RecordingStatusInfo.ERROR_DATA_SOURCE:
                    return "Session Recorder error: Could not record some requested sources.";
                default:
                    throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
            }
        }

        #region Events

        /// <summary>
        /// Unity serializes and shows UnityEvents in the Inspector only through concrete
        /// [Serializable] subclasses like these.
        /// </summary>
        [Serializable]
        [Obsolete("StartRecordingEvent is obsolete and will be removed soon. Please use RecordingStartedEvent " +
                  "instead")]
        public class StartRecordingEvent: UnityEvent<RecordingStatus>
        {
        }

        [Serializable]
        [Obsolete("StopRecordingEvent is obsolete and will be removed soon. Please use RecordingStoppedEvent instead")]
        public class StopRecordingEvent: UnityEvent<RecordingStatus>
        {
        }

        /// <summary>
        /// Replacement for StartRecordingEvent that carries the raw start error instead of the
        /// converted status.
        /// </summary>
        [Serializable]
        public class RecordingStartedEvent: UnityEvent<RecordingStartError>
        {
        }

        /// <summary>
        /// Replacement for StopRecordingEvent that carries RecordingStatusInfo instead of the
        /// converted status.
        /// </summary>
        [Serializable]
        public class RecordingStoppedEvent: UnityEvent<RecordingStatusInfo>
        {
        }

        #endregion // Events

        #region Storage and Sharing Events

        /// <summary>
        /// This event is fired when calling <code>CleanStorage</code> with the result of the operation
        /// as a parameter.
        /// </summary>
        [Serializable]
        public class CleanStorageEvent: UnityEvent<bool>
        {
        }

        /// <summary>
        /// This event is fired when calling <code>ShareRecording</code> with the result of the operation
        /// as a parameter.
        /// </summary>
        [Serializable]
        public class ShareRecordingEvent: UnityEvent<bool>
        {
        }

        #endregion // Storage and Sharing Events
    }
}
