// Stand-in for Unity: Application, Screen, QualitySettings and SleepTimeout, which report what the host set.
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// The application's environment as the host set it (see Player's settings).
    /// </summary>
    public static class Application
    {
        public static RuntimePlatform platform => Player.Platform;

        public static bool isEditor => Player.IsEditor;

        /// <summary>True while the player runs (from Player.Start until Player.Quit).</summary>
        public static bool isPlaying => Player.IsRunning;

        public static bool runInBackground { get; set; }

        public static string dataPath => Player.DataPath;

        /// <summary>The folder of the files that ship with the application as they are.</summary>
        public static string streamingAssetsPath => Player.StreamingAssetsPath;

        /// <summary>A folder for files kept between runs; it is created when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Player.PersistentDataPath);
                return Player.PersistentDataPath;
            }
        }

        public static string unityVersion => "2022.3.0f1";

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return Player.IsGranted(mode);
        }

        /// <summary>
        /// Asks the user; the host answered beforehand (Player.SetPermission), so the returned
        /// operation is already complete and HasUserAuthorization tells the answer.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }
    }

    public static class Screen
    {
        public static int width => Player.ScreenWidth;

        public static int height => Player.ScreenHeight;

        public static ScreenOrientation orientation => Player.Orientation;

        /// <summary>Seconds of inactivity before the screen dims, or a SleepTimeout constant.</summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel => Player.DeviceModel;

        public static bool supportsGeometryShaders => Player.SupportsGeometryShaders;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static ColorSpace activeColorSpace => Player.ColorSpace;
    }
}
