// Stand-in for Unity: GeometryUtility, frustum planes and box tests for culling.
namespace UnityEngine
{
    /// <summary>
    /// Frustum culling helpers.
    /// </summary>
    public static class GeometryUtility
    {
        /// <summary>
        /// Fills planes[0..5] with the left, right, bottom, top, near and far planes of the view
        /// frustum of worldToProjectionMatrix (clip space from -w to w), normals facing inwards.
        /// </summary>
        public static void CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix, Plane[] planes)
        {
            Matrix4x4 m = worldToProjectionMatrix;
            var row0 = new Vector4(m.m00, m.m01, m.m02, m.m03);
            var row1 = new Vector4(m.m10, m.m11, m.m12, m.m13);
            var row2 = new Vector4(m.m20, m.m21, m.m22, m.m23);
            var row3 = new Vector4(m.m30, m.m31, m.m32, m.m33);
            planes[0] = MakePlane(row3, row0, 1f);
            planes[1] = MakePlane(row3, row0, -1f);
            planes[2] = MakePlane(row3, row1, 1f);
            planes[3] = MakePlane(row3, row1, -1f);
            planes[4] = MakePlane(row3, row2, 1f);
            planes[5] = MakePlane(row3, row2, -1f);
        }

        /// <summary>
        /// True unless the box lies wholly behind one of the planes.
        /// </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float radius = extents.x * Mathf.Abs(n.x) + extents.y * Mathf.Abs(n.y) + extents.z * Mathf.Abs(n.z);
                if (plane.GetDistanceToPoint(center) + radius < 0f)
                {
                    return false;
                }
            }

            return true;
        }

        static Plane MakePlane(Vector4 w, Vector4 row, float sign)
        {
            var normal = new Vector3(w.x + sign * row.x, w.y + sign * row.y, w.z + sign * row.z);
            float length = normal.magnitude;
            return new Plane(normal / length, (w.w + sign * row.w) / length);
        }
    }
}
