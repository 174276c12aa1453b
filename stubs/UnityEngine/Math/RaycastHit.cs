// Stand-in for Unity: RaycastHit, what a physics ray query found.
namespace UnityEngine
{
    /// <summary>
    /// One hit of a ray: the collider, the point and the distance along the ray.
    /// </summary>
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }

        public Vector3 point { get; }

        public float distance { get; }
    }
}
