namespace Vuforia.Internal.NativeBridge
{
    /// <summary>
    /// Utility class for working with a native IVuObservation
    /// </summary>
    internal static class NativeObservationUtils
    {
        /// <summary>
        /// Picks the ID that the observation is matched on: the runtime ID for VuMarks, the anchor
        /// ID for anchors, and the observer ID for everything else.
        /// </summary>
        public static int GetObserverIdFromVuObservation(IVuObservation vuObservation)
        {
            switch (vuObservation)
            {
                // Use the runtime ID for VuMark-related observations since the VuMarkObserver
                // creates a VuMarkInstance for every unique runtime ID it tracks. Note that a
                // VuMarkObserver has an ID but does not get a target ID since the associated VuMark
                // target is ignored (it can represent any VuMark template).
                case IVuMarkObservation vuMarkObservation:
                    return vuMarkObservation.RuntimeId;
                case IVuAnchorObservation vuAnchorObservation:
                    return vuAnchorObservation.AnchorId;
                default:
                    return vuObservation.ObserverId;
            }
        }
    }
}
