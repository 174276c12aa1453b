/*
 * Wraps a native glTF node and exposes its name, child node list, mesh list and 4x4 matrix, each
 * read from native on first access and cached in a field. A failed read logs an error and returns
 * null, which is not cached, so the next access tries again. A missing name instead becomes an
 * empty string, which is cached.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    // Represents a singular node, or point, in a GLTF Asset
    class GLTFNode
    {
        internal string Name
        {
            get { return mName ?? GetName(); }
        }

        internal GLTFNodes Children
        {
            get { return mChildren ?? GetChildren(); }
        }

        internal GLTFMeshes Meshes
        {
            get { return mMeshes ?? GetMeshes(); }
        }

        internal float[] Matrix
        {
            get { return mMatrix ?? GetMatrix(); }
        }

        private string mName;
        private GLTFNodes mChildren;
        private GLTFMeshes mMeshes;
        private float[] mMatrix;
        private IntPtr mNativeNode = IntPtr.Zero;

        internal GLTFNode(IntPtr nativeNode)
        {
            mNativeNode = nativeNode;
        }

        private string GetName()
        {
            IntPtr nameString;
            if (VuCesiumTiles.csNodeGetName(mNativeNode, out nameString) == CsResult.OK)
            {
                mName = Marshal.PtrToStringAnsi(nameString);
            }
            else
            {
                // Some GLTF files may not export names, which is okay, this just
                // resets the mName string to empty.
                mName = "";
            }

            return mName;
        }

        private GLTFNodes GetChildren()
        {
            IntPtr pNodes;
            if (VuCesiumTiles.csNodeGetNodeList(mNativeNode, out pNodes) != CsResult.OK)
            {
                Log.Error("Unable to get children from node");
                return null;
            }

            mChildren = new GLTFNodes(pNodes);

            return mChildren;
        }

        private GLTFMeshes GetMeshes()
        {
            IntPtr nativeMeshes;
            if (VuCesiumTiles.csNodeGetMeshList(mNativeNode, out nativeMeshes) != CsResult.OK)
            {
                Log.Error("Unable to get meshes from node");
                return null;
            }

            mMeshes = new GLTFMeshes(nativeMeshes);
            return mMeshes;
        }

        private float[] GetMatrix()
        {
            // Two native calls are needed: one for the node's matrix handle and one for a pointer
            // to its 16 floats. Those floats are copied into a managed array, so the cached values
            // no longer depend on native memory.
            float[] values = new float[16];

            IntPtr matrix;
            if (VuCesiumTiles.csNodeGetMatrix(mNativeNode, out matrix) != CsResult.OK)
            {
                Log.Error("Unable to get matrix from node");
                return null;
            }

            IntPtr matrixPtr;
            if (VuCesiumTiles.csMatrixGetValues(matrix, out matrixPtr) != CsResult.OK)
            {
                Log.Error("Unable to get matrix values");
                return null;
            }

            Marshal.Copy(matrixPtr, values, 0, 16);

            mMatrix = values;
            return mMatrix;
        }
    }
}
