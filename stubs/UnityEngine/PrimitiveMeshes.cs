// Stand-in for Unity: the built-in meshes of GameObject.CreatePrimitive.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A unit cube centred on the origin (four vertices per face), and a unit quad in the XY plane
    /// facing -z; front faces wind clockwise.
    /// </summary>
    static class PrimitiveMeshes
    {
        internal static Mesh Create(PrimitiveType type)
        {
            Vector3[] faceNormals = type == PrimitiveType.Cube
                ? new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back }
                : new[] { Vector3.back };
            float offset = type == PrimitiveType.Cube ? 0.5f : 0f;

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uv = new List<Vector2>();
            var triangles = new List<int>();
            foreach (Vector3 normal in faceNormals)
            {
                // u x v = -normal, so the triangles below are clockwise seen from outside.
                Vector3 v = Mathf.Abs(normal.y) > 0.5f ? Vector3.forward : Vector3.up;
                Vector3 u = Vector3.Cross(normal, v);
                Vector3 centre = normal * offset;
                int first = vertices.Count;
                vertices.Add(centre - u * 0.5f - v * 0.5f);
                vertices.Add(centre + u * 0.5f - v * 0.5f);
                vertices.Add(centre - u * 0.5f + v * 0.5f);
                vertices.Add(centre + u * 0.5f + v * 0.5f);
                for (int i = 0; i < 4; i++)
                {
                    normals.Add(normal);
                }
                uv.Add(new Vector2(0f, 0f));
                uv.Add(new Vector2(1f, 0f));
                uv.Add(new Vector2(0f, 1f));
                uv.Add(new Vector2(1f, 1f));
                triangles.AddRange(new[] { first, first + 3, first + 1, first + 3, first, first + 2 });
            }

            return new Mesh
            {
                name = type.ToString(),
                vertices = vertices.ToArray(),
                normals = normals.ToArray(),
                uv = uv.ToArray(),
                triangles = triangles.ToArray()
            };
        }
    }
}
