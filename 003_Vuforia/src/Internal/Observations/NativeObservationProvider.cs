/*
 * Hands back the observations already held in the engine state, ignores the camera controller, and
 * needs no release step afterwards.
 */
using System.Collections.Generic;

namespace Vuforia.Internal.Observations
{
    internal class NativeObservationProvider : IObservationProvider
    {
        public IEnumerable<IVuObservation> AcquireObservations(IVuState state, ICameraController cameraController)
        {
            return state.Observations;
        }

        public void ReleaseObservations(IEnumerable<IVuObservation> observations)
        {
        }
    }
}
