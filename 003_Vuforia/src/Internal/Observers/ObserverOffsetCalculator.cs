/*
 * Computes the pose offset that places the Unity world relative to tracked content, choosing the
 * origin from the world center mode. FIRST_TARGET and SPECIFIC_TARGET ask the world origin
 * provider for an observer with a tracked observation and derive the offset from that pair. DEVICE
 * mode, or a target mode with no such observer, takes the device path. That path gives identity
 * when there is no device observer or its updates are disabled. It gives the device's initial
 * Unity pose when the device appears among the observations, and the AR camera pose otherwise.
 * Each CalculateOffset call stores its result in CurrentOffset.
 */
namespace Vuforia.Internal.Observers
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Runtime.InteropServices;
    using NativeBridge;
    using UnityEngine;
    using Internal;
    using Core;
    using Pose = Vuforia.Internal.Core.Pose;

    internal class ObserverOffsetCalculator : IObserverOffsetCalculator
    {
        // Current state
        public OffsetResult CurrentOffset { get; private set; } = new OffsetResult(Pose.Identity, null);

        public OffsetResult CalculateOffset(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            Core.IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver)
        {
            // Stored before returning, so CurrentOffset and the return value are always the same
            // result.
            CurrentOffset = CalculateOffsetInternal(
                observers,
                observations,
                cameraController,
                worldOriginProvider,
                devicePoseObserver);

            return CurrentOffset;
        }

        private OffsetResult CalculateOffsetInternal(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            Core.IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver)
        {
            switch (worldOriginProvider.WorldCenterMode)
            {
                case WorldCenterMode.DEVICE:
                    return GetOffsetForDevice(observations, cameraController, devicePoseObserver);
                case WorldCenterMode.FIRST_TARGET:
                    return GetOffsetForFirstTarget(observers, observations, cameraController,
                        worldOriginProvider, devicePoseObserver);
                case WorldCenterMode.SPECIFIC_TARGET:
                    return GetOffsetForSpecificTarget(observers, observations, cameraController,
                        worldOriginProvider, devicePoseObserver);
                default:
                    // Any mode outside the three handled ones throws; a new WorldCenterMode value
                    // needs its own case here.
                    throw new Exception("Invalid world center mode");
            }
        }

        private OffsetResult GetOffsetForFirstTarget(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            Core.IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver)
        {
            var observerOrigin = worldOriginProvider.GetFirstTrackedObserver(observers, observations);

            if (observerOrigin != null)
            {
                var (observer, observation) = observerOrigin;
                // The origin observer is recorded in the result; the device and camera paths
                // record null instead.
                return GetOffsetForObserver(observer, observation);
            }

            return GetOffsetForDevice(observations, cameraController, devicePoseObserver);
        }

        private static OffsetResult GetOffsetForObserver(IObserver observer, IVuObservationWithPose observation)
        {
            return new OffsetResult(GetOffsetForOrigin(observer, observation), observer);
        }

        /// <summary>
        /// Solves offset × observationPose = observerUnityPose. Applying the offset to the
        /// converted observation pose therefore puts the target at its Unity pose. Example: an
        /// observer placed at (0,0,5) with no rotation and observed at (0,0,2) with no rotation
        /// gives TRS(0,0,5) times the inverse of TRS(0,0,2), a translation of (0,0,3).
        /// </summary>
        private static Pose GetOffsetForOrigin(IObserver originObserver, IVuObservationWithPose originObservation)
        {
            var originObserverUnityPose = originObserver.GetComponent<IOffsetComponent>().UnityPose;
            var originPose = originObservation.PoseInfo.pose;

            var unityObservationPose = NativeToUnityConversionUtil.ConvertNativePoseMatrixToObserverPose(
                originPose,
                originObservation.ObservationType
            );

            var unityObservationTRS = Matrix4x4.TRS(
                unityObservationPose.Position,
                unityObservationPose.Rotation,
                unityObservationPose.Scale);

            var offset = Matrix4x4.TRS(
                originObserverUnityPose.Position,
                originObserverUnityPose.Rotation,
                originObserverUnityPose.Scale) * unityObservationTRS.inverse;

            // Column 3 of the matrix holds the translation; scale is discarded, and the result
            // always has unit scale.
            return new Pose(offset.GetColumn(3), offset.rotation, Vector3.one);
        }

        private OffsetResult GetOffsetForSpecificTarget(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            Core.IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver)
        {
            var observerOrigin = worldOriginProvider.GetTrackedOriginTargetObserver(observers, observations);

            if (observerOrigin != null)
            {
                var (observer, observation) = observerOrigin;
                return GetOffsetForObserver(observer, observation);
            }

            return GetOffsetForDevice(observations, cameraController, devicePoseObserver);
        }

        private OffsetResult GetOffsetForDevice(
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            DeviceObserver devicePoseObserver)
        {
            // A missing or disabled device observer yields identity and skips the camera fallback
            // entirely.
            if (devicePoseObserver == null || devicePoseObserver.IsUpdatesDisabled)
            {
                return new OffsetResult(Pose.Identity, null);
            }

            if (TryGetOffsetForDevice(observations, devicePoseObserver, out var offsetResult))
            {
                return offsetResult;
            }

            // In case device pose is not available, return camera pose offset instead
            return GetOffsetForCameraPose(cameraController);
        }

        private bool TryGetOffsetForDevice(
            IEnumerable<IVuObservationWithPose> observations,
            DeviceObserver devicePoseObserver,
            out OffsetResult offsetResult)
        {
            // The device pose counts as available only when this batch of observations includes
            // one carrying the device observer's id.
            if (observations.Any(o => o.ObserverId == devicePoseObserver.Id))
            {
                // Uses the device's initial Unity pose, not the pose in the current observation.
                var offset = devicePoseObserver.GetComponent<IOffsetComponent>().InitialUnityPose;
                offsetResult = new OffsetResult(offset, null);
                return true;
            }

            offsetResult = default;
            return false;
        }

        private static OffsetResult GetOffsetForCameraPose(
            ICameraController cameraController)
        {
            // The engine's camera frames are in landscape left; the rotation from the screen's
            // orientation to it is the one to undo.
            var primaryDeviceScreenOrientation = ScreenOrientation.LandscapeLeft;
            var rotateAmount = VuforiaRuntimeUtilities.ScreenOrientation.RotateToOrientation(
                primaryDeviceScreenOrientation);
            // The AR camera's transform is the starting pose; rotating it about forward by minus
            // the LandscapeLeft amount removes that orientation.
            var offset = new Pose(cameraController.ARCamera.transform);
            offset.Rotate(-rotateAmount, Vector3.forward);
            return new OffsetResult(offset, null);
        }
    }
}
