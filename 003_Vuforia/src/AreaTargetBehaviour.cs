using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Area target from a database. With runtime occlusion or a runtime collider, the area's mesh
    /// is streamed and shown as occluding or colliding GameObjects under the target.
    /// </summary>
    public class AreaTargetBehaviour : DataSetTrackableBehaviour
    {
        #region PRIVATE_MEMBERS
        /// <summary>
        /// Whether the target is only found with positions given through the observer.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        protected bool mRequiresExternalPositions;

        [SerializeField]
        [HideInInspector]
        string mOcclusionModelPath;

        [SerializeField]
        [HideInInspector]
        StorageType mOcclusionModelStorageType = StorageType.APP_RESOURCE;

        [SerializeField]
        [HideInInspector]
        bool mRuntimeCollider;

        IRuntimeMeshBehaviour mRuntimeMeshBehaviour;
        RuntimeMeshRenderingBehaviour mRuntimeMeshRendering;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        /// <summary>
        /// Path of the occlusion model; empty looks for "&lt;dataset&gt;_occlusion.3dt" beside the
        /// dataset.
        /// </summary>
        public string OcclusionModelPath
        {
            get => mOcclusionModelPath;
            set => mOcclusionModelPath = value;
        }

        /// <summary>
        /// How OcclusionModelPath is resolved.
        /// </summary>
        public StorageType OcclusionModelStorageType
        {
            get => mOcclusionModelStorageType;
            set => mOcclusionModelStorageType = value;
        }

        /// <summary>
        /// Whether the area's mesh gets colliders. Takes effect when an observer is registered.
        /// </summary>
        public bool RuntimeCollider
        {
            get => mRuntimeCollider;
            set => mRuntimeCollider = value;
        }

        /// <summary>
        /// The mesh of the area, created on first access. Null while no observer is registered.
        /// </summary>
        internal IRuntimeMeshBehaviour RuntimeMeshBehaviour
        {
            get
            {
                if (mRuntimeMeshBehaviour == null && mObserver != null)
                {
                    mRuntimeMeshBehaviour = CreateRuntimeMeshBehaviour();
                }

                return mRuntimeMeshBehaviour;
            }
        }
        #endregion // PUBLIC_MEMBERS



        #region PUBLIC_METHODS
        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;
            // No observer is created when the dataset name is empty or "--- EMPTY ---".
            if (DataSetName != string.Empty
                && DataSetName != "--- EMPTY ---")
            {
                var fullDataSetPath = VuforiaRuntimeUtilities.GetStoragePath(mDataSetPath);
                Log.Info("Creating dataset: {0}/{1}", fullDataSetPath, mTrackableName);
                RegisterObserver(factory.CreateAreaTargetObserver(CoreDependencies.Instance.Engine.DeviceObserver,
                    fullDataSetPath, mTrackableName, mRequiresExternalPositions));
            }
        }

        private protected virtual IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour()
        {
            return RuntimeMeshBehaviourFactory.CreateRuntimeMeshBehaviour(this);
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);

            // The occlusion mesh gets the depth mask material, so it hides virtual content behind
            // real walls without being drawn itself.
            if (RuntimeOcclusion || mRuntimeCollider)
            {
                var shader = VuforiaConfiguration.Instance.Shaders.DepthMaskShader;
                var material = RuntimeOcclusion && shader != null ? new Material(shader) : null;
                mRuntimeMeshRendering = gameObject.AddComponent<RuntimeMeshRenderingBehaviour>();
                mRuntimeMeshRendering.Initialize(RuntimeMeshBehaviour, material, mRuntimeCollider);
            }
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            // The mesh belongs to the observer that goes away.
            if (mRuntimeMeshRendering != null)
            {
                Destroy(mRuntimeMeshRendering);
                mRuntimeMeshRendering = null;
            }

            if (mRuntimeMeshBehaviour != null)
            {
                Destroy((MonoBehaviour)mRuntimeMeshBehaviour);
                mRuntimeMeshBehaviour = null;
            }

            base.UnregisterObserverInternal(replaceByObserver);
        }
        #endregion // PUBLIC_METHODS
    }
}
