/*
 * Shows a 3D guide view by placing this object at the inverse of the guide view pose and hanging a
 * model under it. UpdateView stores the Model Target and guide view, applies any
 * GuideViewCameraBehaviour override and positions the object. If the target supplies a 3D model,
 * UpdateView reparents that model here. Otherwise it subscribes to the target's mesh block events,
 * so blocks are built, moved and destroyed under a "GuideViewMeshes" child. Subscriptions move
 * when the target changes and are dropped in OnDestroy.
 */
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    public class GuideView3DBehaviour : VuforiaMonoBehaviour
    {
        /// <summary>
        /// This material is handed to each MeshBlock built for an added block.
        /// </summary>
        public Material mGuideViewMaterial;

        private GuideView mCurrentGuideView;
        /// <summary>
        /// Holds the mesh blocks; it is created on the first UpdateView and kept across targets.
        /// </summary>
        private GameObject m3DModel;
        /// <summary>
        /// This is the target whose mesh block events are subscribed. UpdateView compares it with
        /// the new target to decide whether to resubscribe.
        /// </summary>
        private ModelTargetBehaviour mModelTarget;

        /// <summary>
        /// Needs mCurrentGuideView, which UpdateView sets. The pose is inverted and then turned
        /// 180° about Y before it becomes the local pose.
        /// </summary>
        public void UpdateFromGuideViewPose()
        {
            var matrix = Matrix4x4.Inverse(mCurrentGuideView.Pose);
            var position = MatrixUtil.GetPosition(matrix);
            var rotation = MatrixUtil.GetRotation(matrix);

            var poseRotation = rotation * Quaternion.AngleAxis(180f, Vector3.up);
            var poseTranslation = position;

            transform.localPosition = poseTranslation;
            transform.localRotation = poseRotation;
        }

        public void UpdateView(ModelTargetBehaviour modelTarget, GuideView guideView)
        {
            // A null guide view leaves the target, pose and subscriptions unchanged. modelTarget
            // itself is used without a null check.
            if (guideView == null)
            {
                return;
            }

            var previousModelTarget = mModelTarget;
            mModelTarget = modelTarget;
            mCurrentGuideView = guideView;

            var overrideCameraBehaviour = modelTarget.GetComponentInChildren<GuideViewCameraBehaviour>(true);
            if (overrideCameraBehaviour)
            {
                mCurrentGuideView.OverrideFromCamera(overrideCameraBehaviour);
            }

            UpdateFromGuideViewPose();

            // A supplied model takes precedence; a prefab is instantiated once (the target then
            // keeps the copy as its model), a scene object is reparented, and mesh block
            // subscription is skipped.
            if (modelTarget.m3DGuideViewModel
                && modelTarget.m3DGuideViewModel.transform.parent != transform)
            {
                // Writing the instance back to the field means later calls see an object already
                // parented here, so the condition above skips it.
                var modelTransform = VuforiaRuntimeUtilities.IsPrefab(modelTarget.m3DGuideViewModel)
                    ? (modelTarget.m3DGuideViewModel = Instantiate(modelTarget.m3DGuideViewModel)).transform
                    : modelTarget.m3DGuideViewModel.transform;

                modelTransform.SetParent(transform, false);
                modelTransform.gameObject.SetActive(true);
                modelTransform.localPosition = Vector3.zero;
                modelTransform.localRotation = Quaternion.identity;
            }

            // The container is created only once and carries its own 180° turn about Y on top of
            // this object's pose.
            if (m3DModel == null)
            {
                m3DModel = new GameObject("GuideViewMeshes");
                m3DModel.transform.parent = transform;
                m3DModel.transform.localPosition = Vector3.zero;
                m3DModel.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
                m3DModel.transform.localScale = Vector3.one;
                m3DModel.SetActive(true);
            }

            // Events are rewired only when the target changes, so repeated calls for the same
            // target add no duplicate handlers.
            if (previousModelTarget != mModelTarget)
            {
                if (previousModelTarget)
                {
                    // Destroy MeshBlocks
                    m3DModel.GetComponentsInChildren<MeshBlock>().Select(block => block.gameObject).Distinct()
                        .ForEach(Destroy);

                    // Remove mesh model observers from the previous Model Target
                    previousModelTarget.OnMeshBlockAdded -= OnMeshBlockAdded;
                    previousModelTarget.OnMeshBlockUpdated -= OnMeshBlockUpdated;
                    previousModelTarget.OnMeshBlockRemoved -= OnMeshBlockRemoved;
                }

                // Connect to mesh model observers of the current Model Target, unless it supplies
                // its own model
                if (!mModelTarget.m3DGuideViewModel)
                {
                    mModelTarget.OnMeshBlockAdded += OnMeshBlockAdded;
                    mModelTarget.OnMeshBlockUpdated += OnMeshBlockUpdated;
                    mModelTarget.OnMeshBlockRemoved += OnMeshBlockRemoved;
                }
            }
        }

        /// <summary>
        /// Unsubscribing here stops the target from invoking handlers on a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (mModelTarget)
            {
                // Remove mesh model observers from the current Model Target
                mModelTarget.OnMeshBlockAdded -= OnMeshBlockAdded;
                mModelTarget.OnMeshBlockUpdated -= OnMeshBlockUpdated;
                mModelTarget.OnMeshBlockRemoved -= OnMeshBlockRemoved;
            }
        }

        private void OnMeshBlockAdded(MeshObservationBlock block)
        {
            // New blocks go under m3DModel, which UpdateView creates before it subscribes these
            // handlers.
            MeshBlock.Create(block, m3DModel.transform, mGuideViewMaterial, true, false);
        }

        private void OnMeshBlockUpdated(MeshObservationBlock block)
        {
            // The block is found by a GameObject name equal to its Id text. An unknown Id finds
            // nothing, and the update is ignored.
            var meshBlock = m3DModel.GetComponentsInChildren<MeshBlock>().FirstOrDefault(b => b.gameObject.name == block.Id.ToString());
            meshBlock?.UpdateTransform(block.LocalPosition, block.LocalRotation, block.LocalScale);
        }

        private void OnMeshBlockRemoved(MeshObservationBlock block)
        {
            var meshBlock = m3DModel.GetComponentsInChildren<MeshBlock>().FirstOrDefault(b => b.gameObject.name == block.Id.ToString());

            // A block that cannot be found is ignored rather than raising an error.
            if (meshBlock)
            {
                Destroy(meshBlock.gameObject);
            }
        }
    }
}
