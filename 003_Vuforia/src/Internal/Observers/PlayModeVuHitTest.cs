/*
 * Turns a Unity raycast hit into a native pose matrix. The hit point is divided by the scene scale
 * factor and paired with the hit collider's rotation. The pose is then moved into native space by
 * removing the world offset.
 */
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// PlayMode implementation of IVuHitTest
    /// </summary>
    internal class PlayModeVuHitTest : IVuHitTest
    {
         public VuMatrix44F Pose { get; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public PlayModeVuHitTest(UnityEngine.RaycastHit raycastHit, Core.Pose worldOffset)
        {
            var position = raycastHit.point / VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;
            var rotation = raycastHit.collider.transform.rotation;
            var pose = new Core.Pose(position, rotation, UnityEngine.Vector3.one);
            pose = WorldOriginUtility.UnityToNative(pose, worldOffset);
            Pose = pose.ConvertUnityPoseToNativePoseMatrix();
        }
    }
}
