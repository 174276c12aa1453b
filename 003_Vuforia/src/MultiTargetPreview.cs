/*
 * Builds a multi-target preview from the data set's configuration: each part becomes a child
 * object that shares one unit quad mesh, placed by the part's translation and rotation, scaled to
 * that part's image size and textured with its image. CreatePreview hangs this tree under
 * mHiddenRoot and gives each part the root hide flag. The occlusion and representation copies
 * rebuild the same tree as visible objects, with the mask material or the part textures. Scaling
 * and texturing are fixed when the tree is built. With a legacy preview, only UpdateVirtualScale
 * acts on it, scaling its root uniformly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Class that creates a 3D preview for Multi Targets.
    /// </summary>
    internal class MultiTargetPreview : TargetPreview
    {
        [HideInInspector]
        [SerializeField]
        MultiTargetBehaviour mCastedBehaviour;

        /// <summary>
        /// Replaced by a fresh quad on every CreateMesh call; trees built earlier keep the mesh
        /// they were given.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        Mesh mBaseMesh;

        /// <summary>
        /// Set only by CheckForLegacyPreview; while it is set, UpdateVirtualScale scales its root.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        LegacyMultiTargetPreview mLegacyPreview;


        protected override void Awake()
        {
            base.Awake();

            mPreviewName = "MultiTargetPreview";
        }


        internal void Initialize(MultiTargetBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;

            UpdatePreview();
        }


        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);

            mCastedBehaviour = (MultiTargetBehaviour)behaviour;
            mObserverBehaviour = behaviour;
            mParent = parent;

            UpdatePreview();
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();

            var previewObject = CreateMesh();
            if (previewObject == null)
            {
                return;
            }

            ApplyTransformAndHideFlag(previewObject, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(previewObject);

            // Only direct children, the parts, are visited; none get a deeper hierarchy here.
            for (var i = 0; i < previewObject.transform.childCount; ++i)
            {
                var child = previewObject.transform.GetChild(i).gameObject;

                SetupPropagationToTargetRoot(child);
                // Each part takes the root hide flag from the base class, so it is hidden the same
                // way as the preview root.
                child.hideFlags = mRootFlag;
            }
        }

        /// <summary>
        /// Creates a 3D model for the preview.
        /// </summary>
        GameObject CreateMesh()
        {
            // Looks up the configuration for this target's data set and name; a missing
            // configuration makes CreateMesh return null.
            var config = PreviewResourceLoader.LoadConfigData(mCastedBehaviour.DataSetName, mCastedBehaviour.TargetName);

            if (config == null)
            {
                // A missing config makes this return before the preview object is made.
                Debug.LogError("Could not update Multi Target parts. A data set with the given name does not exist.");
                return null;
            }

            var multiTargetParts = config.GetMultiTarget(mCastedBehaviour.TargetName).parts;

            // A missing parts list also returns null, before any game object is made.
            if (multiTargetParts == null)
            {
                Debug.LogError("Could not update Multi Target parts. A data set with the given name does not exist.");
                return null;
            }

            var previewObject = new GameObject("MultiTargetPreview");
            // Built before the loop so every part of this tree shares the same new mesh.
            CreateBaseMesh();

            for (var i = 0; i < multiTargetParts.Count; ++i)
            {
                var tObj = new GameObject(multiTargetParts[i].name);
                tObj.AddComponent<MeshRenderer>();
                tObj.AddComponent<MeshFilter>().sharedMesh = mBaseMesh;
                tObj.transform.SetParent(previewObject.transform);

                var targetSize = config.GetImageTarget(multiTargetParts[i].name).size;
                // The image size maps onto the X and Z scale because the quad lies in the XZ
                // plane; for example, size (0.2, 0.1) gives scale (0.2, 1, 0.1), and the quad
                // spans ±0.1 by ±0.05.
                var partSize = new Vector3(targetSize.x, 1f, targetSize.y);

                tObj.transform.localPosition = multiTargetParts[i].translation;
                tObj.transform.localRotation = multiTargetParts[i].rotation;
                tObj.transform.localScale = partSize;

                // The part object's own instance id tags the material name.
                SetupMaterial(multiTargetParts[i].name, tObj.GetComponent<Renderer>(), tObj.GetInstanceID().ToString());
            }

            return previewObject;
        }

        /// <summary>
        /// Sets up the material of a multi-target part for a given Renderer.
        /// </summary>
        void SetupMaterial(string sideName, Renderer sideRenderer, string objectId)
        {
            // Load the shared material
            var globalMaterial = PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("REFERENCE_MATERIAL_PATH"));

            if (globalMaterial == null)
            {
                // Without the reference material the part is left with whatever material it
                // already had, or none.
                return;
            }

            // Load the diffuse image
            var dataSetPath = PosixPath.Join(new[]
            {
                PreviewResourceLoader.GetGlobalUtilityResource("TARGET_TEXTURES_PATH"),
                ((DataSetTrackableBehaviour)mObserverBehaviour).DataSetName,
                sideName + "_scaled"
            });

            var diffusePath = VuforiaRuntimeUtilities.GetImagePathWithExtension(dataSetPath);

            // Attempt to load existing material
            var newMaterial = sideRenderer.sharedMaterial;
            // A new part has no material, so a copy of the reference is made; an existing material
            // is edited in place.
            if (newMaterial == null)
            {
                // Configure the material
                newMaterial = new Material(globalMaterial);
            }

            // Set all material properties correctly
            var diffuseTexture = PreviewResourceLoader.LoadResourceAtPath<Texture2D>(diffusePath);

            newMaterial.mainTexture = diffuseTexture;

            newMaterial.name = sideName + "_scaled Material\n" + objectId;
            // The negative scale mirrors the texture on both axes, on top of the base mesh UVs,
            // which run from (1,1) at vertex 0 to (0,0) at vertex 3.
            newMaterial.mainTextureScale = new Vector2(-1f, -1f);

            sideRenderer.sharedMaterial = newMaterial;
        }

        /// <summary>
        /// Creates the base mesh for a multi-target preview.
        /// </summary>
        void CreateBaseMesh()
        {
            // A unit quad from -0.5 to 0.5 in X and Z; each part's scale stretches it to the
            // part's size.
            var mesh = new Mesh();

            // We use 1 quad (2 triangles)
            var vertices = new List<Vector3>
            {
                new Vector3(-0.5f, 0.0f, -0.5f),
                new Vector3(-0.5f, 0.0f, 0.5f),
                new Vector3(0.5f, 0.0f, -0.5f),
                new Vector3(0.5f, 0.0f, 0.5f),
            };

            var uv = new List<Vector2>
            {
                new Vector2(1f, 1f),
                new Vector2(1f, 0f),
                new Vector2(0f, 1f),
                new Vector2(0f, 0f)
            };

            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.normals = new Vector3[4];
            // Same two triangles, 0-1-2 and 2-1-3, as the image target quad.
            mesh.triangles = new[] {0, 1, 2, 2, 1, 3};

            mBaseMesh = mesh;
            mBaseMesh.RecalculateNormals();
        }

        internal override void CreateOcclusionObject()
        {
            var newPreview = CreateNewPreviewMesh(OCCLUSION_OBJECT);
            if (newPreview == null)
            {
                return;
            }

            // One mask copy is shared by all parts; a child without a Renderer is skipped.
            var materialMask = new Material(PreviewResourceLoader.LoadResourceAtPath<Material>(
                PreviewResourceLoader.GetGlobalUtilityResource("MASK_MATERIAL_PATH")));

            for (var i = 0; i < newPreview.transform.childCount; ++i)
            {
                var meshRenderer = newPreview.transform.GetChild(i).GetComponent<Renderer>();

                if (meshRenderer != null)
                {
                    meshRenderer.sharedMaterials = new[] {materialMask};
                }
            }
        }

        internal override void CreateTargetRepresentation()
        {
            CreateNewPreviewMesh(TARGET_REPRESENTATION);
        }

        GameObject CreateNewPreviewMesh(string objectName)
        {
            // Builds a second full tree, which also replaces mBaseMesh.
            var previewObject = CreateMesh();
            if (previewObject == null)
            {
                return null;
            }

            previewObject.name = mCastedBehaviour.TargetName + objectName;
            ApplyTransformAndHideFlag(previewObject, transform);
            // Clearing the hide flags makes the copy visible; its parts keep their own flags.
            previewObject.hideFlags = HideFlags.None;

            return previewObject;
        }

        internal override bool CheckForLegacyPreview()
        {
            // We only destroy the legacy preview in play-mode
            if (mIsSimulatorMode)
            {
                // In simulator mode no lookup runs, and the method always reports no legacy
                // preview.
                return false;
            }

            var legacyExists = LegacyMultiTargetPreview.HasPreview(gameObject, out var legacyRootObject,
                out var legacyTurnOffBehaviour);

            if (legacyExists && mLegacyPreview == null)
            {
                // The legacy root is wrapped only once; a wrapper that already exists is kept.
                mLegacyPreview = new LegacyMultiTargetPreview(legacyRootObject, legacyTurnOffBehaviour);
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
                // The legacy root gets the virtual scale alone, with no target size factor, unlike
                // the image and model target previews.
                mLegacyPreview.LegacyRootObject.transform.localScale = new Vector3(virtualScale, virtualScale, virtualScale);
            }
        }
    }
}
