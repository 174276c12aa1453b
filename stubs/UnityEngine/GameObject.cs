// Stand-in for Unity: GameObject, a named, layered object in a scene that holds a Transform and components.
using System;
using System.Collections.Generic;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds components, a Transform first. Adding a component to an active GameObject sends its
    /// Awake and OnEnable before AddComponent returns; SetActive sends OnEnable/OnDisable to the
    /// components of the hierarchy whose active state changes.
    /// </summary>
    public sealed class GameObject : Object
    {
        readonly List<Component> mComponents = new List<Component>();
        readonly Transform mTransform;
        bool mActiveSelf = true;
        string mSceneName;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            mSceneName = Player.ActiveSceneName;
            mTransform = (Transform)Component.Create(typeof(Transform), this);
            mComponents.Add(mTransform);
            Player.Register(this);
        }

        #region PROPERTIES

        public Transform transform => mTransform;

        public int layer { get; set; }

        /// <summary>The object's tag; Camera.main looks for "MainCamera".</summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => mActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = mTransform.parent;
                return mActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// The scene the object is in; its name is empty for an object built outside any scene,
        /// as a prefab asset is.
        /// </summary>
        public Scene scene
        {
            get
            {
                Transform root = mTransform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return new Scene(root.gameObject.mSceneName);
            }
        }

        internal List<Component> Components => mComponents;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), true);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in mComponents)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform current = mTransform; current != null; current = current.parent)
            {
                if (current.gameObject.activeInHierarchy)
                {
                    T found = current.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>
        /// The components of this object and its descendants, depth first; objects inactive in the
        /// hierarchy are left out unless includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectComponents(includeInactive, result);
            return result.ToArray();
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            mActiveSelf = value;
            if (wasActive != activeInHierarchy)
            {
                PropagateActivation(!wasActive);
            }
        }

        /// <summary>
        /// A GameObject named after the primitive with a mesh, a renderer and a collider: a unit
        /// cube with a BoxCollider, or a unit quad in the XY plane with a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Mesh mesh = PrimitiveMeshes.Create(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            else
            {
                go.AddComponent<MeshCollider>().sharedMesh = mesh;
            }
            return go;
        }

        /// <summary>
        /// The first GameObject active in the hierarchy with that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.GameObjects)
            {
                if (!go.IsDestroyed && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        /// <summary>
        /// Adds a component of the type, first adding the components its RequireComponent
        /// attributes ask for. With sendMessages, an active GameObject's new component gets Awake and
        /// OnEnable at once.
        /// </summary>
        internal Component AddComponent(Type type, bool sendMessages)
        {
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract.");
                return null;
            }
            if (sendMessages)
            {
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (FindComponent(required.RequiredType) == null)
                    {
                        AddComponent(required.RequiredType, true);
                    }
                }
            }
            Component component = Component.Create(type, this);
            mComponents.Add(component);
            Player.Register(component);
            if (sendMessages && activeInHierarchy)
            {
                component.Activate();
            }
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            mComponents.Remove(component);
        }

        internal void MoveToScene(string sceneName)
        {
            mSceneName = sceneName;
        }

        /// <summary>
        /// Copies the active state without sending messages (used while making a copy).
        /// </summary>
        internal void SetActiveSelfSilently(bool value)
        {
            mActiveSelf = value;
        }

        /// <summary>
        /// Activates or deactivates the components of this object and of every descendant whose own
        /// active flag is set, parents before children.
        /// </summary>
        internal void PropagateActivation(bool active)
        {
            foreach (Component component in mComponents.ToArray())
            {
                if (component.IsDestroyed)
                {
                    continue;
                }
                if (active)
                {
                    component.Activate();
                }
                else
                {
                    component.Deactivate();
                }
            }
            foreach (Transform child in mTransform.Children.ToArray())
            {
                if (child.gameObject.mActiveSelf)
                {
                    child.gameObject.PropagateActivation(active);
                }
            }
        }

        Component FindComponent(Type type)
        {
            foreach (Component component in mComponents)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        void CollectComponents<T>(bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component component in mComponents)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in mTransform.Children)
            {
                child.gameObject.CollectComponents(includeInactive, result);
            }
        }

        #endregion // INTERNAL_METHODS
    }
}
