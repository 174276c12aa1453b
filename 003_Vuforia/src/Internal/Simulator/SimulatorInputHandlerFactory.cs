/*
 * Picks SimulatorInputHandler when the new input system is enabled, otherwise
 * LegacySimulatorInputHandler; each call builds a fresh instance, so the legacy handler re-reads
 * its key prefs.
 */
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia.Internal.Simulator
{
    internal static class SimulatorInputHandlerFactory
    {
        public static ISimulatorInputHandler Create()
        {
            if (UnityRuntimeCompiledFacade.Instance.UnityInputBridge.IsNewInputSystemEnabled())
            {
                return new SimulatorInputHandler();
            }
            
            return new LegacySimulatorInputHandler();
        }
    }
}
