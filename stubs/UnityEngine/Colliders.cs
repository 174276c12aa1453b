// Stand-in for Unity: Collider, BoxCollider and MeshCollider, the shapes physics rays hit.
namespace UnityEngine
{
    /// <summary>
    /// A shape that Physics raycasts hit, where enabled and on a GameObject active in the
    /// hierarchy; triggers are hit too.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// The world axis-aligned box around the shape; false when it has none (no mesh).
        /// </summary>
        internal abstract bool TryGetWorldBounds(out Bounds bounds);
    }

    /// <summary>
    /// A box of size around center, in the Transform's local space.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = Physics.GetWorldBounds(transform, new Bounds(center, size));
            return true;
        }
    }

    /// <summary>
    /// The shape of a mesh, in the Transform's local space.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.None;

        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            Vector3[] vertices = sharedMesh == null ? null : sharedMesh.vertices;
            if (vertices == null || vertices.Length == 0)
            {
                bounds = new Bounds();
                return false;
            }
            bounds = Physics.GetWorldBounds(transform, vertices);
            return true;
        }
    }
}
