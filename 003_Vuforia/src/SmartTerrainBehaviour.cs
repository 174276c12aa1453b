using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Base of the components that place content at anchors. It forwards the engine's started and
    /// stopped events and checks that anchors can be created.
    /// </summary>
    public abstract class SmartTerrainBehaviour : VuforiaMonoBehaviour
    {
        #region PRIVATE_MEMBERS
        /// <summary>
        /// Kept so OnDestroy unsubscribes from the instance subscribed to, even after the
        /// singleton was cleared on quit.
        /// </summary>
        VuforiaApplication mVuforiaApplication;
        #endregion // PRIVATE_MEMBERS



        #region MONOBEHAVIOUR_METHODS
        protected virtual void Awake()
        {
            // A subscriber added while the engine runs is called at once.
            mVuforiaApplication = VuforiaApplication.Instance;
            mVuforiaApplication.OnVuforiaStarted += OnVuforiaStarted;
            mVuforiaApplication.OnVuforiaStopped += OnVuforiaStopped;
        }

        protected virtual void OnDestroy()
        {
            mVuforiaApplication.OnVuforiaStarted -= OnVuforiaStarted;
            mVuforiaApplication.OnVuforiaStopped -= OnVuforiaStopped;
        }
        #endregion // MONOBEHAVIOUR_METHODS



        #region PRIVATE_METHODS
        private protected virtual void OnVuforiaStarted() { }

        private protected virtual void OnVuforiaStopped() { }

        /// <summary>
        /// Returns true when the scene has a VuforiaBehaviour with a device pose behaviour and the
        /// world has an anchor provider, which it then hands out.
        /// </summary>
        private protected bool CheckAnchorsAvailable(out DevicePoseBehaviour devicePoseBehaviour,
            out IAnchorProvider anchorProvider, bool logErrors)
        {
            devicePoseBehaviour = null;
            anchorProvider = null;

            var vuforiaBehaviour = VuforiaBehaviour.Instance;
            if (vuforiaBehaviour == null || vuforiaBehaviour.DevicePoseBehaviour == null)
            {
                if (logErrors)
                {
                    Log.Error("Anchors need a VuforiaBehaviour with device tracking in the scene.");
                }

                return false;
            }

            if (vuforiaBehaviour.World.AnchorProvider == null)
            {
                if (logErrors)
                {
                    Log.Error(VuforiaRuntimeUtilities.GlobalVars.GROUND_PLANE_SMART_TERRAIN_ERROR);
                }

                return false;
            }

            devicePoseBehaviour = vuforiaBehaviour.DevicePoseBehaviour;
            anchorProvider = vuforiaBehaviour.World.AnchorProvider;
            return true;
        }
        #endregion // PRIVATE_METHODS
    }
}
