using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Builds the mesh of a cylinder or cone target: the axis is Y, the centre at the origin and
    /// the top at +Y. The side is sub-mesh 0; a top and a bottom cap follow, in that order, only
    /// when they have a texture, so the sub-meshes line up with the preview's materials.
    /// </summary>
    internal static class CylinderMeshFactory
    {
        /// <summary>
        /// sideLength is measured along the slanted side, so a cone with diameters 0.2 and 0.1
        /// and side 0.1 is sqrt(0.01 - 0.0025) high. With reuseExistingMesh set, a given mesh is
        /// cleared and filled again instead of creating a new one.
        /// </summary>
        public static Mesh CreateCylinderMesh(Mesh existingMesh, float sideLength, float topDiameter,
            float bottomDiameter, int numPerimeterVertices, bool hasTopTexture, bool hasBottomTexture, string name,
            bool reuseExistingMesh)
        {
            var mesh = reuseExistingMesh && existingMesh != null ? existingMesh : new Mesh();
            mesh.Clear();
            mesh.name = name;

            var radiusDifference = (bottomDiameter - topDiameter) / 2f;
            var halfHeight = Mathf.Sqrt(Mathf.Max(0f, sideLength * sideLength - radiusDifference * radiusDifference)) / 2f;

            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subMeshes = new List<int[]>();

            subMeshes.Add(AddSide(vertices, uvs, numPerimeterVertices, topDiameter / 2f, bottomDiameter / 2f, halfHeight));
            if (hasTopTexture)
            {
                subMeshes.Add(AddCap(vertices, uvs, numPerimeterVertices, topDiameter / 2f, halfHeight, true));
            }

            if (hasBottomTexture)
            {
                subMeshes.Add(AddCap(vertices, uvs, numPerimeterVertices, bottomDiameter / 2f, -halfHeight, false));
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.subMeshCount = subMeshes.Count;
            for (var i = 0; i < subMeshes.Count; i++)
            {
                mesh.SetTriangles(subMeshes[i], i);
            }

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// One column more than the perimeter vertices, so the texture seam gets u = 0 and u = 1.
        /// </summary>
        static int[] AddSide(List<Vector3> vertices, List<Vector2> uvs, int numPerimeterVertices,
            float topRadius, float bottomRadius, float halfHeight)
        {
            var first = vertices.Count;
            for (var i = 0; i <= numPerimeterVertices; i++)
            {
                var u = (float)i / numPerimeterVertices;
                var angle = u * 2f * Mathf.PI;
                vertices.Add(new Vector3(bottomRadius * Mathf.Cos(angle), -halfHeight, bottomRadius * Mathf.Sin(angle)));
                vertices.Add(new Vector3(topRadius * Mathf.Cos(angle), halfHeight, topRadius * Mathf.Sin(angle)));
                uvs.Add(new Vector2(u, 0f));
                uvs.Add(new Vector2(u, 1f));
            }

            var triangles = new List<int>();
            for (var i = 0; i < numPerimeterVertices; i++)
            {
                int bottom0 = first + 2 * i, top0 = bottom0 + 1, bottom1 = bottom0 + 2, top1 = bottom0 + 3;
                // Wound so that the faces point outwards.
                triangles.AddRange(new[] { bottom0, top0, bottom1, bottom1, top0, top1 });
            }

            return triangles.ToArray();
        }

        /// <summary>
        /// A fan around the cap's centre, facing up for the top and down for the bottom.
        /// </summary>
        static int[] AddCap(List<Vector3> vertices, List<Vector2> uvs, int numPerimeterVertices, float radius,
            float height, bool facesUp)
        {
            var centre = vertices.Count;
            vertices.Add(new Vector3(0f, height, 0f));
            uvs.Add(new Vector2(0.5f, 0.5f));
            for (var i = 0; i < numPerimeterVertices; i++)
            {
                var angle = (float)i / numPerimeterVertices * 2f * Mathf.PI;
                vertices.Add(new Vector3(radius * Mathf.Cos(angle), height, radius * Mathf.Sin(angle)));
                uvs.Add(new Vector2(0.5f + 0.5f * Mathf.Cos(angle), 0.5f + 0.5f * Mathf.Sin(angle)));
            }

            var triangles = new List<int>();
            for (var i = 0; i < numPerimeterVertices; i++)
            {
                var current = centre + 1 + i;
                var next = centre + 1 + (i + 1) % numPerimeterVertices;
                triangles.AddRange(facesUp ? new[] { centre, next, current } : new[] { centre, current, next });
            }

            return triangles.ToArray();
        }
    }
}
