/*
 * Wraps a native cloud recognition observer and turns its callbacks into managed events. Each
 * recognition result creates or reuses an ImageTargetObserver keyed by the target's uniqueId, and
 * the whole batch is reported as one search result list. Callers then move a target between the
 * untracked and tracked maps with TrackImageTarget and UntrackImageTarget. Observers destroyed
 * elsewhere are dropped from whichever map holds them. Disposal clears the native handlers before
 * disposing the untracked observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class CloudImageTargetObserver : ASingleTargetObserver
    {
        /// <summary>
        /// Observers created from recognition results that are not currently activated, keyed by
        /// uniqueId.
        /// </summary>
        private readonly Dictionary<string, ImageTargetObserver> mUntrackedTargets =
            new Dictionary<string, ImageTargetObserver>();

        /// <summary>
        /// Observers activated through TrackImageTarget, keyed by the same uniqueId.
        /// </summary>
        private readonly Dictionary<string, ImageTargetObserver> mTrackedTargets =
            new Dictionary<string, ImageTargetObserver>();

        public override string Name => "CloudImageTargetObserver";

        public bool Requesting => ((IVuCloudImageTargetObserver)VuObserver).Requesting;

        public CloudImageTargetObserver(Core.IEngine engine, IVuCloudImageTargetObserver vuObserver)
            : base(engine, vuObserver)
        {
            // This instance is passed as client data; neither callback reads it.
            vuObserver.RegisterHandlers(OnRecoObservation, OnQueryError, this);
        }

        public ImageTargetObserver TrackImageTarget(string uniqueId)
        {
            // The id must belong to an untracked observer, or the indexer throws
            // KeyNotFoundException. If activation fails, the exception leaves the observer in the
            // untracked map.
            var observer = mUntrackedTargets[uniqueId];
            if (!observer.Activate())
            {
                throw new Exception("Failed to activate image target '" + uniqueId + "' for tracking");
            }

            mTrackedTargets[uniqueId] = observer;
            mUntrackedTargets.Remove(uniqueId);

            return observer;
        }

        public void UntrackImageTarget(string uniqueId)
        {
            // Throws KeyNotFoundException unless the id is tracked; the deactivated observer stays
            // available for a later TrackImageTarget.
            var observer = mTrackedTargets[uniqueId];
            observer.Deactivate();
            mUntrackedTargets[uniqueId] = observer;
            mTrackedTargets.Remove(uniqueId);
        }

        private void OnRecoObservation(
            IList<IVuCloudImageTargetObservation> observations, object clientData)
        {
            var searchResultList = new List<CloudRecoBehaviour.CloudRecoSearchResult>();
            foreach (var observation in observations)
            {
                var targetInfo = observation.TargetInfo;
                // An id already held as untracked reuses its observer; any other id gets a new
                // observer from the factory, which is subscribed for destruction and stored as
                // untracked. Every observation adds a search result either way.
                if (!mUntrackedTargets.TryGetValue(targetInfo.uniqueId, out var observer))
                {
                    observer = Engine.ObserverFactory.CreateImageTargetObserver(observation);
                    observer.OnObserverDestroyed += OnImageTargetObserverDestroyed;
                    mUntrackedTargets[targetInfo.uniqueId] = observer;
                }

                searchResultList.Add(targetInfo.ToTargetInfo());
            }

            RecoObservations?.Invoke(searchResultList);
        }

        private void OnImageTargetObserverDestroyed(IObserver observer)
        {
            observer.OnObserverDestroyed -= OnImageTargetObserverDestroyed;
            // Only the observer is known here, so both maps are searched by value and the matching
            // entry's key is removed.
            if (mUntrackedTargets.ContainsValue((ImageTargetObserver)observer))
            {
                var entry = mUntrackedTargets.First(x => x.Value == observer);
                mUntrackedTargets.Remove(entry.Key);
            }

            if (mTrackedTargets.ContainsValue((ImageTargetObserver)observer))
            {
                var entry = mTrackedTargets.First(x => x.Value == observer);
                mTrackedTargets.Remove(entry.Key);
            }
        }

        private void OnQueryError(VuCloudImageTargetQueryError queryError, object clientData)
        {
            QueryError?.Invoke(queryError.ToQueryError());
        }

        public event Action<List<CloudRecoBehaviour.CloudRecoSearchResult>> RecoObservations;
        public event Action<CloudRecoBehaviour.QueryError> QueryError;

        protected override void OnDispose()
        {
            ((IVuCloudImageTargetObserver)VuObserver).RegisterHandlers(null, null, null);

            // Iterates over a snapshot, so the loop is unaffected if disposing an observer removes
            // it from the map through OnImageTargetObserverDestroyed.
            foreach (var observer in mUntrackedTargets.Values.ToList())
            {
                observer.Dispose();
            }

            base.OnDispose();
        }
    }
}
