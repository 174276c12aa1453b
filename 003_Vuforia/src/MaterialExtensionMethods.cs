/*
 * Helpers over material sequences: Duplicate builds a new array of copies made with the Material
 * copy constructor, and IsEmpty treats null as empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    internal static class MaterialExtensionMethods
    {
        internal static Material[] Duplicate(this IEnumerable<Material> materials)
        {
            return materials.Select(m => new Material(m)).ToArray();
        }

        internal static bool IsEmpty(this IEnumerable<Material> materials)
        {
            return materials == null || !materials.Any();
        }
    }
}
