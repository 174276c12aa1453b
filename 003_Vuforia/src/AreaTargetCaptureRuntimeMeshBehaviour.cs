/*
 * Feeds mesh from an area target capture session into the runtime mesh component. Once the engine
 * reports a successful initialization, the component subscribes to the capture's start, stop,
 * pause and resume events. Starting a capture creates a mesh observer for that capture and
 * registers it. Stopping disposes and unregisters the observer. Pausing or resuming toggles the
 * component's enabled flag, and all subscriptions are removed again on destroy.
 */
using System;
using Vuforia.Internal;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    internal class AreaTargetCaptureRuntimeMeshBehaviour : RuntimeMeshBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            CoreDependencies.Instance.Engine.OnVuforiaInitialized += OnVuforiaInitialized;
        }

        /// <summary>
        /// Returns early on any init error, so no capture events are subscribed and no mesh
        /// observer is ever created for this component.
        /// </summary>
        private void OnVuforiaInitialized(VuforiaInitError error)
        {
            if (error != VuforiaInitError.NONE)
            {
                return;
            }
            
            AreaTargetCapture areaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;
            if (areaTargetCapture != null)
            {
                areaTargetCapture.OnCaptureStarted += OnCaptureStarted;
                areaTargetCapture.OnCaptureStopped += OnCaptureStopped;
                areaTargetCapture.OnCapturePaused += OnCapturePaused;
                areaTargetCapture.OnCaptureResumed += OnCaptureResumed;
            }
        }
        
        /// <summary>
        /// Detaches from the engine and from the capture object the engine currently holds, so
        /// their events no longer reach a destroyed component.
        /// </summary>
        private protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            CoreDependencies.Instance.Engine.OnVuforiaInitialized -= OnVuforiaInitialized;
            AreaTargetCapture areaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;
            if (areaTargetCapture != null)
            {
                areaTargetCapture.OnCaptureStarted -= OnCaptureStarted;
                areaTargetCapture.OnCaptureStopped -= OnCaptureStopped;
                areaTargetCapture.OnCapturePaused -= OnCapturePaused;
                areaTargetCapture.OnCaptureResumed -= OnCaptureResumed;
            }
        }

        /// <summary>
        /// Returning false keeps this component alive when its observer goes away, because
        /// observers are created and dropped with each capture session.
        /// </summary>
        private protected override bool DoDestroyThisWithObserver(IObserver observer)
        {
            return false;
        }

        private void OnCaptureStarted()
        {
            AreaTargetCapture areaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;
            MeshObserver meshObserver = CoreDependencies.Instance.Engine.ObserverFactory.CreateMeshObserver(areaTargetCapture);
            RegisterObserver(meshObserver);
        }

        /// <summary>
        /// The observer is disposed before it is unregistered. Setting mObserver to null afterwards
        /// leaves no reference to the disposed observer before the next capture start registers a
        /// new one.
        /// </summary>
        private void OnCaptureStopped()
        {
            mObserver?.Dispose();
            UnregisterObserver();
            mObserver = null;
        }

        private void OnCapturePaused()
        {
            enabled = false;
        }

        private void OnCaptureResumed()
        {
            enabled = true;
        }
    }
}
