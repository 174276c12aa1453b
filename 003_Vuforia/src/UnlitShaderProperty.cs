using UnityEngine;

namespace Vuforia {
    /// <summary>
    /// Validates that the unlit shader is set to a valid value.
    /// </summary>
    internal class UnlitShaderProperty : AValidatableConfigProperty
    {
        public UnlitShaderProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) 
            : base(config, defaultProvider)
        {
        }

        /// <summary>
        /// Validate that the unlit shader of the video background is set.
        /// </summary>
        /// <returns>
        /// True if the shader is set, false if not (and set to default then). 
        /// </returns>
        public override bool Validate()
        {
            if (Config.VideoBackground.unlitShader != null)
            {
                return true;
            }

            // If the shader cannot be found, this stores null and validation fails again on the
            // next run.
            Config.VideoBackground.unlitShader = ConfigDefaultProvider.GetDefaultUnlitShader();

            return false;
        }
    }
}
