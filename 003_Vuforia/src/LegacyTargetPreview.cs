/*
 * Wraps preview components left on target GameObjects in an older layout, one class per target
 * kind. Each static HasPreview method looks at the GameObject's components, mesh and material
 * names, or child names. It reports whether any of these signs of an old preview is present and
 * hands back what it found through out parameters. A caller then builds the matching wrapper from
 * those parts. Destroy later removes them with DestroyImmediate, which also works in edit mode.
 * Only the components or child objects that were passed in are destroyed, not the target
 * GameObject itself.
 */
using UnityEngine;

namespace Vuforia
{
    internal class LegacyCylinderTargetPreview
    {
        internal MeshRenderer LegacyMeshRenderer;
        internal MeshFilter LegacyMeshFilter;
        internal MaskOutBehaviour mLegacyTurnOffBehaviour;

        internal LegacyCylinderTargetPreview(MeshRenderer renderer, MeshFilter filter,
            MaskOutBehaviour turnOff)
        {
            LegacyMeshRenderer = renderer;
            LegacyMeshFilter = filter;
            mLegacyTurnOffBehaviour = turnOff;
        }

        /// <summary>
        /// Any one of three signs is enough: a mesh name containing "CylinderMesh", a renderer with
        /// exactly four shared materials, or a MaskOutBehaviour component. For example, a renderer
        /// with four materials and no filter still counts. The out parameters are filled whether or
        /// not the result is true.
        /// </summary>
        internal static bool
            HasPreview(GameObject gameObject, out MeshRenderer renderer,
                out MeshFilter filter, out MaskOutBehaviour turnOff)
        {
            const string ASSOCIATED_MESH_NAME = "CylinderMesh";

            renderer = gameObject.GetComponent<MeshRenderer>();
            filter = gameObject.GetComponent<MeshFilter>();
            turnOff = gameObject.GetComponent<MaskOutBehaviour>();

            return (filter != null && filter.sharedMesh != null && filter.sharedMesh.name.Contains(ASSOCIATED_MESH_NAME))
                || (renderer != null && renderer.sharedMaterials != null && renderer.sharedMaterials.Length == 4)
                || turnOff != null;
        }
        
        /// <summary>
        /// Each part is null-checked because HasPreview can return true while other parts are
        /// missing.
        /// </summary>
        internal void Destroy()
        {
            if (LegacyMeshRenderer != null)
            {
                GameObject.DestroyImmediate(LegacyMeshRenderer);
            }

            if (LegacyMeshFilter != null)
            {
                GameObject.DestroyImmediate(LegacyMeshFilter);
            }

            if (mLegacyTurnOffBehaviour != null)
            {
                GameObject.DestroyImmediate(mLegacyTurnOffBehaviour);
            }
        }
    }

    /// <summary>
    /// Holds the renderer, filter and TurnOffBehaviour found on an image target that had an older
    /// preview.
    /// </summary>
    internal class LegacyImageTargetPreview
    {
        internal MeshRenderer LegacyMeshRenderer;
        internal MeshFilter LegacyMeshFilter;
        TurnOffBehaviour mLegacyTurnOffBehaviour;

        internal LegacyImageTargetPreview(MeshRenderer renderer, MeshFilter filter,
            TurnOffBehaviour turnOff)
        {
            LegacyMeshRenderer = renderer;
            LegacyMeshFilter = filter;
            mLegacyTurnOffBehaviour = turnOff;
        }

        /// <summary>
        /// The material test uses the target name plus "Material"; for a target named "Box" it
        /// matches any shared material whose name contains "BoxMaterial". A material name
        /// containing "CloudReco" also matches. String.Contains is case-sensitive, so names that
        /// differ only in case are not detected.
        /// </summary>
        internal static bool HasPreview(GameObject gameObject, string targetName,
            out MeshRenderer renderer, out MeshFilter filter, out TurnOffBehaviour turnOff)
        {
            const string OLD_PREVIEW_MESH_NAME = "ImageTargetMesh";
            const string OLD_PREVIEW_CLOUDRECO_MATERIAL_NAME = "CloudReco";
            var OLD_PREVIEW_MATERIAL_NAME = targetName + "Material";

            renderer = gameObject.GetComponent<MeshRenderer>();
            filter = gameObject.GetComponent<MeshFilter>();
            turnOff = gameObject.GetComponent<TurnOffBehaviour>();
            return (filter != null && filter.sharedMesh != null && filter.sharedMesh.name.Contains(OLD_PREVIEW_MESH_NAME))
                || (renderer != null && renderer.sharedMaterial != null
                    && (renderer.sharedMaterial.name.Contains(OLD_PREVIEW_MATERIAL_NAME)
                        || renderer.sharedMaterial.name.Contains(OLD_PREVIEW_CLOUDRECO_MATERIAL_NAME)))
                || turnOff != null;
        }

        /// <summary>
        /// Removes only the components that were found, leaving the GameObject and its other
        /// components in place.
        /// </summary>
        internal void Destroy()
        {
            if (LegacyMeshRenderer != null)
            {
                GameObject.DestroyImmediate(LegacyMeshRenderer);
            }

            if (LegacyMeshFilter != null)
            {
                GameObject.DestroyImmediate(LegacyMeshFilter);
            }

            if (mLegacyTurnOffBehaviour != null)
            {
                GameObject.DestroyImmediate(mLegacyTurnOffBehaviour);
            }
        }
    }

