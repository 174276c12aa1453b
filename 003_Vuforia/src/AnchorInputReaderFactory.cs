/*
 * Returns the Input System reader when the bridge reports the new input system enabled, otherwise
 * the legacy reader.
 */
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia
{
    internal static class AnchorInputReaderFactory
    {
        public static IAnchorInputReader Create()
        {
            if (UnityRuntimeCompiledFacade.Instance.UnityInputBridge.IsNewInputSystemEnabled())
            {
                return new AnchorInputReader();
            }

            return new LegacyAnchorInputReader();
        }
    }
}
