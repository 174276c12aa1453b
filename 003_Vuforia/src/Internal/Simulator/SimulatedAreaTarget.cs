/*
 * Area target in the simulator whose tracking status comes from the shared simulated-object logic,
 * but only while the device pose observer is active; otherwise each update logs a warning and
 * reports NotObserved.
 */
using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Simulator
{
    internal class SimulatedAreaTarget : SimulatedObject
    {
        internal SimulatedAreaTarget(GameObject simObj,
                                     SimulatedVisibility visibility)
            : base(simObj, visibility) { }

        public override TargetStatus UpdateTrackingStatus(Camera arCamera, float viewDistance,
            bool isDevicePoseObserverActive)
        {
            if (!isDevicePoseObserverActive)
            {
                Log.Warning("AreaTargets are not functional without the DevicePoseObserver.");
                return TargetStatus.NotObserved;
            }

            return base.UpdateTrackingStatus(arCamera, viewDistance, isDevicePoseObserverActive);
        }
    }
}
