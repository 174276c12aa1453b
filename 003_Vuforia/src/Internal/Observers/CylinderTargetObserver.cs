/*
 * Exposes a native cylinder target's geometry and tracking settings to managed code. Every member
 * casts VuObserver to IVuCylinderTargetObserver and forwards to it, converting motion hint and
 * tracking optimization values between managed and native enums. Setters return the native call's
 * success flag unchanged. No value is cached, so getters read the native side each time.
 */
using System;
using UnityEngine;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class CylinderTargetObserver : ASingleTargetObserver
    {
        /// <summary>
        /// The name comes from the target's data, unlike the fixed names of the cloud and device
        /// observers.
        /// </summary>
        public override string Name => ((IVuCylinderTargetObserver)VuObserver).TargetName;

        public CylinderTargetObserver(Core.IEngine engine, IVuCylinderTargetObserver vuObserver)
            : base(engine, vuObserver)
        {
        }

        public float GetSideLength()
        {
            return ((IVuCylinderTargetObserver)VuObserver).TargetSideLength;
        }

        public float GetTopDiameter()
        {
            return ((IVuCylinderTargetObserver)VuObserver).TargetTopDiameter;
        }

        public float GetBottomDiameter()
        {
            return ((IVuCylinderTargetObserver)VuObserver).TargetBottomDiameter;
        }

        /// <summary>
        /// Returns false when the native side rejects the value; no managed state exists to change
        /// either way.
        /// </summary>
        public bool SetSideLength(float sideLength)
        {
            return ((IVuCylinderTargetObserver)VuObserver).SetTargetSideLength(sideLength);
        }

        public bool SetTopDiameter(float topDiameter)
        {
            return ((IVuCylinderTargetObserver)VuObserver).SetTargetTopDiameter(topDiameter);
        }

        public bool SetBottomDiameter(float bottomDiameter)
        {
            return ((IVuCylinderTargetObserver)VuObserver).SetTargetBottomDiameter(bottomDiameter);
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint()
        {
            // Converts the native hint to the deprecated managed enum through an extension method.
            return ((IVuCylinderTargetObserver)VuObserver).MotionHint.ToMotionHint();
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint)
        {
            return ((IVuCylinderTargetObserver)VuObserver).SetMotionHint(motionHint.ToVuMotionHint());
        }

        public TrackingOptimization GetTrackingOptimization()
        {
            // TrackingOptimization is the setting the Obsolete messages point to; it round-trips
            // through the same native observer.
            return ((IVuCylinderTargetObserver)VuObserver).TrackingOptimization.ToTrackingOptimization();
        }

        public bool SetTrackingOptimization(TrackingOptimization trackingOptimization)
        {
            return ((IVuCylinderTargetObserver)VuObserver).SetTrackingOptimization(trackingOptimization.ToVuTrackingOptimization());
        }
    }
}
