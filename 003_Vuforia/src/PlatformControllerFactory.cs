#if WINDOWS_10

namespace Vuforia
{
    internal class PlatformControllerFactory : IPlatformControllerFactory
    {
        public IPlatformController Create(IVuPlatformController vuPlatformController)
        {
            return new PlatformController(vuPlatformController);
        }
    }
}
#endif
