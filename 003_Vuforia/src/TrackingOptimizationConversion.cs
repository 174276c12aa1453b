using System;

namespace Vuforia
{
    /// <summary>
    /// Converts between the current TrackingOptimization setting and the legacy pair of model
    /// target tracking mode and motion hint, in both directions.
    /// </summary>
    internal static class TrackingOptimizationConversion
    {
        /// <summary>
        /// maps the new t.o./h.m. to the old t.m./h.m.
        /// </summary>
        /// <param name="trackingOptimization">internal or "reserved" parameter which is used by Unity to change the tracker's performance and behavior.</param>
        /// <param name="hasRealisticTextures">workaround that decides the fallback behavior when trackable does not have sufficient Vuforia features, old t.m./h.m. only</param>
        /// <returns>old t.m./h.m.</returns>
        public static Tuple<ModelTargetBehaviour.ModelTargetTrackingMode, DataSetTrackableBehaviour.TargetMotionHint> ToLegacyTrackingModeAndMotionHint(
            TrackingOptimization trackingOptimization,
            bool hasRealisticTextures)
        {
            // These defaults are returned unchanged for any TrackingOptimization value not listed
            // in the switches below.
            var trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.DEFAULT;
            var motionHint = DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;

            // The texture flag picks the legacy tracking mode: SCAN when realistic textures are
            // present, CAR or DEFAULT otherwise, so the same optimization maps to different pairs.
            if (hasRealisticTextures)
            {
                switch (trackingOptimization)
                {
                    case TrackingOptimization.DEFAULT:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.SCAN;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;
                        break;

                    // With realistic textures, LOW_FEATURE_OBJECTS gives the same pair as DEFAULT
                    // (SCAN, ADAPTIVE), so converting back yields DEFAULT and the distinction is
                    // lost.
                    case TrackingOptimization.LOW_FEATURE_OBJECTS:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.SCAN;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;
                        break;

                    case TrackingOptimization.AR_CONTROLLER:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.SCAN;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC;
                        break;
                }
            }
            else
            {
                switch (trackingOptimization)
                {
                    case TrackingOptimization.DEFAULT:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.CAR;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;
                        break;

                    // Only this combination produces STATIC; FromMotionHintAndTrackingMode maps
                    // (CAR, STATIC) back to LOW_FEATURE_OBJECTS, so the round trip holds here.
                    case TrackingOptimization.LOW_FEATURE_OBJECTS:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.CAR;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.STATIC;
                        break;

                    // Without realistic textures the controller case uses DEFAULT mode rather than
                    // CAR; both map back to AR_CONTROLLER because DYNAMIC decides it.
                    case TrackingOptimization.AR_CONTROLLER:
                        trackingMode = ModelTargetBehaviour.ModelTargetTrackingMode.DEFAULT;
                        motionHint = DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC;
                        break;
                }
            }

            return Tuple.Create(trackingMode, motionHint);
        }

        /// <summary>
        /// maps the deprecated motion hint/tracking mode not to break UX from the previous version.
        /// </summary>
        /// <param name="motionHint">internal or "reserved" parameter which is used by Unity to change the tracker's performance and behavior.</param>
        /// <param name="trackingMode">internal or "reserved" parameter which is used by Unity to choose an underlying tracker implementation.</param>
        public static TrackingOptimization FromMotionHintAndTrackingMode(
            DataSetTrackableBehaviour.TargetMotionHint motionHint,
            ModelTargetBehaviour.ModelTargetTrackingMode trackingMode)
        {
            // Under every tracking mode, DYNAMIC becomes AR_CONTROLLER and ADAPTIVE becomes
            // DEFAULT; only CAR with STATIC yields LOW_FEATURE_OBJECTS.
            switch (trackingMode)
            {
                case ModelTargetBehaviour.ModelTargetTrackingMode.DEFAULT:
                    switch (motionHint)
                    {
                        case DataSetTrackableBehaviour.TargetMotionHint.STATIC:
                        case DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE:
                            return TrackingOptimization.DEFAULT;

                        case DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC:
                            return TrackingOptimization.AR_CONTROLLER;
                    }

                    break;

                case ModelTargetBehaviour.ModelTargetTrackingMode.CAR:
                    switch (motionHint)
                    {
                        case DataSetTrackableBehaviour.TargetMotionHint.STATIC:
                            return TrackingOptimization.LOW_FEATURE_OBJECTS;

                        case DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE:
                            return TrackingOptimization.DEFAULT;

                        case DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC:
                            return TrackingOptimization.AR_CONTROLLER;
                    }

                    break;

                case ModelTargetBehaviour.ModelTargetTrackingMode.SCAN:
                    switch (motionHint)
                    {
                        case DataSetTrackableBehaviour.TargetMotionHint.STATIC:
                        case DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE:
                            return TrackingOptimization.DEFAULT;

                        case DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC:
                            return TrackingOptimization.AR_CONTROLLER;
                    }

                    break;
            }

            // Reached for unlisted tracking modes or motion hints, so unknown legacy values fall
            // back to DEFAULT instead of throwing.
            return TrackingOptimization.DEFAULT;
        }

        /// <summary>
        /// maps the deprecated motion hint not to break UX from the previous version.
        /// </summary>
        /// <param name="motionHint">internal or "reserved" parameter which is used by Unity to change the tracker's performance and behavior.</param>
        public static TrackingOptimization FromMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint)
        {
            // Without a tracking mode, LOW_FEATURE_OBJECTS can never be produced; STATIC is
            // treated like ADAPTIVE.
            switch (motionHint)
            {
                case DataSetTrackableBehaviour.TargetMotionHint.STATIC:
                case DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE:
                    return TrackingOptimization.DEFAULT;

                case DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC:
                    return TrackingOptimization.AR_CONTROLLER;
                default:
                    return TrackingOptimization.DEFAULT;
            }
        }
    }
}
