/*
 * Supplies the offset component's initial Unity pose as a delegate, choosing it by the observer's
 * type and update state.
 */
using System;
using Vuforia.Internal.Core;
using Vuforia.UnityRuntimeCompiled;
using UnityEngine;
using Pose = Vuforia.Internal.Core.Pose;

namespace Vuforia.Internal.Observers
{
    internal class DeviceOffsetComponent : OffsetComponent
    {
        public DeviceOffsetComponent(IObserver observer) : base(observer)
        {
        }

        protected override Func<Pose> GetInitialUnityPoseProvider()
        {
            // A DeviceObserver with updates disabled gets a fixed pose: the XR origin offset under
            // OpenXR, identity otherwise. Any other observer reads BaseUnityPose each time the
            // delegate runs.
            if (Observer is DeviceObserver deviceObserver && deviceObserver.IsUpdatesDisabled)
            {
                if (UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsOpenXREnabled())
                {
                    return GetPoseWithXROriginOffset;
                }
                
                return () => Pose.Identity;
            }

            return () => BaseUnityPose;
        }

        static Pose GetPoseWithXROriginOffset()
        {
            return new Pose(
                UnityRuntimeCompiledFacade.Instance.UnityXRBridge.GetXROriginOffset(),
                Quaternion.identity, 
                Vector3.one);
        }
    }
}
