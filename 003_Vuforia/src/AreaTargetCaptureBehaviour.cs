/*
 * Runs an area target capture from a Unity component. Once Vuforia initializes without error, the
 * component takes the engine's AreaTargetCapture, and its public methods create, start, pause,
 * resume, stop, generate, cancel and destroy that capture. Two coroutines poll the capture once
 * per frame: one raises status-info changes while capturing, and the other raises progress,
 * remaining-time and completion events during generation. mShouldDestroyCapture records that a
 * capture was created and not yet destroyed, so that OnDestroy can release it, cancelling or
 * waiting out generation first. Every capture method needs the capture object, which is assigned
 * only after a successful initialization.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// This script manages AreaTargetCapture lifecycle, AreaTarget generation, and provides progress & status feedback (<see cref="AreaTargetCaptureBehaviour.CaptureStartedEvent" />,
    /// <see cref="AreaTargetCaptureBehaviour.CaptureStoppedEvent" />, <see cref="AreaTargetCaptureBehaviour.CaptureStatusInfoUpdated" />, <see cref="AreaTargetCaptureBehaviour.GenerationProgressEvent" />,
    /// <see cref="AreaTargetCaptureBehaviour.GenerationRemainingTimeEvent" />, <see cref="AreaTargetCaptureBehaviour.GenerationCompletedEvent" />)
    /// </summary>
    /// <remarks>
    /// AreaTargetCapture offers two possibilities to capture an area:
    /// * On device (mainly for debug purposes): Start, stop and modify capture manually, inspect capture using a mesh (dynamic debug visuals).
    /// * In Unity Editor during play mode (this is not supported at the moment)
    ///
    /// Add this script to any <see cref="GameObject" /> in the scene.
    /// You have to enter your developer credentials in the Inspector in order to generate the .xml and .dat files for the AreaTarget.
    /// If a capture is successful, `OnGenerationCompleted` is called, containing a success message and the path of said generated files.
    ///
    /// </remarks>
    [AddComponentMenu("Vuforia/Capture/AreaTargetCaptureBehaviour")]
    public class AreaTargetCaptureBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Raised with the error code when CreateCapture fails in StartCapture.
        /// </summary>
        [Serializable]
        public class CaptureCreationErrorEvent : UnityEvent<AreaTargetCaptureCreationError>
        {
        }

        [Serializable]
        public class CaptureStartedEvent : UnityEvent<AreaTargetCaptureStatus>
        {
        }

        [Serializable]
        public class CaptureStoppedEvent : UnityEvent<AreaTargetCaptureStatus>
        {
        }

        [Serializable]
        public class CaptureStatusInfoUpdated : UnityEvent<AreaTargetCaptureStatusInfo>
        {
        }

        [Serializable]
        public class GenerationStartedEvent : UnityEvent
        {
        }

        [Serializable]
        public class GenerationErrorEvent : UnityEvent<AreaTargetCaptureGenerationError>
        {
        }

        /// <summary>
        /// Carries progress as a whole percentage from 0 to 100.
        /// </summary>
        [Serializable]
        public class GenerationProgressEvent : UnityEvent<int>
        {
        }

        /// <summary>
        /// Carries the remaining-time estimate exactly as GetGenerationTimeEstimate returns it; 0
        /// is sent when generation succeeds.
        /// </summary>
        [Serializable]
        public class GenerationRemainingTimeEvent : UnityEvent<int>
        {
        }

        /// <summary>
        /// Carries the final status and status info, and is raised after both successful and
        /// unsuccessful generation.
        /// </summary>
        [Serializable]
        public class GenerationCompletedEvent : UnityEvent<AreaTargetCaptureStatus, AreaTargetCaptureStatusInfo>
        {
        }


        [SerializeField]
        [Tooltip("Authoring models, Navigation mesh")]
        internal bool GenerateAuthoringStructure = true;

        [SerializeField]
        [Tooltip("If set to true, make sure that 'GenerateAuthoringStructure' is set to true, too.")]
        internal bool GeneratePackages = true;

        [SerializeField]
        [Tooltip("Generates Database (XML, DAT, Occlusion file)")]
        internal bool GenerateDatabase = true;

        /// <summary>
        /// Each generation writes into a subfolder of this directory named after the target.
        /// </summary>
        [SerializeField]
        [Tooltip("Relative to 'Application.persistentDataPath'.")]
        internal string StorageDirectory = "AreaTargetData";

        [SerializeField]
        public CaptureCreationErrorEvent OnCaptureCreationError = new CaptureCreationErrorEvent();

        [SerializeField]
        public CaptureStartedEvent OnCaptureStarted = new CaptureStartedEvent();

        [SerializeField]
        public CaptureStoppedEvent OnCaptureStopped = new CaptureStoppedEvent();

        [SerializeField]
        public CaptureStatusInfoUpdated OnCaptureStatusInfoUpdated = new CaptureStatusInfoUpdated();

        [SerializeField]
        public GenerationStartedEvent OnGenerationStarted = new GenerationStartedEvent();

        [SerializeField]
        public GenerationErrorEvent OnGenerationError = new GenerationErrorEvent();

        [SerializeField]
        public GenerationProgressEvent OnGenerationProgressUpdated = new GenerationProgressEvent();

        [SerializeField]
        public GenerationRemainingTimeEvent OnGenerationRemainingTimeUpdated = new GenerationRemainingTimeEvent();

        [SerializeField]
        public GenerationCompletedEvent OnGenerationCompleted = new GenerationCompletedEvent();

        /// <summary>
        /// Sent with ClientSecret to Generate. Because of FormerlySerializedAs, values serialized
        /// under AccessKey still load into this field.
        /// </summary>
        [FormerlySerializedAs("AccessKey")]
        public string ClientId;

        [FormerlySerializedAs("SecretKey")]
        public string ClientSecret;

        /// <summary>
        /// Read only by the parameterless GenerateTarget, which rejects null or empty values and
        /// appends a timestamp. The length and character limits are not checked in this class.
        /// </summary>
        [Tooltip("Length: 1-64 characters. Allowed ASCII characters: numerals, literals, dash, underscore")]
        public string TargetName;

        public bool DisplayPreviewMesh;

        [SerializeField]
        internal Material PreviewMeshMaterial;

        /// <summary>
        /// Kept so that DestroyCapture can stop the status-info poller.
        /// </summary>
        private Coroutine mCaptureStatusInfoUpdater;
        private Coroutine mGenerationProgressUpdater;

        /// <summary>
        /// Task.CompletedTask means no cancellation is running. CancelTargetGeneration and
        /// OnDestroy compare against it by reference.
        /// </summary>
        private Task mCancelGenerationTask = Task.CompletedTask;
        /// <summary>
        /// Set after a successful CreateCapture and cleared only when Destroy succeeds; OnDestroy
        /// uses it to decide whether to release the capture.
        /// </summary>
        private bool mShouldDestroyCapture;
        private AreaTargetCapture mAreaTargetCapture;

        /// <summary>
        /// The full name used for the last generation, including the timestamp when it was set by
        /// the parameterless GenerateTarget.
        /// </summary>
        private string mFinalTargetName;

        public string FileName => mFinalTargetName;

        private IRuntimeMeshBehaviour mRuntimeMeshBehaviour;

        /// <summary>
        /// The mesh of the running capture, created on first access.
        /// </summary>
        internal IRuntimeMeshBehaviour RuntimeMeshBehaviour =>
            mRuntimeMeshBehaviour ?? (mRuntimeMeshBehaviour = RuntimeMeshBehaviourFactory.CreateRuntimeMeshBehaviour(this));

        /// <summary>
        /// These forwarders read mAreaTargetCapture, which is assigned only after Vuforia
        /// initializes without error.
        /// </summary>
        public AreaTargetCaptureStatus Status => mAreaTargetCapture.Status;
        public AreaTargetCaptureStatusInfo StatusInfo => mAreaTargetCapture.StatusInfo;
        public float GenerationProgress => mAreaTargetCapture.GenerationProgress;

        public bool GetGenerationTimeEstimate(out int generationTimeEstimate)
            => mAreaTargetCapture.GetGenerationTimeEstimate(out generationTimeEstimate);

        /// <summary>
        /// Creation and start are separate steps. A creation error raises OnCaptureCreationError
        /// and returns. A refused Start raises nothing and leaves the created capture in place.
        /// </summary>
        public void StartCapture()
        {
            AreaTargetCaptureCreationError result = mAreaTargetCapture.CreateCapture();
            if (result != AreaTargetCaptureCreationError.NONE)
            {
                Log.Error($"Failed to create a capture: {result}");
                OnCaptureCreationError?.Invoke(result);
                return;
            }

            // Set before Start, so that OnDestroy releases the created capture even if starting
            // fails.
            mShouldDestroyCapture = true;

            if (mAreaTargetCapture.Start())
            {
                mCaptureStatusInfoUpdater = StartCoroutine(CaptureStatusInfoUpdater());
                OnCaptureStarted?.Invoke(mAreaTargetCapture.Status);
            }
        }

        /// <summary>
        /// Raises the current status info once when started, then only when it differs from the
        /// last raised value. It checks once per frame until DestroyCapture stops it.
        /// </summary>
        private IEnumerator CaptureStatusInfoUpdater()
        {
            var currentStatusInfo = mAreaTargetCapture.StatusInfo;
            OnCaptureStatusInfoUpdated?.Invoke(currentStatusInfo);

            while (true)
            {
                if (mAreaTargetCapture.StatusInfo != currentStatusInfo)
                {
                    currentStatusInfo = mAreaTargetCapture.StatusInfo;
                    OnCaptureStatusInfoUpdated?.Invoke(currentStatusInfo);
                }
                yield return null;
            }
        }

        public bool PauseCapture()
        {
            return mAreaTargetCapture.Pause();
        }

        public bool ResumeCapture()
        {
            return mAreaTargetCapture.Resume();
        }

        public void StopCapture()
        {
            if (mAreaTargetCapture.Stop())
            {
                OnCaptureStopped?.Invoke(mAreaTargetCapture.Status);
            }
        }

        public void DestroyCapture()
        {
            // A generating capture must be cancelled before it can be destroyed, so this call does
            // nothing while generation runs.
            if (mAreaTargetCapture.Status == AreaTargetCaptureStatus.GENERATING)
            {
                Log.Error("Cannot destroy while AreaTargetCapture is generating the target!");
                return;
            }


            // Polling stops before Destroy is attempted, so it stays stopped even if the destroy
            // fails.
            if (mCaptureStatusInfoUpdater != null)
                StopCoroutine(mCaptureStatusInfoUpdater);


            // An InvalidOperationException from Destroy is taken to mean there is no capture; the
            // flag stays set in that case.
            try
            {
                if (mAreaTargetCapture.Destroy())
                {
                    Log.Info("Destroyed the capture.");
                    mShouldDestroyCapture = false;
                }
                else
                {
                    Log.Error("Failed to destroy AreaTargetCapture");
                }
            }
            catch (System.InvalidOperationException)
            {
                Log.Warning("No capture to destroy.");
            }

        }

        public void GenerateTarget()
        {
            if (string.IsNullOrEmpty(TargetName))
            {
                Log.Error("Target name cannot be empty!");
                return;
            }

            // Appends local time in yyyyMMdd-HHmmss form, so repeated generations with the same
            // name land in separate folders unless they start within the same second.
            var finalTargetName = TargetName + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
            GenerateTarget(finalTargetName);
        }

        /// <summary>
        /// targetName is not validated here. It serves both as the output folder name under
        /// StorageDirectory and as the name passed to Generate.
        /// </summary>
        public void GenerateTarget(string targetName)
        {
            mFinalTargetName = targetName;

            var targetDirectory = Path.Combine(Application.persistentDataPath, StorageDirectory, targetName);

            // Records whether the folder is new, so that only a folder created here is removed
            // after a refused generation; an existing folder is kept.
            bool createdDirectory = !Directory.Exists(targetDirectory);
            if (createdDirectory)
            {
                Directory.CreateDirectory(targetDirectory);
            }

            // This only starts generation. The outcome is reported later by
            // UpdateGenerationProgress, which polls the capture status.
            AreaTargetCaptureGenerationError result = mAreaTargetCapture.Generate(ClientId, ClientSecret, targetName, targetDirectory, GenerateAuthoringStructure, GeneratePackages, GenerateDatabase);

            if (result == AreaTargetCaptureGenerationError.NONE)
            {
                OnGenerationStarted?.Invoke();
                mGenerationProgressUpdater = StartCoroutine(UpdateGenerationProgress());
            }
            else
            {
                // A refused generation leaves no empty folder behind.
                if (createdDirectory)
                {
                    Directory.Delete(targetDirectory);
                }
                OnGenerationError?.Invoke(result);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. A second call while a cancellation is
        /// in flight returns at once.
        /// </summary>
        public async void CancelTargetGeneration()
        {
            // check if there already is a running cancellation task
            if (mCancelGenerationTask != Task.CompletedTask)
            {
                return;
            }

            await CancelGenerationAsync();
        }

        /// <summary>
        /// Does nothing unless the capture is generating. CancelGeneration runs on a thread-pool
        /// task so the caller's thread is not blocked, and the task is stored so that OnDestroy can
        /// wait for it.
        /// </summary>
        private async Task CancelGenerationAsync()
        {
            if (mAreaTargetCapture.Status != AreaTargetCaptureStatus.GENERATING)
            {
                return;
            }

            mCancelGenerationTask = Task.Run(() => mAreaTargetCapture.CancelGeneration());

            await mCancelGenerationTask;

            // indicate that the cancellation task is completed
            mCancelGenerationTask = Task.CompletedTask;
        }

        private IEnumerator UpdateGenerationProgress()
        {

            // Starting at 0 means a progress of 0 is never raised; the first event comes at 1
            // percent.
            int previousProgress = 0;
            // Starting at int.MaxValue means any first estimate below it is raised.
            int previousTimeEstimate = int.MaxValue;

            // If the status leaves STOPPED for something other than GENERATING, the loop below is
            // skipped and completion is raised at once.
            while (mAreaTargetCapture.Status == AreaTargetCaptureStatus.STOPPED)
            {
                yield return null; // Wait until the convert process actually started
            }

            while (mAreaTargetCapture.Status == AreaTargetCaptureStatus.GENERATING)
            {
                // Truncates to a whole percent. For example, 0.427 becomes 42, and an event fires
                // only when this integer changes.
                int currentProgress = (int)(mAreaTargetCapture.GenerationProgress * 100);
                if (currentProgress != previousProgress)
                {
                    previousProgress = currentProgress;
                    OnGenerationProgressUpdated?.Invoke(currentProgress);
                }

                if (mAreaTargetCapture.GetGenerationTimeEstimate(out int generationTimeEstimate))
                {
                    if (previousTimeEstimate != generationTimeEstimate)
                    {
                        previousTimeEstimate = generationTimeEstimate;
                        OnGenerationRemainingTimeUpdated?.Invoke(generationTimeEstimate);
                    }
                }

                yield return null;
            }

            // On success, a final 100 percent and zero remaining time are raised before
            // completion, and then the capture is destroyed. On any other outcome the capture is
            // kept and only completion is raised.
            if (mAreaTargetCapture.StatusInfo == AreaTargetCaptureStatusInfo.GENERATION_SUCCESS)
            {
                OnGenerationProgressUpdated?.Invoke(100);
                OnGenerationRemainingTimeUpdated?.Invoke(0);
                OnGenerationCompleted?.Invoke(mAreaTargetCapture.Status, mAreaTargetCapture.StatusInfo);
                // Generation has ended by this point, so the generating check in DestroyCapture
                // passes.
                DestroyCapture();
            }
            else
            {
                OnGenerationCompleted?.Invoke(mAreaTargetCapture.Status, mAreaTargetCapture.StatusInfo);
            }
        }

        private void Awake()
        {
            // The add accessor of OnVuforiaInitialized calls the handler at once if Vuforia is
            // already initialized or has already failed, so subscribing late still delivers the
            // result.
            VuforiaApplication.Instance.OnVuforiaInitialized += OnVuforiaInitialized;
        }

        private void OnVuforiaInitialized(VuforiaInitError initError)
        {
            // On an init error the capture stays unassigned.
            if (initError != VuforiaInitError.NONE)
                return;

            mAreaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;
        }

        private void OnDestroy()
        {
            // Unsubscribes first, then releases a capture that is still marked for destruction.
            VuforiaApplication.Instance.OnVuforiaInitialized -= OnVuforiaInitialized;

            if (mAreaTargetCapture == null)
                return;

            // if the behaviour is destroyed prematurely -> destroy the capture, unless the engine's
            // deinitialization has released it already
            if (mShouldDestroyCapture && mAreaTargetCapture.VuAreaTargetCapture != null)
            {
                // A generating capture can't be destroyed: wait for any pending cancellation that
                // was started through CancelTargetGeneration, or cancel here if none was.
                if (mAreaTargetCapture.Status == AreaTargetCaptureStatus.GENERATING)
                {
                    // With no cancellation task in flight, generation is cancelled synchronously
                    // here. Otherwise the main thread blocks until the pending task finishes.
                    // WaitAll on Task.CompletedTask returns immediately.
                    if (mCancelGenerationTask == Task.CompletedTask)
                    {
                        mAreaTargetCapture.CancelGeneration();
                    }

                    Task.WaitAll(mCancelGenerationTask);
                }

                mAreaTargetCapture.Destroy();
            }
        }
    }
}
