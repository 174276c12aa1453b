/*
 * Collects components of type T from a component's descendants while leaving out any that sit on
 * the component's own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Utility.ExtensionMethods
{
    internal static class UnityComponentExtensions
    {
        public static T[] GetComponentsOnlyInChildren<T>(this Component component)
            where T : Component
        {
            // Inactive children are skipped by default.
            return GetComponentsOnlyInChildren<T>(component, false);
        }

        public static T[] GetComponentsOnlyInChildren<T>(this Component component,
                                                         bool includeInactive)
            where T : Component
        {
            List<T> results = new List<T>();
            T[] componentsInChildren = component.GetComponentsInChildren<T>(includeInactive);
            foreach (var t in componentsInChildren)
            {
                // GetComponentsInChildren also searches the starting GameObject, so matches there
                // are dropped; the GameObject comparison drops every T on that object, not only
                // the calling component.
                if (t.gameObject != component.gameObject)
                {
                    results.Add(t);
                }
            }

            return results.ToArray();
        }
    }
}
