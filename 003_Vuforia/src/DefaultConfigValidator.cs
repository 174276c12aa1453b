using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Validator class that checks whether values of a VuforiaConfiguration instance have been set.
    /// </summary>
    internal class DefaultConfigValidator
    {
        readonly List<AValidatableConfigProperty> mValidatableProperties;

        public DefaultConfigValidator(
            VuforiaConfiguration config,
            ConfigDefaultProvider defaultProvider)
        {
            // Every property validates and repairs its own setting on its own, so the order of
            // this list does not change the result.
            mValidatableProperties = new List<AValidatableConfigProperty>
            {
                new VideoBackgroundShaderProperty(config, defaultProvider),
                new RequiredShadersProperty(config, defaultProvider),
                new NumDivisionsProperty(config, defaultProvider),
                new UnlitShaderProperty(config, defaultProvider),
            };
        }

        /// <summary>
        /// Validate all properties and return if everything except default setting is valid.
        /// </summary>
        public bool ValidateAll()
        {
            // The &= form makes every validator run even after one fails, so all missing values
            // get filled in one pass.
            var res = true;
            mValidatableProperties.ForEach(p => res &= p.Validate());
            return res;
        }
    }
}
