/*
 * Keeps managed MeshObservationBlocks in sync with native mesh observations. Each observation is
 * compared by block id against the stored map. New ids raise OnMeshObservationAdded, higher
 * versions update the block and raise OnMeshObservationUpdated, and ids missing from the
 * observation are dropped with OnMeshObservationRemoved. A new subscriber to the added event first
 * receives every block already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class MeshObserver : ANativeObserver
    {
        private readonly Dictionary<int, MeshObservationBlock> mMeshObservations =
            new Dictionary<int, MeshObservationBlock>();

        public MeshObserver(Core.IEngine engine, IVuMeshObserver vuObserver)
            : base(engine, vuObserver)
        {
            var publisherComp = AddComponent(new ObservationPublisherComponent(this));
            publisherComp.OnObservation += OnObservation;
        }

        /// <summary>
        /// Counts the subscribers of the first of the added, updated and removed events that has
        /// any, or 0 when none do.
        /// </summary>
        public int NumListeners => mOnMeshObservationAdded?.GetInvocationList().Length ??
                                   OnMeshObservationUpdated?.GetInvocationList().Length ??
                                   OnMeshObservationRemoved?.GetInvocationList().Length ?? 0;

        public event Action<MeshObservationBlock> OnMeshObservationAdded
        {
            add
            {
                mOnMeshObservationAdded += value;
                // Replays existing blocks to the new handler only, so a late subscriber sees the
                // full current set.
                foreach (var block in mMeshObservations.Values)
                {
                    value?.InvokeWithExceptionHandling(block);
                }
            }
            remove => mOnMeshObservationAdded -= value;
        }

        public event Action<MeshObservationBlock> OnMeshObservationUpdated;
        public event Action<MeshObservationBlock> OnMeshObservationRemoved;
        private Action<MeshObservationBlock> mOnMeshObservationAdded;

        protected override void OnDispose()
        {
            GetComponent<ObservationPublisherComponent>().OnObservation -= OnObservation;
            // Destroys the Unity meshes of the blocks still held; blocks removed earlier are not
            // destroyed here.
            foreach (var pair in mMeshObservations)
            {
                UnityEngine.Object.Destroy(pair.Value.Mesh);
            }

            base.OnDispose();
        }

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            var meshes = ((IVuMeshObservation)observation).Info.meshes;
            var meshIds = new List<int>();
            foreach (var mesh in meshes)
            {
                var id = mesh.id;
                meshIds.Add(id);

                // Example: stored {1 v2, 2 v1} and incoming {1 v3, 3 v1} adds 3, updates 1 and
                // removes 2; an equal or lower version is ignored.
                if (!mMeshObservations.TryGetValue(id, out var target))
                {
                    var observationBlock = new MeshObservationBlock(mesh);
                    mMeshObservations.Add(id, observationBlock);
                    mOnMeshObservationAdded?.InvokeWithExceptionHandling(observationBlock);
                }
                else if (mesh.version > target.Version)
                {
                    target.Update(mesh);
                    OnMeshObservationUpdated?.InvokeWithExceptionHandling(target);
                }
            }

            // Materialized with ToList because removing from the dictionary while enumerating it
            // would throw.
            var meshesToRemove = mMeshObservations.Where(p => !meshIds.Contains(p.Key)).ToList();
            foreach (var pair in meshesToRemove)
            {
                mMeshObservations.Remove(pair.Key);
                OnMeshObservationRemoved?.InvokeWithExceptionHandling(pair.Value);
            }
        }
    }
}
