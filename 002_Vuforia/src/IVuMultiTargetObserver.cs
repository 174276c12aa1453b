/*
 * Declares a disposable multi-target observer with identity strings, a 3D size and a bounding box.
 * Its only settable values are tracking optimization and motion hint, and there is no scale
 * setter.
 */
using System;

namespace Vuforia
{
    internal interface IVuMultiTargetObserver : IVuObserver, IDisposable
    {
        string TargetUniqueID { get; }
        string TargetName { get; }
        VuVector3F TargetSize { get; }
        VuAABB BoundingBox { get; }
        VuTrackingOptimization TrackingOptimization { get; }
        VuMotionHint MotionHint { get; }

        bool SetTrackingOptimization(VuTrackingOptimization optimization);
        bool SetMotionHint(VuMotionHint motionHint);
    }
}
