// Stand-in for Unity: UnityEngine.Object, the root of the engine objects, with their identity and lifetime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null through == , != and
    /// the bool conversion, although the C# reference stays alive.
    /// </summary>
    public class Object
    {
        static int sNextInstanceId;

        int mInstanceId;
        string mName;
        bool mDestroyed;

        public Object()
        {
            mInstanceId = ++sNextInstanceId;
            mName = string.Empty;
        }

        #region PROPERTIES

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// True once the object is destroyed; such an object counts as null.
        /// </summary>
        internal bool IsDestroyed => mDestroyed;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null && !(other is Object))
            {
                return false;
            }
            return AreEqual(this, otherObject);
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object x, Object y)
        {
            return AreEqual(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !AreEqual(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        /// <summary>
        /// Destroys the object at the end of the current frame; until then it is still alive.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Player.ScheduleDestroy(obj);
            }
        }

        /// <summary>
        /// Destroys the object at once: OnDisable and OnDestroy run before this returns.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Player.DestroyNow(obj);
            }
        }

        /// <summary>
        /// Keeps the root GameObject of the target alive when another scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component component)
            {
                go = component.gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.MoveToScene(Player.DontDestroyOnLoadSceneName);
        }

        /// <summary>
        /// The first live object of the type, among GameObjects active in the hierarchy and their
        /// components; null when there is none.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Player.GameObjects)
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T goOfType)
                {
                    result.Add(goOfType);
                }
                foreach (Component component in go.Components)
                {
                    if (component is T componentOfType && !component.IsDestroyed)
                    {
                        result.Add(componentOfType);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Copies the object. A GameObject (or a component's GameObject) is copied with its whole
        /// hierarchy, its components and their serialized fields; the copy is named "(Clone)" and
        /// keeps the original's world pose.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCopier.Copy(original, null);
        }

        /// <summary>
        /// As Instantiate(original), with the copy made a child of parent that keeps the
        /// original's local pose.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCopier.Copy(original, parent);
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.mDestroyed;
        }

        internal virtual string GetName()
        {
            return mName;
        }

        internal virtual void SetName(string value)
        {
            mName = value;
        }

        internal void MarkDestroyed()
        {
            mDestroyed = true;
        }

        /// <summary>
        /// A copy of an asset (a mesh, a material, a texture): the same field values with arrays
        /// and lists copied, and an identity of its own.
        /// </summary>
        internal Object CopyAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.mInstanceId = ++sNextInstanceId;
            copy.mDestroyed = false;
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is Array array)
                    {
                        field.SetValue(copy, array.Clone());
                    }
                    else if (value is IList && value.GetType().IsGenericType)
                    {
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
            return copy;
        }

        static bool AreEqual(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        #endregion // INTERNAL_METHODS
    }
}
