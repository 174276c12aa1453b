/*
 * Sequential layout mirroring a native mesh: counts plus raw pointers to position, texture
 * coordinate, normal and face index buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    [StructLayout(LayoutKind.Sequential)]
    struct VuMesh
    {
        public int numVertices;
        public IntPtr pos;
        public IntPtr tex;
        public IntPtr normal;
        public int numFaces;
        public IntPtr faceIndices;
    }
}
