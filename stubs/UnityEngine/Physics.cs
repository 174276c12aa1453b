// Stand-in for Unity: Physics, ray queries against the colliders of the scene.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Ray queries against the world boxes of the colliders (a collider counts as the axis-aligned
    /// box around its shape).
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Casts a ray from origin along direction, up to maxDistance, against the enabled colliders
        /// on active GameObjects whose layer is in layerMask. The hits, nearest first, fill results
        /// as far as it has room; the count is returned. A collider the ray starts inside is not hit.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance,
            int layerMask)
        {
            if (direction.magnitude == 0f)
            {
                return 0;
            }
            var ray = new Ray(origin, direction.normalized);
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Player.GameObjects)
            {
                if (go.IsDestroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component component in go.Components)
                {
                    if (component is Collider collider && collider.enabled && !collider.IsDestroyed &&
                        collider.TryGetWorldBounds(out Bounds bounds) &&
                        bounds.IntersectRay(ray, out float distance) && distance >= 0f && distance <= maxDistance)
                    {
                        hits.Add(new RaycastHit(collider, ray.GetPoint(distance), distance));
                    }
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = System.Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        /// <summary>
        /// The world axis-aligned box around a box in the Transform's local space.
        /// </summary>
        internal static Bounds GetWorldBounds(Transform transform, Bounds localBounds)
        {
            Vector3 min = localBounds.min;
            Vector3 max = localBounds.max;
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y,
                    (i & 4) == 0 ? min.z : max.z);
            }
            return GetWorldBounds(transform, corners);
        }

        /// <summary>
        /// The world axis-aligned box around local points of the Transform.
        /// </summary>
        internal static Bounds GetWorldBounds(Transform transform, Vector3[] localPoints)
        {
            Matrix4x4 localToWorld = transform.localToWorldMatrix;
            var bounds = new Bounds(localToWorld.MultiplyPoint3x4(localPoints[0]), Vector3.zero);
            for (int i = 1; i < localPoints.Length; i++)
            {
                bounds.Encapsulate(localToWorld.MultiplyPoint3x4(localPoints[i]));
            }
            return bounds;
        }
    }
}
