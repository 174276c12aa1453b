/*
 * Chooses where observations come from: a simulated provider only in play mode with the simulator
 * play-mode type, otherwise the native pass-through provider.
 */
using Vuforia.Internal.Simulator;

namespace Vuforia.Internal.Observations
{
    internal class ObservationProviderFactory : IObservationProviderFactory
    {
        public IObservationProvider CreateObservationProvider(VuforiaConfiguration config)
        {
            if (VuforiaRuntimeUtilities.IsPlayMode() && config.PlayMode.PlayModeType == PlayModeType.SIMULATOR)
            {
                return new SimulatedObservationProvider();
            }

            return new NativeObservationProvider();
        }
    }
}
