/*
 * Runs a point-cloud voxel tree that keeps one cloned material per depth level, so coarser levels
 * draw larger points. Setup stores the zip handle, depth, base point size and material, and
 * subscribes to scene scale changes, which rescale every stored level material. GetMaterial clones
 * the base material the first time a level asks for it. Destroying the component releases the
 * native tile handle, the root object and the clones, and drops the subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal class PointCloudBehaviour : VoxelTree
    {
        internal static readonly int MAX_HEIGHT_PROPERTY_ID = Shader.PropertyToID("_MaxHeight");

        private static readonly int POINT_SIZE_PROPERTY_ID = Shader.PropertyToID("_PointSize");

        private static readonly int USE_NORMALS_PROPERTY_ID = Shader.PropertyToID("_UseNormals");

        private static readonly int CENTER_PROPERTY_ID = Shader.PropertyToID("_Center");

        private static readonly int AXISY_PROPERTY_ID = Shader.PropertyToID("_AxisY");

        /// <summary>
        /// Level materials created by GetMaterial, at most one per level; OnDestroy destroys their
        /// cloned materials.
        /// </summary>
        private readonly List<PointCloudMaterial> mLevelMaterials = new List<PointCloudMaterial>();

        /// <summary>
        /// Copy of the depth limit, used for point sizing and for enabling normals on the deepest
        /// level.
        /// </summary>
        private int mMaxDepth;

        /// <summary>
        /// Point size at the deepest level before scene scaling; each level above it doubles this.
        /// </summary>
        private float mPointSize = 0.05f;

        private float mVirtualScaleFactor = 1f;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyZipPtr();
            UnityEngine.Object.DestroyImmediate(RootGameObject);
            mLevelMaterials.ForEach(delegate(PointCloudMaterial m) { UnityEngine.Object.DestroyImmediate(m.CloudMaterial); });
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated -= OnVirtualSceneScaleUpdated;
        }

        internal void Setup(IntPtr zipHandlePtr, int maxDepth, float pointSize, Material material)
        {
            zipHandle = zipHandlePtr;
            mPointSize = pointSize;
            mMaxDepth = maxDepth;
            MaxDepth = maxDepth;
            ContentMaterial = material;
            // The current scale is stored before subscribing, so materials created later pick it
            // up.
            UpdatePointSizeInMaterials(VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor);
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated += OnVirtualSceneScaleUpdated;
        }

        private void OnVirtualSceneScaleUpdated(float currentValue, float newValue)
        {
            UpdatePointSizeInMaterials(newValue);
        }

        private void UpdatePointSizeInMaterials(float newValue)
        {
            mVirtualScaleFactor = newValue;
            for (int i = 0; i < mLevelMaterials.Count; i++)
            {
                // Only levels with a recorded nonzero base size are rescaled, always from that
                // base size, so repeated scale changes do not compound.
                if (mLevelMaterials[i].OriginalPointSize != 0f)
                {
                    SetMaterialProperty(mLevelMaterials[i].CloudMaterial, POINT_SIZE_PROPERTY_ID, mLevelMaterials[i].OriginalPointSize * newValue);
                }
            }
        }

        protected override Voxel CreateVoxel(GameObject body)
        {
            return body.AddComponent<PointCloudVoxel>();
        }

        /// <summary>
        /// Writes the same height, center and up axis into the base material and every level
        /// material.
        /// </summary>
        internal void UpdateHeight(float maxHeight, Transform parentTransform)
        {
            if (ContentMaterial)
            {
                UpdateMaterial(ContentMaterial, maxHeight, parentTransform);
            }

            mLevelMaterials.ForEach(delegate(PointCloudMaterial m)
            {
                UpdateMaterial(m.CloudMaterial, maxHeight, parentTransform);
            });
        }

        private void UpdateMaterial(Material material, float height, Transform parentTransform)
        {
            SetMaterialProperty(material, MAX_HEIGHT_PROPERTY_ID, height);
            SetMaterialPropertyVector(material, CENTER_PROPERTY_ID, parentTransform.position);
            SetMaterialPropertyVector(material, AXISY_PROPERTY_ID, parentTransform.up);
        }

        /// <summary>
        /// Returns the cached material for a level, or clones the base material once per level;
        /// without a base material it returns null. For example, base size 0.05, depth limit 3 and
        /// level 1 give 0.05 × 2² = 0.2, and a scene scale of 2 sets 0.4 on the material.
        /// </summary>
        internal override Material GetMaterial(int level)
        {
            if (ContainsLevelMaterial(level, out var material))
            {
                return material;
            }

            if (!ContentMaterial)
            {
                return null;
            }

            PointCloudMaterial pointCloudMaterial = new PointCloudMaterial();
            pointCloudMaterial.CloudMaterial = new Material(ContentMaterial);
            pointCloudMaterial.Level = level;
            if (ContentMaterial && ContentMaterial.HasProperty(POINT_SIZE_PROPERTY_ID))
            {
                float pointSize = mPointSize * Mathf.Pow(2f, mMaxDepth - level);
                pointCloudMaterial.OriginalPointSize = pointSize;
                SetMaterialProperty(pointCloudMaterial.CloudMaterial, POINT_SIZE_PROPERTY_ID, pointSize * mVirtualScaleFactor);
            }

            // Only the deepest level turns normals on; shallower clones keep the base material's
            // value.
            if (mMaxDepth == level)
            {
                SetMaterialProperty(pointCloudMaterial.CloudMaterial, USE_NORMALS_PROPERTY_ID, 1f);
            }

            mLevelMaterials.Add(pointCloudMaterial);
            return pointCloudMaterial.CloudMaterial;
        }

        private bool ContainsLevelMaterial(int level, out Material material)
        {
            for (int i = 0; i < mLevelMaterials.Count; i++)
            {
                if (mLevelMaterials[i].Level == level)
                {
                    material = mLevelMaterials[i].CloudMaterial;
                    return true;
                }
            }

            material = null;
            return false;
        }

        /// <summary>
        /// Both setters write only when the material's shader declares the property.
        /// </summary>
        private void SetMaterialProperty(Material material, int propertyId, float newValue)
        {
            if (material.HasProperty(propertyId))
            {
                material.SetFloat(propertyId, newValue);
            }
        }

        private void SetMaterialPropertyVector(Material material, int propertyId, Vector3 vector)
        {
            if (material.HasProperty(propertyId))
            {
                material.SetVector(propertyId, vector);
            }
        }

        /// <summary>
        /// A zero handle is skipped; otherwise the native tile set behind it is destroyed.
        /// </summary>
        private void DestroyZipPtr()
        {
            if (zipHandle != IntPtr.Zero)
            {
                CesiumTiles.Destroy3DTiles(zipHandle);
            }
        }
    }
}
