using UnityEngine;

namespace Vuforia {
    /// <summary>
    /// Validates that the video background shader is set to a valid value.
    /// </summary>
    internal class VideoBackgroundShaderProperty : AValidatableConfigProperty
    {
        public VideoBackgroundShaderProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) 
            : base(config, defaultProvider)
        {
        }

        /// <summary>
        /// Validate that the shader which renders the video background is set.
        /// </summary>
        /// <returns>
        /// True if the shader is set, false if not (and set to default then). 
        /// </returns>
        public override bool Validate()
        {
            if (Config.VideoBackground.VideoBackgroundShader != null)
            {
                return true;
            }

            // If the shader cannot be found, this stores null and validation fails again on the
            // next run.
            Config.VideoBackground.VideoBackgroundShader = DefaultProvider.GetDefaultVideoBackgroundShader();

            return false;
        }
    }
}
