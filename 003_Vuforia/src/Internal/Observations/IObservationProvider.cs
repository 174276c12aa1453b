using System.Collections.Generic;

namespace Vuforia.Internal.Observations
{
    /// <summary>
    /// A source of observations for each frame: the native state, the simulator or play mode
    /// anchors. Every list acquired is handed back through ReleaseObservations.
    /// </summary>
    internal interface IObservationProvider
    {
        IEnumerable<IVuObservation> AcquireObservations(IVuState state, ICameraController cameraController);

        void ReleaseObservations(IEnumerable<IVuObservation> observations);
    }

    internal interface IObservationProviderFactory
    {
        IObservationProvider CreateObservationProvider(VuforiaConfiguration config);
    }
}
