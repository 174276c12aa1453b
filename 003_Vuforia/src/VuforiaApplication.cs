using System;
using UnityEngine;
using Debug = Vuforia.Internal.Utility.Log;
using VuforiaNative = Vuforia.VuEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;
using Vuforia.Utility.ExtensionMethods;
using VuforiaConfigurationPlayMode = Vuforia.VuforiaConfiguration.PlayModeConfiguration;

namespace Vuforia
{
    /// <summary>
    /// The Vuforia Application class is the main component class responsible for the life-cycle of Vuforia and its components.
    /// The class is a singleton and can be accessed through the Instance member.
    /// </summary>
    public class VuforiaApplication
    {
        #region PROPERTIES
        private static VuforiaApplication sInstance;

        /// <summary>
        /// Singleton instance of VuforiaApplication.
        /// </summary>
        public static VuforiaApplication Instance
        {
            // Lazily created on first access. ApplicationQuit clears it, so the next access builds
            // a fresh instance that subscribes to the engine again.
            get { return sInstance ?? (sInstance = new VuforiaApplication()); }
            internal set { sInstance = value; }
        }

        /// <summary>
        /// Indicates whether Vuforia is initialized.
        /// </summary>
        public bool IsInitialized => CoreDependencies.Instance.Engine.IsInitialized;

        /// <summary>
        /// Indicates whether Vuforia is running.
        /// </summary>
        public bool IsRunning => CoreDependencies.Instance.Engine.IsRunning;

        #endregion // PROPERTIES

        #region PRIVATE_MEMBER_VARIABLES

        /// <summary>
        /// Holds the last error reported by initialization. It stays NONE until the engine reports
        /// one.
        /// </summary>
        private VuforiaInitError mInitError;

        // Public event handles for cross platform components
        private Action mOnBeforeVuforiaInitialized;
        private Action<VuforiaInitError> mOnVuforiaInitialized;
        private Action mOnVuforiaStarted;

        #endregion // PRIVATE_MEMBER_VARIABLES

        #region PUBLIC_DELEGATE_HANDLES

        /// <summary>
        /// Event ensuring correct order of callbacks
        /// </summary>
        public event Action OnBeforeVuforiaInitialized
        {
            // Late subscribers are called right away if the engine is already initialized, so they
            // still run even though the event has already been raised.
            add
            {
                // register callback for when Vuforia Engine is initializing and not yet initialized
                mOnBeforeVuforiaInitialized += value;

                // call the callback immediately if Vuforia Engine is initialized already and the callback is not null
                if (CoreDependencies.Instance.Engine.IsInitialized && value != null)
                    value.InvokeWithExceptionHandling();
            }
            remove
            {
                mOnBeforeVuforiaInitialized -= value;
            }
        }

        public event Action<VuforiaInitError> OnVuforiaInitialized
        {
            add
            {
                // register callback for when Vuforia Engine has been initialized or there was an initialization error
                mOnVuforiaInitialized += value;

                // Late subscribers also receive the stored error when initialization failed, so
                // they are told about failures as well as success.
                if (CoreDependencies.Instance.Engine.IsInitialized || mInitError != VuforiaInitError.NONE)
                    value?.InvokeWithExceptionHandling(mInitError);
            }
            remove
            {
                mOnVuforiaInitialized -= value;
            }
        }

        public event Action OnVuforiaStarted
        {
            add
            {
                // register callback for when Vuforia Engine has started
                mOnVuforiaStarted += value;

                // call the callback immediately if Vuforia Engine is already started and the callback is not null
                if (CoreDependencies.Instance.Engine.IsRunning && value != null)
                    value.InvokeWithExceptionHandling();
            }
            remove
            {
                mOnVuforiaStarted -= value;
            }
        }

        /// <summary>
        /// This event will be triggered whenever Vuforia is paused/ resumed.
        /// </summary>
        public event Action<bool> OnVuforiaPaused;

        /// <summary>
        /// This event will be triggered whenever Vuforia is stopped.
        /// </summary>
        public event Action OnVuforiaStopped;

        /// <summary>
        /// This event will be triggered whenever Vuforia is de-initialized.
        /// </summary>
        public event Action OnVuforiaDeinitialized;

        #endregion // PUBLIC_DELEGATE_HANDLES

        /// <summary>
        /// Get the Vuforia Engine library version, the format of the
        /// version string is: [interface].[group].[release].[patch], e.g:
        /// "1.1.0.5678" or "1.1.0-betaX.5678", where 'X' stands for unknown number.
        /// A request for the version number before Vuforia Engine has been initialized
        /// will return "undefined".
        /// </summary>
        public static string GetVuforiaLibraryVersion()
        {
            // The call is static and needs no instance, so it is available before initialization.
            return VuforiaNative.VersionInfo.versionString;
        }

        /// <summary>
        /// Returns the Vuforia MonoBehaviour, if any, that would be the main Vuforia
        /// behaviour in a scene.
        /// </summary>
        /// <returns>VuforiaBehaviour or null if none exists.</returns>
        public VuforiaBehaviour GetVuforiaBehaviour()
        {
            // Searches the whole scene on every call, so cache the result instead of calling it
            // each frame.
            return UnityEngine.Object.FindObjectOfType<VuforiaBehaviour>();
        }

