/*
 * Shows a live mesh while an area target is being captured. Once Vuforia initialises without
 * error, the behaviour subscribes to the area target capture's start, pause, resume and stop
 * events. On start it creates a mesh observer for that capture and shows it with DisplayMaterial.
 * Pause and resume switch the component off and on. Stop disposes the observer and, if set,
 * removes the mesh. The subscriptions are removed again when the behaviour is destroyed.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    class MeshVisualizationBehaviour : MeshObserverVisualisationBehaviour
    {
        public Material DisplayMaterial;
        public bool DestroyMeshOnCaptureStop = true;

        AreaTargetCapture mAreaTargetCapture;

        /// <summary>
        /// Left empty: nothing is built from serialized data, and the observer is created only when
        /// a capture starts.
        /// </summary>
        protected override void CreateFromSerializedTarget()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            VuforiaApplication.Instance.OnVuforiaInitialized += OnVuforiaInitialized;
        }

        protected void OnDestroy()
        {
            base.OnDestroy();

            VuforiaApplication.Instance.OnVuforiaInitialized -= OnVuforiaInitialized;

            // This stays null when initialisation failed, because no capture handlers were ever
            // added.
            if (mAreaTargetCapture != null)
            {
                mAreaTargetCapture.OnCaptureStarted -= OnCaptureStarted;
                mAreaTargetCapture.OnCapturePaused -= OnCapturePaused;
                mAreaTargetCapture.OnCaptureResumed -= OnCaptureResumed;
                mAreaTargetCapture.OnCaptureStopped -= OnCaptureStopped;
            }
        }

        private protected override bool DoDestroyThisWithObserver(IObserver observer) => false;

        void OnVuforiaInitialized(VuforiaInitError initError)
        {
            // On a failed init the method returns before subscribing, so capture events never
            // reach this behaviour.
            if (initError != VuforiaInitError.NONE)
            {
                return;
            }

            mAreaTargetCapture = CoreDependencies.Instance.Engine.AreaTargetCapture;
            mAreaTargetCapture.OnCaptureStarted += OnCaptureStarted;
            mAreaTargetCapture.OnCapturePaused += OnCapturePaused;
            mAreaTargetCapture.OnCaptureResumed += OnCaptureResumed;
            mAreaTargetCapture.OnCaptureStopped += OnCaptureStopped;
        }

        void OnCaptureStarted()
        {
            IEngine engine = CoreDependencies.Instance.Engine;
            MeshObserver meshObserver = engine.ObserverFactory.CreateMeshObserver(
                                                                engine.AreaTargetCapture
                                                                      .VuAreaTargetCapture);
            Visualize(meshObserver,
                      true,
                      false,
                      DisplayMaterial);
        }

        void OnCapturePaused()
        {
            // Disabling the component stops Unity's per-frame callbacks until OnCaptureResumed
            // enables it again.
            enabled = false;
        }

        void OnCaptureResumed()
        {
            enabled = true;
        }

        void OnCaptureStopped()
        {
            mObserver.Dispose();
            // When this is false, the generated mesh stays in the scene after its observer is
            // disposed.
            if (DestroyMeshOnCaptureStop)
            {
                DestroyMeshRoot();
            }
        }
    }
}
