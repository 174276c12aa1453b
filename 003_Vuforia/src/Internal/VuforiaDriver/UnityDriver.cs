/*
 * Holds a process-wide IUnityDriver and creates a NullUnityDriver on first read unless another
 * driver has been assigned through the setter.
 */
namespace Vuforia.Internal.VuforiaDriver
{
    static class UnityDriver
    {
        public static IUnityDriver Instance
        {
            // Assigning null makes the next read fall back to a new NullUnityDriver.
            get => sInstance ?? (sInstance = CreateInstance());
            set => sInstance = value;
        }

        private static IUnityDriver CreateInstance()
        {
            return new NullUnityDriver();
        }

        /// <summary>
        /// Instance of the Unity driver
        /// </summary>
        private static IUnityDriver sInstance;
    }
}
