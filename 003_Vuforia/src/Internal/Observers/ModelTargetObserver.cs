/*
 * Wraps a native model target observer, keeping a typed reference to avoid repeated casts. Most
 * members forward to that reference, converting enums and returning the native success flag. Guide
 * views and state names are cached in lists that only grow: each call adds only entries whose name
 * is not yet present, so repeated calls keep the earlier GuideView instances and their order. A
 * guide view can be selected by name or by index, and index lookups use the native list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Utility.ExtensionMethods;
using System;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class ModelTargetObserver : ASingleTargetObserver
    {
        public override string Name => ((IVuModelTargetObserver)VuObserver).TargetName;

        /// <summary>
        /// Same object as VuObserver, stored already typed.
        /// </summary>
        private readonly IVuModelTargetObserver mModelTargetObserver;
        /// <summary>
        /// Accumulates GuideView wrappers by name; entries are never removed, even if the native
        /// list later drops them.
        /// </summary>
        private readonly IList<GuideView> mGuideViews = new List<GuideView>();
        /// <summary>
        /// Accumulates state names; like the guide view cache, it only grows.
        /// </summary>
        private readonly IList<string> mAvailableStateNames = new List<string>();

        public ModelTargetObserver(Core.IEngine engine, IVuModelTargetObserver vuObserver)
            : base(engine, vuObserver)
        {
            mModelTargetObserver = vuObserver;
        }

        public Vector3 GetSize()
        {
            return mModelTargetObserver.TargetSize.ToVector3();
        }

        public bool SetScale(float scale)
        {
            return mModelTargetObserver.SetTargetScale(scale);
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint()
        {
            return mModelTargetObserver.MotionHint.ToMotionHint();
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint)
        {
            return mModelTargetObserver.SetMotionHint(motionHint.ToVuMotionHint());
        }

        [Obsolete("ModelTargetTrackingMode has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public ModelTargetBehaviour.ModelTargetTrackingMode GetTrackingMode()
        {
            return mModelTargetObserver.TrackingMode.ToModelTargetTrackingMode();
        }

        [Obsolete("ModelTargetTrackingMode has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public bool SetTrackingMode(ModelTargetBehaviour.ModelTargetTrackingMode trackingMode)
        {
            return mModelTargetObserver.SetTrackingMode(trackingMode.ToVuModelTargetTrackingMode());
        }

        public TrackingOptimization GetTrackingOptimization()
        {
            return mModelTargetObserver.TrackingOptimization.ToTrackingOptimization();
        }

        public bool SetTrackingOptimization(TrackingOptimization trackingOptimization)
        {
            return mModelTargetObserver.SetTrackingOptimization(trackingOptimization.ToVuTrackingOptimization());
        }

        public string GetActiveStateName()
        {
            return mModelTargetObserver.ActiveStateName;
        }

        public bool SetActiveStateName(string stateName)
        {
            return mModelTargetObserver.SetActiveStateName(stateName);
        }

        public IEnumerable<string> GetAvailableStateNames()
        {
            foreach (var state in mModelTargetObserver.States)
            {
                // Adds a name only if absent, so a name listed twice natively appears once; the
                // returned list is the cache itself.
                if (mAvailableStateNames.All(stateName => state.Name != stateName))
                {
                    mAvailableStateNames.Add(state.Name);
                }
            }

            return mAvailableStateNames;
        }

        public Bounds GetBoundingBox()
        {
            // Converts the native box, passing the observer type as an extra input to the
            // conversion.
            return mModelTargetObserver.BoundingBox.ConvertNativeAABBToObserverBounds(VuObserver.ObserverType);
        }

        public int GetNumGuideViews()
        {
            // Counts the native guide views, which can differ from the cached list that
            // GetGuideViews returns.
            return mModelTargetObserver.GuideViews.Count;
        }

        public IEnumerable<GuideView> GetGuideViews()
        {
            foreach (var guideView in mModelTargetObserver.GuideViews)
            {
                // Wraps a native guide view only the first time its name is seen, so callers keep
                // getting the same GuideView objects.
                if (mGuideViews.All(gv => gv.Name != guideView.Name))
                {
                    mGuideViews.Add(new GuideView(guideView));
                }
            }

            return mGuideViews;
        }

        public bool SetActiveGuideViewName(string name)
        {
            return mModelTargetObserver.SetActiveGuideViewName(name);
        }

        public string GetActiveGuideViewName()
        {
            return mModelTargetObserver.ActiveGuideViewName;
        }

        public bool SetActiveGuideViewIndex(int index)
        {
            // Copies the native list to an array to index it; an out-of-range index throws
            // IndexOutOfRangeException before any native call.
            var name = mModelTargetObserver.GuideViews.ToArray()[index].Name;
            return SetActiveGuideViewName(name);
        }

        public string GetGuideViewNameForIndex(int index)
        {
            // Indexes the native list directly, so the index follows native order rather than the
            // cache's.
            return mModelTargetObserver.GuideViews[index].Name;
        }

        public bool Reset()
        {
            return mModelTargetObserver.Reset();
        }
    }
}
