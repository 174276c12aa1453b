// Stand-in for Unity: the copying behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy as Unity's serialization does: every GameObject (name,
    /// layer, active flag, hide flags), every Transform's local pose, and every component with its
    /// serialized fields (public or [SerializeField], not [NonSerialized], not readonly; the
    /// stand-in's own components are copied whole). References to objects inside the copied
    /// hierarchy point to their copies, other references are kept; arrays, lists and
    /// [Serializable] classes are copied; anything else keeps the value its constructor gave.
    /// Awake and OnEnable run once the whole copy is made.
    /// </summary>
    static class ObjectCopier
    {
        const int MAX_DEPTH = 10;

        const BindingFlags DECLARED_FIELDS =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Copy(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (original is Component component)
            {
                source = component.gameObject;
            }
            if (source == null)
            {
                return original.CopyAsset();
            }

            var copies = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, copies);
            copy.name = source.name + "(Clone)";
            if (parent == null)
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            else
            {
                copy.transform.AttachSilently(parent);
            }
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyComponentFields(from, (Component)pair.Value, copies);
                }
            }
            if (copy.activeInHierarchy)
            {
                copy.PropagateActivation(true);
            }
            return copies[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) {
                layer = source.layer, tag = source.tag, hideFlags = source.hideFlags
            };
            copy.SetActiveSelfSilently(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.Components)
            {
                if (!(component is Transform) && !component.IsDestroyed)
                {
                    copies[component] = copy.AddComponent(component.GetType(), false);
                }
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, copies);
                childCopy.transform.AttachSilently(copy.transform);
            }
            return copy;
        }

        static void CopyComponentFields(Component from, Component to, Dictionary<Object, Object> copies)
        {
            to.hideFlags = from.hideFlags;
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool ownType = type.Assembly == typeof(Object).Assembly;
                if (ownType && type == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(DECLARED_FIELDS))
                {
                    if ((ownType || IsSerialized(field)) &&
                        TryCopyValue(field.GetValue(from), copies, 0, out object value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) &&
                   !field.IsDefined(typeof(NonSerializedAttribute), false) &&
                   !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType);
        }

        static bool TryCopyValue(object value, Dictionary<Object, Object> copies, int depth, out object copy)
        {
            copy = value;
            // A null field of a [Serializable] class stays null here, while Unity's serializer
            // gives such a field a new default instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = copies.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), copies, depth + 1, out object element))
                    {
                        newArray.SetValue(element, i);
                    }
                }
                copy = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    newList.Add(TryCopyValue(item, copies, depth + 1, out object element) ? element : null);
                }
                copy = newList;
                return true;
            }
            if (depth < MAX_DEPTH && type.IsDefined(typeof(SerializableAttribute), false) &&
                type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
            {
                // The copy keeps the value's runtime type; Unity, without [SerializeReference],
                // serializes such a field as its declared type, so a derived instance comes back
                // as the base class.
                object instance = type.GetConstructor(DECLARED_FIELDS, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
                {
                    foreach (FieldInfo field in current.GetFields(DECLARED_FIELDS))
                    {
                        if (IsSerialized(field) &&
                            TryCopyValue(field.GetValue(value), copies, depth + 1, out object fieldValue))
                        {
                            field.SetValue(instance, fieldValue);
                        }
                    }
                }
                copy = instance;
                return true;
            }
            return false;
        }
    }
}
