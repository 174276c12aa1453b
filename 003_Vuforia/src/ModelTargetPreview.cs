/*
 * Builds a model target preview by loading the target's model asset from the project's Assets
 * folder, instantiating it, giving all its mesh renderers one diffuse material and scaling it by
 * the behaviour's original scale factor. Initialize or SetupForSimulator stores the typed
 * behaviour and calls the inherited UpdatePreview. CreatePreview hangs the model under mHiddenRoot
 * and sets up propagation on the root and on every renderer's object. UpdatePreviewProperties and
 * UpdateVirtualScale rescale either that model or, when a legacy preview was found, the legacy
 * root with mVirtualScale folded in. If the asset cannot be loaded, the build steps log a warning
 * and stop early.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Class that represents a 3D preview for Model Targets.
    /// </summary>
    internal class ModelTargetPreview : TargetPreview
    {
        [SerializeField] [HideInInspector] ModelTargetBehaviour mCastedBehaviour;
        /// <summary>
        /// Set from the behaviour's size when the model is created; it is (1,1,1) when any axis of
        /// that size is zero, and zero when loading fails.
        /// </summary>
        [SerializeField] [HideInInspector] Vector3 mModelScale;
        /// <summary>
        /// The model instance built by CreatePreview; it stays null when the model asset is
        /// missing, and ReSize then does nothing.
        /// </summary>
        [SerializeField] [HideInInspector] GameObject mModelTargetPreview;

        [HideInInspector]
        [SerializeField]
        LegacyModelTargetPreview mLegacyPreview;

        /// <summary>
        /// Shader name looked up by Shader.Find for the preview material.
        /// </summary>
        const string DIFFUSE_SHADER = "Custom/CameraDiffuse";

        protected override void Awake()
        {
            base.Awake();

            mPreviewName = "ModelTargetPreview";
        }


        internal void Initialize(ModelTargetBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;

            UpdatePreview();
        }


        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);

            mObserverBehaviour = behaviour;
            mCastedBehaviour = (ModelTargetBehaviour)behaviour;
            mParent = parent;

            UpdatePreview();
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();

            // Load the model target mesh
            mModelTargetPreview = CreateMeshWithMaterials(out mModelScale);
            if (mModelTargetPreview == null)
            {
                // Leaves mModelTargetPreview null, so no propagation is set up and later resizes
                // skip it.
                return;
            }

            ApplyTransformAndHideFlag(mModelTargetPreview, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(mModelTargetPreview);

            // The true argument includes inactive children, so renderers that are switched off are
            // set up too.
            foreach (var renderer in mModelTargetPreview.GetComponentsInChildren<MeshRenderer>(true))
            {
                SetupPropagationToTargetRoot(renderer.gameObject);
            }
        }

        /// <summary>
        /// Rescales the mesh size given the original transform and the preview mesh.
        /// </summary>
        void ReSize(GameObject modelTargetObject)
        {
            // Scales the model uniformly by the behaviour's factor alone; for example, factor 0.5
            // gives (0.5, 0.5, 0.5), and virtual scale is not applied.
            var scaleFactor = mCastedBehaviour.OriginalScaleFactor();

            if (modelTargetObject != null)
            {
                modelTargetObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            }
        }

        /// <summary>
        /// Creates a 3D model for the preview given it's path relative to the Assets folder of the project.
        /// </summary>
        GameObject CreateMeshWithMaterials(out Vector3 modelScale)
        {
            // Names are trimmed before the model path is built from them.
            var modelPath = VuforiaRuntimeUtilities.GetModelPath(
                mCastedBehaviour.DataSetName.Trim(),
                mCastedBehaviour.TargetName.Trim(),
                false);

            var model = PreviewResourceLoader.LoadResourceAtPath<GameObject>("Assets/" + modelPath);
            if (model == null)
            {
                Debug.LogWarning(
                    "Couldn't create a preview for the target [" + mCastedBehaviour.TargetName +
                    "] in dataset [" + mCastedBehaviour.DataSetName +
                    "]. Check the VuforiaConfiguration if you have the 'Disable model extraction from databases' flag enabled.");
                // The out value must be set even on failure, so it is set to zero.
                modelScale = Vector3.zero;

                return null;
            }

            // Instantiated under this component's transform; callers then reparent it through
            // ApplyTransformAndHideFlag.
            var previewObject = Object.Instantiate(model, gameObject.transform);
            modelScale = mCastedBehaviour.GetSize();

            // Any zero axis falls back to one on every axis; for example, (0.3, 0, 0.2) becomes
            // (1, 1, 1).
            if (modelScale.x == 0 || modelScale.y == 0 || modelScale.z == 0)
            {
                modelScale = Vector3.one;
            }

            Material material = null;
            // If the shader is not found, material stays null and every renderer ends up with no
            // material.
            var shader = Shader.Find(DIFFUSE_SHADER);
            if (shader != null)
            {
                material = new Material(shader);
            }

            // A single material instance is shared by all renderers, inactive ones included.
            foreach (var meshRenderer in previewObject.GetComponentsInChildren<MeshRenderer>(true))
            {
                meshRenderer.sharedMaterial = material;
            }

            ReSize(previewObject);

            return previewObject;
        }

        internal override void CreateOcclusionObject()
        {
            var newPreview = CreateNewPreviewMesh(OCCLUSION_OBJECT);
            if (newPreview == null)
            {
                return;
            }

            // One mask material copy is shared by every renderer of the occlusion copy.
            var materialMask = new Material(PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("MASK_MATERIAL_PATH")));

            foreach (var meshRenderer in newPreview.GetComponentsInChildren<MeshRenderer>(true))
            {
                meshRenderer.sharedMaterial = materialMask;
            }
        }

        internal override void CreateTargetRepresentation()
        {
            CreateNewPreviewMesh(TARGET_REPRESENTATION);
        }

        GameObject CreateNewPreviewMesh(string objectName)
        {
            // The scale out value is not needed for these copies and is discarded.
            var previewObject = CreateMeshWithMaterials(out var _);
            if (previewObject == null)
            {
                return null;
            }

            previewObject.name = mCastedBehaviour.TargetName + objectName;

            ApplyTransformAndHideFlag(previewObject, transform);

            // Clearing the hide flags makes the occlusion and representation copies visible in the
            // hierarchy.
            previewObject.hideFlags = HideFlags.None;

            return previewObject;
        }

        protected override void UpdatePreviewProperties()
        {
            if (mLegacyPreview != null)
            {
                ReSizeLegacy(mLegacyPreview.LegacyRootObject);
            }
            else
            {
                ReSize(mModelTargetPreview);
            }
        }

        internal override bool CheckForLegacyPreview()
        {
            // We only destroy legacy preview in play-mode
            if (mIsSimulatorMode)
            {
                // In simulator mode no lookup runs, and the method always reports no legacy
                // preview.
                return false;
            }

            var legacyExists = LegacyModelTargetPreview.HasPreview(gameObject, out var legacyRootObject,
                out var legacyTurnOffBehaviour);

            if (legacyExists && mLegacyPreview == null)
            {
                // The legacy root is wrapped only once; a wrapper that already exists is kept.
                mLegacyPreview = new LegacyModelTargetPreview(legacyRootObject, legacyTurnOffBehaviour);
            }

            return legacyExists;
        }

        internal override void ClearLegacyState()
        {
            if (mLegacyPreview != null)
            {
                mLegacyPreview.Destroy();
            }

            mLegacyPreview = null;
        }

        internal override void UpdateVirtualScale(float virtualScale)
        {
            base.UpdateVirtualScale(virtualScale);

            if (mLegacyPreview != null)
            {
                ReSizeLegacy(mLegacyPreview.LegacyRootObject);
            }
        }

        /// <summary>
        /// Rescales the mesh size for legacy targets, based on the given legacy root object.
        /// </summary>
        void ReSizeLegacy(GameObject legacyRootObject)
        {
            var scaleFactor = mCastedBehaviour.OriginalScaleFactor();

            if (legacyRootObject != null)
            {
                // Legacy roots combine the virtual scale with the factor; for example, virtual
                // scale 2 and factor 0.5 give a uniform scale of 1.
                legacyRootObject.transform.localScale =
                    new Vector3(mVirtualScale * scaleFactor, mVirtualScale * scaleFactor, mVirtualScale * scaleFactor);
            }
        }
    }
}
