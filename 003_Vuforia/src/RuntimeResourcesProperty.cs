/*
 * Configuration check that forces the runtime resources register to the default register.
 */
namespace Vuforia
{
    internal class RuntimeResourcesProperty : AValidatableConfigProperty
    {
        public RuntimeResourcesProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) : base(
            config, defaultProvider)
        {
        }

        public override bool Validate()
        {
            VuforiaRuntimeResourcesRegister defaultRegister = DefaultProvider.GetDefaultRuntimeResourcesRegister();

            // Returns true only when the register is already the default. Otherwise the default is
            // written in and false is returned, even when that default is null.
            if (Config.RuntimeResources.Register != null && Config.RuntimeResources.Register == defaultRegister)
            {
                return true;
            }

            Config.RuntimeResources.Register = defaultRegister;
            return false;
        }
    }
}
