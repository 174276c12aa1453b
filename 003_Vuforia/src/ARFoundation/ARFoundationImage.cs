/*
 * Bundles one camera frame for handoff: the Y, U and V byte buffers with their strides, the frame
 * dimensions, a timestamp, and the principal point and focal length. The constructor sets every
 * field once and each field is readonly and internal, so code outside the assembly can build an
 * image but cannot read it back.
 */
using Unity.Collections;
using UnityEngine;

namespace Vuforia.ARFoundation
{
    public readonly struct ARFoundationImage
    {
        /// <summary>
        /// Stores the given NativeArray handles as they are, without allocating, checking or
        /// disposing them, so the caller keeps ownership of their memory.
        /// </summary>
        public ARFoundationImage(Vector2Int dimensions, NativeArray<byte> yBuffer,
            NativeArray<byte> uBuffer, NativeArray<byte> vBuffer, int yRowStride,
            int uvRowStride, int uvPixelStride, long timestamp, Vector2 principalPoint,
            Vector2 focalLength)
        {
            Dimensions = dimensions;
            YBuffer = yBuffer;
            UBuffer = uBuffer;
            VBuffer = vBuffer;
            YRowStride = yRowStride;
            UVRowStride = uvRowStride;
            UVPixelStride = uvPixelStride;
            Timestamp = timestamp;
            PrincipalPoint = principalPoint;
            FocalLength = focalLength;
        }

        readonly internal Vector2Int Dimensions;
        readonly internal NativeArray<byte> YBuffer;
        readonly internal NativeArray<byte> UBuffer;
        readonly internal NativeArray<byte> VBuffer;
        readonly internal int YRowStride;
        /// <summary>
        /// The U and V buffers share UVRowStride and UVPixelStride, while only Y has its own row
        /// stride.
        /// </summary>
        readonly internal int UVRowStride;
        readonly internal int UVPixelStride;
        readonly internal long Timestamp;
        readonly internal Vector2 PrincipalPoint;
        readonly internal Vector2 FocalLength;
    }
}
