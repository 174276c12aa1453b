using System.Collections.Generic;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Rendering;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Processes one engine state per frame: observations go to their observers, the camera frame
    /// to the camera and the video background.
    /// </summary>
    interface IStateProcessor
    {
        void ProcessState(IVuState state, IDictionary<int, IObserver> observers, IVideoBackgroundRenderer renderer,
            ICameraController cameraController, IWorldOriginProvider worldOriginProvider, DeviceObserver deviceObserver);
    }

    interface IStateProcessorFactory
    {
        IStateProcessor CreateStateProcessor(IList<IObservationProvider> observationProviders, IObserverOffsetCalculator offsetCalculator);
    }
}
