/*
 * Shows mesh blocks reported by a runtime mesh source as child objects under one root object. When
 * the engine starts, a component set up in the editor takes its mesh source from the serialized
 * source behaviour's type and calls Initialize. Initialize clears any earlier state, builds the
 * root and subscribes to the source's add, update and remove events. Those events create, move or
 * destroy MeshBlock objects that are kept in a dictionary by block id. Each block's enabled flag
 * follows this component's own, and a reset unsubscribes from the source and can tear the meshes
 * down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Vuforia
{
    using Vuforia.Internal.Core;

    public class RuntimeMeshRenderingBehaviour : VuforiaMonoBehaviour
    {
        /// <summary>
        /// When false, the engine-start handler does nothing, so the component waits for an
        /// explicit Initialize call.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool mInitializedInEditor;

        [SerializeField, HideInInspector]
        private bool mHasCollision;

        /// <summary>
        /// Only checked when an area target capture reports STOPPED; the blocks are destroyed, but
        /// the root stays.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool mDestroyMeshOnCaptureStop = true;

        [SerializeField, HideInInspector]
        private Material mDisplayMaterial;

        /// <summary>
        /// Its concrete type picks the mesh source used when the engine starts.
        /// </summary>
        [SerializeField, HideInInspector]
        internal MonoBehaviour mSourceBehaviour;

        /// <summary>
        /// Keyed by the id of the observation block, so update and remove events can find the block
        /// they refer to.
        /// </summary>
        private readonly Dictionary<int, MeshBlock> mMeshBlocks = new Dictionary<int, MeshBlock>();

        private IRuntimeMeshBehaviour mMeshBehaviour;

        private GameObject mMeshRoot;

        public GameObject RuntimeMeshRoot => mMeshRoot;

        public Material DisplayMaterial
        {
            get => mDisplayMaterial;
            set => mDisplayMaterial = value;
        }

        #region UNITY_MONOBEHAVIOUR_METHODS

        void Start()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted += OnVuforiaStarted;
        }

        void OnDestroy()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted -= OnVuforiaStarted;
            ResetInternal(destroyMeshes: true);
        }

        void OnEnable()
        {
            // Blocks created while the component was disabled were disabled at creation, so
            // turning it back on has to re-enable each one.
            foreach (KeyValuePair<int, MeshBlock> kvp in mMeshBlocks)
            {
                kvp.Value.enabled = true;
            }
        }

        void OnDisable()
        {
            foreach (KeyValuePair<int, MeshBlock> kvp in mMeshBlocks)
            {
                kvp.Value.enabled = false;
            }
        }

        #endregion // UNITY_MONOBEHAVIOUR_METHODS

        void OnVuforiaStarted()
        {
            CreateFromSerializedTarget();
        }

        void CreateFromSerializedTarget()
        {
            // The null check stops a repeated engine start from initializing a component that is
            // already wired up.
            if (mInitializedInEditor && mMeshBehaviour == null)
            {
                switch (mSourceBehaviour)
                {
                    case ModelTargetBehaviour modelTarget:
                    {
                        Initialize(modelTarget.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    }
                    case AreaTargetBehaviour areaTarget:
                    {
                        Initialize(areaTarget.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    }
                    case AreaTargetCaptureBehaviour areaTargetCapture:
                    {
                        Initialize(areaTargetCapture.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        // This is added after Initialize, because Initialize calls ResetInternal,
                        // and that removes this same listener.
                        areaTargetCapture.OnCaptureStopped.AddListener(OnAreaTargetCaptureStopped);
                        break;
                    }
                    default:
                        throw new Exception("Invalid Target type");
                }
            }
        }

        internal void Initialize(IRuntimeMeshBehaviour meshBehaviour, Material displayMaterial, bool withCollision)
        {
            // Callers may pass mDisplayMaterial itself. The argument keeps its value even though
            // the reset clears the field, so it is stored again below.
            ResetInternal(destroyMeshes: true);

            mMeshBehaviour = meshBehaviour;
            mDisplayMaterial = displayMaterial;
            mHasCollision = withCollision;

            CreateMeshRoot();

            if (mMeshBehaviour != null)
            {
                mMeshBehaviour.OnMeshBlockAdded += OnMeshBlockAdded;
                mMeshBehaviour.OnMeshBlockUpdated += OnMeshBlockUpdated;
                mMeshBehaviour.OnMeshBlockRemoved += OnMeshBlockRemoved;
            }

            var behaviour = (MonoBehaviour) meshBehaviour;
            // The checks run in the order capture, area target, model target, and they only run
            // when no source is already set. Unity's boolean test also treats a destroyed object
            // as missing.
            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<AreaTargetCaptureBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<AreaTargetBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<ModelTargetBehaviour>();
            }
        }

        internal void ResetInternal(bool destroyMeshes)
        {
            if (mMeshBehaviour != null)
            {
                mMeshBehaviour.OnMeshBlockAdded -= OnMeshBlockAdded;
                mMeshBehaviour.OnMeshBlockUpdated -= OnMeshBlockUpdated;
                mMeshBehaviour.OnMeshBlockRemoved -= OnMeshBlockRemoved;
            }

            mMeshBehaviour = null;
            mDisplayMaterial = null;

            // When destroyMeshes is false, the root and its blocks stay in the scene after the
            // component has stopped listening.
            if (destroyMeshes && mMeshRoot)
            {
                DestroyMeshRoot();
            }

            if (mSourceBehaviour is AreaTargetCaptureBehaviour areaTargetCapture)
            {
                areaTargetCapture.OnCaptureStopped.RemoveListener(OnAreaTargetCaptureStopped);
            }
        }

        void OnAreaTargetCaptureStopped(AreaTargetCaptureStatus status)
        {
            if (status == AreaTargetCaptureStatus.STOPPED && mDestroyMeshOnCaptureStop)
            {
                DestroyMeshBlocks();
            }
        }

        void OnMeshBlockAdded(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            // The block is parented under the root, so its local transform is relative to this
            // component.
            MeshBlock meshBlock = MeshBlock.Create(meshObservationBlock, mMeshRoot.transform, mDisplayMaterial, mHasCollision);
            // Matches this component's current enabled state, so a block added while it is
            // disabled starts hidden.
            meshBlock.enabled = enabled;

            // Dictionary.Add throws on a key that is already present, so a second add event with
            // the same id fails here.
            mMeshBlocks.Add(meshObservationBlock.Id, meshBlock);
        }

        void OnMeshBlockUpdated(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            var meshId = meshObservationBlock.Id;
            if (!mMeshBlocks.TryGetValue(meshId, out var meshBlock))
            {
                Vuforia.Internal.Utility.Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            meshBlock.UpdateTransform(meshObservationBlock.LocalPosition, meshObservationBlock.LocalRotation, meshObservationBlock.LocalScale);
        }

        void OnMeshBlockRemoved(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            var meshId = meshObservationBlock.Id;
            if (!mMeshBlocks.TryGetValue(meshId, out var meshBlock))
            {
                Vuforia.Internal.Utility.Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            mMeshBlocks.Remove(meshId);
            // The mesh asset is destroyed as well as the object, because destroying the object
            // does not free it.
            Destroy(meshBlock.MeshFilter.sharedMesh);
            Destroy(meshBlock.gameObject);
        }

        void CreateMeshRoot()
        {
            mMeshRoot = new GameObject("RuntimeMeshRoot");
            // The root sits at zero local position and identity rotation, so block poses stay
            // relative to this object.
            mMeshRoot.transform.SetParent(transform);
            mMeshRoot.transform.localPosition = Vector3.zero;
            mMeshRoot.transform.localRotation = Quaternion.identity;
        }

        void DestroyMeshRoot()
        {
            DestroyMeshBlocks();
            if (mMeshRoot != null)
                Destroy(mMeshRoot);
        }

        void DestroyMeshBlocks()
        {
            foreach (MeshBlock meshBlock in mMeshBlocks.Values)
            {
                Destroy(meshBlock.gameObject);
            }

            // The clear happens at once, even though Unity's Destroy only takes effect at the end
            // of the frame, so later update or remove events for these ids are logged as not
            // found.
            mMeshBlocks.Clear();
        }
    }
}
