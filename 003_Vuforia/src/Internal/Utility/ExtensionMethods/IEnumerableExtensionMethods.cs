/*
 * LINQ-style helpers: ForEach runs an action on each element in enumeration order, and ContainsAll
 * tests whether every element of one sequence appears in another.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vuforia.Internal.Utility.ExtensionMethods
{
    internal static class IEnumerableExtensionMethods
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable,
                                      Action<T> action)
        {
            foreach (T item in enumerable)
            {
                action(item);
            }
        }

        public static bool ContainsAll<T>(this IEnumerable<T> enumerable,
                                          IEnumerable<T> subset)
        {
            // Hashing the source once makes each subset lookup constant time; duplicates in either
            // sequence do not matter, and an empty subset returns true.
            HashSet<T> hashSet = new HashSet<T>(enumerable);

            return subset.All(hashSet.Contains);
        }
    }
}
