using UnityEngine;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    /// <summary>
    /// Anchor target whose observer is set at run time through ConfigureAnchor.
    /// </summary>
    public class AnchorBehaviour : ObserverBehaviour
    {
        [HideInInspector]
        [SerializeField]
        internal StageType mSelectedStageType;

        [HideInInspector]
        [SerializeField]
        GameObject mPlaneReference;

        [HideInInspector]
        [SerializeField]
        GameObject mMidAirReference;

        [SerializeField]
        [HideInInspector]
        AnchorPreview mPreview;

        internal override void AddPreview()
        {
            // Adds at most one preview component, however many times it is called.
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<AnchorPreview>();
            mPreview.Initialize(this);
        }

        /// <summary>
        /// Configures and registers the Anchor to world at given pose.
        /// </summary>
        public void ConfigureAnchor(string name, Vector3 position, Quaternion rotation)
        {
            RegisterObserver(VuforiaBehaviour.Instance.World.AnchorProvider.CreateMidAirAnchor(name, position, rotation));
        }

        /// <summary>
        /// Configures and registers the Anchor to world based on PositionEstimate from a Hit provided.
        /// </summary>
        public void ConfigureAnchor(string name, HitTestResult hitTestResult)
        {
            RegisterObserver(VuforiaBehaviour.Instance.World.AnchorProvider.CreateHitTestAnchor(name, hitTestResult));
        }

        /// <summary>
        /// An anchor has no serialized target: it is configured at run time.
        /// </summary>
        protected override void CreateFromSerializedTarget()
        {
            throw new System.NotSupportedException("Anchors are created at run time through ConfigureAnchor.");
        }

        /// <summary>
        /// Unconfigures and unregisters Anchor from world.
        /// </summary>
        public void UnconfigureAnchor()
        {
            // The observer is taken before unregistering, which may clear mObserver, so it can
            // still be disposed afterwards.
            var observer = mObserver;
            if (observer == null)
            {
                return;
            }

            UnregisterObserver();
            observer.Dispose();
        }
    }
}
