// Stand-in for Unity: Resources, the assets a build ships under Resources folders.
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Loads the assets the host registered with Player.AddResource.
    /// </summary>
    public static class Resources
    {
        /// <summary>The asset at the path when it is of type T, otherwise null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return Player.FindResource(path) as T;
        }

        /// <summary>
        /// The registered assets stay loaded, so there is nothing to unload; the operation is
        /// complete when it is returned.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
