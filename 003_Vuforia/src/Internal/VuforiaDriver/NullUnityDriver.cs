/*
 * An IUnityDriver that does nothing. It returns null for the ARFoundation driver name and ignores
 * configuration, frames, poses and anchors. UnityDriver uses it as its default instance.
 */
using System;

namespace Vuforia.Internal.VuforiaDriver
{
    class NullUnityDriver : IUnityDriver
    {
        public string GetDriverNameForARFoundation()
        {
            return null;
        }

        public UnityDriverUserData CreateDriverData()
        {
            // Built from a default DriverData, so no callbacks are set.
            return UnityDriverUserData.Create(new DriverData());
        }

        public void ConfigureDriver(UnityDriverConfig configData, string version = null) { }

        public void PostCameraFrame(IntPtr frameData) { }

        public void PostCameraFrameAndPose(IntPtr frameData, IntPtr poseData) { }

        public void SetCreateAnchorMethod(CreateAnchorMethod createAnchor) { }

        public void SetRemoveAnchorMethod(RemoveAnchorMethod removeAnchor) { }

        public void UpdateAnchors(IntPtr anchorsData, int numAnchors, AnchorStatus status) { }
    }
}
