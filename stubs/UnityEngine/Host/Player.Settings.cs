// Stand-in for Unity: the host's part, the values Unity would take from the device, the build and the user.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Host
{
    /// <summary>
    /// The values the host sets, which Application, Screen, QualitySettings, Input, Resources and
    /// the permission APIs report. Reset puts back the plain defaults: a Linux player (not the
    /// editor) with a 1920x1080 landscape screen, gamma colour space, every permission granted,
    /// no input, no resources and no webcam.
    /// </summary>
    public static partial class Player
    {
        static readonly HashSet<KeyCode> sHeldKeys = new HashSet<KeyCode>();
        static readonly Dictionary<int, int> sMouseButtonDownFrames = new Dictionary<int, int>();
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> sPermissions = new Dictionary<string, bool>();
        static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>();

        static Player()
        {
            ResetSettings();
            FindPluginsByTheirPlatformNames();
        }

        #region SETTINGS

        /// <summary>Application.isEditor: whether the player plays in the editor.</summary>
        public static bool IsEditor { get; set; }

        /// <summary>Application.platform.</summary>
        public static RuntimePlatform Platform { get; set; }

        /// <summary>Screen.width and the cameras' pixel width.</summary>
        public static int ScreenWidth { get; set; }

        /// <summary>Screen.height and the cameras' pixel height.</summary>
        public static int ScreenHeight { get; set; }

        /// <summary>Screen.orientation.</summary>
        public static ScreenOrientation Orientation { get; set; }

        /// <summary>QualitySettings.activeColorSpace.</summary>
        public static ColorSpace ColorSpace { get; set; }

        /// <summary>Application.dataPath; by default the folder "Data" beside the program.</summary>
        public static string DataPath { get; set; }

        /// <summary>Application.streamingAssetsPath; by default "StreamingAssets" in the data folder.</summary>
        public static string StreamingAssetsPath { get; set; }

        /// <summary>SystemInfo.deviceModel.</summary>
        public static string DeviceModel { get; set; }

        /// <summary>SystemInfo.supportsGeometryShaders.</summary>
        public static bool SupportsGeometryShaders { get; set; }

        /// <summary>Application.persistentDataPath; by default a folder under the temp folder.</summary>
        public static string PersistentDataPath { get; set; }

        /// <summary>Input.mousePosition, in pixels.</summary>
        public static Vector3 MousePosition { get; set; }

        /// <summary>The touches Input.touchCount and Input.GetTouch report.</summary>
        public static Touch[] Touches { get; set; }

        /// <summary>Debug messages as they are logged: the level (Log, Warning, Error, Exception) and the text.</summary>
        public static event Action<string, string> Logged;

        #endregion // SETTINGS

        #region PUBLIC_METHODS

        /// <summary>Holds or releases a key for Input.GetKey.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                sHeldKeys.Add(key);
            }
            else
            {
                sHeldKeys.Remove(key);
            }
        }

        /// <summary>
        /// Holds or releases a mouse button (0 left, 1 right, 2 middle). A button pressed between
        /// frames counts as pressed down in the next frame.
        /// </summary>
        public static void SetMouseButton(int button, bool held)
        {
            if (!held)
            {
                sMouseButtonDownFrames.Remove(button);
            }
            else if (!sMouseButtonDownFrames.ContainsKey(button))
            {
                sMouseButtonDownFrames[button] = FrameCount + 1;
            }
        }

        /// <summary>Sets the value Input.GetAxis reports for the axis, e.g. "Mouse X".</summary>
        public static void SetAxis(string axisName, float value)
        {
            sAxes[axisName] = value;
        }

        /// <summary>Grants or denies an Android permission, e.g. UnityEngine.Android.Permission.Camera.</summary>
        public static void SetPermission(string androidPermission, bool granted)
        {
            sPermissions[androidPermission] = granted;
        }

        /// <summary>Grants or denies a user authorization (iOS).</summary>
        public static void SetPermission(UserAuthorization mode, bool granted)
        {
            sPermissions[AuthorizationKey(mode)] = granted;
        }

        /// <summary>Makes an asset loadable with Resources.Load at the path (without extension).</summary>
        public static void AddResource(string path, Object asset)
        {
            sResources[path] = asset;
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        internal static bool IsKeyHeld(KeyCode key)
        {
            return sHeldKeys.Contains(key);
        }

        internal static bool IsMouseButtonHeld(int button)
        {
            return sMouseButtonDownFrames.TryGetValue(button, out int frame) && frame <= FrameCount;
        }

        internal static bool IsMouseButtonDown(int button)
        {
            return sMouseButtonDownFrames.TryGetValue(button, out int frame) && frame == FrameCount;
        }

        internal static float GetAxis(string axisName)
        {
            return sAxes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        internal static bool IsGranted(string androidPermission)
        {
            return !sPermissions.TryGetValue(androidPermission, out bool granted) || granted;
        }

        internal static bool IsGranted(UserAuthorization mode)
        {
            return IsGranted(AuthorizationKey(mode));
        }

        internal static Object FindResource(string path)
        {
            return sResources.TryGetValue(path, out Object asset) ? asset : null;
        }

        internal static void Log(string level, string message)
        {
            Console.WriteLine("[" + level + "] " + message);
            Logged?.Invoke(level, message);
        }

        #endregion // INTERNAL_METHODS

        #region PRIVATE_METHODS

        static string AuthorizationKey(UserAuthorization mode)
        {
            return "UserAuthorization." + mode;
        }

        static void ResetSettings()
        {
            IsEditor = false;
            Platform = RuntimePlatform.LinuxPlayer;
            ScreenWidth = 1920;
            ScreenHeight = 1080;
            Orientation = ScreenOrientation.LandscapeLeft;
            ColorSpace = ColorSpace.Gamma;
            DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
            StreamingAssetsPath = Path.Combine(DataPath, "StreamingAssets");
            DeviceModel = "PC";
            SupportsGeometryShaders = true;
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer", "PersistentData");
            MousePosition = Vector3.zero;
            Touches = new Touch[0];
            Logged = null;
            Application.runInBackground = false;
            // The system's own sleep timeout, until the code sets one.
            Screen.sleepTimeout = -2;
            sHeldKeys.Clear();
            sMouseButtonDownFrames.Clear();
            sAxes.Clear();
            sPermissions.Clear();
            sResources.Clear();
            sWebCams.Clear();
        }

        #endregion // PRIVATE_METHODS
    }
}
