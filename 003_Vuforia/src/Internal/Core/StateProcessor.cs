/*
 * Runs one frame's processing from an engine state. It gathers observations from every provider
 * and gives each activated observer a preprocessing pass. It then computes one shared pose offset
 * and gives each activated observer its observation. The providers release the observations in a
 * finally block, even if a step throws. When the state carries a camera frame, the projection and
 * video-background matrices are converted and stripped of the screen-orientation rotation. They
 * are then pushed, with the field of view, camera images and intrinsics, to the camera controller
 * and the video-background renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Observations;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Rendering;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// StateProcessor class implements the process for each frame using state.
    /// The collected observations are passed to the observers, and the camera
    /// and video background are updated from the camera frame.
    /// </summary>
    class StateProcessor : IStateProcessor
    {
        readonly IList<IObservationProvider> mObservationProviders;
        readonly IObserverOffsetCalculator mTargetPoseOffsetCalculator;

        public StateProcessor(IList<IObservationProvider> observationProviders, IObserverOffsetCalculator observerOffsetCalculator)
        {
            mObservationProviders = observationProviders;
            mTargetPoseOffsetCalculator = observerOffsetCalculator;
        }

        public void ProcessState(IVuState state, IDictionary<int, IObserver> observers, IVideoBackgroundRenderer renderer,
            ICameraController cameraController, IWorldOriginProvider worldOriginProvider, DeviceObserver deviceObserver)
        {
            // Declared outside the try so the finally block can hand the same list to
            // ReleaseObservations, even when it is only partly filled because a provider threw.
            var allObservations = new List<IVuObservation>();
            try
            {
                foreach (var observationProvider in mObservationProviders)
                {
                    allObservations.AddRange(observationProvider.AcquireObservations(state, cameraController));
                }

                // Observations whose observer id is not in the dictionary, or whose observer is
                // deactivated, are skipped here and again in the second pass.
                foreach (var observation in allObservations)
                {
                    var id = observation.ObserverId;
                    if (observers.ContainsKey(id) && observers[id].Activated)
                    {
                        observers[id].PreprocessObservation(observation);
                    }
                }

                // Placed between the two passes, so the offset is computed after every observer
                // has preprocessed and before any observer processes its observation.
                UpdateObserverOffsets(observers, cameraController, worldOriginProvider, deviceObserver, allObservations);

                foreach (var observation in allObservations)
                {
                    var id = observation.ObserverId;
                    if (observers.ContainsKey(id) && observers[id].Activated)
                    {
                        observers[id].ProcessObservation(observation);
                    }
                }

                // An inactive device observer is passed over by the loops above, but it still
                // receives a NullDevicePoseObservation every frame.
                if (!deviceObserver.Activated)
                {
                    deviceObserver.ProcessObservation(new NullDevicePoseObservation(deviceObserver.DevicePoseObserver));
                }
            }
            finally
            {
                // Each provider is given the whole list, including observations that other
                // providers acquired.
                foreach (var observationProvider in mObservationProviders)
                {
                    observationProvider.ReleaseObservations(allObservations);
                }
            }

            // The camera and background updates run only after the observations have been
            // released, and only when the state has a camera frame.
            if (state.HasCameraFrame)
            {
                var renderState = state.RenderState;
                var projectionMatrix = NativeToUnityConversionUtil.VuMatrix44FToMatrix4x4(renderState.ProjectionMatrix);
                // Both matrices get the same correction, based on
                // VuforiaRuntimeUtilities.ScreenOrientation read at this moment.
                var projMat = NativeToUnityConversionUtil
                    .RemoveDeviceOrientationRotation(projectionMatrix, VuforiaRuntimeUtilities.ScreenOrientation);
                cameraController.UpdateCamera(projMat);
                cameraController.UpdateProjectionMatrix(projMat);

                var vbMatrix = NativeToUnityConversionUtil.VuMatrix44FToMatrix4x4(renderState.VBProjectionMatrix);
                var vbProjMat = NativeToUnityConversionUtil.RemoveDeviceOrientationRotation(vbMatrix, VuforiaRuntimeUtilities.ScreenOrientation);
                // The intrinsics give the field of view in degrees, and Deg2Rad turns it into
                // radians, so 60 degrees becomes about 1.047.
                var verticalFov = state.CameraIntrinsics.GetCameraIntrinsicsGetFov().ToVector2() * Mathf.Deg2Rad;

                renderer.UpdateVideoBackgroundMesh(projMat, vbProjMat, verticalFov);

                // Get the images from the whole camera frame
                var frame = state.CameraFrame;
                var images = new List<Image>();
                foreach (var image in frame.Images)
                {
                    var imageInfo = image.ImageInfo;
                    // Copies each native image's info into an ImageDescription and converts the
                    // native format with ToPixelFormat; the Image pairs that description with
                    // imageInfo.buffer.
                    var imageDescription = new ImageDescription(
                        imageInfo.width,
                        imageInfo.height,
                        imageInfo.stride,
                        imageInfo.bufferWidth,
                        imageInfo.bufferHeight,
                        imageInfo.format.ToPixelFormat(),
                        imageInfo.bufferSize);
                    images.Add(new Image(imageDescription, imageInfo.buffer));
                }

                // The renderer and the camera controller receive the same images list.
                renderer.UpdateVideoBackgroundTextures(images);
                cameraController.UpdateImages(images);
                cameraController.UpdateFov(verticalFov);
                cameraController.UpdateIntrinsics(new Intrinsics(state.CameraIntrinsics));
            }
        }

        /// <summary>
        /// Computes one offset for the frame and sets it on every observer that has an
        /// IOffsetComponent; the null-conditional call skips observers without one.
        /// </summary>
        void UpdateObserverOffsets(IDictionary<int, IObserver> observers, ICameraController cameraController,
            IWorldOriginProvider worldOriginProvider, DeviceObserver devicePoseObserver, IEnumerable<IVuObservation> observations)
        {
            // Filtering with Where before Cast means Cast never meets an observation that lacks a
            // pose.
            var observationsWithPose = observations.Where(o => o is IVuObservationWithPose).Cast<IVuObservationWithPose>();
            var offset = mTargetPoseOffsetCalculator.CalculateOffset(observers, observationsWithPose,
                cameraController, worldOriginProvider, devicePoseObserver);
            foreach (var observer in observers.Values)
            {
                observer.GetComponent<IOffsetComponent>()?.SetOffset(offset.Pose, offset.OriginObserver);
            }
        }
    }
}
