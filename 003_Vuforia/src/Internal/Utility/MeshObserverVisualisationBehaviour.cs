/*
 * Builds and maintains Unity objects for the mesh blocks reported by a mesh observer. Visualize
 * stores the display settings, replaces the mesh root and subscribes to the observer's added,
 * updated and removed events. Each added block becomes a MeshBlock under the root, keyed by its id
 * in mMeshBlocks. Updates move that block, and removal destroys its mesh and object. Unregistering
 * detaches all three handlers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Utility
{
    class MeshObserverVisualisationBehaviour : ObserverBehaviour
    {
        /// <summary>
        /// The MeshBlock for every mesh id.
        /// </summary>
        private readonly Dictionary<int, MeshBlock> mMeshBlocks = new Dictionary<int, MeshBlock>();

        /// <summary>
        /// Settings stored by Visualize. They are read only when OnMeshAdded creates a block, so
        /// blocks that already exist keep their old settings.
        /// </summary>
        private bool mWithOcclusion;
        private bool mWithCollision;
        private Material mMaterial;

        private Observers.MeshObserver mMeshObserver;

        /// <summary>
        /// Top-level game object that is used to store all meshes.
        /// </summary>
        private GameObject mMeshRoot;

        /// <summary>
        /// The settings are stored and the root is rebuilt before registering, so blocks reported
        /// after registration use the new material and flags and are placed under a fresh root.
        /// </summary>
        internal void Visualize(Observers.MeshObserver observer, bool withOcclusion, bool withCollision, Material displayMaterial)
        {
            mMaterial = displayMaterial;
            mWithOcclusion = withOcclusion;
            mWithCollision = withCollision;

            DestroyMeshRoot();
            CreateMeshRoot();
            RegisterObserver(observer);
        }

        private void OnMeshAdded(Observers.MeshObservationBlock meshObservationBlock)
        {
            MeshBlock meshBlock = MeshBlock.Create(meshObservationBlock, mMeshRoot.transform, mMaterial, mWithOcclusion, mWithCollision);
            // An id already in the map makes Dictionary.Add throw, so an added event for a known
            // id is not tolerated.
            mMeshBlocks.Add(meshObservationBlock.Id, meshBlock);
        }

        private void OnMeshUpdated(Observers.MeshObservationBlock meshObservationBlock)
        {
            int meshId = meshObservationBlock.Id;
            // An unknown id is logged and the event is dropped.
            if (!mMeshBlocks.TryGetValue(meshId, out MeshBlock meshBlock))
            {
                Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            // Only local position, rotation and scale are passed on from the observation.
            meshBlock.UpdateTransform(meshObservationBlock.LocalPosition, meshObservationBlock.LocalRotation,
                meshObservationBlock.LocalScale);
        }

        private void OnMeshRemoved(Observers.MeshObservationBlock meshObservationBlock)
        {
            int meshId = meshObservationBlock.Id;
            if (!mMeshBlocks.TryGetValue(meshId, out MeshBlock meshBlock))
            {
                Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            // The entry is removed before destroying, so a repeated removal for this id only logs
            // an error.
            mMeshBlocks.Remove(meshId);

            // The mesh asset is destroyed separately because destroying a GameObject does not free
            // a Mesh created at runtime.
            Destroy(meshBlock.MeshFilter.sharedMesh);
            Destroy(meshBlock.gameObject);
        }

        private void CreateMeshRoot()
        {
            mMeshRoot = new GameObject("MeshRoot");
            // Parented to this behaviour's transform, so all blocks move with it.
            mMeshRoot.transform.SetParent(transform);
        }

        internal void DestroyMeshRoot()
        {
            if (mMeshRoot != null)
            {
                // Destroying the root removes the child mesh objects; their entries go with them.
                Destroy(mMeshRoot);
            }

            // The map is cleared whether or not a root existed, leaving it empty for the next
            // Visualize.
            mMeshBlocks.Clear();
        }

        /// <summary>
        /// Left empty: no target is created from serialized data here.
        /// </summary>
        protected override void CreateFromSerializedTarget()
        {
        }

        private protected override void RegisterObserverInternal(Observers.IObserver observer)
        {
            // A direct cast, so an observer of any other type throws InvalidCastException.
            mMeshObserver = (Observers.MeshObserver)observer;

            mMeshObserver.OnMeshObservationAdded += OnMeshAdded;
            mMeshObserver.OnMeshObservationUpdated += OnMeshUpdated;
            mMeshObserver.OnMeshObservationRemoved += OnMeshRemoved;
        }

        private protected override void UnregisterObserverInternal(Observers.IObserver replaceByObserver)
        {
            mMeshObserver.OnMeshObservationAdded -= OnMeshAdded;
            mMeshObserver.OnMeshObservationUpdated -= OnMeshUpdated;
            mMeshObserver.OnMeshObservationRemoved -= OnMeshRemoved;
            // The handlers are detached and the field cleared before the base class finishes
            // unregistering.
            mMeshObserver = null;

            base.UnregisterObserverInternal(replaceByObserver);
        }
    }
}
