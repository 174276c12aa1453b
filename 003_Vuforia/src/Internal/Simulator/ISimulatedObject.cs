using UnityEngine;

namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// The scene stand-in of an observer in simulator play mode: its pose comes from the
    /// transform, its status from what the AR camera can see.
    /// </summary>
    internal interface ISimulatedObject
    {
        /// <summary>
        /// Null when the observer has no object in the scene; its observations then pass through
        /// unchanged.
        /// </summary>
        Transform GetSimulatedObjectTransform();

        TargetStatus UpdateTrackingStatus(Camera arCamera, float viewDistance, bool isDevicePoseObserverActive);
    }
}
