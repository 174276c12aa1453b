/*
 * Builds and keeps up to date an editor or simulator preview of an image target as one flat
 * textured quad, plus visible occlusion and representation copies of that quad. Initialize or
 * SetupForSimulator stores the typed behaviour and calls the inherited UpdatePreview.
 * CreatePreview builds the quad under mHiddenRoot and gives it a material, and
 * UpdatePreviewProperties later rewrites its vertices and texture. When CheckForLegacyPreview has
 * wrapped a legacy preview, sizing goes to the legacy mesh filter instead, multiplied by
 * mVirtualScale. mType records the target type seen at the last build or update, so that
 * ShouldDestroyPreview can ask for a rebuild when the type changes.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Class that represents a 3D preview for Image Targets.
    /// </summary>
    internal class ImageTargetPreview : TargetPreview
    {
        /// <summary>
        /// Typed view of the observer behaviour, serialized with the component; every size, type,
        /// name and texture lookup below reads through it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        ImageTargetBehaviour mCastedBehaviour;

        [SerializeField]
        [HideInInspector]
        MeshFilter mMeshFilter;

        [HideInInspector]
        [SerializeField]
        MeshRenderer mMeshRenderer;

        /// <summary>
        /// Non-null only after CheckForLegacyPreview finds a legacy preview; while set,
        /// UpdatePreviewProperties and UpdateVirtualScale resize the legacy mesh instead of the
        /// quad made here.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        LegacyImageTargetPreview mLegacyPreview;

        /// <summary>
        /// Not serialized, so it starts as UNKNOWN on each load; ShouldDestroyPreview compares it
        /// against the behaviour's current type.
        /// </summary>
        ImageTargetType mType = ImageTargetType.UNKNOWN;


        protected override void Awake()
        {
            base.Awake();

            mPreviewName = "ImageTargetPreview";
        }


        internal void Initialize(ImageTargetBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;
            // Recording the type before UpdatePreview means the type comparison in
            // ShouldDestroyPreview does not on its own ask for a rebuild.
            mType = mCastedBehaviour.ImageTargetType;

            UpdatePreview();
        }


        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);

            // The cast throws InvalidCastException if the behaviour is not an
            // ImageTargetBehaviour.
            mCastedBehaviour = (ImageTargetBehaviour)behaviour;
            mObserverBehaviour = behaviour;
            mParent = parent;

            UpdatePreview();
        }


        protected override bool ShouldDestroyPreview()
        {
            // A type change needs a rebuild because CreateMaterial picks the material by type, and
            // UpdateMaterial only swaps textures: for example, going from PREDEFINED to CLOUD_RECO
            // would otherwise keep the copied reference material.
            return base.ShouldDestroyPreview() || mType != mCastedBehaviour.ImageTargetType;
        }


        protected override void CreatePreview()
        {
            base.CreatePreview();

            var size = mCastedBehaviour.GetSize();

            // Create the target's mesh.
            var previewObject = CreateMesh(size, out mMeshFilter, out mMeshRenderer);

            // Hangs the quad under the hidden root made by the base CreatePreview.
            ApplyTransformAndHideFlag(previewObject, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(previewObject);

            // Create the target's material
            mMeshRenderer.sharedMaterial = CreateMaterial();

            // Records the type the quad was built for, so the next ShouldDestroyPreview check
            // starts from it.
            mType = mCastedBehaviour.ImageTargetType;
        }

        protected override void UpdatePreviewProperties()
        {
            if (mLegacyPreview != null)
            {
                // The legacy mesh is sized with the virtual scale folded in; for example, size (2,
                // 1) at scale 0.5 gives (1, 0.5), so its corners sit at ±0.5 by ±0.25.
                RescaleMesh(mCastedBehaviour.GetSize() * mVirtualScale, mLegacyPreview.LegacyMeshFilter);
            }
            else
            {
                UpdateMaterial(mMeshRenderer);
                // In this branch mLegacyPreview is null, so GetSize returns the unscaled target
                // size.
                RescaleMesh(GetSize(), mMeshFilter);

                mType = mCastedBehaviour.ImageTargetType;
            }
        }

        Vector2 GetSize()
        {
            // Only the legacy path applies mVirtualScale; the quad built by CreateMesh uses the
            // raw target size.
            return mLegacyPreview != null ? mCastedBehaviour.GetSize() * mVirtualScale : mCastedBehaviour.GetSize();
        }

        /// <summary>
        /// Updates the mesh renderer material given an MeshRenderer.
        /// </summary>
        void UpdateMaterial(MeshRenderer usedMeshRenderer)
        {
            // Edits the renderer's existing shared material in place instead of making a new one,
            // so every renderer sharing it sees the change.
            var material = usedMeshRenderer.sharedMaterial;

            switch (mCastedBehaviour.ImageTargetType)
            {
                case ImageTargetType.CLOUD_RECO:
                    // Cloud reco keeps the material loaded whole by CreateMaterial and leaves it
                    // untouched.
                    return;

                case ImageTargetType.PREDEFINED:
                    // Path is the textures root, then the data set name, then the target name with
                    // "_scaled"; the cast throws if the observer is not a
                    // DataSetTrackableBehaviour.
                    var dataSetPath = PosixPath.Join(new[]
                    {
                        PreviewResourceLoader.GetGlobalUtilityResource("TARGET_TEXTURES_PATH"),
                        ((DataSetTrackableBehaviour)mObserverBehaviour).DataSetName,
                        mObserverBehaviour.TargetName + "_scaled"
                    });

                    var diffusePath = VuforiaRuntimeUtilities.GetImagePathWithExtension(dataSetPath);

                    // GetImagePathWithExtension turns the extensionless path into a full image
                    // file path before loading.
                    material.mainTexture = PreviewResourceLoader.LoadResourceAtPath<Texture2D>(diffusePath);
                    material.mainTextureScale = new Vector2(1f, 1f);

                    // The name joins the target name and this game object's instance id, with a
                    // line break between them.
                    material.name = mObserverBehaviour.TargetName + "Material\n" + gameObject.GetInstanceID();
                    break;

                case ImageTargetType.INSTANT:
                case ImageTargetType.UNKNOWN:
                default:
                    material = usedMeshRenderer.sharedMaterial;
                    // INSTANT, UNKNOWN and any other type show the behaviour's runtime texture
                    // instead of a file from the data set.
                    material.mainTexture = mCastedBehaviour.mRuntimeTexture;
                    material.mainTextureScale = new Vector2(1f, 1f);

                    material.name = mObserverBehaviour.TargetName + "Material\n" + gameObject.GetInstanceID();
                    break;
            }

            usedMeshRenderer.sharedMaterial = material;
        }

        /// <summary>
        /// Rescales the mesh size given the preview mesh and the size.
        /// </summary>
        void RescaleMesh(Vector2 size, MeshFilter usedMeshFilter)
        {
            // Half extents centre the quad on the origin in the XZ plane at y = 0; for example,
            // size (0.2, 0.1) gives corners at (±0.1, 0, ±0.05).
            float x = 0.5f * size.x;
            float z = 0.5f * size.y;

            var pointTL = new Vector3(-x, 0f, -z);
            var pointTR = new Vector3(-x, 0f, z);
            var pointBL = new Vector3(x, 0f, -z);
            var pointBR = new Vector3(x, 0f, z);

            // Only the vertices are replaced; triangles, UVs and normals from CreateMesh stay, so
            // the corner order here must match CreateMesh's order.
            usedMeshFilter.sharedMesh.vertices = new[] {pointTL, pointTR, pointBL, pointBR};
        }

        /// <summary>
        /// Creates a plane with the scale of the extended tracked target and a mesh renderer.
        /// </summary>
        GameObject CreateMesh(
            Vector2 size,
            out MeshFilter meshFilter,
            out MeshRenderer meshRenderer)
        {
            var previewObject = new GameObject("ImageTargetPreview");

            meshFilter = previewObject.AddComponent<MeshFilter>();
            // The id is that of this component's game object, not the new preview object, and it
            // tags the mesh name.
            var instanceId = gameObject.GetInstanceID().ToString();


            Vector3 pointTL, pointTR, pointBL, pointBR;
            float x = 0.5f * size.x;
            float z = 0.5f * size.y;

            pointTL = new Vector3(-x, 0f, -z);
            pointTR = new Vector3(-x, 0f, z);
            pointBL = new Vector3(x, 0f, -z);
            pointBR = new Vector3(x, 0f, z);

            var mesh = meshFilter.sharedMesh;
            // A new Mesh is made unless the filter already holds a mesh whose name contains this
            // instance id.
            if (mesh == null || !mesh.name.Contains(instanceId))
            {
                mesh = new Mesh();
            }

            mesh.name = "ImageTargetMesh" + instanceId;

            // 0   2
            // 1   3
            mesh.vertices = new Vector3[] {pointTL, pointTR, pointBL, pointBR};
            // Two triangles, 0-1-2 and 2-1-3, cover the quad, following the corner layout in the
            // diagram above.
            mesh.triangles = new int[] {0, 1, 2, 2, 1, 3};
            // Normals start as zero vectors and are filled in by RecalculateNormals below.
            mesh.normals = new Vector3[mesh.vertices.Length];
            // UVs put texture corner (0,0) on vertex 0 and (1,1) on vertex 3, so the image spans
            // the whole quad once.
            mesh.uv = new Vector2[]
            {new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 0f), new Vector2(1f, 1f)};

            mesh.RecalculateNormals();

            meshFilter.sharedMesh = mesh;

            // Setup the renderer
            meshRenderer = previewObject.AddComponent<MeshRenderer>();
            // Light probes are switched off for the preview renderer.
            meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;

            return previewObject;
        }

        /// <summary>
        /// Creates a reference material for the preview renderer, depending on the image target type.
        /// </summary>
        Material CreateMaterial()
        {
            // Cloud reco returns the loaded material asset itself rather than a copy, and
            // UpdateMaterial never edits it.
            if (mCastedBehaviour.ImageTargetType == ImageTargetType.CLOUD_RECO)
            {
                return PreviewResourceLoader.LoadResourceAtPath<Material>(
                    PreviewResourceLoader.GetGlobalUtilityResource("CL_MATERIAL_PATH"));
            }

            var referenceMaterial = PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("REFERENCE_MATERIAL_PATH"));
            if (referenceMaterial == null)
            {
                // A missing reference material leaves the caller's renderer with a null material.
                return null;
            }

            // Working on a copy keeps this target's texture and name off the shared reference
            // asset.
            var material = new Material(referenceMaterial);

            if (mCastedBehaviour.ImageTargetType == ImageTargetType.PREDEFINED)
            {
                var dataSetPath = PosixPath.Join(new[]
                {
                    PreviewResourceLoader.GetGlobalUtilityResource("TARGET_TEXTURES_PATH"),
                    ((DataSetTrackableBehaviour)mObserverBehaviour).DataSetName,
                    mObserverBehaviour.TargetName + "_scaled"
                });

                var diffusePath = VuforiaRuntimeUtilities.GetImagePathWithExtension(dataSetPath);

                material.mainTexture = PreviewResourceLoader.LoadResourceAtPath<Texture2D>(diffusePath);
            }
            else
            {
                material.mainTexture = mCastedBehaviour.mRuntimeTexture;
            }

            material.mainTextureScale = new Vector2(1f, 1f);
            material.name = mObserverBehaviour.TargetName + "Material\n" + gameObject.GetInstanceID();

            return material;
        }

        internal override void CreateOcclusionObject()
        {
            // The occlusion copy is a quad at the target's size under this transform, covered with
            // its own copy of the mask material.
            CreateNewPreviewMesh(OCCLUSION_OBJECT, out var newMeshRenderer);

            var materialMask = PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("MASK_MATERIAL_PATH"));

            newMeshRenderer.sharedMaterials = new[] {new Material(materialMask)};
        }

        internal override void CreateTargetRepresentation()
        {
            CreateNewPreviewMesh(TARGET_REPRESENTATION, out var newMeshRenderer);

            // The representation copy gets the same type-dependent material as the hidden preview
            // quad.
            newMeshRenderer.sharedMaterial = CreateMaterial();
        }

        void CreateNewPreviewMesh(string objectName, out MeshRenderer newMeshRenderer)
        {
            var size = mCastedBehaviour.GetSize();
            // The new mesh filter is discarded; the quad is only reached through its renderer
            // here.
            var newPreviewObject = CreateMesh(size, out _, out newMeshRenderer);

            ApplyTransformAndHideFlag(newPreviewObject, transform);

            // Clearing the hide flags set by ApplyTransformAndHideFlag makes these copies visible
            // in the hierarchy.
            newPreviewObject.hideFlags = HideFlags.None;
            newPreviewObject.name = mCastedBehaviour.TargetName + objectName;
        }

        internal override bool CheckForLegacyPreview()
        {
            // We only destroy the legacy preview in play-mode
            if (mIsSimulatorMode)
            {
                // In simulator mode no legacy lookup runs, and the method always reports no legacy
                // preview.
                return false;
            }

            var legacyExists = LegacyImageTargetPreview.HasPreview(gameObject, mObserverBehaviour.TargetName,
                out var meshRenderer, out var meshFilter, out var meshTurnOffBehaviour);

            if (legacyExists && mLegacyPreview == null)
            {
                // The legacy parts are wrapped only once; a wrapper that already exists is kept
                // even if a later lookup finds different parts.
                mLegacyPreview = new LegacyImageTargetPreview(meshRenderer, meshFilter, meshTurnOffBehaviour);
            }

            return legacyExists;
        }

        internal override void ClearLegacyState()
        {
            if (mLegacyPreview != null)
            {
                mLegacyPreview.Destroy();
            }

            // Setting the field to null puts UpdatePreviewProperties and UpdateVirtualScale back
            // on the non-legacy path.
            mLegacyPreview = null;
        }

        internal override void UpdateVirtualScale(float virtualScale)
        {
            base.UpdateVirtualScale(virtualScale);

            if (mLegacyPreview != null)
            {
                // Only a legacy quad follows the virtual scale here; the non-legacy quad keeps the
                // raw target size.
                RescaleMesh(GetSize(), mLegacyPreview.LegacyMeshFilter);
            }
        }
    }
}
