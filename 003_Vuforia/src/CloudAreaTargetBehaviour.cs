/*
 * Area target behaviour whose observer is built from serialized cloud credentials and a target id,
 * with runtime meshes made by CloudAtRuntimeMeshBehaviourFactory.
 */
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    public class CloudAreaTargetBehaviour : AreaTargetBehaviour
    {
        /// <summary>
        /// Serialized and hidden in the inspector; read only when the observer is created.
        /// </summary>
        [SerializeField, HideInInspector] private string mClientId;
        [SerializeField, HideInInspector] private string mClientSecret;
        [SerializeField, HideInInspector] private string mTargetId;

        private protected override IRuntimeMeshBehaviour CreateRuntimeMeshBehaviour()
        {
            return CloudAtRuntimeMeshBehaviourFactory.CreateRuntimeMeshBehaviour(this);
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;
            Log.Info("Creating CloudAreaTarget with targetID: {0}", mTargetId);
            DeviceObserver device = CoreDependencies.Instance.Engine.DeviceObserver;

            // mRequiresExternalPositions comes from the base class, and the new observer is
            // registered right away.
            AreaTargetObserver observer = factory.CreateAreaTargetObserver(device, mClientId, mClientSecret, mTargetId, mRequiresExternalPositions);
            RegisterObserver(observer);
        }
    }
}
