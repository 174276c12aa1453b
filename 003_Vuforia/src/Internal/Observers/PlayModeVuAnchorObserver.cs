/*
 * Keeps anchor poses in a dictionary keyed by Ids from the engine's UniqueIDProvider and reports
 * one observation per anchor whenever the engine asks for observations. It activates itself and
 * registers as an observation provider on construction, and it unregisters on Dispose. Creating an
 * anchor from a config or a hit test only stores the given pose; HitTest itself is not supported
 * and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observations;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// PlayMode implementation of IVuAnchorObserver
    /// </summary>
    internal class PlayModeVuAnchorObserver : AVuObserver, IVuAnchorObserver, IObservationProvider
    {
        public override VuObserverType ObserverType => VuObserverType.ANCHOR;

        public IList<int> AnchorIds => mAnchors.Keys.ToList();

        /// <summary>
        /// Constructor
        /// </summary>
        public PlayModeVuAnchorObserver(IEngine engine) : base(engine)
        {
            mEngine = engine;
            // Activation happens here, so a later Activate call logs an error and returns false.
            Activate();
            mEngine.RegisterObservationProvider(this);
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            mEngine.UnregisterObservationProvider(this);
            base.Dispose();
        }

        /// <inheritdoc />
        public int? CreateAnchor(VuAnchorCreationConfig config)
        {
            return CreateAnchorInternal(config.pose);
        }

        /// <inheritdoc />
        public int? CreateAnchorWithHitTest(VuAnchorCreationHitTestConfig config)
        {
            return CreateAnchorInternal(config.hitTest.Pose);
        }

        private int CreateAnchorInternal(VuMatrix44F pose)
        {
            var anchorId = mEngine.UniqueIDProvider.GetID();
            // Dictionary.Add throws on a repeated Id.
            mAnchors.Add(anchorId, pose);
            return anchorId;
        }

        /// <inheritdoc />
        public bool DestroyAnchor(int anchorId)
        {
            // Returns false for an unknown Id.
            return mAnchors.Remove(anchorId);
        }

        /// <inheritdoc />
        public bool DestroyAnchors()
        {
            mAnchors.Clear();
            return true;
        }

        /// <inheritdoc />
        public IVuHitTestResults HitTest(VuHitTestConfig config)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IEnumerable<IVuObservation> AcquireObservations(IVuState state, ICameraController cameraController)
        {
            // Observations are appended to a shared list that ReleaseObservations clears. Each
            // Acquire must therefore be followed by a Release before the next Acquire, or the
            // earlier entries are returned again.
            foreach (var kv in mAnchors)
            {
                var anchorId = kv.Key;
                var pose = kv.Value;
                mObservations.Add(new PlayModeVuAnchorObservation(this, anchorId, pose));
            }

            return mObservations;
        }

        /// <inheritdoc />
        public void ReleaseObservations(IEnumerable<IVuObservation> observations)
        {
            mObservations.Clear();
        }

        private readonly IEngine mEngine;
        private IDictionary<int, VuMatrix44F> mAnchors = new Dictionary<int, VuMatrix44F>();
        private IList<IVuObservation> mObservations = new List<IVuObservation>();
    }
}
