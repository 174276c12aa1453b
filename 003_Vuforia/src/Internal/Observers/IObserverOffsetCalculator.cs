/*
 * Defines how an offset pose is computed from the current observers and their pose observations,
 * and the result type that pairs that pose with the observer used as origin.
 */
using System.Collections.Generic;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal interface IObserverOffsetCalculator
    {
        OffsetResult CurrentOffset { get; }

        /// <summary>
        /// Takes observers keyed by integer id and the pose observations, plus camera, world origin
        /// and device pose sources.
        /// </summary>
        OffsetResult CalculateOffset(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver);
    }

    internal readonly struct OffsetResult
    {
        public OffsetResult(Pose pose, IObserver originObserver)
        {
            Pose = pose;
            OriginObserver = originObserver;
        }

        public readonly Pose Pose;
        /// <summary>
        /// May be null, as the null calculator returns alongside an identity pose.
        /// </summary>
        public readonly IObserver OriginObserver;
    }
}
