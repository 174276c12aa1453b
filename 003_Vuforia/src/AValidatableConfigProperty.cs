namespace Vuforia
{
    /// <summary>
    /// Base class for classes that can validate a VuforiaConfiguration.
    /// </summary>
    internal abstract class AValidatableConfigProperty
    {
        protected readonly VuforiaConfiguration Config;
        protected readonly ConfigDefaultProvider DefaultProvider;

        /// <summary>
        /// Validate a value in the configuration
        /// </summary>
        /// <returns>
        /// True if everything is set, but not to the default value, 
        /// false if the configuration needs to be set to default
        /// </returns>
        public abstract bool Validate();

        protected AValidatableConfigProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider)
        {
            Config = config;
            DefaultProvider = defaultProvider;
        }
    }
}
