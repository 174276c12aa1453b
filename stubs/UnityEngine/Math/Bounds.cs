// Stand-in for Unity: Bounds, an axis-aligned bounding box.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned box given by its center and its half size (extents).
    /// </summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }

        /// <summary>
        /// Half the size.
        /// </summary>
        public Vector3 extents { get; set; }

        public Vector3 size
        {
            get { return extents * 2f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        /// <summary>
        /// Grows this box to contain the point.
        /// </summary>
        public void Encapsulate(Vector3 point)
        {
            SetMinMax(new Vector3(Math.Min(min.x, point.x), Math.Min(min.y, point.y), Math.Min(min.z, point.z)),
                      new Vector3(Math.Max(max.x, point.x), Math.Max(max.y, point.y), Math.Max(max.z, point.z)));
        }

        /// <summary>
        /// Grows this box to contain the other box.
        /// </summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        /// <summary>
        /// Where the ray enters the box (slab test). The distance is negative when the ray
        /// starts inside; false when the ray misses the box or it lies behind the origin.
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            double near = double.NegativeInfinity;
            double far = double.PositiveInfinity;
            Vector3 lo = min, hi = max;
            for (int axis = 0; axis < 3; axis++)
            {
                double origin = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                double dir = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                double a = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                double b = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (Math.Abs(dir) < 1e-12)
                {
                    if (origin < a || origin > b)
                    {
                        distance = 0f;
                        return false;
                    }

                    continue;
                }

                double t1 = (a - origin) / dir, t2 = (b - origin) / dir;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }

            distance = (float)near;
            return near <= far && far >= 0.0;
        }

        void SetMinMax(Vector3 newMin, Vector3 newMax)
        {
            extents = (newMax - newMin) * 0.5f;
            center = newMin + extents;
        }
    }
}
