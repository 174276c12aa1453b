/*
 * Declares a disposable model target observer with identity strings, a 3D size, a bounding box,
 * guide views, named states and a tracking mode, alongside the tracking optimization and motion
 * hint settings.
 */
using System;
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuModelTargetObserver : IVuObserver, IDisposable
    {
        string TargetUniqueID { get; }
        string TargetName { get; }
        VuVector3F TargetSize { get; }
        VuAABB BoundingBox { get; }
        VuTrackingOptimization TrackingOptimization { get; }
        VuMotionHint MotionHint { get; }

        /// <summary>
        /// Guide views are listed as disposable IVuGuideView objects, each with a Name. The active
        /// view is chosen and reported by a name string, not by an index.
        /// </summary>
        IList<IVuGuideView> GuideViews { get; }
        string ActiveGuideViewName { get; }

        /// <summary>
        /// States follow the same pattern: a list of info structs and an active state chosen by
        /// name through SetActiveStateName.
        /// </summary>
        IList<VuModelTargetStateInfo> States { get; }
        string ActiveStateName { get; }

        bool IsAdvanced { get; }

        bool SetTargetScale(float scale);
        bool SetTrackingOptimization(VuTrackingOptimization optimization);
        bool SetActiveGuideViewName(string name);
        bool SetActiveStateName(string name);
        /// <summary>
        /// Reset takes no arguments and, like the setters, reports its outcome only as a bool.
        /// </summary>
        bool Reset();
        bool SetMotionHint(VuMotionHint motionHint);
        VuModelTargetTrackingMode TrackingMode { get; }
        bool SetTrackingMode(VuModelTargetTrackingMode trackingMode);
    }
}
