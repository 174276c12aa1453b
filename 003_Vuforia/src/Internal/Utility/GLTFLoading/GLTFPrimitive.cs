/*
 * Wraps a native glTF mesh primitive and lazily turns its attribute and index data into
 * Unity-ready arrays. The first read of any geometry property calls LoadGeometry, which fetches
 * positions, normals, colors, texture coordinates and indices through the native tile library,
 * then mirrors X and reverses triangle winding to match Unity's handedness. Attribute buffers are
 * copied as raw bytes and decoded into floats, with defaults filled in for components the source
 * lacks. Counts and the material are fetched once and cached; a failed native call is logged and
 * leaves the value uncached, so the next read tries again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    internal class GLTFPrimitive
    {
        /// <summary>
        /// Opaque handle used for every native query; nothing in this class releases it.
        /// </summary>
        private IntPtr mNativePrimitive = IntPtr.Zero;
        /// <summary>
        /// -1 marks the count as not yet fetched, so VertexCount keeps asking the native side until
        /// a fetch succeeds.
        /// </summary>
        private int mVertexCount = -1;
        private Vector3[] mVertices;
        private Vector3[] mNormals;
        private Color[] mColors;
        private Vector2[] mTexCoords;
        /// <summary>
        /// Same -1 sentinel as mVertexCount, for the index count.
        /// </summary>
        private int mIndexCount = -1;
        private int[] mIndices;
        private GLTFMaterial mMaterial;

        /// <summary>
        /// Multiplying by this negates X, mirroring positions from the native handedness into
        /// Unity's; for example (1, 2, 3) becomes (-1, 2, 3).
        /// </summary>
        private static readonly Vector3 HANDNESS_CONVERSION_SCALE =
            new Vector3(-1f, 1f, 1f);

        /// <summary>
        /// Per-component-type multiplier used when sizing raw copy buffers; in
        /// GetAttributeDataTriangles a type missing from this table means sequential indices are
        /// used instead.
        /// </summary>
        private static readonly Dictionary<CsAttributeComponentType, int> BITS_PER_TYPE =
            new Dictionary<CsAttributeComponentType, int>
            {
                { CsAttributeComponentType.BYTE, 8 },
                { CsAttributeComponentType.UNSIGNED_BYTE, 8 },
                { CsAttributeComponentType.SHORT, 16 },
                { CsAttributeComponentType.UNSIGNED_SHORT, 16 },
                { CsAttributeComponentType.UNSIGNED_INT, 32 },
                { CsAttributeComponentType.FLOAT, 32}
            };

        internal GLTFPrimitive(IntPtr nativePrimitive)
        {
            // Stores the handle only; no native query runs until a property is read.
            mNativePrimitive = nativePrimitive;
        }

        /// <summary>
        /// All five geometry properties share LoadGeometry, so reading any one fills them all; if
        /// loading fails the field stays null and each later read retries.
        /// </summary>
        internal Vector3[] Vertices
        {
            get
            {
                if (mVertices == null)
                {
                    LoadGeometry();
                }

                return mVertices;
            }
        }

        internal Vector3[] Normals
        {
            get
            {
                if (mNormals == null)
                {
                    LoadGeometry();
                }

                return mNormals;
            }
        }

        internal Color[] Colors
        {
            get
            {
                if (mColors == null)
                {
                    LoadGeometry();
                }

                return mColors;
            }
        }

        internal Vector2[] TexCoords
        {
            get
            {
                if (mTexCoords == null)
                {
                    LoadGeometry();
                }

                return mTexCoords;
            }
        }

        internal int[] Indices
        {
            get
            {
                if (mIndices == null)
                {
                    LoadGeometry();
                }

                return mIndices;
            }
        }

        /// <summary>
        /// When the primitive has no material nothing is cached, so HasMaterial is queried on every
        /// read; a successful GetMaterial stores its result in mMaterial for later reads.
        /// </summary>
        internal GLTFMaterial Material
        {
            get
            {
                var material = mMaterial;
                if (material == null)
                {
                    if (!HasMaterial())
                        return null;
                    material = GetMaterial();
                }

                return material;
            }
        }

        /// <summary>
        /// Yields -1 when the native query fails.
        /// </summary>
        internal int VertexCount =>
            mVertexCount > -1 ? mVertexCount : GetVertexCount();

        internal int IndexCount =>
            mIndexCount > -1 ? mIndexCount : GetIndexCount();

        /// <summary>
        /// The count is cached only on success, so a failure is retried on the next VertexCount
        /// read.
        /// </summary>
        private int GetVertexCount()
        {
            CsResult result = VuCesiumTiles.csMeshGetVertexCount(
                mNativePrimitive,
                out int count);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get vertex count from primitive");
                return -1;
            }
            mVertexCount = count;
            return mVertexCount;
        }

        private int GetIndexCount()
        {
            CsResult result = VuCesiumTiles.csMeshGetIndexCount(
                mNativePrimitive,
                out int count);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get index count from primitive");
                return -1;
            }
            mIndexCount = count;
            return mIndexCount;
        }

        private GLTFMaterial GetMaterial()
        {
            CsResult result = VuCesiumTiles.csMeshGetMaterial(
                mNativePrimitive,
                out IntPtr materialPtr);
            if (result != CsResult.OK)
            {
                Log.Warning("Unable to get the primitive material");
                return null;
            }
            mMaterial = new GLTFMaterial(materialPtr);
            return mMaterial;
        }

        /// <summary>
        /// Only CsBool.TRUE counts as having a material; any other returned value is treated as
        /// none.
        /// </summary>
        private bool HasMaterial()
        {
            return
                VuCesiumTiles.csMeshHasMaterial(mNativePrimitive)
                    == CsBool.TRUE;
        }

        /// <summary>
        /// Returns false only when the attribute list itself is unavailable; a missing individual
        /// attribute just produces an empty array. The property getters ignore this result and
        /// check their own field instead.
        /// </summary>
        private bool LoadGeometry()
        {
            CsResult result = VuCesiumTiles.csMeshGetAttributeList(
                mNativePrimitive,
                out IntPtr attributeListPtr);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get mesh attributes");
                return false;
            }

            // Positions are requested as three floats per vertex.
            float[] attrFloatVertices =
                GetAttributeDataVertices(attributeListPtr,
                                         CsAttributeName.POSITION,
                                         3,
                                         VertexCount);
            Vector3[] vertices = FloatToVector3(attrFloatVertices);
            Array.Clear(attrFloatVertices, 0, attrFloatVertices.Length);
            // Mirrors positions into Unity's handedness using HANDNESS_CONVERSION_SCALE.
            ChangeNativeTransformToUnity(ref vertices);

            Vector3[] normals =
                FloatToVector3(GetAttributeDataVertices(attributeListPtr,
                                                        CsAttributeName.NORMAL,
                                                        3,
                                                        VertexCount));

            // Colors are requested as four components so a missing alpha takes the default of 1
            // set in GetAttributeDataVertices.
            Vector4[] colors =
                FloatToVector4(GetAttributeDataVertices(attributeListPtr,
                                                        CsAttributeName.COLOR,
                                                        4,
                                                        VertexCount));

            Vector2[] texCoords =
                FloatToVector2(GetAttributeDataVertices(attributeListPtr,
                                                        CsAttributeName.TEXCOORD0,
                                                        2,
                                                        VertexCount));

            int[] triangles;

            // Without an index buffer the vertices are used in stored order, so each run of three
            // consecutive vertices forms one triangle.
            if (IndexCount > 0)
            {
                triangles =
                    GetAttributeDataTriangles(mNativePrimitive, IndexCount);
            }
            else
            {
                // One index per vertex.
                triangles = new int[VertexCount];
                GenerateDefaultIndices(ref triangles, VertexCount);
            }

            // Mirroring X flips the facing of every triangle, so the winding is reversed to keep
            // front faces pointing outward.
            ChangeNativeTransformToUnity(ref triangles);

            mVertices = vertices;
            mNormals = normals;
            // Vector4 colors become Unity Color values component for component.
            mColors = ColorTransformation(colors);
            mTexCoords = texCoords;
            mIndices = triangles;
            return true;
        }

        private void ChangeNativeTransformToUnity(ref Vector3[] vertices)
        {
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = Vector3.Scale(vertices[i],
                    HANDNESS_CONVERSION_SCALE);
        }

        private void ChangeNativeTransformToUnity(ref int[] triangles)
        {
            // Swaps the first and third index of each triangle, so (0, 1, 2) becomes (2, 1, 0);
            // integer division leaves any trailing one or two indices untouched.
            for (int i = 0; i < triangles.Length / 3; i++)
            {
                int temp = triangles[i * 3];
                triangles[i * 3] = triangles[i * 3 + 2];
                triangles[i * 3 + 2] = temp;
            }
        }

        private float[] GetAttributeDataVertices(IntPtr attributeListPointer,
                                                 CsAttributeName attributeName,
                                                 int numComponents,
                                                 int vertexCount)
        {
            // Length of the returned array: 10 vertices of a three-component attribute give 30
            // floats.
            int floatsLength = vertexCount * numComponents;

            CsResult result =
                VuCesiumTiles.csAttributeListGetElementByName(attributeListPointer,
                                                              attributeName,
                                                              out IntPtr attributePtr);
            // An absent attribute is not an error: it yields an empty array, which later converts
            // to an empty vector array.
            if (result != CsResult.OK)
            {
                return new float[0];
            }

            result =
                VuCesiumTiles.csAttributeGetAttributeData(attributePtr,
                                                          out IntPtr attributeDataPtr);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get attribute data for existing " +
                          "attribute");
                return new float[0];
            }

            result =
                VuCesiumTiles.csAttributeGetDataType(attributePtr,
                                                     out CsAttributeDataType
                                                         dataType);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get the attribute data type for existing " +
                          "attribute");
                return new float[0];
            }

            // The enum's integer value is used as the number of components stored per element, as
            // the indexing further down shows.
            int dataTypeSize = (int)dataType;

            result = VuCesiumTiles.csAttributeGetComponentType(attributePtr,
                                                               out
                                                                   CsAttributeComponentType
                                                                       componentType);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get attribute component type for " +
                          "existing attribute");
                return new float[0];
            }

            // Length is vertex count times stored components times the BITS_PER_TYPE entry, so 10
            // float vertices with 3 components give 10 * 3 * 32 = 960 bytes; a component type
            // missing from the table would throw KeyNotFoundException here.
            byte[] arrayOfUnsignedIntData =
                new byte[vertexCount
                         * dataTypeSize
                         * BITS_PER_TYPE[componentType]];
            result =
                CesiumTiles.CopyData(attributeDataPtr,
                                     arrayOfUnsignedIntData,
                                     arrayOfUnsignedIntData.Length,
                                     VuCesiumTiles.csAttributeDataCopyData);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to copy attribute data");
                return new float[0];
            }

            // Every slot starts from a default so components the source lacks stay defined: the
            // first three default to 0, and the fourth is 1 for color and position and 0
            // otherwise.
            float[] data = new float[floatsLength];
            float[] defaultComponents = new float[numComponents];
            if (numComponents >= 1) defaultComponents[0] = 0;
            if (numComponents >= 2) defaultComponents[1] = 0;
            if (numComponents >= 3) defaultComponents[2] = 0;
            if (numComponents >= 4)
                defaultComponents[3] = attributeName ==
                                       CsAttributeName.COLOR ||
                                       attributeName ==
                                       CsAttributeName.POSITION ?
                    1 :
                    0;

            for (int i = 0; i < vertexCount; i++)
            {
                for (int j = 0; j < numComponents; j++)
                {
                    data[i * numComponents + j] = defaultComponents[j];
                }
            }

            // Unsigned bytes are normalized to 0..1, so 255 becomes 1.0 and 128 about 0.502; only
            // the first dataTypeSize components per vertex are written, and the rest keep their
            // defaults.
            if (componentType == CsAttributeComponentType.UNSIGNED_BYTE)
            {
                for (int i = 0; i < vertexCount; i++)
                    for (int j = 0; j < dataTypeSize; j++)
                        data[i * numComponents + j] =
                            arrayOfUnsignedIntData[i * dataTypeSize + j] /
                            255f;
            }
            else if (componentType == CsAttributeComponentType.FLOAT)
            {
                // When the stored and requested component counts match, the bytes decode straight
                // into the result and replace the defaults.
                if (floatsLength == vertexCount * dataTypeSize)
                {
                    data = ByteArrayToFloatArray(arrayOfUnsignedIntData,
                                                 0,
                                                 0,
                                                 floatsLength);
                }
                else
                {
                    // Otherwise the stored components are copied per vertex into the requested
                    // layout; a three-component color read as four keeps alpha at its default of
                    // 1.
                    float[] originalData =
                        ByteArrayToFloatArray(arrayOfUnsignedIntData,
                                              0,
                                              0,
                                              floatsLength);
                    for (int i = 0; i < vertexCount; i++)
                        for (int j = 0; j < dataTypeSize; j++)
                            data[i * numComponents + j] =
                                originalData[i * dataTypeSize + j];
                }
            }

            // Component types other than unsigned byte and float are not decoded, so the caller
            // gets only the defaults for them.
            return data;
        }

        /// <summary>
        /// Fills 0..count-1, the index list that draws vertices in their stored order.
        /// </summary>
        private void GenerateDefaultIndices(ref int[] array, int count)
        {
            for (int i = 0; i < count; i++)
                array[i] = i;
        }

        /// <summary>
        /// Falls back to sequential indices when the index type cannot be read or has no
        /// BITS_PER_TYPE entry.
        /// </summary>
        private int[] GetAttributeDataTriangles(IntPtr meshSetPointer,
                                                int indicesCount)
        {
            int[] indicesUnsigned = new int[indicesCount];
            CsResult result =
                VuCesiumTiles.csMeshGetIndexType(meshSetPointer,
                                                 out CsAttributeComponentType
                                                     vType);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get index type");
                GenerateDefaultIndices(ref indicesUnsigned, indicesCount);
                return indicesUnsigned;
            }

            if (!BITS_PER_TYPE.TryGetValue(vType, out int bitsPerType))
            {
                Log.Debug("No indices for mesh");
                GenerateDefaultIndices(ref indicesUnsigned, indicesCount);
                return indicesUnsigned;
            }
             
            // Sized with the same table multiplier as the attribute buffers.
            byte[] arrayOfUnsignedIntData =
                new byte[indicesCount * bitsPerType];
            CesiumTiles.CopyData(meshSetPointer,
                                 arrayOfUnsignedIntData,
                                 arrayOfUnsignedIntData.Length,
                                 VuCesiumTiles.csMeshCopyIndexData);
            switch (vType)
            {
                // A C# byte is unsigned, so BYTE and UNSIGNED_BYTE indices both come out as
                // 0..255.
                case CsAttributeComponentType.BYTE:
                    for (int i = 0; i < indicesCount; i++)
                        indicesUnsigned[i] = arrayOfUnsignedIntData[i];
                    return indicesUnsigned;
                case CsAttributeComponentType.UNSIGNED_BYTE:
                    for (int i = 0; i < indicesCount; i++)
                        indicesUnsigned[i] = arrayOfUnsignedIntData[i];
                    return indicesUnsigned;
                case CsAttributeComponentType.SHORT:
                    short[] signedShort =
                        ByteArrayToInt16Array(arrayOfUnsignedIntData,
                                              0,
                                              0,
                                              indicesCount);
                    for (int i = 0; i < indicesUnsigned.Length; i++)
                        indicesUnsigned[i] = signedShort[i];
                    return indicesUnsigned;
                case CsAttributeComponentType.UNSIGNED_SHORT:
                    ushort[] indicesUnsignedShort =
                        ByteArrayToUInt16Array(arrayOfUnsignedIntData,
                                               0,
                                               0,
                                               indicesCount);
                    for (int i = 0; i < indicesUnsigned.Length; i++)
                        indicesUnsigned[i] = indicesUnsignedShort[i];
                    return indicesUnsigned;
                // The cast to int keeps the bit pattern, so an index above int.MaxValue would come
                // out negative.
                case CsAttributeComponentType.UNSIGNED_INT:
                    uint[] indicesUnsignedInt =
                        ByteArrayToUInt32Array(arrayOfUnsignedIntData,
                                               0,
                                               0,
                                               indicesCount);
                    for (int i = 0; i < indicesUnsigned.Length; i++)
                        indicesUnsigned[i] = (int)indicesUnsignedInt[i];
                    return indicesUnsigned;
            }

            // A type that is in the table but has no case above, such as FLOAT, returns an
            // all-zero index array.
            return indicesUnsigned;
        }

        private static Vector2[] TextureCoordinateTransformation(Vector2[]
                                                                     uvCoords)
        {
            if (uvCoords == null) return null;
            Vector2[] convertedCoords = new Vector2[uvCoords.Length];

            for (int i = 0; i < uvCoords.Length; i++)
            {
                convertedCoords[i] = new Vector2(uvCoords[i].x,
                    1 - uvCoords[i].y);
            }

            return convertedCoords;
        }

        /// <summary>
        /// BitConverter reads in the platform's byte order; a zero stride means tightly packed
        /// 2-byte elements, so element k is read at byteOffset + 2k.
        /// </summary>
        private static short[] ByteArrayToInt16Array(byte[] byteArray,
                                                     int byteOffset,
                                                     int byteStride,
                                                     int count)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                Log.Error("Invalid byte array (null or zero-length).");
                return new short[0];
            }

            if (byteOffset + byteStride * count > byteArray.Length)
            {
                Log.Error("Invalid byte offset/length for array");
                return new short[0];
            }

            short[] dst = new short[count];
            int index = 0;
            int stride = byteStride > 0 ? byteStride : 2;
            for (int i = byteOffset;
                 i < byteOffset + stride * count;
                 i += stride)
            {
                if (index >= count)
                {
                    Log.Warning("Element index exceeds count.");
                    break;
                }

                dst[index++] = BitConverter.ToInt16(byteArray, i);
            }

            return dst;
        }

        /// <summary>
        /// Same layout rules as ByteArrayToInt16Array, producing unsigned 16-bit values.
        /// </summary>
        private static ushort[] ByteArrayToUInt16Array(byte[] byteArray,
                                                       int byteOffset,
                                                       int byteStride,
                                                       int count)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                Log.Error("Invalid byte array (null or zero-length).");
                return new ushort[0];
            }

            if (byteOffset + byteStride * count > byteArray.Length)
            {
                Log.Error("Invalid byte offset/length for array");
                return new ushort[0];
            }

            ushort[] dst = new ushort[count];
            int index = 0;
            int stride = byteStride > 0 ? byteStride : 2;
            for (int i = byteOffset;
                 i < byteOffset + stride * count;
                 i += stride)
            {
                if (index >= count)
                {
                    Log.Warning("Element index exceeds count.");
                    break;
                }

                dst[index++] = BitConverter.ToUInt16(byteArray, i);
            }

            return dst;
        }

        /// <summary>
        /// A zero stride means packed 4-byte elements, so element k is read at byteOffset + 4k.
        /// </summary>
        private static uint[] ByteArrayToUInt32Array(byte[] byteArray,
                                                     int byteOffset,
                                                     int byteStride,
                                                     int count)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                Log.Error("Invalid byte array (null or zero-length).");
                return new uint[0];
            }

            if (byteOffset + byteStride * count > byteArray.Length)
            {
                Log.Error("Invalid byte offset/length for array");
                return new uint[0];
            }

            uint[] dst = new uint[count];
            int index = 0;
            int stride = byteStride > 0 ? byteStride : 4;
            for (int i = byteOffset;
                 i < byteOffset + stride * count;
                 i += stride)
            {
                if (index >= count)
                {
                    Log.Warning("Element index exceeds count.");
                    break;
                }

                dst[index++] = BitConverter.ToUInt32(byteArray, i);
            }

            return dst;
        }

        /// <summary>
        /// Same layout as ByteArrayToUInt32Array, decoding each 4-byte group as a float.
        /// </summary>
        private static float[] ByteArrayToFloatArray(byte[] byteArray,
                                                     int byteOffset,
                                                     int byteStride,
                                                     int count)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                Log.Error("Invalid byte array (null or zero-length).");
                return new float[0];
            }

            if (byteOffset + byteStride * count > byteArray.Length)
            {
                Log.Error("Invalid byte offset/length for array");
                return new float[0];
            }

            float[] dst = new float[count];
            int index = 0;
            int stride = byteStride > 0 ? byteStride : 4;
            for (int i = byteOffset;
                 i < byteOffset + stride * count;
                 i += stride)
            {
                if (index >= count)
                {
                    Log.Warning("Element index exceeds count.");
                    break;
                }

                dst[index++] = BitConverter.ToSingle(byteArray, i);
            }

            return dst;
        }

        private static Color[] ColorTransformation(Vector3[] colors)
        {
            if (colors == null)
                return null;
            Color[] convertedColors = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                convertedColors[i] = new Color(colors[i].x,
                    colors[i].y,
                    colors[i].z);
            }

            return convertedColors;
        }

        /// <summary>
        /// Null stays null; otherwise each Vector4 maps to one Color in order.
        /// </summary>
        private static Color[] ColorTransformation(Vector4[] colors)
        {
            if (colors == null)
                return null;
            Color[] convertedColors = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                convertedColors[i] = new Color(colors[i].x,
                    colors[i].y,
                    colors[i].z,
                    colors[i].w);
            }

            return convertedColors;
        }

        /// <summary>
        /// Groups consecutive floats into vectors; an empty input gives an empty array, and any
        /// floats left over past the last full group are dropped.
        /// </summary>
        private static Vector2[] FloatToVector2(float[] input)
        {
            Vector2[] result = new Vector2[input.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i].x = input[i * 2 + 0];
                result[i].y = input[i * 2 + 1];
            }

            return result;
        }

        /// <summary>
        /// Groups of three floats; a length not divisible by 3 drops the remainder.
        /// </summary>
        private static Vector3[] FloatToVector3(float[] input)
        {
            Vector3[] result = new Vector3[input.Length / 3];
            for (int i = 0; i < result.Length; i++)
            {
                result[i].x = input[i * 3 + 0];
                result[i].y = input[i * 3 + 1];
                result[i].z = input[i * 3 + 2];
            }

            return result;
        }

        /// <summary>
        /// Groups of four floats; a length not divisible by 4 drops the remainder.
        /// </summary>
        private static Vector4[] FloatToVector4(float[] input)
        {
            Vector4[] result = new Vector4[input.Length / 4];
            for (int i = 0; i < result.Length; i++)
            {
                result[i].x = input[i * 4 + 0];
                result[i].y = input[i * 4 + 1];
                result[i].z = input[i * 4 + 2];
                result[i].w = input[i * 4 + 3];
            }

            return result;
        }
    }
}
