// Stand-in for Unity: SceneManager and Scene; a scene is what the host builds with Player.LoadScene.
using System;
using UnityEngine.Events;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>
    /// A loaded scene, known by its name; GameObjects built outside any scene have an empty one.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name ?? string.Empty;
        }

        public string name { get; }

        /// <summary>False for the scene of an object built outside any scene (a prefab asset).</summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(name);
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Raised after each Player.LoadScene (the first scene of Player.Start too), once the
        /// scene's objects have had Awake and OnEnable, before their Start.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Calls every handler; an exception one throws is logged and the others still run.
        /// </summary>
        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null)
            {
                return;
            }
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void ClearSceneLoaded()
        {
            sceneLoaded = null;
        }
    }
}
