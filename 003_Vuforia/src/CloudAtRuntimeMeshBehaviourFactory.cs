/*
 * Adds the runtime mesh component that fits the current mode to a cloud area target's GameObject
 * and returns it.
 */
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Simulator;

namespace Vuforia
{
    internal static class CloudAtRuntimeMeshBehaviourFactory
    {
        internal static IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour(CloudAreaTargetBehaviour areaTargetBehaviour)
        {
            // Simulator play mode gets a simulated component initialized directly from the
            // behaviour, with no mesh observer.
            if (VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                var simulatedRuntimeMeshBehaviour =
                    areaTargetBehaviour.gameObject.AddComponent<SimulatedRuntimeMeshBehaviour>();
                simulatedRuntimeMeshBehaviour.Initialize(areaTargetBehaviour);
                return simulatedRuntimeMeshBehaviour;
            }

            var runtimeMeshBehaviour = areaTargetBehaviour.gameObject.AddComponent<RuntimeMeshBehaviour>();

            runtimeMeshBehaviour.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            // The mesh observer is requested asynchronously, so the hidden, unsaved component may
            // be returned before that observer exists.
            VuforiaBehaviour.Instance.ObserverFactory.CreateRuntimeMeshObserverAsync((AreaTargetObserver)areaTargetBehaviour.Observer,
                runtimeMeshBehaviour);

            return runtimeMeshBehaviour;
        }
    }
}
