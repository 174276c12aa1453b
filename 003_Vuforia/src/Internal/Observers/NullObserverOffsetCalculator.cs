/*
 * Provides an offset calculator that ignores all its inputs and always reports an identity pose
 * with no origin observer.
 */
using System.Collections.Generic;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Internal.Observers
{
    internal class NullObserverOffsetCalculator : IObserverOffsetCalculator
    {
        /// <summary>
        /// Builds a new result on each read; CalculateOffset returns this same identity value.
        /// </summary>
        public OffsetResult CurrentOffset => new OffsetResult(Pose.Identity, null);

        public OffsetResult CalculateOffset(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations,
            ICameraController cameraController,
            IWorldOriginProvider worldOriginProvider,
            DeviceObserver devicePoseObserver)
        {
            return CurrentOffset;
        }
    }
}
