using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    /// <summary>
    /// One observed mesh block as a child GameObject named after the block id. Disabling the
    /// component hides the mesh and turns its collider off; enabling it shows them again.
    /// </summary>
    internal class MeshBlock : VuforiaMonoBehaviour
    {
        MeshRenderer mMeshRenderer;
        MeshCollider mMeshCollider;

        /// <summary>
        /// Without occlusion the mesh is never drawn, as for the mesh set voxels.
        /// </summary>
        bool mIsRendered;

        public MeshFilter MeshFilter { get; private set; }

        /// <summary>
        /// A rendered block, with a collider when hasCollision is set.
        /// </summary>
        public static MeshBlock Create(MeshObservationBlock meshObservationBlock, Transform parent, Material material,
            bool hasCollision)
        {
            return Create(meshObservationBlock, parent, material, true, hasCollision);
        }

        /// <summary>
        /// The block shares the observation's mesh, so later updates of the mesh show at once;
        /// UpdateTransform places it.
        /// </summary>
        public static MeshBlock Create(MeshObservationBlock meshObservationBlock, Transform parent, Material material,
            bool withOcclusion, bool withCollision)
        {
            var blockObject = new GameObject(meshObservationBlock.Id.ToString());
            blockObject.transform.SetParent(parent, false);

            var meshBlock = blockObject.AddComponent<MeshBlock>();
            meshBlock.MeshFilter = blockObject.AddComponent<MeshFilter>();
            meshBlock.MeshFilter.sharedMesh = meshObservationBlock.Mesh;

            meshBlock.mIsRendered = withOcclusion;
            meshBlock.mMeshRenderer = blockObject.AddComponent<MeshRenderer>();
            meshBlock.mMeshRenderer.sharedMaterial = material;
            meshBlock.mMeshRenderer.enabled = withOcclusion;

            if (withCollision)
            {
                meshBlock.mMeshCollider = blockObject.AddComponent<MeshCollider>();
                meshBlock.mMeshCollider.sharedMesh = meshObservationBlock.Mesh;
            }

            meshBlock.UpdateTransform(meshObservationBlock.LocalPosition, meshObservationBlock.LocalRotation,
                meshObservationBlock.LocalScale);
            return meshBlock;
        }

        public void UpdateTransform(Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            transform.localPosition = localPosition;
            transform.localRotation = localRotation;
            transform.localScale = localScale;
        }

        void OnEnable()
        {
            SetVisible(true);
        }

        void OnDisable()
        {
            SetVisible(false);
        }

        void SetVisible(bool visible)
        {
            // OnEnable runs inside AddComponent, before Create has added the renderer.
            if (mMeshRenderer != null)
            {
                mMeshRenderer.enabled = visible && mIsRendered;
            }

            if (mMeshCollider != null)
            {
                mMeshCollider.enabled = visible;
            }
        }
    }
}
