/*
 * Relays a MeshObserver's block added, updated and removed events to its own subscribers, and
 * caches the latest block for each id. Because of this cache, a handler added to OnMeshBlockAdded
 * first receives every block already known, so a late subscriber ends up with the same set as an
 * early one. Registering an observer attaches the relay handlers. Unregistering detaches them and
 * empties the cache without raising removed events.
 */
using System;
using System.Collections.Generic;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Public.Observers
{
    /// <summary>
    /// Behaviour that handles the meshes that make up a Runtime Mesh Observer
    /// </summary>
    internal interface IRuntimeMeshBehaviour
    {
        event Action<MeshObservationBlock> OnMeshBlockAdded;

        event Action<MeshObservationBlock> OnMeshBlockUpdated;

        event Action<MeshObservationBlock> OnMeshBlockRemoved;
    }

    /// <summary>
    /// Behaviour that handles the meshes that make up a Runtime Mesh Observer
    /// </summary>
    internal class RuntimeMeshBehaviour : ObserverBehaviour, IRuntimeMeshBehaviour
    {
        public event Action<MeshObservationBlock> OnMeshBlockAdded
        {
            add
            {
                mOnMeshBlockAdded += value;

                // Only the newly added handler receives this replay; existing subscribers are not
                // called again.
                foreach (var block in mMeshBlocks.Values)
                {
                    value?.InvokeWithExceptionHandling(block);
                }
            }

            remove => mOnMeshBlockAdded -= value;
        }

        public event Action<MeshObservationBlock> OnMeshBlockUpdated
        {
            add
            {
                mOnMeshBlockUpdated += value;
            }

            remove => mOnMeshBlockUpdated -= value;
        }

        public event Action<MeshObservationBlock> OnMeshBlockRemoved
        {
            add
            {
                mOnMeshBlockRemoved += value;
            }

            remove => mOnMeshBlockRemoved -= value;
        }

        private readonly Dictionary<int, MeshObservationBlock> mMeshBlocks = new Dictionary<int, MeshObservationBlock>();

        private MeshObserver mMeshObserver;

        private event Action<MeshObservationBlock> mOnMeshBlockAdded;

        private event Action<MeshObservationBlock> mOnMeshBlockUpdated;

        private event Action<MeshObservationBlock> mOnMeshBlockRemoved;

        protected override void CreateFromSerializedTarget()
        {
            // Building from serialized data is not supported; an observer has to be registered at
            // runtime.
            throw new NotSupportedException();
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);
            // A non-mesh observer makes this cast throw InvalidCastException; a null observer
            // passes the cast and skips the subscriptions.
            mMeshObserver = (MeshObserver)observer;

            if (mMeshObserver != null)
            {
                mMeshObserver.OnMeshObservationAdded += OnMeshObservationBlockAdded;
                mMeshObserver.OnMeshObservationUpdated += OnMeshObservationBlockUpdated;
                mMeshObserver.OnMeshObservationRemoved += OnMeshObservationBlockRemoved;
            }
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            if (mMeshObserver != null)
            {
                mMeshObserver.OnMeshObservationAdded -= OnMeshObservationBlockAdded;
                mMeshObserver.OnMeshObservationUpdated -= OnMeshObservationBlockUpdated;
                mMeshObserver.OnMeshObservationRemoved -= OnMeshObservationBlockRemoved;
            }

            mMeshObserver = null;
            // Cached blocks are dropped without notice, so subscribers get no removed events for
            // them.
            mMeshBlocks.Clear();
            base.UnregisterObserverInternal(replaceByObserver);
        }

        void OnMeshObservationBlockAdded(MeshObservationBlock block)
        {
            // The indexer overwrites rather than throwing, so an added event with a known id
            // replaces the cached block.
            mMeshBlocks[block.Id] = block;
            mOnMeshBlockAdded?.InvokeWithExceptionHandling(block);
        }

        void OnMeshObservationBlockUpdated(MeshObservationBlock block)
        {
            mMeshBlocks[block.Id] = block;
            mOnMeshBlockUpdated?.InvokeWithExceptionHandling(block);
        }

        void OnMeshObservationBlockRemoved(MeshObservationBlock block)
        {
            // Subscribers run while the block is still in the cache, and it is removed only after
            // they return.
            mOnMeshBlockRemoved?.InvokeWithExceptionHandling(block);
            mMeshBlocks.Remove(block.Id);
        }
    }
}
