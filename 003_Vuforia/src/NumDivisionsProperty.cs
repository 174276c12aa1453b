/*
 * Resets the video background's division count to the provider's default of 2 when it is below 2
 * and returns false; values of 2 or more pass unchanged.
 */
namespace Vuforia
{
    internal class NumDivisionsProperty : AValidatableConfigProperty
    {
        const int MinNumDivisions = 2;

        public NumDivisionsProperty(VuforiaConfiguration config, ConfigDefaultProvider defaultProvider) : base(config, defaultProvider)
        {
        }

        public override bool Validate()
        {
            if (Config.VideoBackground.NumDivisions < MinNumDivisions)
            {
                Config.VideoBackground.NumDivisions = DefaultProvider.DefaultNumDivisions;
                return false;
            }

            return true;
        }
    }
}
