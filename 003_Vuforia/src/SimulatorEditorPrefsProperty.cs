/*
 * Validates the simulator's editor preferences by checking every key-binding and float default
 * from the default provider, and writing the default for any key not yet set. Validation returns
 * false if it had to fill in anything, and true only when all keys were already present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Vuforia configuration property for editor preferences used in Vuforia Simulator
    /// </summary>
    internal class SimulatorEditorPrefsProperty : AValidatableConfigProperty
    {
        public SimulatorEditorPrefsProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider)
            : base(config, defaultProvider)
        { }

        /// <inherit-doc/>
        public override bool Validate()
        {
            // Both loops keep going after the first missing entry, so every missing preference is
            // written in one pass.
            bool success = true;
            foreach(KeyValuePair<string, KeyCode> entry in DefaultProvider.KeyBindingEditorPrefs)
            {
                if (!PlayModeEditorUtility.Instance.IsEditorPrefSet(entry.Key))
                {
                    PlayModeEditorUtility.Instance.SetEditorPrefAsKeyCode(entry.Key, entry.Value);
                    success = false;
                }
            }

            foreach(KeyValuePair<string, float> entry in DefaultProvider.FloatEditorPrefs)
            {
                if (!PlayModeEditorUtility.Instance.IsEditorPrefSet(entry.Key))
                {
                    PlayModeEditorUtility.Instance.SetEditorPrefsFloat(entry.Key, entry.Value);
                    success = false;
                }
            }

            return success;
        }
    }
}
