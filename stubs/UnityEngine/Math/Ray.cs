// Stand-in for Unity: Ray, a half line from an origin along a direction.
namespace UnityEngine
{
    /// <summary>
    /// A ray; its direction is normalized.
    /// </summary>
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }

        public Vector3 direction { get; }

        /// <summary>
        /// The point distance units along the ray.
        /// </summary>
        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }
}
