/*
 * Drives the area-capture UI: start, stop, pause and resume buttons, a target-name dialog with
 * input validation, and generation progress and remaining-time readouts. User actions are
 * forwarded to the AreaTargetCaptureBehaviour, and the UI is updated from that behaviour's event
 * handlers. Awake runs SetupOverlayCanvas with the inspector-assigned behaviour, which also finds
 * the child info popup. Start subscribes to device pose status changes, and OnDestroy
 * unsubscribes. mIsCaptureStarted is set by OnCaptureStarted and cleared by OnCaptureStopped, and
 * it gates relocalization popups so they appear only during a capture.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.UI;

namespace Vuforia.Internal
{
    internal class AreaTargetCaptureOverlayCanvas : OverlayCanvas<AreaTargetCaptureBehaviour>
    {
        private const string GENERATION_PROGRESS_ZERO = "0%";
        private const string REMAINING_TIME_NONE = "--:--";
        /// <summary>
        /// Pads both minutes and seconds to two digits; see OnGenerationRemainingTimeUpdated.
        /// </summary>
        private const string REMAINING_TIME_FORMAT = "{0:00}:{1:00}";

        public UnityEngine.UI.Button StartButton;
        public UnityEngine.UI.Button StopButton;
        public UnityEngine.UI.Button PauseButton;
        public UnityEngine.UI.Button ResumeButton;

        public Text GenerationProgress;
        public Text GenerationRemainingTime;

        public UnityEngine.UI.InputField TargetNameField;
        public UnityEngine.UI.Button StartFromTargetNameWindow;
        public GameObject TargetNameValidationError;

        public GameObject TargetNameWindow;
        public GameObject GenerateWindow;
        public GameObject ProgressWindow;

        /// <summary>
        /// Assigned in the inspector and reassigned by SetupOverlayCanvas with the same reference
        /// passed from Awake.
        /// </summary>
        public AreaTargetCaptureBehaviour CaptureBehaviour;

        /// <summary>
        /// Found among this object's children during setup; OnDevicePoseStatusChanged reaches it
        /// here.
        /// </summary>
        AreaTargetCaptureInfoPopup mInfoPopup;
        bool mIsCaptureStarted;

        public override void SetupOverlayCanvas(AreaTargetCaptureBehaviour captureBehaviour)
        {
            // The popup is looked up before the base setup runs, so it is available once setup
            // returns.
            mInfoPopup = GetComponentInChildren<AreaTargetCaptureInfoPopup>();
            CaptureBehaviour = captureBehaviour;
            base.SetupOverlayCanvas(captureBehaviour);
        }

        public void OnTargetNameSet()
        {
            // Reachable only through the name window's button, which OnTargetNameChanged enables
            // only for valid names.
            CaptureBehaviour.GenerateTarget(TargetNameField.text);
        }

        public void OnPause()
        {
            // Buttons swap only when the behaviour accepts the pause; a false result leaves the UI
            // unchanged.
            if (CaptureBehaviour.PauseCapture() == false)
            {
                return;
            }

            PauseButton.gameObject.SetActive(false);
            ResumeButton.gameObject.SetActive(true);
        }

        public void OnResume()
        {
            // Mirrors OnPause: the buttons swap back only when the resume succeeds.
            if (CaptureBehaviour.ResumeCapture() == false)
            {
                return;
            }

            PauseButton.gameObject.SetActive(true);
            ResumeButton.gameObject.SetActive(false);
        }

        public void OnTargetNameChanged(string input)
        {
            // Check whether the target name matches the following patter:
            // valid characters: lowercase and uppercase letters, numbers, underscore and minus sign
            // (at most 64); the pattern also accepts an empty string, so both checks are needed.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9_-]{0,64}$");
            // Worked cases: an empty string matches the pattern but is empty, so the button is
            // disabled. "my scan" fails on the space, and a 65-character name fails on length.
            // "scan_01" passes both checks.
            StartFromTargetNameWindow.interactable = !string.IsNullOrEmpty(input) && regex.IsMatch(input);
            // The error marker depends only on the pattern. Because an empty string matches, an
            // empty field disables the button without showing the error.
            TargetNameValidationError.SetActive(!regex.IsMatch(input));
        }

        public void OnCaptureStarted(AreaTargetCaptureStatus status)
        {
            // Any other status leaves the controls as they are and the flag false.
            if (status == AreaTargetCaptureStatus.PREPARING || status == AreaTargetCaptureStatus.CAPTURING)
            {
                StartButton.interactable = false;
                StartButton.gameObject.SetActive(false);
                StopButton.interactable = true;
                PauseButton.gameObject.SetActive(true);
                mIsCaptureStarted = true;
            }
        }

        public void OnCaptureStopped(AreaTargetCaptureStatus status)
        {
            // The status argument is not read. StartButton.interactable is not restored here;
            // OnGenerationCompleted sets it back to true after a successful generation.
            mIsCaptureStarted = false;
            StopButton.interactable = false;
            PauseButton.gameObject.SetActive(false);
            ResumeButton.gameObject.SetActive(false);
            StartButton.gameObject.SetActive(true);
        }

        public void OnGenerateClicked()
        {
            // Without a stored name, the name window opens, and its button leads to
            // OnTargetNameSet. Otherwise generation starts with the name the behaviour already
            // has.
            if (string.IsNullOrEmpty(CaptureBehaviour.TargetName))
            {
                TargetNameWindow.SetActive(true);
            }
            else
            {
                CaptureBehaviour.GenerateTarget();
            }
        }

        public void OnGenerationStarted()
        {
            // Resets the readouts to 0% and "--:--" so values from a previous run don't show
            // before the first update.
            GenerationProgress.text = GENERATION_PROGRESS_ZERO;
            GenerationRemainingTime.text = REMAINING_TIME_NONE;
            ProgressWindow.SetActive(true);
        }

        public void OnGenerationProgressUpdated(int progress)
        {
            GenerationProgress.text = $"{progress}%";
        }

        public void OnGenerationRemainingTimeUpdated(int remainingTime)
        {
            // The value is treated as seconds. For example, 125 gives 2 and 5, shown as "02:05".
            // Minutes are not capped, so 3725 shows "62:05".
            int remainingMinutes = remainingTime / 60;
            int remainingSeconds = remainingTime % 60;
            GenerationRemainingTime.text = string.Format(REMAINING_TIME_FORMAT, remainingMinutes, remainingSeconds);
        }

        public void OnGenerationCompleted(AreaTargetCaptureStatus status, AreaTargetCaptureStatusInfo statusInfo)
        {
            ProgressWindow.SetActive(false);

            // Success re-enables the start button for a new capture. Cancellation or any error
            // reopens the generate window instead.
            if (statusInfo == AreaTargetCaptureStatusInfo.GENERATION_SUCCESS)
            {
                StartButton.interactable = true;
            }
            else
            {
                GenerateWindow.SetActive(true);
            }
        }

        void Awake()
        {
            // Awake runs before Start, so the popup is found before device pose events can arrive.
            SetupOverlayCanvas(CaptureBehaviour);
        }

        void Start()
        {
            VuforiaBehaviour.Instance.DevicePoseBehaviour.OnTargetStatusChanged += OnDevicePoseStatusChanged;
        }

        void OnDestroy()
        {
            // Skips unsubscribing when VuforiaBehaviour.Instance is already null at teardown.
            if (VuforiaBehaviour.Instance != null)
            {
                VuforiaBehaviour.Instance.DevicePoseBehaviour.OnTargetStatusChanged -= OnDevicePoseStatusChanged;
            }
        }

        void OnDevicePoseStatusChanged(ObserverBehaviour behaviour, TargetStatus targetStatus)
        {
            // Relocalization reports outside an active capture are ignored.
            if (mIsCaptureStarted && targetStatus.StatusInfo == StatusInfo.RELOCALIZING)
            {
                mInfoPopup.OnRelocalizationStarted();
            }
        }
    }
}
