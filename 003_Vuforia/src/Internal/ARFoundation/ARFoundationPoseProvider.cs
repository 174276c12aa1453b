using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia.Internal.ARFoundation
{
    /// <summary>
    /// Keeps the latest device pose the AR Foundation session reports, in the driver's format.
    /// </summary>
    internal class ARFoundationPoseProvider
    {
        readonly IARFoundationFacade mFacade;

        DevicePose mLatestPose;
        bool mHasPose;

        public ARFoundationPoseProvider(IARFoundationFacade facade)
        {
            mFacade = facade;
        }

        /// <summary>
        /// The timestamp of the latest pose in nanoseconds; 0 before the first.
        /// </summary>
        internal ulong LatestTimestamp => mHasPose ? mLatestPose.Timestamp : 0;

        internal void Start()
        {
            mFacade.ARFoundationPoseEvent += OnPose;
        }

        internal void Stop()
        {
            mFacade.ARFoundationPoseEvent -= OnPose;
            mHasPose = false;
        }

        internal bool TryGetLatestPose(out DevicePose pose)
        {
            pose = mLatestPose;
            return mHasPose;
        }

        void OnPose(Transform cameraTransform, long timestamp)
        {
            if (mHasPose)
            {
                mLatestPose.Update(cameraTransform, (ulong)timestamp, Matrix4x4.identity);
            }
            else
            {
                mLatestPose = new DevicePose(cameraTransform, (ulong)timestamp, Matrix4x4.identity);
                mHasPose = true;
            }
        }
    }
}
