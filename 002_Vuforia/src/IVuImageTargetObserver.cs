/*
 * Declares a disposable image target observer with identity strings, a 2D target size, a bounding
 * box, tracking optimization and motion hint.
 */
using System;

namespace Vuforia
{
    internal interface IVuImageTargetObserver : IVuObserver, IDisposable
    {
        string TargetUniqueID { get; }
        string TargetName { get; }
        VuVector2F TargetSize { get; }
        VuAABB BoundingBox { get; }
        VuTrackingOptimization TrackingOptimization { get; }
        VuMotionHint MotionHint { get; }

        /// <summary>
        /// Size is changed only through one scale factor, because TargetSize has no setter of its
        /// own.
        /// </summary>
        bool SetTargetScale(float scale);
        bool SetTrackingOptimization(VuTrackingOptimization optimization);
        bool SetMotionHint(VuMotionHint motionHint);
    }
}
