/*
 * Builds and maintains the editor preview of a cylinder target. The preview is a mesh generated
 * from the behaviour's side length and diameters, with one unlit textured material per available
 * side, top or bottom image. Initialize or SetupForSimulator stores the behaviour before
 * UpdatePreview runs, because every mesh and material step reads its dataset name, target name and
 * dimensions. When a legacy preview has been detected on the same GameObject, updates rescale that
 * old mesh instead of the generated one. The occlusion object and target representation reuse the
 * same mesh-and-material builder, parented under this transform rather than the hidden root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.Serialization;

namespace Vuforia
{
    internal class CylinderTargetPreview : TargetPreview
    {
        /// <summary>
        /// Serialized but hidden, so the behaviour reference survives editor reloads; it must be
        /// set before any preview step runs.
        /// </summary>
        [SerializeField, HideInInspector]
        CylinderTargetBehaviour mCastedBehaviour;
        /// <summary>
        /// Number of vertices around each ring of the cylinder, passed to every mesh build so all
        /// the meshes match.
        /// </summary>
        const int NUM_PERIMETER_VERTICES = 32;

        [SerializeField, HideInInspector]
        MeshRenderer mRenderer;
        [SerializeField, HideInInspector]
        MeshFilter mMeshFilter;
        /// <summary>
        /// When non-null, property and scale updates target the legacy mesh instead of mMeshFilter
        /// and mRenderer.
        /// </summary>
        [SerializeField, HideInInspector]
        LegacyCylinderTargetPreview mLegacyPreview;

        protected override void Awake()
        {
            base.Awake();
            // The name is assigned after base.Awake has run.
            mPreviewName = "CylinderTargetPreview";
        }

        internal void Initialize(CylinderTargetBehaviour behaviour)
        {
            // The behaviour is stored first because UpdatePreview reads its names and dimensions.
            mCastedBehaviour = behaviour;
            UpdatePreview();
        }

        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);
            // The cast throws if the observer is not a CylinderTargetBehaviour, before
            // UpdatePreview starts.
            mCastedBehaviour = (CylinderTargetBehaviour) behaviour;
            mObserverBehaviour = behaviour;
            mParent = parent;
            UpdatePreview();
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();

            GameObject cylinderPreview = CreateMeshWithMaterial(out mMeshFilter, out mRenderer);
            // The visible preview goes under the hidden root, unlike the occlusion and
            // target-representation objects, which are parented to this transform.
            ApplyTransformAndHideFlag(cylinderPreview, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(cylinderPreview);
        }

        GameObject CreateMeshWithMaterial(out MeshFilter meshFilter, out MeshRenderer meshRenderer)
        {
            var cylinderPreview = new GameObject("CylinderTargetPreview");

            // If no config is found, a new ConfigData is used so the cylinder lookup still yields
            // data for the top and bottom flags.
            ConfigData.CylinderTargetData cylinderData
                = (PreviewResourceLoader.LoadConfigData(mCastedBehaviour.DataSetName, mCastedBehaviour.TargetName) ?? new ConfigData())
                    .GetCylinderTarget(mCastedBehaviour.TargetName);

            meshRenderer = cylinderPreview.AddComponent<MeshRenderer>();
            meshFilter = cylinderPreview.AddComponent<MeshFilter>();
            // The new filter has no mesh yet, so each preview, occlusion object or target
            // representation gets a mesh of its own.
            meshFilter.sharedMesh = CylinderMeshFactory.CreateCylinderMesh(meshFilter.sharedMesh, mCastedBehaviour.SideLength,
                mCastedBehaviour.TopDiameter, mCastedBehaviour.BottomDiameter, NUM_PERIMETER_VERTICES,
                !string.IsNullOrEmpty(cylinderData.previewTop),
                !string.IsNullOrEmpty(cylinderData.previewBottom),
                mCastedBehaviour.gameObject.GetInstanceID().ToString(), true);
            meshRenderer.sharedMaterials = GetMaterials(cylinderData, false,
                mCastedBehaviour.gameObject.GetInstanceID().ToString());
            return cylinderPreview;
        }

        protected override void UpdatePreviewProperties()
        {
            // With no config data nothing is updated, and the existing mesh and materials stay as
            // they are.
            var resource = PreviewResourceLoader.LoadConfigData(mCastedBehaviour.DataSetName, mCastedBehaviour.TargetName);
            if (resource == null)
            {
                return;
            }

            var cylinderData = resource.GetCylinderTarget(mCastedBehaviour.TargetName);
            if (mLegacyPreview != null)
            {
                // Only the legacy mesh is rescaled here; the legacy renderer keeps its materials.
                RescaleLegacyMesh(mLegacyPreview.LegacyMeshFilter, cylinderData);
            }
            else
            {
                UpdateMaterials(mRenderer, cylinderData);
                RescaleMesh(mMeshFilter, cylinderData);
            }
        }

        void UpdateMaterials(MeshRenderer usedMeshRenderer, ConfigData.CylinderTargetData cylinderData)
        {
            Material[] newMaterialsReference = GetMaterials(cylinderData, false,
                mCastedBehaviour.gameObject.GetInstanceID().ToString());
            // A null result means the reference material failed to load, so the renderer keeps its
            // current materials.
            if (newMaterialsReference != null)
            {
                usedMeshRenderer.sharedMaterials = newMaterialsReference;
            }
        }

        /// <summary>
        /// Returns one material per texture: the side first, then top and bottom only when named.
        /// When shouldCreateInsideMaterial is set, the array doubles and each bright copy sits
        /// numMandatoryArts slots after its source. For example, with side, top and bottom there
        /// are 3 textures, so 6 materials, and the side's bright copy is at index 3.
        /// </summary>
        Material[] GetMaterials(ConfigData.CylinderTargetData data, bool shouldCreateInsideMaterial,
            string id)
        {
            var referenceMaterial = PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("REFERENCE_MATERIAL_PATH"));
            if (referenceMaterial == null)
            {
                // Without the reference material there is nothing to copy, so the caller gets null
                // rather than an empty array.
                return null;
            }
            
            string texturesFolder = PosixPath.Join(new [] {
                PreviewResourceLoader.GetGlobalUtilityResource("CYLINDER_TARGET_TEXTURES_PATH"),
                mCastedBehaviour.DataSetName});

            // we always have a side texture, top and bottom are optional ;
            var textureNames = new List<string>();
            textureNames.Add(data.previewSide);
            // Empty or null top and bottom names are dropped, so the list holds 1 to 3 entries and
            // the material order matches it.
            textureNames.AddRange(new[] { data.previewTop, data.previewBottom}.Where(s => !string.IsNullOrEmpty(s)).ToList());
            // create a side, and - if exist - a top and bottom texture, together with corresponding "inside" textures
            var numMandatoryArts = textureNames.Count;
            var numMaterials = shouldCreateInsideMaterial
                ? numMandatoryArts * 2
                : numMandatoryArts;
            var resultMaterials = new Material[numMaterials];
            for (var i = 0; i < numMandatoryArts; i++)
            {
                // A null side name yields a null path instead of a join with null.
                var previewPath = textureNames[i] == null
                    ? null
                    : PosixPath.Join(new[] { texturesFolder, textureNames[i] });
                var newMaterial = new Material(referenceMaterial);
                var texture = PreviewResourceLoader.LoadResourceAtPath<Texture2D>(previewPath);
                var file = Path.GetFileNameWithoutExtension(previewPath);
                newMaterial.mainTexture = texture;
                // The instance id is appended so materials from different targets can be told
                // apart by name.
                newMaterial.name = file + "Material\n" + id;
                // A scale of -1 on both axes mirrors the texture horizontally and vertically.
                newMaterial.mainTextureScale = new Vector2(-1, -1);
                // The shader is replaced after copying the reference material, so only its other
                // properties carry over.
                newMaterial.shader = Shader.Find("Unlit/Texture");

                resultMaterials[i] = newMaterial;
                if (shouldCreateInsideMaterial)
                {
                    var insideMaterialIndex = i + numMandatoryArts;
                    var bright = new Material(newMaterial);
                    bright.CopyPropertiesFromMaterial(newMaterial);
                    bright.name = newMaterial.name + "Bright\n" + id;
                    bright.shader = Shader.Find("Custom/BrightTexture");
                    resultMaterials[insideMaterialIndex] = bright;
                }
            }

            return resultMaterials;
        }

        /// <summary>
        /// Rebuilds the mesh at the behaviour's raw dimensions, passing the current mesh into the
        /// factory.
        /// </summary>
        void RescaleMesh(MeshFilter usedMeshFilter, ConfigData.CylinderTargetData cylinderData)
        {
            usedMeshFilter.sharedMesh = CylinderMeshFactory.CreateCylinderMesh(usedMeshFilter.sharedMesh,
                mCastedBehaviour.SideLength,
                mCastedBehaviour.TopDiameter, mCastedBehaviour.BottomDiameter, NUM_PERIMETER_VERTICES,
                !string.IsNullOrEmpty(cylinderData.previewTop),
                !string.IsNullOrEmpty(cylinderData.previewBottom),
                mCastedBehaviour.gameObject.GetInstanceID().ToString(), true);
        }

        /// <summary>
        /// Unlike RescaleMesh, every dimension is multiplied by mVirtualScale; for example, a side
        /// length of 0.2 at scale 5 gives 1.0.
        /// </summary>
        void RescaleLegacyMesh(MeshFilter usedMeshFilter, ConfigData.CylinderTargetData cylinderData)
        {
            usedMeshFilter.sharedMesh = CylinderMeshFactory.CreateCylinderMesh(usedMeshFilter.sharedMesh,
                mCastedBehaviour.SideLength * mVirtualScale, mCastedBehaviour.TopDiameter * mVirtualScale,
                mCastedBehaviour.BottomDiameter * mVirtualScale, NUM_PERIMETER_VERTICES,
                !string.IsNullOrEmpty(cylinderData.previewTop),
                !string.IsNullOrEmpty(cylinderData.previewBottom),
                mCastedBehaviour.gameObject.GetInstanceID().ToString(), true);
        }

        internal override void CreateOcclusionObject()
        {
            MeshRenderer occlusionRenderer;
            // The new object's renderer already holds one material per texture, and its count sets
            // how many mask materials are made.
            CreateNewPreviewMesh(OCCLUSION_OBJECT, out occlusionRenderer);
            var maskMaterial = PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("MASK_MATERIAL_PATH"));

            var materialsNumber = occlusionRenderer.sharedMaterials.Length;
            var occlusionMaterials = new Material[materialsNumber];
            for (var i = 0; i < materialsNumber; i++)
            {
                // Each slot gets its own copy of the mask material; for a side and top texture,
                // that is 2 copies.
                occlusionMaterials[i] = new Material(maskMaterial);
            }

            occlusionRenderer.sharedMaterials = occlusionMaterials;
        }

        internal override void CreateTargetRepresentation()
        {
            MeshRenderer targetRepRenderer;
            CreateNewPreviewMesh(TARGET_REPRESENTATION, out targetRepRenderer);
        }

        void CreateNewPreviewMesh(string objectName, out MeshRenderer newMeshRenderer)
        {
            MeshFilter newMeshFilter;
            var newObject = CreateMeshWithMaterial(out newMeshFilter, out newMeshRenderer);
            newObject.name = mCastedBehaviour.TargetName + objectName;
            ApplyTransformAndHideFlag(newObject, transform);
            // The hide flags are reset to None after ApplyTransformAndHideFlag, so this object
            // shows in the hierarchy and is saved.
            newObject.hideFlags = HideFlags.None;
        }

        internal override void UpdateVirtualScale(float virtualScale)
        {
            base.UpdateVirtualScale(virtualScale);
            // Non-legacy previews only need the base class's scale handling here.
            if (mLegacyPreview == null)
            {
                return;
            }

            var resource = PreviewResourceLoader.LoadConfigData(mCastedBehaviour.DataSetName, mCastedBehaviour.TargetName);
            if (resource == null)
            {
                return;
            }

            var cylinderData = resource.GetCylinderTarget(mCastedBehaviour.TargetName);
            RescaleLegacyMesh(mLegacyPreview.LegacyMeshFilter, cylinderData);
        }

        internal override bool CheckForLegacyPreview()
        {
            // In simulator mode no legacy check is made, so the generated preview is always used.
            if (mIsSimulatorMode)
                return false;

            MeshRenderer legacyMeshRenderer;
            MeshFilter legacyMeshFilter;
            MaskOutBehaviour legacyMaskOutBehaviour;

            var hasLegacyPreview
                = LegacyCylinderTargetPreview.HasPreview(gameObject, out legacyMeshRenderer, out legacyMeshFilter,
                    out legacyMaskOutBehaviour);
            // The wrapper is created only once, but the method still returns true on later calls
            // while the legacy components remain.
            if (hasLegacyPreview && mLegacyPreview == null)
            {
                mLegacyPreview = new LegacyCylinderTargetPreview(legacyMeshRenderer, legacyMeshFilter,
                    legacyMaskOutBehaviour);
            }

            return hasLegacyPreview;
        }

        internal override void ClearLegacyState()
        {
            if (mLegacyPreview != null)
            {
                mLegacyPreview.Destroy();
            }

            // Cleared even if it was already null, so later updates go back to the generated mesh.
            mLegacyPreview = null;
        }
    }
}
