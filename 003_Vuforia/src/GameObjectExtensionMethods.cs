using System;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Utility functions which extend the functionality of the GameObject and Transform classes.
    /// </summary>
    internal static class GameObjectExtensionMethods
    {
        public static GameObject SetPosition(this GameObject go, Vector3 position)
        {
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Children are visited depth-first and each child's descendants are handled before the
        /// child itself; the root itself is never passed to the action.
        /// </summary>
        public static void ApplyToAllChildrenRecursive(this Transform root, Action<Transform> action)
        {
            // Changing the child list inside the action while this loop runs can break the
            // enumeration.
            foreach (Transform child in root)
            {
                child.ApplyToAllChildrenRecursive(action);
                action.Invoke(child);
            }
        }
    }
}
