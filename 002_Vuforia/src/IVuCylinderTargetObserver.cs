/*
 * Declares a disposable observer for one cylinder target. It exposes read-only identity strings
 * and a bounding box, plus side length, top and bottom diameters, tracking optimization and motion
 * hint, each of which has its own bool-returning setter.
 */
using System;

namespace Vuforia
{
    internal interface IVuCylinderTargetObserver : IVuObserver, IDisposable
    {
        string TargetUniqueID { get; }
        string TargetName { get; }
        float TargetSideLength { get; }
        float TargetTopDiameter { get; }
        float TargetBottomDiameter { get; }
        VuAABB BoundingBox { get; }
        VuTrackingOptimization TrackingOptimization { get; }
        VuMotionHint MotionHint { get; }

        /// <summary>
        /// Each dimension is changed on its own rather than by one scale factor, and the bool
        /// result is the only outcome the caller gets.
        /// </summary>
        bool SetTargetSideLength(float sideLength);
        bool SetTargetTopDiameter(float topDiameter);
        bool SetTargetBottomDiameter(float bottomDiameter);
        bool SetTrackingOptimization(VuTrackingOptimization optimization);
        bool SetMotionHint(VuMotionHint motionHint);
    }
}
