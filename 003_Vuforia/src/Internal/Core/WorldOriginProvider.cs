/*
 * Stores the world center mode and picks which tracked observer acts as world origin.
 * SetWorldOrigin keeps the mode and a callback that gives the origin target's observer id. It
 * refuses any mode other than DEVICE on see-through eyewear or with AR Foundation.
 * GetFirstTrackedObserver keeps an ordered list of ids across calls and returns the observer that
 * has been tracked the longest without a break. GetTrackedOriginTargetObserver returns the
 * observer named by the callback, but only if it is tracked now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Core
{
    class WorldOriginProvider : IWorldOriginProvider
    {
        readonly IDeviceInfo mDeviceInfo;
        WorldCenterMode mWorldCenterMode;
        /// <summary>
        /// Ids in the order they started being tracked; each call prunes untracked ids, so index 0
        /// is the longest continuously tracked observer.
        /// </summary>
        List<int> mTrackedObserverIds = new List<int>();
        /// <summary>
        /// The default yields null, so GetTrackedOriginTargetObserver returns null until
        /// SetWorldOrigin supplies a callback.
        /// </summary>
        Func<int?> mOriginTargetObserverIdProvider = () => null;
        bool mIsUsingARFoundation;

        public WorldCenterMode WorldCenterMode => mWorldCenterMode;

        public WorldOriginProvider(IDeviceInfo deviceInfo, bool isUsingARFoundation)
        {
            mDeviceInfo = deviceInfo;
            mIsUsingARFoundation = isUsingARFoundation;
        }

        public bool SetWorldOrigin(WorldCenterMode worldCenterMode, Func<int?> originTargetObserverIdProvider)
        {
            // DEVICE is always accepted; any other mode is rejected by the checks below, which
            // leave the stored mode and callback unchanged.
            if (worldCenterMode != WorldCenterMode.DEVICE)
            {
                if (mDeviceInfo.IsSeethruEyewearDevice())
                {
                    Log.Error($"World center mode must be {WorldCenterMode.DEVICE} for see-thru eye-wear devices");
                    return false;
                }

                if (mIsUsingARFoundation)
                {
                    Log.Error($"World center mode must be {WorldCenterMode.DEVICE} when using AR Foundation");
                    return false;
                }
            }

            mWorldCenterMode = worldCenterMode;
            mOriginTargetObserverIdProvider = originTargetObserverIdProvider;

            return true;
        }

        public Tuple<IObserver, IVuObservationWithPose> GetFirstTrackedObserver(
            IDictionary<int, IObserver> observers,
            IEnumerable<IVuObservationWithPose> observations)
        {
            var oldTrackedObserverIds = new HashSet<int>(mTrackedObserverIds.ToList());

            var observationsWithTracking = new Dictionary<int, IVuObservationWithPose>();
            foreach (var observation in observations)
            {
                // Any status other than NO_POSE counts as tracking; device-pose observations are
                // never chosen as origin.
                var isTracking = observation.PoseInfo.poseStatus != VuObservationPoseStatus.NO_POSE;
                if (isTracking && observation.ObservationType != VuObservationType.DEVICE_POSE)
                {
                    var observerId = NativeObservationUtils.GetObserverIdFromVuObservation(observation);
                    // Known ids keep their position and new ids go to the end: with a list of [5],
                    // tracking 7 and 5 this call gives [5, 7].
                    if (oldTrackedObserverIds.Add(observerId))
                    {
                        mTrackedObserverIds.Add(observerId);
                    }

                    // Each tracked non-device observation must have a distinct observer id,
                    // because Dictionary.Add throws on a repeated key.
                    observationsWithTracking.Add(observerId, observation);
                }
            }

            // Intersect keeps the list order while dropping lost ids, so [5, 7] with only 7
            // tracked becomes [7], and 7 becomes first.
            mTrackedObserverIds = mTrackedObserverIds.Intersect(observationsWithTracking.Keys).ToList();

            if (mTrackedObserverIds.Count > 0)
            {
                // Every tracked id must be a key in observers, or the indexer throws.
                var observer = observers[mTrackedObserverIds[0]];
                var observationWithTracking = observationsWithTracking[observer.Id];
                return new Tuple<IObserver, IVuObservationWithPose>(observer, observationWithTracking);
            }

            return null;
        }

        public Tuple<IObserver, IVuObservationWithPose> GetTrackedOriginTargetObserver(
            IDictionary<int, IObserver> observers, IEnumerable<IVuObservationWithPose> observations)
        {
            // The callback is read on every call, so the origin target can change without calling
            // SetWorldOrigin again.
            var originMarkerId = mOriginTargetObserverIdProvider();
            IObserver originTargetObserver = null;
            if (originMarkerId != null && observers.TryGetValue(originMarkerId.Value, out originTargetObserver))
            {
                foreach (var observation in observations)
                {
                    var isTracking = observation.PoseInfo.poseStatus != VuObservationPoseStatus.NO_POSE;
                    if (!isTracking)
                    {
                        continue;
                    }

                    var observerId = NativeObservationUtils.GetObserverIdFromVuObservation(observation);
                    // Returns the first tracked observation whose observer id equals the origin
                    // id.
                    if (observerId == originMarkerId)
                    {
                        return new Tuple<IObserver, IVuObservationWithPose>(originTargetObserver, observation);
                    }
                }
            }

            return null;
        }
    }
}
