/*
 * Feeds runtime mesh events from an area target capture session: after a successful Vuforia
 * initialization it subscribes to the capture's start, stop, pause and resume events. Each start
 * creates a mesh observer for the capture and registers it, and each stop disposes and unregisters
 * that observer. Pause and resume toggle the component's enabled flag. OnDestroyInternal detaches
 * the subscriptions made in Awake and OnVuforiaInitialized.
 */
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;

namespace Vuforia.Public.Observers
{
    internal class AreaTargetCaptureRuntimeMeshBehaviour : RuntimeMeshBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            CoreDependencies.Instance.Engine.OnVuforiaInitialized += OnVuforiaInitialized;
        }

        void OnVuforiaInitialized(VuforiaInitError error)
        {
            // On any initialization error the capture events are never hooked, so no mesh observer
            // is ever created.
            if (error != VuforiaInitError.NONE)
            {
                return;
            }

            var areaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;

            // With no capture object available, nothing is subscribed.
            if (areaTargetCapture != null)
            {
                areaTargetCapture.OnCaptureStarted += OnCaptureStarted;
                areaTargetCapture.OnCaptureStopped += OnCaptureStopped;
                areaTargetCapture.OnCapturePaused += OnCapturePaused;
                areaTargetCapture.OnCaptureResumed += OnCaptureResumed;
            }
        }

        private protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            CoreDependencies.Instance.Engine.OnVuforiaInitialized -= OnVuforiaInitialized;

            var areaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;

            if (areaTargetCapture != null)
            {
                areaTargetCapture.OnCaptureStarted -= OnCaptureStarted;
                areaTargetCapture.OnCaptureStopped -= OnCaptureStopped;
                areaTargetCapture.OnCapturePaused -= OnCapturePaused;
                areaTargetCapture.OnCaptureResumed -= OnCaptureResumed;
            }
        }

        private protected override bool DoDestroyThisWithObserver(IObserver observer)
        {
            return false;
        }

        void OnCaptureStarted()
        {
            var areaTargetCapture = Internal.Core.CoreDependencies.Instance.Engine.AreaTargetCapture;
            var meshObserver = CoreDependencies.Instance.Engine.ObserverFactory.CreateMeshObserver(areaTargetCapture);

            RegisterObserver(meshObserver);
        }

        void OnCaptureStopped()
        {
            // The observer is disposed before it is unregistered, and the field is cleared
            // afterwards so the next OnCaptureStarted starts without a stale observer.
            mObserver?.Dispose();
            UnregisterObserver();
            mObserver = null;
        }

        void OnCapturePaused()
        {
            enabled = false;
        }

        void OnCaptureResumed()
        {
            enabled = true;
        }
    }
}
