using System;
using System.Reflection;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// The SDK settings of the application, kept in one asset. Each group of settings is a
    /// nested configuration; a setting that is left empty gets its default.
    /// </summary>
    public class VuforiaConfiguration : ScriptableObject
    {
        #region NESTED

        /// <summary>
        /// The general settings: licence key, start-up, camera, tracking and logging.
        /// </summary>
        [Serializable]
        public class GenericVuforiaConfiguration
        {
            /// <summary>
            /// The user's script that holds the licence key, found by name; its method is kept from
            /// stripping because it is only called by name.
            /// </summary>
            const string LICENSE_CLASS_NAME = "VuforiaLicense";
            const string LICENSE_METHOD_NAME = "GetLicenseKey";

            /// <summary>
            /// Raised with the current and the new factor when the virtual scene scale changes.
            /// </summary>
            public static event Action<float, float> VirtualSceneScaleFactorUpdated;

            [SerializeField] string mLicenseKey = "";
            [SerializeField] string mUfoLicenseKey = "";
            [SerializeField] bool mDelayedInitialization = false;
            [SerializeField] CameraMode mCameraDeviceMode = CameraMode.MODE_DEFAULT;
            [SerializeField] FocusMode mCameraFocusMode = FocusMode.FOCUS_MODE_CONTINUOUSAUTO;
            [SerializeField] int mMaxSimultaneousImageTargets = 1;
            [SerializeField] bool mContinuousModelTargetSearch = false;
            [SerializeField] float mVirtualSceneScaleFactor = 1.0f;
            [SerializeField] LogLevel mLogLevel = LogLevel.ALL;

            /// <summary>
            /// The key set in this configuration or, when none is set, the key that the
            /// application's VuforiaLicense script returns.
            /// </summary>
            public string LicenseKey => !string.IsNullOrEmpty(mLicenseKey) ? mLicenseKey : GetApplicationLicenseKey();

            /// <summary>
            /// A licence key in encoded form, used when no plain key is found.
            /// </summary>
            public string UfoLicenseKey => mUfoLicenseKey;

            /// <summary>
            /// When set, the engine is not initialized at start-up; the application calls
            /// VuforiaApplication.Instance.Initialize itself.
            /// </summary>
            public bool DelayedInitialization => mDelayedInitialization;

            public CameraMode CameraDeviceMode => mCameraDeviceMode;

            public FocusMode CameraFocusMode => mCameraFocusMode;

            public int MaxSimultaneousImageTargets => mMaxSimultaneousImageTargets;

            public bool ContinuousModelTargetSearch => mContinuousModelTargetSearch;

            /// <summary>
            /// Scene units per meter: poses from the engine are multiplied by it.
            /// </summary>
            public float VirtualSceneScaleFactor => mVirtualSceneScaleFactor;

            public LogLevel LogLevel => mLogLevel;

            /// <summary>
            /// Sets the scale factor back to 1, for devices that scale the scene themselves.
            /// </summary>
            public void DisableVirtualSceneScale()
            {
                var currentFactor = mVirtualSceneScaleFactor;
                if (currentFactor == 1.0f)
                {
                    return;
                }

                mVirtualSceneScaleFactor = 1.0f;
                VirtualSceneScaleFactorUpdated?.Invoke(currentFactor, mVirtualSceneScaleFactor);
            }

            /// <summary>
            /// Calls the static GetLicenseKey of the first VuforiaLicense class found in the loaded
            /// assemblies; gives an empty key if there is none.
            /// </summary>
            static string GetApplicationLicenseKey()
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var method = assembly.GetType(LICENSE_CLASS_NAME, false)?.GetMethod(LICENSE_METHOD_NAME,
                        BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (method != null && method.ReturnType == typeof(string))
                    {
                        return (string)method.Invoke(null, null) ?? string.Empty;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Device tracking settings.
        /// </summary>
        [Serializable]
        public class DeviceTrackerConfiguration
        {
            [SerializeField] bool mAutoInitAndStartTracker = true;
            [SerializeField] bool mUseThirdPartySeethroughEyewear = false;

            /// <summary>
            /// Whether device tracking starts with the engine.
            /// </summary>
            public bool AutoInitAndStartTracker => mAutoInitAndStartTracker;

            public bool UseThirdPartySeethroughEyewear => mUseThirdPartySeethroughEyewear;
        }

        /// <summary>
        /// Which source feeds the engine in the editor's play mode.
        /// </summary>
        [Serializable]
        public class PlayModeConfiguration
        {
            [SerializeField] PlayModeType mPlayModeType = PlayModeType.WEBCAM;
            [SerializeField] string mSequencePath = "";

            public PlayModeType PlayModeType => mPlayModeType;

            /// <summary>
            /// The recording played back in RECORDING play mode.
            /// </summary>
            public string SequencePath => mSequencePath;
        }

        /// <summary>
        /// Settings of the video background that shows the camera image.
        /// </summary>
        [Serializable]
        public class VideoBackgroundConfiguration
        {
            [SerializeField] Shader mVideoBackgroundShader = null;
            [SerializeField] int mNumDivisions = 2;
            [SerializeField] bool mVideoBackgroundEnabled = true;

            /// <summary>
            /// The shader of textures shown unlit.
            /// </summary>
            public Shader unlitShader;

            public Shader VideoBackgroundShader
            {
                get => mVideoBackgroundShader;
                set => mVideoBackgroundShader = value;
            }

            /// <summary>
            /// The number of divisions of the video background mesh along each side.
            /// </summary>
            public int NumDivisions
            {
                get => mNumDivisions;
                set => mNumDivisions = value;
            }

            public bool VideoBackgroundEnabled => mVideoBackgroundEnabled;
        }

        /// <summary>
        /// Shaders of the materials the SDK creates at runtime.
        /// </summary>
        [Serializable]
        public class ShaderConfiguration
        {
            [SerializeField] Shader mDepthMaskShader = null;
            [SerializeField] Shader mOutlineShader = null;
            [SerializeField] Shader mUnlitTransparentShader = null;

            public Shader DepthMaskShader
            {
                get => mDepthMaskShader;
                set => mDepthMaskShader = value;
            }

            public Shader OutlineShader
            {
                get => mOutlineShader;
                set => mOutlineShader = value;
            }

            public Shader UnlitTransparentShader
            {
                get => mUnlitTransparentShader;
                set => mUnlitTransparentShader = value;
            }
        }

        /// <summary>
        /// The register of materials and prefabs used at runtime.
        /// </summary>
        [Serializable]
        public class RuntimeResourcesConfiguration
        {
            [SerializeField] VuforiaRuntimeResourcesRegister mRegister = null;

            /// <summary>
            /// The register set in this configuration or, when none is set, the one of the render
            /// pipeline in use.
            /// </summary>
            public VuforiaRuntimeResourcesRegister Register
            {
                get => mRegister != null ? mRegister : VuforiaRuntimeResourcesRegister.SourceRegister;
                set => mRegister = value;
            }
        }

        /// <summary>
        /// Settings of the webcam used in play mode.
        /// </summary>
        [Serializable]
        public class WebCamConfiguration
        {
            [SerializeField] int mRenderTextureLayer = 30;
            [SerializeField] string mDeviceNameSetInEditor = "";

            /// <summary>
            /// The layer the webcam image is rendered on.
            /// </summary>
            public int RenderTextureLayer => mRenderTextureLayer;

            public string DeviceNameSetInEditor => mDeviceNameSetInEditor;
        }

        #endregion // NESTED

        #region PROPERTIES

        /// <summary>
        /// The asset's name in Resources.
        /// </summary>
        const string CONFIGURATION_RESOURCE_NAME = "VuforiaConfiguration";

        static VuforiaConfiguration sInstance;

        /// <summary>
        /// The configuration in use, loaded on first access. Setting it to null makes the next
        /// access load it again.
        /// </summary>
        public static VuforiaConfiguration Instance
        {
            get { return sInstance ?? (sInstance = Load()); }
            internal set { sInstance = value; }
        }

        [SerializeField] GenericVuforiaConfiguration mVuforia = new GenericVuforiaConfiguration();
        [SerializeField] DeviceTrackerConfiguration mDeviceTracker = new DeviceTrackerConfiguration();
        [SerializeField] PlayModeConfiguration mPlayMode = new PlayModeConfiguration();
        [SerializeField] VideoBackgroundConfiguration mVideoBackground = new VideoBackgroundConfiguration();
        [SerializeField] ShaderConfiguration mShaders = new ShaderConfiguration();
        [SerializeField] RuntimeResourcesConfiguration mRuntimeResources = new RuntimeResourcesConfiguration();
        [SerializeField] WebCamConfiguration mWebCam = new WebCamConfiguration();

        public GenericVuforiaConfiguration Vuforia => mVuforia;

        public DeviceTrackerConfiguration DeviceTracker => mDeviceTracker;

        public PlayModeConfiguration PlayMode => mPlayMode;

        public VideoBackgroundConfiguration VideoBackground => mVideoBackground;

        public ShaderConfiguration Shaders => mShaders;

        public RuntimeResourcesConfiguration RuntimeResources => mRuntimeResources;

        public WebCamConfiguration WebCam => mWebCam;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        /// <summary>
        /// Loads the configuration asset from Resources, or makes one with the default settings
        /// when the application has none, and fills the shaders, values and, in play mode, the
        /// simulator's editor preferences left empty.
        /// </summary>
        public static VuforiaConfiguration Load()
        {
            var configuration = Resources.Load<VuforiaConfiguration>(CONFIGURATION_RESOURCE_NAME);
            if (configuration == null)
            {
                configuration = CreateInstance<VuforiaConfiguration>();
            }

            var defaultProvider = new ConfigDefaultProvider();
            new DefaultConfigValidator(configuration, defaultProvider).ValidateAll();
            // The simulator reads its key bindings and speeds from editor preferences; those not
            // set get their defaults.
            if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                new SimulatorEditorPrefsProperty(configuration, defaultProvider).Validate();
            }

            return configuration;
        }

        #endregion // PUBLIC_METHODS
    }
}
