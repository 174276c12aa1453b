/*
 * Holds the video background configuration passed at construction for subclasses, whose Migrate
 * override reports its outcome as a boolean.
 */
namespace Vuforia
{
    internal abstract class AMigratableVideoBackgroundConfigProperty
    {
        protected readonly VuforiaConfiguration.VideoBackgroundConfiguration Config;
        public abstract bool Migrate();

        protected AMigratableVideoBackgroundConfigProperty(VuforiaConfiguration.VideoBackgroundConfiguration config)
        {
            Config = config;
        }
    }
}