        bool IsEulaAccepted()
        {
            if (!PlayModeEditorUtility.Instance.IsVuforiaActiveAndEULAAccepted())
            {
                Debug.Error(
                    "Failed to initialize Vuforia Engine. The Developer Agreement has not been accepted "
                        + "before building this application.");
                return false;
            }

            return true;
        }

        void InitEngine()
        {
            string playModeSequencePath = null;

            // A recorded sequence path is passed only in play mode with RECORDING selected and a
            // non-empty path. In every other case null selects the default source.
            if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                VuforiaConfigurationPlayMode pmConfig = CoreDependencies.Instance.VuforiaConfiguration.PlayMode;

                // Check if we should use recording or synthetic tracking mode.
                if (pmConfig.PlayModeType == PlayModeType.RECORDING && !string.IsNullOrEmpty(pmConfig.SequencePath))
                {
                    playModeSequencePath = pmConfig.SequencePath;
                }
            }

            CoreDependencies.Instance.Engine.Init(playModeSequencePath);
        }

        #region PUBLIC_METHODS

        /// <summary>
        /// Initializes Vuforia based on options set in VuforiaConfiguration.
        /// </summary>
        public void Initialize()
        {
            if (!IsEulaAccepted())
                return;

            InitEngine();
        }

        /// <summary>
        /// Initializes Vuforia with a given custom fusion provider option
        /// </summary>
        public void Initialize(FusionProviderOption fusionProviderOption)
        {
            if (!IsEulaAccepted())
                return;

            CoreDependencies.Instance.Engine.Init(fusionProviderOption);
        }

        /// <summary>
        /// Initialize Vuforia with specific driver.
        /// </summary>
        /// <param name="driverName">The driver name.You can initialize the drivers name from interface IVuforiaBackendsEnumProvider by calling the function "InitializeDriverEnum()".
        /// If it is null or empty, the default initialization is used.</param>
        /// <param name="userData">User Data is optional; it may be used to pass bundled user parameters to the driver.</param>
        public void Initialize(string driverName, IntPtr userData)
        {
            // A null or empty driver name falls back to the default initialization. The EULA check
            // still runs inside that path.
            if (string.IsNullOrEmpty(driverName))
            {
                Initialize();
                return;
            }
            if (!IsEulaAccepted())
                return;

            CoreDependencies.Instance.Engine.Init(driverName, userData);
        }

        /// <summary>
        /// De-initializes Vuforia.
        /// </summary>
        public void Deinit()
        {
            CoreDependencies.Instance.Engine.Deinit();
        }

        public void SetHint(int hint, bool value)
        {
            CoreDependencies.Instance.Engine.SetHint(hint, value);
        }

        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS

        /// <summary>
        /// Private constructor, because instances are created only through Instance. It subscribes
        /// once to every engine lifecycle event, and the subscriptions are never removed.
        /// </summary>
        private VuforiaApplication()
        {
            IEngine engine = CoreDependencies.Instance.Engine;
            engine.OnBeforeVuforiaInitialized += BeforeVuforiaInitialized;
            engine.OnVuforiaInitializedPublic += VuforiaInitialized;
            engine.OnVuforiaStartedPublic += VuforiaStarted;
            engine.OnVuforiaPausedPublic += VuforiaPaused;
            engine.OnVuforiaStoppedPublic += VuforiaStopped;
            engine.OnVuforiaDeInitializedPublic += VuforiaDeinitialized;
            engine.OnApplicationQuit += ApplicationQuit;
        }

        private void VuforiaInitialized(VuforiaInitError error)
        {
            mInitError = error;

            Debug.Debug("<color=green>Vuforia Initialized Public Callback. Error: {0} </color>", error);

            // Assume Unity will not crash because of public callback failed
            mOnVuforiaInitialized?.InvokeWithExceptionHandling(error);
        }

        private void BeforeVuforiaInitialized()
        {
            Debug.Debug("<color=green>Vuforia Before Init Public Callback </color>");

            // Assume Unity will not crash because of public callback failed
            mOnBeforeVuforiaInitialized?.InvokeWithExceptionHandling();
        }

        private void VuforiaStarted()
        {
            Debug.Debug("<color=green>Vuforia Started Public Callback </color>");

            // Assume Unity will not crash because of public callback failed
            mOnVuforiaStarted?.InvokeWithExceptionHandling();
        }

        private void VuforiaPaused(bool paused)
        {
            if (paused)
                Debug.Debug("<color=green>Vuforia Paused Public Callback </color>");
            else
                Debug.Debug("<color=green>Vuforia Resumed Public Callback </color>");

            // InvokeWithExceptionHandling is used on the public events so that one failing
            // subscriber does not break the engine callback chain.
            OnVuforiaPaused?.InvokeWithExceptionHandling(paused);
        }

        private void VuforiaStopped()
        {
            Debug.Debug("<color=green>Vuforia Stopped Public Callback </color>");

            OnVuforiaStopped?.InvokeWithExceptionHandling();
        }

        private void VuforiaDeinitialized()
        {
            Debug.Debug("<color=green>Vuforia Deinitialized Public Callback </color>");

            OnVuforiaDeinitialized?.InvokeWithExceptionHandling();
        }

        private void ApplicationQuit()
        {
            // Clears the singleton so the next access builds a new instance. Handlers registered
            // on the old instance are not carried over.
            sInstance = null;
        }

        #endregion // PRIVATE_METHODS
    }
}
