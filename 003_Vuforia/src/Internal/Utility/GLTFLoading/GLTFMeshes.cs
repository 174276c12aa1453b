/*
 * Enumerates the primitives in one node's native mesh list, wrapping each element in a
 * GLTFPrimitive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    // Represents a collection of meshes from a GLTF Asset
    class GLTFMeshes : IEnumerable<GLTFPrimitive>
    {
        internal IEnumerable<GLTFPrimitive> Meshes
        {
            // GetMeshes is an iterator, so no native call happens until enumeration. mMeshes is
            // filled only when an enumeration runs to the end; one stopped early leaves it null,
            // and the next enumeration reads from native again.
            get { return mMeshes ?? GetMeshes(); }
        }

        private List<GLTFPrimitive> mMeshes;

        private IntPtr mNativeMeshes = IntPtr.Zero;

        internal GLTFMeshes(IntPtr nativeMeshes)
        {
            mNativeMeshes = nativeMeshes;
        }

        private IEnumerable<GLTFPrimitive> GetMeshes()
        {
            List<GLTFPrimitive> meshes = new List<GLTFPrimitive>();
            int numMeshes = GetNumMeshes();
            for (int i = 0; i < numMeshes; i++)
            {
                GLTFPrimitive mesh = GetMesh(i);
                meshes.Add(mesh);
                yield return mesh;
            }
            mMeshes = meshes;
        }

        private int GetNumMeshes()
        {
            int meshCount;
            // A failed size query gives an empty sequence rather than an error.
            if (VuCesiumTiles.csMeshListGetSize(mNativeMeshes, out meshCount) != CsResult.OK)
            {
                Log.Error("Unable to get the number of meshes in the mesh list");
                return 0;
            }
            return meshCount;
        }

        private GLTFPrimitive GetMesh(int index)
        {
            IntPtr nativeMesh;
            // A failed lookup puts a null entry in the sequence, so later indices keep their
            // places.
            if (VuCesiumTiles.csMeshListGetElement(mNativeMeshes, index, out nativeMesh) != CsResult.OK)
            {
                Log.Error("Unable to get mesh with index {0}", index);
                return null;
            }

            return new GLTFPrimitive(nativeMesh);
        }

        public IEnumerator<GLTFPrimitive> GetEnumerator()
        {
            return Meshes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
