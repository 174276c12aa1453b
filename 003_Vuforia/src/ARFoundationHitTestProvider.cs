/*
 * Turns an image-space hit-test request into a screen-space ARFoundation raycast and wraps the
 * first hit as a HitTestResult. The hit's Unity pose is also converted into a native pose matrix,
 * using the engine's current observer offset, and stored in an ARFoundationVuHitTest attached to
 * the result.
 */
using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.Core;

namespace Vuforia
{
    /// <summary>
    /// Performs ARFoundation hit tests
    /// </summary>
    internal class ARFoundationHitTestProvider : IHitTestProvider
    {
        private readonly IEngine mEngine;

        public ARFoundationHitTestProvider(IEngine engine)
        {
            mEngine = engine;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns null when ARFoundation reports no hit. Only the first hit is used; cameraFrame,
        /// hint and defaultHeight are ignored.
        /// </summary>
        public HitTestResult HitTest(IVuCameraFrame cameraFrame, Vector2 imageSpacePos, VuHitTestHint hint, float defaultHeight)
        {
            // ARFoundation raycast happens in screenspace but VuforiaHitTest is called with imageSpacePos.
            Vector2 screenSpacePos = ConvertImageSpaceToScreenSpace(imageSpacePos);

            if (!ARFoundationFacade.Instance.HitTest(screenSpacePos, out var hits) || hits.Count == 0)
                return null;

            var individualHit = hits[0];
            // The observer offset is read at the moment of the hit, so the native pose matches the
            // world origin as it stands when HitTest is called.
            var arFoundationVuHitTest = new ARFoundationVuHitTest(individualHit, mEngine.ObserverOffsetCalculator.CurrentOffset.Pose);
            return new HitTestResult(individualHit.position, individualHit.rotation, arFoundationVuHitTest);
        }

        private static Vector2 ConvertImageSpaceToScreenSpace(Vector2 imageSpacePos)
        {
            var camera = CoreDependencies.Instance.Engine.CameraController.ARCamera;
            // Without an AR camera the position falls back to the screen origin, and the raycast
            // still runs from there.
            if (camera == null)
                return Vector2.zero;

            // Treats imageSpacePos as viewport coordinates from 0 to 1 on each axis. For example,
            // (0.5, 0.5) on a 1920x1080 screen gives (960, 540). The z of the returned Vector3 is
            // dropped by the conversion to Vector2.
            return camera.ViewportToScreenPoint(imageSpacePos);
        }
    }

    internal class ARFoundationVuHitTest : IVuHitTest
    {
        public VuMatrix44F Pose { get; }

        public ARFoundationVuHitTest(UnityEngine.Pose pose, Internal.Core.Pose worldOffset)
        {
            // Scale is fixed at one, since the ARFoundation hit supplies only position and
            // rotation.
            var arFoundationPoseInNativeUnits = WorldOriginUtility.UnityToNative(
                new Internal.Core.Pose(pose.position, pose.rotation, Vector3.one), worldOffset);

            Pose = Internal.NativeBridge.NativeToUnityConversionUtil.ConvertUnityPoseToNativePoseMatrix(arFoundationPoseInNativeUnits);
        }
    }
}
