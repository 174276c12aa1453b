using UnityEngine;
using Vuforia.Internal;

namespace Vuforia
{
    /// <summary>
    /// The default screen UI of the SessionRecorderBehaviour: it shows the record button while no
    /// recording runs and the stop button while one does, and offers a finished recording for
    /// sharing when the behaviour enables sharing. The buttons call the behaviour's public methods.
    /// </summary>
    internal class SessionRecorderOverlayCanvas : OverlayCanvas<SessionRecorderBehaviour>
    {
        public GameObject RecordButton;
        public GameObject StopButton;

        SessionRecorderBehaviour mBehaviour;

        public override void SetupOverlayCanvas(SessionRecorderBehaviour behaviour)
        {
            base.SetupOverlayCanvas(behaviour);
            if (behaviour == null)
            {
                return;
            }

            mBehaviour = behaviour;
            mBehaviour.OnStartRecording.AddListener(OnRecordingStarted);
            mBehaviour.OnStopRecording.AddListener(OnRecordingStopped);
            ShowRecordingState(false);
        }

        void OnRecordingStarted(RecordingStartError error)
        {
            ShowRecordingState(error == RecordingStartError.NONE);
        }

        void OnRecordingStopped(RecordingStatusInfo statusInfo)
        {
            ShowRecordingState(false);
            if (statusInfo == RecordingStatusInfo.SUCCESS && mBehaviour.EnableSharing)
            {
                mBehaviour.ShareRecording();
            }
        }

        void ShowRecordingState(bool isRecording)
        {
            if (RecordButton != null)
            {
                RecordButton.SetActive(!isRecording);
            }

            if (StopButton != null)
            {
                StopButton.SetActive(isRecording);
            }
        }

        void OnDestroy()
        {
            if (mBehaviour != null)
            {
                mBehaviour.OnStartRecording.RemoveListener(OnRecordingStarted);
                mBehaviour.OnStopRecording.RemoveListener(OnRecordingStopped);
            }
        }
    }
}
