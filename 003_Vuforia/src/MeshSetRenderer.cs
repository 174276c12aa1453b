using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Shows a mesh set while this component is enabled: it streams the tiles in view and hides
    /// them again when disabled. Destroying it destroys the mesh set.
    /// </summary>
    internal class MeshSetRenderer : MonoBehaviour
    {
        MeshSetBehaviour mMeshSet;

        internal void SetMeshSet(MeshSetBehaviour meshSet)
        {
            mMeshSet = meshSet;
            if (isActiveAndEnabled)
            {
                mMeshSet.StartRendering();
            }
        }

        void OnEnable()
        {
            if (mMeshSet != null)
            {
                mMeshSet.StartRendering();
            }
        }

        void OnDisable()
        {
            if (mMeshSet != null)
            {
                mMeshSet.StopRendering();
            }
        }

        void OnDestroy()
        {
            if (mMeshSet != null)
            {
                Destroy(mMeshSet.gameObject);
            }
        }
    }
}
