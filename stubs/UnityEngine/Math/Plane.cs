// Stand-in for Unity: Plane, an infinite plane in 3D.
namespace UnityEngine
{
    /// <summary>
    /// The plane of the points p with Dot(normal, p) + distance = 0; normal has length 1.
    /// </summary>
    public struct Plane
    {
        /// <summary>
        /// The plane through inPoint facing along inNormal.
        /// </summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        internal Plane(Vector3 inNormal, float d)
        {
            normal = inNormal;
            distance = d;
        }

        public Vector3 normal { get; }

        public float distance { get; }

        /// <summary>
        /// The signed distance of point from the plane, positive on the side the normal faces.
        /// </summary>
        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance;
        }

        /// <summary>
        /// Where ray meets the plane: enter is the distance along the ray. False, with enter 0,
        /// for a ray parallel to the plane, and false, with a negative enter, when the plane is
        /// behind the ray.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }

            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
