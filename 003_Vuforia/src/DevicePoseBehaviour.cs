using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    /// <summary>
    /// Poses its GameObject, the one carrying the VuforiaBehaviour, with the device pose. Enabling
    /// the component starts device tracking and disabling it stops tracking.
    /// The device observer belongs to the engine: it outlives this behaviour and the other way
    /// round.
    /// </summary>
    public class DevicePoseBehaviour : ObserverBehaviour
    {
        #region PUBLIC_METHODS
        /// <summary>
        /// Starts device tracking by enabling the component, which activates the device observer.
        /// </summary>
        public void StartTracking()
        {
            enabled = true;
        }

        /// <summary>
        /// Stops device tracking by disabling the component, which deactivates the device observer.
        /// </summary>
        public void StopTracking()
        {
            enabled = false;
        }

        /// <summary>
        /// Resets the tracked world. Returns false if the engine refused.
        /// </summary>
        public bool ResetTracking()
        {
            return CoreDependencies.Instance.Engine.ResetWorldTracking();
        }
        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS
        /// <summary>
        /// Registers the engine's device observer when the engine has one.
        /// </summary>
        protected override void CreateFromSerializedTarget()
        {
            var deviceObserver = CoreDependencies.Instance.Engine.DeviceObserver;
            if (deviceObserver != null)
            {
                RegisterObserver(deviceObserver);
            }
        }

        private protected override bool DoDestroyThisWithObserver(IObserver observer)
        {
            return false;
        }

        private protected override bool DoDestroyObserverWithThis(IObserver observer)
        {
            return false;
        }
        #endregion // PRIVATE_METHODS
    }
}
