using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia.Internal.Utility;
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia
{
    /// <summary>
    /// Answers what the code asks about the running player: play mode and its source, device and
    /// platform, the scene, and where files are found.
    /// </summary>
    internal static class VuforiaRuntimeUtilities
    {
        #region NESTED

        /// <summary>
        /// The driver libraries that feed the engine in play mode.
        /// </summary>
        internal enum DriverType
        {
            FILE_DRIVER,
            UNITY_DRIVER
        }

        internal static class GlobalVars
        {
            internal const string GROUND_PLANE_SMART_TERRAIN_ERROR =
                "Anchors are not available: the engine is not initialized, or device tracking is not supported on this device.";
        }

        #endregion // NESTED

        #region PROPERTIES

        const string FILE_DRIVER_LIBRARY = "FileDriver";
        const string UNITY_DRIVER_LIBRARY = "UnityDriver";
        const string MAGIC_LEAP_DEVICE_MODEL = "Magic Leap";
        static readonly string[] sImageExtensions = { ".png", ".jpg" };
        const string MODEL_TARGET_MODELS_PATH = "Editor/Vuforia/ModelTargetModels";
        const string MODEL_EXTENSION = ".glb";

        internal static IRuntimeEnvironment RuntimeEnvironment { get; } = new Internal.Utility.RuntimeEnvironment();

        /// <summary>
        /// The screen orientation; the editor counts as landscape left.
        /// </summary>
        internal static ScreenOrientation ScreenOrientation => RuntimeEnvironment.ScreenOrientation();

        #endregion // PROPERTIES

        #region PLAY_MODE

        /// <summary>
        /// True while the editor plays the scene.
        /// </summary>
        internal static bool IsPlayMode()
        {
            return RuntimeEnvironment.IsPlayMode();
        }

        internal static bool IsWebCamPlayMode()
        {
            return IsPlayModeOfType(PlayModeType.WEBCAM);
        }

        internal static bool IsSimulatorPlayMode()
        {
            return IsPlayModeOfType(PlayModeType.SIMULATOR);
        }

        internal static bool IsRecordingPlayMode()
        {
            return IsPlayModeOfType(PlayModeType.RECORDING);
        }

        static bool IsPlayModeOfType(PlayModeType playModeType)
        {
            return IsPlayMode() && VuforiaConfiguration.Instance.PlayMode.PlayModeType == playModeType;
        }

        #endregion // PLAY_MODE

        #region PLATFORM

        /// <summary>
        /// True outside play mode when the scene uses AR Foundation for camera and tracking.
        /// </summary>
        internal static bool IsARFoundationScene()
        {
            return RuntimeEnvironment.IsARFoundation();
        }

        internal static bool IsWSARuntime()
        {
            return Application.platform == RuntimePlatform.WSAPlayerX86 ||
                   Application.platform == RuntimePlatform.WSAPlayerX64 ||
                   Application.platform == RuntimePlatform.WSAPlayerARM;
        }

        /// <summary>
        /// A holographic headset running the Windows runtime.
        /// </summary>
        internal static bool IsHoloLensDevice()
        {
            return IsWSARuntime() && UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsHolographicDevice();
        }

        internal static bool IsMagicLeapDevice()
        {
            return Application.platform == RuntimePlatform.Android &&
                   SystemInfo.deviceModel.StartsWith(MAGIC_LEAP_DEVICE_MODEL);
        }

        /// <summary>
        /// Whether the SDK is turned on in the player settings.
        /// </summary>
        internal static bool IsVuforiaEnabled()
        {
            return PlayModeEditorUtility.Instance.IsVuforiaEnabledInPlayerSettings();
        }

        /// <summary>
        /// The name of a driver library as the engine loads it on the machine running play mode.
        /// </summary>
        internal static string GetDriverLibraryPath(DriverType driverType)
        {
            var libraryName = driverType == DriverType.FILE_DRIVER ? FILE_DRIVER_LIBRARY : UNITY_DRIVER_LIBRARY;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return libraryName + ".dll";
            }

            return "lib" + libraryName + (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? ".dylib" : ".so");
        }

        #endregion // PLATFORM

        #region SCENE

        /// <summary>
        /// Whether the loaded scenes hold any component of the SDK.
        /// </summary>
        internal static bool AreVuforiaMonoBehavioursInScene()
        {
            return Object.FindObjectsOfType<VuforiaMonoBehaviour>().Length > 0;
        }

        /// <summary>
        /// Adds a VuforiaBehaviour to the main camera after a scene has loaded, when the scene uses
        /// components of the SDK and none of them is a VuforiaBehaviour.
        /// </summary>
        internal static void AttachVuforiaToMainCamera(Scene scene, LoadSceneMode mode)
        {
            if (!AreVuforiaMonoBehavioursInScene() || VuforiaBehaviour.Instance != null)
            {
                return;
            }

            var mainCamera = Camera.main;
            if (mainCamera == null)
            {
                Log.Warning("The scene uses the SDK but has no main camera to add a VuforiaBehaviour to.");
                return;
            }

            mainCamera.gameObject.AddComponent<VuforiaBehaviour>();
        }

        /// <summary>
        /// A prefab asset belongs to no scene.
        /// </summary>
        internal static bool IsPrefab(GameObject gameObject)
        {
            return !gameObject.scene.IsValid();
        }

        #endregion // SCENE

        #region PATHS

        /// <summary>
        /// A relative path is taken as relative to the application's StreamingAssets folder, where
        /// the databases ship.
        /// </summary>
        internal static string GetStoragePath(string path)
        {
            return Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path);
        }

        /// <summary>
        /// The path of a preview image with the extension of the file that exists; png when none
        /// does.
        /// </summary>
        internal static string GetImagePathWithExtension(string pathWithoutExtension)
        {
            foreach (var extension in sImageExtensions)
            {
                if (File.Exists(pathWithoutExtension + extension))
                {
                    return pathWithoutExtension + extension;
                }
            }

            return pathWithoutExtension + sImageExtensions[0];
        }

        /// <summary>
        /// The path of the model extracted from a model target database for the previews, relative
        /// to the project's Assets folder, or absolute when asked.
        /// </summary>
        internal static string GetModelPath(string dataSetName, string targetName, bool absolute)
        {
            var relativePath = PosixPath.Join(MODEL_TARGET_MODELS_PATH, dataSetName, targetName + MODEL_EXTENSION);
            return absolute ? PosixPath.Join(Application.dataPath, relativePath) : relativePath;
        }

        #endregion // PATHS

        #region LICENSE

        /// <summary>
        /// The licence key in the encoded form is not decoded here, so it gives no key.
        /// </summary>
        internal static string DecodeUfoLicenseKey(string encodedKey)
        {
            return string.Empty;
        }

        #endregion // LICENSE
    }
}
