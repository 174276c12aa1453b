using System;
using System.Collections.Generic;
using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Decides which observer the scene's origin is taken from, according to the world center
    /// mode.
    /// </summary>
    interface IWorldOriginProvider
    {
        WorldCenterMode WorldCenterMode { get; }

        /// <summary>
        /// Returns false if the mode is not allowed on this device; the previous mode is kept then.
        /// </summary>
        bool SetWorldOrigin(WorldCenterMode worldCenterMode, Func<int?> originTargetObserverIdProvider);

        Tuple<IObserver, IVuObservationWithPose> GetFirstTrackedObserver(
            IDictionary<int, IObserver> observers, IEnumerable<IVuObservationWithPose> observations);

        Tuple<IObserver, IVuObservationWithPose> GetTrackedOriginTargetObserver(
            IDictionary<int, IObserver> observers, IEnumerable<IVuObservationWithPose> observations);
    }

    interface IWorldOriginProviderFactory
    {
        IWorldOriginProvider CreateWorldOriginProvider(IDeviceInfo deviceInfo, bool isUsingARFoundation);
    }
}
