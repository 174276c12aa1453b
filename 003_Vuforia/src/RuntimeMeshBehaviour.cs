/*
 * Relays mesh blocks from a registered mesh observer to subscribers, and keeps a cache of the
 * current blocks keyed by block id. Registering an observer hooks its added, updated and removed
 * events. Unregistering unhooks them and empties the cache, so blocks from one observer never
 * carry over to the next. The cache lets a late subscriber to the added event receive every block
 * that already exists, and then later changes through the normal events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using Vuforia.Internal;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    internal class RuntimeMeshBehaviour : ObserverBehaviour, IRuntimeMeshBehaviour
    {
        /// <summary>
        /// The registered observer cast to MeshObserver, or null when no observer is registered.
        /// </summary>
        private MeshObserver mMeshObserver;
        /// <summary>
        /// Holds the latest version of each live block; a block id appears at most once, because
        /// adds and updates overwrite by id.
        /// </summary>
        private readonly Dictionary<int, MeshObservationBlock> mMeshBlocks = new Dictionary<int, MeshObservationBlock>();

        /// <summary>
        /// Replays every cached block to the new handler right after subscribing, so it sees the
        /// same set of blocks as a handler attached from the start. Each replayed call goes through
        /// InvokeWithExceptionHandling, like live notifications.
        /// </summary>
        public event Action<MeshObservationBlock> OnMeshBlockAdded
        {
            add
            {
                mOnMeshBlockAdded += value;
                foreach (MeshObservationBlock block in mMeshBlocks.Values)
                {
                    value?.InvokeWithExceptionHandling(block);
                }
            }

            remove => mOnMeshBlockAdded -= value;
        }

        private event Action<MeshObservationBlock> mOnMeshBlockAdded;

        public event Action<MeshObservationBlock> OnMeshBlockUpdated
        {
            add => mOnMeshBlockUpdated += value;
            remove => mOnMeshBlockUpdated -= value;
        }

        private event Action<MeshObservationBlock> mOnMeshBlockUpdated;

        public event Action<MeshObservationBlock> OnMeshBlockRemoved
        {
            add => mOnMeshBlockRemoved += value;
            remove => mOnMeshBlockRemoved -= value;
        }

        private event Action<MeshObservationBlock> mOnMeshBlockRemoved;

        internal async void RegisterObserverAsync(Task<IObserver> observerTask)
        {
            // A creation the engine refuses is logged as a synchronous one is, and no mesh comes.
            try
            {
                RegisterObserver(await observerTask);
            }
            catch (Exception e)
            {
                ActionExtensionMethods.LogException(e);
            }
        }

        protected override void CreateFromSerializedTarget()
        {
            throw new NotSupportedException();
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);
            // The direct cast throws InvalidCastException for an observer that is not a
            // MeshObserver. A null observer passes through and skips the event hookup.
            mMeshObserver = (MeshObserver) observer;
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
            // The cache is cleared before the base unregister, so a subscriber added afterwards
            // replays nothing from the old observer.
            mMeshBlocks.Clear();
            base.UnregisterObserverInternal(replaceByObserver);
        }

        private void OnMeshObservationBlockAdded(MeshObservationBlock block)
        {
            // Indexer assignment instead of Add, so an id that is already present overwrites its
            // entry rather than throwing.
            mMeshBlocks[block.Id] = block;
            mOnMeshBlockAdded?.InvokeWithExceptionHandling(block);
        }

        private void OnMeshObservationBlockUpdated(MeshObservationBlock block)
        {
            mMeshBlocks[block.Id] = block;
            mOnMeshBlockUpdated?.InvokeWithExceptionHandling(block);
        }

        /// <summary>
        /// The cache still holds the block while removal subscribers run. Removing an id that is
        /// not cached does nothing.
        /// </summary>
        private void OnMeshObservationBlockRemoved(MeshObservationBlock block)
        {
            mOnMeshBlockRemoved?.InvokeWithExceptionHandling(block);
            mMeshBlocks.Remove(block.Id);
        }
    }
}
