#if WINDOWS_10
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Preview object to show the exact area the specific VuMark image covers
    /// </summary>
    internal class VuMarkPreview : TargetPreview
    {
        // Mesh preview components
        [HideInInspector]
        [SerializeField]
        VuMarkBehaviour mCastedBehaviour;

        [HideInInspector]
        [SerializeField]
        MeshFilter mMeshFilter;

        [HideInInspector]
        [SerializeField]
        MeshRenderer mMeshRenderer;

        [SerializeField]
        [HideInInspector]
        LegacyVuMarkTargetPreview mLegacyPreview;

        ImageTargetType mType = ImageTargetType.UNKNOWN;

        protected override void Awake()
        {
            base.Awake();
            mPreviewName = "VuMarkPreview";
        }

        internal void Initialize(VuMarkBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;
            UpdatePreview();
        }

        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);
            mCastedBehaviour = (VuMarkBehaviour)behaviour;
            mObserverBehaviour = behaviour;
            mParent = parent;
            UpdatePreview();
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();
            var meshObject = CreateMesh(out mMeshFilter, out mMeshRenderer);
            ApplyTransformAndHideFlag(meshObject, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(meshObject);
            mMeshRenderer.sharedMaterial = CreateMaterial();
        }

        protected override void UpdatePreviewProperties()
        {
            if (mLegacyPreview != null)
            {
                RescaleMesh(mLegacyPreview.LegacyMeshFilter, mCastedBehaviour.GetSize() * mVirtualScale);
            }
            else
            {
                RescaleMesh(mMeshFilter, mCastedBehaviour.GetSize());
            }
        }

        private void RescaleMesh(MeshFilter filter, Vector2 size)
        {
            var halfWidth = 0.5f * size.x;
            var halfHeight = 0.5f * size.y;
            // We rotate the mesh to align with the editor ground plane
            var v1 = new Vector3(-halfWidth, 0f, -halfHeight);
            var v2 = new Vector3(-halfWidth, 0f, halfHeight);
            var v3 = new Vector3(halfWidth, 0f, -halfHeight);
            var v4 = new Vector3(halfWidth, 0f, halfHeight);
            filter.sharedMesh.vertices = new[] { v1, v2, v3, v4 };
        }

        GameObject CreateMesh(out MeshFilter meshFilter, out MeshRenderer meshRenderer)
        {
            var meshObject = new GameObject("VuMarkPreview");
            meshFilter = meshObject.AddComponent<MeshFilter>();
            meshRenderer = meshObject.AddComponent<MeshRenderer>();
            meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;

            var vuMarkId = mCastedBehaviour.gameObject.GetInstanceID().ToString();
            var size = mCastedBehaviour.GetSize();
            var halfWidth = 0.5f * size.x;
            var halfHeight = 0.5f * size.y;
            // We rotate the mesh to align with the editor ground plane
            var v1 = new Vector3(-halfWidth, 0f, -halfHeight);
            var v2 = new Vector3(-halfWidth, 0f, halfHeight);
            var v3 = new Vector3(halfWidth, 0f, -halfHeight);
            var v4 = new Vector3(halfWidth, 0f, halfHeight);
            var mesh = new Mesh { name = "Vumark" + vuMarkId };
            mesh.vertices = new[] { v1, v2, v3, v4 };
            mesh.triangles = new[] { 0, 1, 2, 2, 1, 3 };
            mesh.uv = new[]
                {
                    new Vector2(0, 0),
                    new Vector2(0, 1),
                    new Vector2(1, 0),
                    new Vector2(1, 1)
                };
            mesh.RecalculateNormals();
            meshFilter.sharedMesh = mesh;
            return meshObject;
        }

        Material CreateMaterial()
        {
            var referenceMaterial = PreviewResourceLoader.LoadResourceAtPath<Material>(PreviewResourceLoader.GetGlobalUtilityResource("REFERENCE_MATERIAL_PATH"));
            if (referenceMaterial == null)
            {
                return null;
            }

            var material = new Material(referenceMaterial);
            var texture = PreviewResourceLoader.LoadResourceAtPath<Texture2D>(mCastedBehaviour.ImagePath);
            material.mainTexture = texture;
            material.mainTextureScale = new Vector2(1f, 1f);

            material.name = mCastedBehaviour.TargetName + "Material\n" + mCastedBehaviour.gameObject.GetInstanceID();
            return material;
        }

        internal override void CreateOcclusionObject()
        {
            CreateNewPreviewMesh(OCCLUSION_OBJECT, out MeshRenderer newMeshRenderer);

            var occlusionMask = PreviewResourceLoader.LoadResourceAtPath<Material>(PreviewResourceLoader.GetGlobalUtilityResource("MASK_MATERIAL_PATH"));
            newMeshRenderer.sharedMaterials = new[] { new Material(occlusionMask) };
        }

        internal override void CreateTargetRepresentation()
        {
            CreateNewPreviewMesh(TARGET_REPRESENTATION, out MeshRenderer newMeshRenderer);
            newMeshRenderer.sharedMaterial = CreateMaterial();
        }

        private void CreateNewPreviewMesh(string objectName, out MeshRenderer newMeshRenderer)
        {
            GameObject newObject = CreateMesh(out MeshFilter _, out newMeshRenderer);
            newObject.name = mCastedBehaviour.TargetName + objectName;
            ApplyTransformAndHideFlag(newObject, transform);
            newObject.hideFlags = HideFlags.None;
        }

        // Legacy Preview Checker
        internal override bool CheckForLegacyPreview()
        {
            if (mIsSimulatorMode) return false;
            MeshRenderer renderer;
            MeshFilter filter;
            TurnOffBehaviour behaviour;
            bool hasLegacyPreview = LegacyVuMarkTargetPreview.HasPreview(gameObject, mObserverBehaviour.TargetName, out renderer, out filter, out behaviour);
            if (hasLegacyPreview && mLegacyPreview == null)
            {
                mLegacyPreview = new LegacyVuMarkTargetPreview(renderer, filter, behaviour);
            }

            return hasLegacyPreview;
        }

        internal override void ClearLegacyState()
        {
            if (mLegacyPreview != null)
            {
                mLegacyPreview.Destroy();
            }

            mLegacyPreview = null;
        }

        // Legacy Preview Handling
        internal override void UpdateVirtualScale(float virtualScale)
        {
            base.UpdateVirtualScale(virtualScale);
            if (mLegacyPreview != null)
            {
                RescaleMesh(mLegacyPreview.LegacyMeshFilter, mCastedBehaviour.GetSize() * mVirtualScale);
            }
        }
    }
}
#endif
