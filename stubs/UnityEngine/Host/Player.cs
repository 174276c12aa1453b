// Stand-in for Unity: the host's part, which Unity itself plays: start the player, load scenes, run frames, pause and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Host
{
    /// <summary>
    /// The player loop that a program (or a test) drives in place of Unity:
    /// <code>
    /// Player.Reset();                                  // a fresh player
    /// Player.IsEditor = false;                         // host-set values, see Player.Settings
    /// Player.Start("Main", () => new GameObject("Camera").AddComponent&lt;Camera&gt;());
    /// Player.RunFrame();                               // Start, Update, coroutines, LateUpdate...
    /// Player.Quit();                                   // every object is destroyed
    /// </code>
    /// </summary>
    public static partial class Player
    {
        internal const string DontDestroyOnLoadSceneName = "DontDestroyOnLoad";

        const BindingFlags DECLARED_INSTANCE_METHODS =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> sGameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Object> sPendingDestroy = new List<Object>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

        #region PROPERTIES

        /// <summary>True from Start until Quit (Application.isPlaying).</summary>
        public static bool IsRunning { get; private set; }

        /// <summary>The number of frames run so far.</summary>
        public static int FrameCount { get; private set; }

        internal static float Time { get; private set; }

        internal static float DeltaTime { get; private set; }

        /// <summary>The scene new GameObjects go to; empty before the first scene is loaded.</summary>
        internal static string ActiveSceneName { get; private set; } = string.Empty;

        internal static List<GameObject> GameObjects => sGameObjects;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        /// <summary>
        /// Starts the player: runs the [RuntimeInitializeOnLoadMethod(BeforeSceneLoad)] methods of
        /// the loaded assemblies, loads the first scene (buildScene creates its objects), then runs
        /// the AfterSceneLoad methods.
        /// </summary>
        public static void Start(string sceneName, Action buildScene)
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("The player is already running.");
            }
            IsRunning = true;
            RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadScene(sceneName, buildScene);
            RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>
        /// Loads a scene built in code. Single first destroys the objects of the loaded scenes (not
        /// those kept with DontDestroyOnLoad, nor those built outside any scene); buildScene then
        /// creates the new scene's objects, whose Awake and OnEnable run as they are added; last,
        /// SceneManager.sceneLoaded is raised. Additive keeps the scenes and the active scene.
        /// </summary>
        public static void LoadScene(string sceneName, Action buildScene, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Start the player before loading a scene.");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in sGameObjects.ToArray())
                {
                    string scene = go.scene.name;
                    if (go.transform.parent == null && scene.Length > 0 && scene != DontDestroyOnLoadSceneName)
                    {
                        DestroyNow(go);
                    }
                }
            }

            string previousScene = ActiveSceneName;
            ActiveSceneName = sceneName;
            buildScene?.Invoke();
            if (mode == LoadSceneMode.Additive && previousScene.Length > 0)
            {
                ActiveSceneName = previousScene;
            }
            SceneManager.RaiseSceneLoaded(new Scene(sceneName), mode);
        }

        /// <summary>
        /// Runs one frame of deltaTime seconds: Start for the components enabled since, Update,
        /// the coroutines, the callbacks posted to the main thread, LateUpdate, OnRenderObject,
        /// the coroutines waiting for the end of the frame, then the objects given to Destroy
        /// are destroyed.
        /// </summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Start the player before running frames.");
            }
            FrameCount++;
            DeltaTime = deltaTime;
            Time += deltaTime;

            foreach (MonoBehaviour behaviour in sBehaviours.ToArray())
            {
                if (!behaviour.IsDestroyed && !behaviour.IsStarted && behaviour.IsAwake && behaviour.isActiveAndEnabled)
                {
                    behaviour.IsStarted = true;
                    SendMessage(behaviour, "Start");
                }
            }
            SendToStarted("Update");
            RunCoroutines(false);
            RunPostedCallbacks();
            SendToStarted("LateUpdate");
            SendToStarted("OnRenderObject");
            RunCoroutines(true);
            DestroyPending();
        }

        /// <summary>
        /// Sends OnApplicationPause(paused) to the scripts of the active GameObjects.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in sBehaviours.ToArray())
            {
                if (!behaviour.IsDestroyed && behaviour.IsAwake && behaviour.gameObject.activeInHierarchy)
                {
                    SendMessage(behaviour, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>
        /// Ends the play session: every GameObject is destroyed, so OnDisable and OnDestroy run.
        /// </summary>
        public static void Quit()
        {
            if (!IsRunning)
            {
                return;
            }
            DestroyPending();
            foreach (GameObject go in sGameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            DestroyPending();
            IsRunning = false;
        }

        /// <summary>
        /// Forgets every object, coroutine, scene, resource, input and host setting, without any
        /// message, so that the next Start begins a fresh player.
        /// </summary>
        public static void Reset()
        {
            sGameObjects.Clear();
            sBehaviours.Clear();
            sPendingDestroy.Clear();
            sCoroutines.Clear();
            sMainThreadContext.Clear();
            IsRunning = false;
            FrameCount = 0;
            Time = 0f;
            DeltaTime = 0f;
            ActiveSceneName = string.Empty;
            SceneManager.ClearSceneLoaded();
            ResetSettings();
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        internal static void Register(GameObject go)
        {
            sGameObjects.Add(go);
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                sBehaviours.Add(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!sPendingDestroy.Contains(obj))
            {
                sPendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// Destroys at once. A GameObject goes with its hierarchy: first OnDisable for all of it,
        /// then OnDestroy for every component that had its Awake.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is Transform transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.name +
                               "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (obj is GameObject go)
            {
                var hierarchy = new List<GameObject>();
                CollectHierarchy(go, hierarchy);
                foreach (GameObject member in hierarchy)
                {
                    foreach (Component component in member.Components.ToArray())
                    {
                        component.Deactivate();
                    }
                }
                foreach (GameObject member in hierarchy)
                {
                    foreach (Component component in member.Components.ToArray())
                    {
                        DestroyComponent(component);
                    }
                }
                go.transform.DetachFromParent();
                foreach (GameObject member in hierarchy)
                {
                    member.MarkDestroyed();
                    sGameObjects.Remove(member);
                }
                return;
            }
            if (obj is Component single)
            {
                single.Deactivate();
                DestroyComponent(single);
                single.gameObject.RemoveComponent(single);
                return;
            }
            obj.MarkDestroyed();
        }

        /// <summary>
        /// Calls the message on a script by name, searching from its own class up to MonoBehaviour
        /// through every access level; an exception it throws is logged, as Unity does.
        /// </summary>
        internal static void SendMessage(Component component, string message)
        {
            SendMessage(component, message, null);
        }

        internal static void SendMessage(Component component, string message, object boolArgument)
        {
            if (!(component is MonoBehaviour))
            {
                return;
            }
            MethodInfo method = FindMessage(component.GetType(), message, boolArgument != null);
            if (method == null)
            {
                return;
            }
            try
            {
                InvokeOnMainThread(() => method.Invoke(component, boolArgument == null ? null : new[] { boolArgument }));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            sCoroutines.Add(coroutine);
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine coroutine in sCoroutines)
            {
                if (coroutine.Owner == owner)
                {
                    coroutine.Stop();
                }
            }
        }

        internal static void StopCoroutines(Component owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in sCoroutines)
            {
                if (coroutine.Owner == owner && coroutine.Routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        #endregion // INTERNAL_METHODS

        #region PRIVATE_METHODS

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in sBehaviours.ToArray())
            {
                if (!behaviour.IsDestroyed && behaviour.IsStarted && behaviour.isActiveAndEnabled)
                {
                    SendMessage(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Resumes the coroutines that were ready when the pass began; what they start or yield
        /// during the pass waits for a later one.
        /// </summary>
        static void RunCoroutines(bool endOfFrame)
        {
            Coroutine[] ready = sCoroutines.Where(c => c.IsReady(endOfFrame, FrameCount, Time)).ToArray();
            foreach (Coroutine coroutine in ready)
            {
                if (!coroutine.IsDone)
                {
                    InvokeOnMainThread(coroutine.Step);
                }
            }
            sCoroutines.RemoveAll(c => c.IsDone);
        }

        static void DestroyPending()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object[] batch = sPendingDestroy.ToArray();
                sPendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component.IsDestroyed)
            {
                return;
            }
            if (component.IsAwake)
            {
                SendMessage(component, "OnDestroy");
            }
            StopCoroutines(component);
            component.MarkDestroyed();
            if (component is MonoBehaviour behaviour)
            {
                sBehaviours.Remove(behaviour);
            }
        }

        static void CollectHierarchy(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.Children)
            {
                CollectHierarchy(child.gameObject, result);
            }
        }

        static MethodInfo FindMessage(Type type, string message, bool takesBool)
        {
            if (sMessages.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type current = type; found == null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                found = current.GetMethods(DECLARED_INSTANCE_METHODS).FirstOrDefault(m =>
                    m.Name == message && !m.IsAbstract && HasParameters(m, takesBool));
            }
            sMessages[(type, message)] = found;
            return found;
        }

        static bool HasParameters(MethodInfo method, bool takesBool)
        {
            ParameterInfo[] parameters = method.GetParameters();
            return takesBool
                ? parameters.Length == 1 && parameters[0].ParameterType == typeof(bool)
                : parameters.Length == 0;
        }

        /// <summary>
        /// Runs the static parameterless methods marked [RuntimeInitializeOnLoadMethod] with that
        /// load type, in every assembly that uses UnityEngine (referenced assemblies are loaded
        /// first, so that scripts not yet touched are found too).
        /// </summary>
        static void RunInitializeMethods(RuntimeInitializeLoadType loadType)
        {
            foreach (Assembly assembly in GetScriptAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(t => !t.ContainsGenericParameters))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public |
                                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute == null || attribute.loadType != loadType || method.GetParameters().Length != 0)
                        {
                            continue;
                        }
                        try
                        {
                            method.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                        }
                    }
                }
            }
        }

        static IEnumerable<Assembly> GetScriptAssemblies()
        {
            string unityName = typeof(Object).Assembly.GetName().Name;
            var seen = new Dictionary<string, Assembly>();
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (pending.Count > 0)
            {
                Assembly assembly = pending.Dequeue();
                string name = assembly.GetName().Name;
                if (seen.ContainsKey(name))
                {
                    continue;
                }
                seen[name] = assembly;
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (seen.ContainsKey(reference.Name) || IsFrameworkAssembly(reference.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception e) when (e is IOException || e is BadImageFormatException)
                    {
                        // An assembly that cannot be loaded holds no script to initialise.
                        seen[reference.Name] = null;
                    }
                }
            }
            return seen.Values.Where(a => a != null &&
                                          a.GetReferencedAssemblies().Any(r => r.Name == unityName));
        }

        static bool IsFrameworkAssembly(string name)
        {
            return name.StartsWith("System", StringComparison.Ordinal) ||
                   name.StartsWith("Microsoft", StringComparison.Ordinal) ||
                   name == "netstandard" || name == "mscorlib";
        }

        #endregion // PRIVATE_METHODS
    }
}
