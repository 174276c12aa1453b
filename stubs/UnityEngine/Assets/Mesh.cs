// Stand-in for Unity: Mesh, the vertex arrays and indices of a model.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// A mesh: vertex arrays, and submeshes of indices, each with its topology. The arrays are
    /// copied in and out, as Unity does; arrays not set read as empty.
    /// </summary>
    public sealed class Mesh : Object
    {
        #region PRIVATE_MEMBER_VARIABLES

        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        Color[] mColors = new Color[0];
        readonly List<int[]> mSubMeshIndices = new List<int[]> { new int[0] };
        readonly List<MeshTopology> mSubMeshTopologies = new List<MeshTopology> { MeshTopology.Triangles };

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region PROPERTIES

        public Vector3[] vertices
        {
            get { return Copy(mVertices); }
            set { mVertices = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return Copy(mNormals); }
            set { mNormals = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(mUv); }
            set { mUv = Copy(value); }
        }

        public Color[] colors
        {
            get { return Copy(mColors); }
            set { mColors = Copy(value); }
        }

        /// <summary>
        /// The colours as bytes; they are kept as float colours.
        /// </summary>
        public Color32[] colors32
        {
            get { return Array.ConvertAll(mColors, Color32.FromColor); }
            set { mColors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        /// <summary>
        /// The triangle indices of all submeshes, three per triangle. Setting them leaves one
        /// submesh of triangles and recalculates the bounds.
        /// </summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < mSubMeshIndices.Count; i++)
                {
                    if (mSubMeshTopologies[i] == MeshTopology.Triangles)
                    {
                        all.AddRange(mSubMeshIndices[i]);
                    }
                }

                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        /// <summary>
        /// The number of submeshes; added ones are empty, removed ones are dropped.
        /// </summary>
        public int subMeshCount
        {
            get { return mSubMeshIndices.Count; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                while (mSubMeshIndices.Count > value)
                {
                    mSubMeshIndices.RemoveAt(mSubMeshIndices.Count - 1);
                    mSubMeshTopologies.RemoveAt(mSubMeshTopologies.Count - 1);
                }

                while (mSubMeshIndices.Count < value)
                {
                    mSubMeshIndices.Add(new int[0]);
                    mSubMeshTopologies.Add(MeshTopology.Triangles);
                }
            }
        }

        /// <summary>
        /// 16 or 32 bits per index; both are held the same way here.
        /// </summary>
        public IndexFormat indexFormat { get; set; }

        public Bounds bounds { get; set; }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        /// <summary>
        /// Sets the indices of a submesh (below subMeshCount) and what they describe, and
        /// recalculates the bounds.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= mSubMeshIndices.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(submesh), "The submesh index must be below subMeshCount.");
            }

            mSubMeshIndices[submesh] = Copy(indices);
            mSubMeshTopologies[submesh] = topology;
            RecalculateBounds();
        }

        /// <summary>
        /// Sets the triangle indices of a submesh.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh)
        {
            SetIndices(triangles, MeshTopology.Triangles, submesh);
        }

        /// <summary>
        /// Removes all vertex data and indices.
        /// </summary>
        public void Clear()
        {
            mVertices = new Vector3[0];
            mNormals = new Vector3[0];
            mUv = new Vector2[0];
            mColors = new Color[0];
            subMeshCount = 1;
            mSubMeshIndices[0] = new int[0];
            mSubMeshTopologies[0] = MeshTopology.Triangles;
            bounds = new Bounds();
        }

        /// <summary>
        /// Sets the bounds to the box around all vertices.
        /// </summary>
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }

            var box = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 vertex in mVertices)
            {
                box.Encapsulate(vertex);
            }

            bounds = box;
        }

        /// <summary>
        /// Sets each vertex normal to the normalized sum of the normals of its triangles, weighted
        /// by their area. A triangle (a, b, c) faces along Cross(b - a, c - a), towards the side
        /// from which it is seen clockwise.
        /// </summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[mVertices.Length];
            int[] indices = triangles;
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                int a = indices[i], b = indices[i + 1], c = indices[i + 2];
                Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }

            mNormals = Array.ConvertAll(sums, n => n.normalized);
        }

        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS

        static T[] Copy<T>(T[] array)
        {
            return array == null ? new T[0] : (T[])array.Clone();
        }

        #endregion // PRIVATE_METHODS
    }
}
