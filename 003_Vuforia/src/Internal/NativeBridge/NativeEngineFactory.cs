/*
 * Creates native engine configuration sets and engines behind the factory interface. The three
 * CreateEngineConfig overloads differ only in the configuration source: a fusion provider option,
 * a session recording path, or a driver name with an opaque user data pointer.
 */
using System;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.NativeBridge
{
    internal class NativeEngineFactory : IEngineFactory
    {
        public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration,
            FusionProviderOption fusionProviderOption)
        {
            return new NativeEngineConfigSet(vuforiaConfiguration, fusionProviderOption);
        }

        public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration,
            string recordingPath)
        {
            return new NativeEngineConfigSet(vuforiaConfiguration, recordingPath);
        }

        public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration,
            string driverName, IntPtr userData)
        {
            return new NativeEngineConfigSet(vuforiaConfiguration, driverName, userData);
        }

        public IVuEngine CreateEngine(IEngineConfigSet configSet, out int errorCode)
        {
            // The cast requires a set whose EngineConfigSet is a VuEngineConfigSet, as produced by
            // the overloads above; any other type throws InvalidCastException. The native result
            // code comes back through errorCode.
            return VuEngine.Create((VuEngineConfigSet) configSet.EngineConfigSet, out errorCode);
        }
    }
}
