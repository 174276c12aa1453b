#if WINDOWS_10
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class centralizes resource loading logic in one location and separates the Resource loading APIs.
    /// </summary>
    internal static class PreviewResourceLoader
    {
        static IPreviewResourceLoader sLoader;

        internal static void Initialize(IPreviewResourceLoader loader)
        {
            sLoader = loader;
        }

        internal static T LoadResourceAtPath<T>(string path) where T : UnityEngine.Object
        {
            if (sLoader == null)
            {
                return null;
            }
            return sLoader.LoadResourceAtPath<T>(path);
        }

        internal static string GetGlobalUtilityResource(string value)
        {
            return sLoader?.GetGlobalUtilityResource(value);
        }

        internal static ConfigData LoadConfigData(string datasetName, string targetName)
        {
            return sLoader?.LoadConfigData(datasetName, targetName);
        }
    }
}
#endif
