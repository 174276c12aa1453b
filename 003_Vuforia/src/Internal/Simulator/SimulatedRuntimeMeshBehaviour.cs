using UnityEngine;
using System;
using System.Collections.Generic;

namespace Vuforia.Internal.Simulator
{
    using Vuforia.Internal.Observers;
    using Vuforia.Utility;
    using Vuforia.Utility.ExtensionMethods;
    using Utility;

    class SimulatedRuntimeMeshBehaviour : MonoBehaviour, IRuntimeMeshBehaviour
    {
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockAdded;
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockUpdated;
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockRemoved;

        readonly Dictionary<int, Vuforia.Internal.Observers.MeshObservationBlock> mMeshBlocks = new Dictionary<int, MeshObservationBlock>();

        MeshSetBehaviour mMeshSetBehaviour;

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockAdded
        {
            // A handler added late still receives every block already known, so a subscriber that
            // attaches after meshes exist builds the same set as one that attached first.
            add
            {
                mOnMeshBlockAdded += value;
                foreach (var meshBlock in mMeshBlocks.Values)
                {
                    // Only the new handler is replayed, not the whole event, so earlier
                    // subscribers never see the same block added twice.
                    value?.InvokeWithExceptionHandling(meshBlock);
                }
            }
            remove => mOnMeshBlockAdded -= value;
        }

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockUpdated
        {
            add => mOnMeshBlockUpdated += value;
            remove => mOnMeshBlockUpdated -= value;
        }

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockRemoved
        {
            add => mOnMeshBlockRemoved += value; 
            remove => mOnMeshBlockRemoved-= value;
        }

        public void Initialize(AreaTargetBehaviour areaTargetBehaviour)
        {
            MeshSetRenderer meshRenderer;
            var osmObj = MeshSetLoaderUtility.Load(
                areaTargetBehaviour.DataSetName,
                areaTargetBehaviour.OcclusionModelPath,
                areaTargetBehaviour.transform,
                areaTargetBehaviour.RuntimeCollider,
                areaTargetBehaviour.RuntimeOcclusion,
                StorageType.APP_RESOURCE,
                out meshRenderer,
                null);

            mMeshSetBehaviour = osmObj.GetComponent<MeshSetBehaviour>();

            // Keeps only the sign of each scale axis, so mirroring survives while the magnitude is
            // replaced by the scene scale factor; a scale of (-2, 3, 1) with factor 10 becomes
            // (-10, 10, 10).
            Vector3 scale = osmObj.transform.localScale;
            Vector3 signed = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z));
            osmObj.transform.localScale = signed * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;

            // Hidden and never saved, so the loaded mesh set exists only while the simulation runs
            // and is not written into the scene.
            mMeshSetBehaviour.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }
    }
}
