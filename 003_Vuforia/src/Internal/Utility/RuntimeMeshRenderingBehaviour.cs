/*
 * Builds and maintains GameObjects for the mesh blocks reported by an IRuntimeMeshBehaviour, and
 * places them under a root object created beneath this component's transform. Binding happens
 * through Initialize. It can also happen after Vuforia starts, from serialized settings, when
 * mInitializedInEditor is set; the mesh source then comes from the serialized model target, area
 * target or area target capture behaviour. Once bound, the added, updated and removed block events
 * create, move and destroy MeshBlock objects tracked by id in mMeshBlocks. ResetInternal undoes
 * the binding, and a STOPPED capture status can clear the blocks while the root and subscriptions
 * remain.
 */
using System.Collections.Generic;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Public.Observers;
using UnityEngine.Events;

namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// Handles rendering the meshes of a IRuntimeMeshBehaviour
    /// </summary>
    public class RuntimeMeshRenderingBehaviour : VuforiaMonoBehaviour
    {
        /// <summary>
        /// Root GameObject of the runtime mesh structure
        /// </summary>
        public GameObject RuntimeMeshRoot => mMeshRoot;

        /// <summary>
        /// Displaying material for the mesh
        /// </summary>
        public Material DisplayMaterial
        {
            get => mDisplayMaterial;
            set
            {
                mDisplayMaterial = value;
            }
        }

        /// <summary>
        /// When set, CreateFromSerializedTarget rebuilds the binding from the serialized fields
        /// once Vuforia has started.
        /// </summary>
        [SerializeField, HideInInspector]
        bool mInitializedInEditor;

        [HideInInspector]
        [SerializeField]
        bool mHasCollision;

        [SerializeField, HideInInspector]
        Material mDisplayMaterial;

        /// <summary>
        /// Component whose RuntimeMeshBehaviour is used for serialized setup; Initialize fills it
        /// from the mesh behaviour's GameObject when it is empty.
        /// </summary>
        [SerializeField, HideInInspector]
        internal MonoBehaviour mSourceBehaviour;

        /// <summary>
        /// Read only when an area target capture reports STOPPED; if false, the blocks from a
        /// finished capture stay in the scene.
        /// </summary>
        [HideInInspector] [SerializeField]
        bool mDestroyMeshOnCaptureStop = true;

        IRuntimeMeshBehaviour mMeshBehaviour;

        /// <summary>
        /// Blocks created so far, keyed by MeshObservationBlock.Id; Dictionary.Add throws on a
        /// repeated id, so each id must be added once before it is removed.
        /// </summary>
        readonly Dictionary<int, MeshBlock> mMeshBlocks = new Dictionary<int, MeshBlock>();

        GameObject mMeshRoot;

        void Start()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted += OnVuforiaStarted;
        }

        void OnDestroy()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted -= OnVuforiaStarted;
            ResetInternal(true);
        }

        void OnVuforiaStarted()
        {
            CreateFromSerializedTarget();
        }

        void CreateFromSerializedTarget()
        {
            // The null check keeps a later Vuforia start from rebinding a behaviour that
            // Initialize has already set up.
            if (mInitializedInEditor && mMeshBehaviour == null)
            {
                switch (mSourceBehaviour)
                {
                    case ModelTargetBehaviour modelTargetBehaviour:
                        Initialize(modelTargetBehaviour.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    case AreaTargetBehaviour areaTargetBehaviour:
                        Initialize(areaTargetBehaviour.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    case AreaTargetCaptureBehaviour areaTargetCaptureBehaviour:
                        Initialize(areaTargetCaptureBehaviour.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);

                        // Only the capture case listens for the capture stopping; ResetInternal
                        // removes this listener again.
                        areaTargetCaptureBehaviour.OnCaptureStopped.AddListener(OnAreaTargetCaptureStopped);
                        break;
                    // A null source or any other component type falls through to here and throws.
                    default:
                        throw new System.Exception("Invalid Target type");
                }
            }
        }

        internal void Initialize(IRuntimeMeshBehaviour meshBehaviour, Material displayMaterial, bool withCollision)
        {
            // Arguments are evaluated before this reset clears mDisplayMaterial, so passing the
            // serialized field from CreateFromSerializedTarget still delivers its value.
            ResetInternal(true);

            mMeshBehaviour = meshBehaviour;
            mDisplayMaterial = displayMaterial;
            mHasCollision = withCollision;

            // The root must exist before subscribing, because adding a handler to
            // RuntimeMeshBehaviour.OnMeshBlockAdded immediately replays every block it already
            // holds, and OnMeshBlockAdded parents each one under mMeshRoot.
            CreateMeshRoot();

            if (mMeshBehaviour != null)
            {
                mMeshBehaviour.OnMeshBlockAdded += OnMeshBlockAdded;
                mMeshBehaviour.OnMeshBlockUpdated += OnMeshBlockUpdated;
                mMeshBehaviour.OnMeshBlockRemoved += OnMeshBlockRemoved;
            }

            var meshBehaviourMonoBehaviour = (MonoBehaviour) meshBehaviour;

            // Lookup order is capture, then area target, then model target, on the mesh
            // behaviour's own GameObject; a source that is already set is kept.
            if (!mSourceBehaviour)
            {
                mSourceBehaviour = meshBehaviourMonoBehaviour.GetComponent<AreaTargetCaptureBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = meshBehaviourMonoBehaviour.GetComponent<AreaTargetBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = meshBehaviourMonoBehaviour.GetComponent<ModelTargetBehaviour>();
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

            // With destroyMeshes false, the root and its blocks stay in the scene while the events
            // are detached.
            if (destroyMeshes && mMeshRoot)
            {
                DestroyMeshRoot();
            }

            if (mSourceBehaviour is AreaTargetCaptureBehaviour areaTargetCaptureBehaviour)
            {
                areaTargetCaptureBehaviour.OnCaptureStopped.RemoveListener(OnAreaTargetCaptureStopped);
            }
        }

        void OnAreaTargetCaptureStopped(AreaTargetCaptureStatus status)
        {
            // Other statuses leave the blocks untouched; the root and the event subscriptions
            // survive, so a later capture adds fresh blocks under the same root.
            if (status == AreaTargetCaptureStatus.STOPPED && mDestroyMeshOnCaptureStop)
            {
                DestroyMeshBlocks();
            }
        }

        void OnMeshBlockAdded(MeshObservationBlock meshObservationBlock)
        {
            var meshBlock = MeshBlock.Create(meshObservationBlock, mMeshRoot.transform, mDisplayMaterial, mHasCollision);

            mMeshBlocks.Add(meshObservationBlock.Id, meshBlock);
        }

        void OnMeshBlockUpdated(MeshObservationBlock meshObservationBlock)
        {
            var id = meshObservationBlock.Id;

            // An update for an unknown id is logged and dropped; no block is created for it.
            if (!mMeshBlocks.TryGetValue(id, out var block))
            {
                Log.Error($"Failed to find mesh: <{id}>");
                return;
            }

            block.UpdateTransform(
                meshObservationBlock.LocalPosition,
                meshObservationBlock.LocalRotation,
                meshObservationBlock.LocalScale);
        }

        void OnMeshBlockRemoved(MeshObservationBlock meshObservationBlock)
        {
            var id = meshObservationBlock.Id;

            if (!mMeshBlocks.TryGetValue(id, out var block))
            {
                Log.Error($"Failed to find mesh: <{id}>");
                return;
            }

            // The entry leaves the dictionary first, so a repeated remove for the same id only
            // logs an error.
            mMeshBlocks.Remove(id);
            Destroy(block.MeshFilter.sharedMesh);
            Destroy(block.gameObject);
        }

        void CreateMeshRoot()
        {
            mMeshRoot = new GameObject("RuntimeMeshRoot");
            // Zeroed local position and rotation place the root exactly on this component's
            // transform.
            mMeshRoot.transform.SetParent(transform);
            mMeshRoot.transform.localPosition = Vector3.zero;
            mMeshRoot.transform.localRotation = Quaternion.identity;
        }

        void DestroyMeshRoot()
        {
            DestroyMeshBlocks();

            // Unity's overloaded equality also treats an already destroyed root as null here.
            if (mMeshRoot != null)
            {
                Destroy(mMeshRoot);
            }
        }

        void DestroyMeshBlocks()
        {
            // Only the block GameObjects are destroyed here, and the dictionary is cleared after
            // the loop because it cannot change while it is being enumerated.
            foreach (var meshBlock in mMeshBlocks.Values)
            {
                Destroy(meshBlock.gameObject);
            }

            mMeshBlocks.Clear();
        }
    }
}
