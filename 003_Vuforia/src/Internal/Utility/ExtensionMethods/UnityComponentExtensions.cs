using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Utility.ExtensionMethods
{
    internal static class UnityComponentExtensions
    {
        /// <summary>
        /// Components on the object itself are left out; only those on descendants are returned.
        /// </summary>
        public static T[] GetComponentsOnlyInChildren<T>(this Component obj)
            where T : Component
        {
            return GetComponentsOnlyInChildren<T>(obj, false);
        }

        public static T[] GetComponentsOnlyInChildren<T>(this Component obj,
                                                         bool includeInactive)
            where T : Component
        {
            List<T> results = new List<T>();
            T[] componentsInChildren = obj.GetComponentsInChildren<T>(includeInactive);
            foreach (var t in componentsInChildren)
            {
                if (t.gameObject != obj.gameObject)
                {
                    results.Add(t);
                }
            }

            var ret = results.ToArray();
            return ret;
        }
    }
}
