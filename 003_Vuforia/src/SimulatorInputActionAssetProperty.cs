/*
 * Configuration check that makes sure the simulator input action asset is set, keeping any asset
 * already assigned.
 */
using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    internal class SimulatorInputActionAssetProperty : AValidatableConfigProperty
    {
        public SimulatorInputActionAssetProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) : base(
            config, defaultProvider)
        {
        }

        public override bool Validate()
        {
            if (Config.PlayMode.SimulatorInputActionAsset == null)
            {
                Config.PlayMode.SimulatorInputActionAsset = DefaultProvider.GetDefaultSimulatorInputActionAsset();
            }
            
            // Returns false only when both the configured asset and the default asset are null.
            return Config.PlayMode.SimulatorInputActionAsset != null;
        }
    }
}
