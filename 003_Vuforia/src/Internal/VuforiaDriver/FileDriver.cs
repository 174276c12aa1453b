/*
 * Holds a process-wide IFileDriver and creates a NullFileDriver on first read unless another
 * implementation has been assigned.
 */
namespace Vuforia.Internal.VuforiaDriver
{
    internal class FileDriver
    {
        public static IFileDriver Instance
        {
            // Assigning null makes the next read create a fresh NullFileDriver.
            get => sInstance ?? (sInstance = CreateInstance());
            set => sInstance = value;
        }

        private static IFileDriver CreateInstance()
        {
            return new NullFileDriver();
        }

        private static IFileDriver sInstance;
    }
}
