using System;

namespace Vuforia
{
    /// <summary>
    /// Observer for one area target; external positions help it localize in large areas.
    /// </summary>
    internal interface IVuAreaTargetObserver : IVuObserver, IDisposable
    {
        string TargetUniqueID { get; }
        string TargetName { get; }
        VuVector3F TargetSize { get; }
        VuAABB BoundingBox { get; }
        bool RequiresExternalPositions { get; }

        /// <summary>
        /// Positions are in the target's coordinates; the accuracies are in meters.
        /// </summary>
        bool SetExternal2DPosition(VuVector2F position, float horizontalAccuracy);
        bool SetExternal3DPosition(VuVector3F position, float horizontalAccuracy, float verticalAccuracy);
    }
}
