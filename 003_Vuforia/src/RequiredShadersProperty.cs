/*
 * Checks the depth mask, outline and unlit transparent shaders of the configuration and returns
 * true when all three are set. Otherwise it fills in only the missing ones from the provider,
 * which finds them by shader name. It then returns false, even when a lookup finds nothing.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Validates that there is shaders for required rendering materials.
    /// This independant of other shader settings, that should also be valid
    /// </summary>
    internal class RequiredShadersProperty : AValidatableConfigProperty
    {
        public RequiredShadersProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) : base(config, defaultProvider)
        {
        }

        public override bool Validate()
        {
            if (Config.Shaders.DepthMaskShader != null &&
                Config.Shaders.OutlineShader != null &&
                Config.Shaders.UnlitTransparentShader != null)
            {
                return true;
            }

            // Each shader is checked on its own, so one already set keeps its value while the
            // others are filled.
            if (Config.Shaders.DepthMaskShader == null)
            {
                Config.Shaders.DepthMaskShader = DefaultProvider.GetDepthMaskShader();
            }

            if (Config.Shaders.OutlineShader == null)
            {
                Config.Shaders.OutlineShader = DefaultProvider.GetOutlineShader();
            }

            if (Config.Shaders.UnlitTransparentShader == null)
            {
                Config.Shaders.UnlitTransparentShader = DefaultProvider.GetUnlitTransparentShader();
            }

            return false;
        }
    }
}
