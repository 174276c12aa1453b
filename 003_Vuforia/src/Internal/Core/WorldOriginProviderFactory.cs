/*
 * Builds a WorldOriginProvider from the device info and the AR Foundation flag, which its
 * SetWorldOrigin checks rely on.
 */
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Core
{
    class WorldOriginProviderFactory : IWorldOriginProviderFactory
    {
        public IWorldOriginProvider CreateWorldOriginProvider(IDeviceInfo deviceInfo, bool isUsingARFoundation)
        {
            return new WorldOriginProvider(deviceInfo, isUsingARFoundation);
        }
    }
}
