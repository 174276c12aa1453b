/*
 * Holds one mesh block: its id, its version, a Unity Mesh and a local transform, all refreshed
 * from a native block.
 */
using UnityEngine;
using Vuforia.Internal.NativeBridge;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class MeshObservationBlock
    {
        public int Id;
        public int Version;
        public readonly Mesh Mesh;
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;

        public MeshObservationBlock(VuMeshObservationBlock meshObservation)
        {
            Mesh = new Mesh();
            Id = meshObservation.id;
            // Names the Mesh after the id, so id 7 gives "7"; the constructor then fills
            // everything else through Update.
            Mesh.name = Id.ToString();
            Update(meshObservation);
        }

        /// <summary>
        /// Overwrites version, geometry, local pose and bounds unconditionally; MeshObserver only
        /// calls it when the incoming version is newer.
        /// </summary>
        public void Update(VuMeshObservationBlock meshObservation)
        {
            Version = meshObservation.version;
            Mesh.ConstructFromVuMesh(meshObservation.mesh);
            var pose = meshObservation.transform.ConvertNativePoseMatrixToUnityPose();
            LocalPosition = pose.Position;
            LocalRotation = pose.Rotation;
            LocalScale = pose.Scale;
            // Bounds are assigned after the geometry is built and come from the native bounding
            // box.
            Mesh.bounds = meshObservation.bbox.ConvertNativeAABBToUnityBounds();
        }
    }
}