    /// <summary>
    /// Holds a preview child object and a PreviewModelTurnOffBehaviour found on a model target.
    /// </summary>
    internal class LegacyModelTargetPreview
    {
        internal GameObject LegacyRootObject;
        PreviewModelTurnOffBehaviour mLegacyTurnOffBehaviour;

        internal LegacyModelTargetPreview(GameObject rootObject, PreviewModelTurnOffBehaviour turnOff)
        {
            LegacyRootObject = rootObject;
            mLegacyTurnOffBehaviour = turnOff;
        }

        internal static bool
            HasPreview(GameObject gameObject, out GameObject rootObject, out PreviewModelTurnOffBehaviour turnOff)
        {
            // Only the first child whose name contains "EditorPreview" is kept; later matches are
            // ignored.
            rootObject = null;
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                if (gameObject.transform.GetChild(i).name.Contains("EditorPreview"))
                {
                    rootObject = gameObject.transform.GetChild(i).gameObject;
                    break;
                }
            }
            turnOff = gameObject.GetComponent<PreviewModelTurnOffBehaviour>();

            return rootObject != null || turnOff != null;
        }

        /// <summary>
        /// Destroying the root object also removes every object below it in the hierarchy.
        /// </summary>
        internal void Destroy()
        {
            if (LegacyRootObject != null)
            {
                GameObject.DestroyImmediate(LegacyRootObject);
            }

            if (mLegacyTurnOffBehaviour != null)
            {
                GameObject.DestroyImmediate(mLegacyTurnOffBehaviour);
            }
        }
    }

    /// <summary>
    /// Holds the "ChildTargets" child object and the TurnOffBehaviour found on a multi target.
    /// </summary>
    internal class LegacyMultiTargetPreview
    {
        internal GameObject LegacyRootObject;
        TurnOffBehaviour mLegacyTurnOffBehaviour;

        internal LegacyMultiTargetPreview(GameObject rootObject, TurnOffBehaviour turnOff)
        {
            LegacyRootObject = rootObject;
            mLegacyTurnOffBehaviour = turnOff;
        }

        /// <summary>
        /// The result is true if either the child object or the TurnOffBehaviour is found, even
        /// when the other is missing.
        /// </summary>
        internal static bool
            HasPreview(GameObject gameObject, out GameObject rootObject, out TurnOffBehaviour turnOff)
        {
            rootObject = null;
            turnOff = gameObject.GetComponent<TurnOffBehaviour>();
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                if (gameObject.transform.GetChild(i).name.Contains("ChildTargets"))
                {
                    rootObject = gameObject.transform.GetChild(i).gameObject;
                    break;
                }
            }
            return rootObject != null || turnOff != null;
        }

        internal void Destroy()
        {
            if (LegacyRootObject != null)
            {
                GameObject.DestroyImmediate(LegacyRootObject);
            }

            if (mLegacyTurnOffBehaviour != null)
            {
                GameObject.DestroyImmediate(mLegacyTurnOffBehaviour);
            }
        }
    }

    /// <summary>
    /// Holds the renderer, filter and TurnOffBehaviour found on a VuMark with an older preview;
    /// only the filter is reachable from outside.
    /// </summary>
    internal class LegacyVuMarkTargetPreview
    {
        MeshRenderer mLegacyMeshRenderer;
        internal MeshFilter LegacyMeshFilter;
        TurnOffBehaviour mLegacyTurnOffBehaviour;

        internal LegacyVuMarkTargetPreview(MeshRenderer renderer, MeshFilter filter,
            TurnOffBehaviour turnOff)
        {
            mLegacyMeshRenderer = renderer;
            LegacyMeshFilter = filter;
            mLegacyTurnOffBehaviour = turnOff;
        }

        /// <summary>
        /// The mesh name is checked for "Vumark" with this exact capitalisation. The material name
        /// is checked for the target name followed by "Material".
        /// </summary>
        internal static bool HasPreview(GameObject gameObject, string targetName,
            out MeshRenderer renderer, out MeshFilter filter, out TurnOffBehaviour turnOff)
        {
            const string OLD_PREVIEW_MESH_NAME = "Vumark";
            var OLD_PREVIEW_MATERIAL_NAME = targetName + "Material";

            renderer = gameObject.GetComponent<MeshRenderer>();
            filter = gameObject.GetComponent<MeshFilter>();
            turnOff = gameObject.GetComponent<TurnOffBehaviour>();
            return (filter != null && filter.sharedMesh != null && filter.sharedMesh.name.Contains(OLD_PREVIEW_MESH_NAME))
                || (renderer != null && renderer.sharedMaterial != null
                    && renderer.sharedMaterial.name.Contains(OLD_PREVIEW_MATERIAL_NAME))
                || turnOff != null;
        }

        /// <summary>
        /// Each part is destroyed only if present, the same way as the image and cylinder wrappers.
        /// </summary>
        internal void Destroy()
        {
            if (mLegacyMeshRenderer != null)
            {
                GameObject.DestroyImmediate(mLegacyMeshRenderer);
            }

            if (LegacyMeshFilter != null)
            {
                GameObject.DestroyImmediate(LegacyMeshFilter);
            }

            if (mLegacyTurnOffBehaviour != null)
            {
                GameObject.DestroyImmediate(mLegacyTurnOffBehaviour);
            }
        }
    }
}
