/*
 * Exercises glTF loading at two levels. GLTFExtractorUtility.Extract turns a file into a
 * GameObject tree of scene, node and primitive objects with meshes and materials, and returns null
 * for a missing file. The lowest-level test calls VuCesiumTiles directly in order: it loads the
 * scene list from a raw file, descends through scene, node, mesh, attribute and material handles,
 * and copies vertex and index data into pinned managed arrays. Only the scene list is destroyed at
 * the end; the handles taken from it are not freed one by one. The vertex-colour test writes its
 * own file to a temporary folder and deletes it afterwards.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Utility.GLTFLoading;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 31: reads tests/Data/triangle.gltf through the wrapper's VuCesiumTiles calls, in the
    /// order the glTF extractor and its primitives use them, and through the extractor into GameObjects.
    /// </summary>
    public class GltfTests
    {
        [Fact]
        public void ExtractorBuildsTheModelAsGameObjects()
        {
            BehindTheChecks.StartPlayer();
            // A null start hook loads an empty scene for the extracted model to join.
            Player.Start("Main", null);
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "triangle.gltf");

            GameObject model = new GLTFExtractorUtility().Extract(path, new Material(Shader.Find("Unlit/Texture")));

            // A .gltf model is named after its folder; the node's matrix (scale 2, translation
            // (1, 2, 3)) and the positions are mirrored in x into Unity's left-handed space.
            Assert.Equal("Data", model.name);
            // The model's first child is the scene object, and that object's first child is the
            // node.
            Transform node = model.transform.GetChild(0).GetChild(0);
            Assert.Equal(new[] { "Scene", "Triangle" }, new[] { node.parent.name, node.name });
            // The mirror negates x only: translation (1, 2, 3) becomes (-1, 2, 3), and the uniform
            // scale of 2 is unchanged.
            Assert.Equal(new Vector3(-1f, 2f, 3f), node.localPosition);
            Assert.Equal(new Vector3(2f, 2f, 2f), node.localScale);
            Transform primitive = node.GetChild(0);
            Assert.Equal("Triangle_primitive_0", primitive.name);
            Mesh mesh = primitive.GetComponent<MeshFilter>().sharedMesh;
            // Raw positions (0,0,0), (1,0,0) and (0,1,0) become (0,0,0), (-1,0,0) and (0,1,0)
            // after the x mirror.
            Assert.Equal(new[] { new Vector3(0f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f) }, mesh.vertices);
            // The raw indices 0, 1, 2 come out reversed, because the mirror flips handedness and
            // the winding must flip with it to keep faces pointing the same way.
            Assert.Equal(new[] { 2, 1, 0 }, mesh.triangles);
            Material material = primitive.GetComponent<MeshRenderer>().sharedMaterial;
            // The file's material is named "Red", as the raw read below shows; the extractor
            // appends its index 0.
            Assert.Equal("Red0", material.name);
            Assert.Equal(new Color(1f, 0f, 0f, 1f), material.color);

            // Without materials, and a file that isn't there.
            model = new GLTFExtractorUtility().Extract(path, new Material(Shader.Find("Unlit/Texture")), true);
            Assert.Equal(3, model.GetComponentInChildren<MeshFilter>(false).sharedMesh.vertices.Length);
            // The base material may be null here, because a missing file returns null instead of a
            // model.
            Assert.Null(new GLTFExtractorUtility().Extract(Path.Combine(AppContext.BaseDirectory, "Data", "missing.glb"), null));
        }

        [Fact]
        public void VertexColorsChangeTheShaderOfTheirOwnPrimitiveOnly()
        {
            BehindTheChecks.StartPlayer();
            Player.Start("Main", null);
            // The triangle twice with one material, the first with white vertex colours.
            string folder = Path.Combine(Path.GetTempPath(), "gltf-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // Both primitives share accessors 0 and 1 and material 0; only the first adds COLOR_0
            // from accessor 2. 5123 and 5126 are glTF's unsigned short and float component types.
            // Indices take 3 x 2 = 6 bytes, and positions take 3 x 12 = 36 bytes starting at
            // offset 8, ending at the buffer's 44 bytes. Colours take 3 x 16 = 48 bytes in the
            // second buffer.
            File.WriteAllText(Path.Combine(folder, "colored.gltf"), @"{
  ""asset"": { ""version"": ""2.0"" },
  ""scenes"": [ { ""nodes"": [ 0 ] } ],
  ""nodes"": [ { ""name"": ""Triangles"", ""mesh"": 0 } ],
  ""meshes"": [ { ""primitives"": [ { ""attributes"": { ""POSITION"": 1, ""COLOR_0"": 2 }, ""indices"": 0, ""material"": 0 },
                                  { ""attributes"": { ""POSITION"": 1 }, ""indices"": 0, ""material"": 0 } ] } ],
  ""materials"": [ { ""name"": ""Red"" } ],
  ""accessors"": [
    { ""bufferView"": 0, ""componentType"": 5123, ""count"": 3, ""type"": ""SCALAR"" },
    { ""bufferView"": 1, ""componentType"": 5126, ""count"": 3, ""type"": ""VEC3"" },
    { ""bufferView"": 2, ""componentType"": 5126, ""count"": 3, ""type"": ""VEC4"" }
  ],
  ""bufferViews"": [
    { ""buffer"": 0, ""byteOffset"": 0, ""byteLength"": 6 },
    { ""buffer"": 0, ""byteOffset"": 8, ""byteLength"": 36 },
    { ""buffer"": 1, ""byteOffset"": 0, ""byteLength"": 48 }
  ],
  ""buffers"": [
    { ""byteLength"": 44, ""uri"": ""data:application/octet-stream;base64,AAABAAIAAAAAAAAAAAAAAAAAAAAAAIA/AAAAAAAAAAAAAAAAAACAPwAAAAA="" },
    { ""byteLength"": 48, ""uri"": ""data:application/octet-stream;base64,AACAPwAAgD8AAIA/AACAPwAAgD8AAIA/AACAPwAAgD8AAIA/AACAPwAAgD8AAIA/"" }
  ]
}");
            try
            {
                GameObject model = new GLTFExtractorUtility().Extract(Path.Combine(folder, "colored.gltf"), new Material(Shader.Find("Unlit/Texture")));

                // Inactive children are included, so both primitives are counted.
                MeshRenderer[] renderers = model.GetComponentsInChildren<MeshRenderer>(true);
                Assert.Equal(2, renderers.Length);
                // Only the primitive with vertex colours changes shader; the other keeps the given
                // base shader, so the shared glTF material is not changed for both.
                Assert.Equal("Particles/Standard Unlit", renderers[0].sharedMaterial.shader.name);
                Assert.Equal("Unlit/Texture", renderers[1].sharedMaterial.shader.name);
            }
            finally
            {
                // Recursive delete in finally removes the folder even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LoadsTriangleNodeMatrixAndMaterial()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "triangle.gltf");
            // The native call takes an ANSI string, which is freed right after the load returns.
            IntPtr pathString = Marshal.StringToHGlobalAnsi(path);
            // ABSOLUTE storage matches the full path built above.
            CsResult result = VuCesiumTiles.csScenesLoadFromRawFile(out IntPtr scenes, pathString, CsStorageType.STORAGE_TYPE_ABSOLUTE, out CsErrorCode error);
            Marshal.FreeHGlobal(pathString);
            Assert.Equal(CsResult.OK, result);
            Assert.Equal(CsErrorCode.ERROR_CODE_NONE, error);
            try
            {
                // Each level is read the same way: list size first, then the element at an index.
                Assert.Equal(CsResult.OK, VuCesiumTiles.csSceneListGetSize(scenes, out int sceneCount));
                Assert.Equal(1, sceneCount);
                VuCesiumTiles.csSceneListGetElement(scenes, 0, out IntPtr scene);
                VuCesiumTiles.csSceneGetName(scene, out IntPtr sceneName);
                Assert.Equal("Scene", Marshal.PtrToStringAnsi(sceneName));

                VuCesiumTiles.csSceneGetNodeList(scene, out IntPtr nodes);
                Assert.Equal(CsResult.OK, VuCesiumTiles.csNodeListGetSize(nodes, out int nodeCount));
                Assert.Equal(1, nodeCount);
                VuCesiumTiles.csNodeListGetElement(nodes, 0, out IntPtr node);
                VuCesiumTiles.csNodeGetName(node, out IntPtr nodeName);
                Assert.Equal("Triangle", Marshal.PtrToStringAnsi(nodeName));
                Assert.Equal(CsResult.OK, VuCesiumTiles.csNodeGetMatrix(node, out IntPtr matrix));
                // Sixteen floats in glTF's column-major order: 2 on the diagonal and the
                // translation (1, 2, 3) in the last column, with no mirroring at this level.
                Assert.Equal(CsResult.OK, VuCesiumTiles.csMatrixGetValues(matrix, out IntPtr matrixValues));
                float[] values = new float[16];
                Marshal.Copy(matrixValues, values, 0, 16);
                Assert.Equal(new float[] { 2, 0, 0, 0, 0, 2, 0, 0, 0, 0, 2, 0, 1, 2, 3, 1 }, values);

                VuCesiumTiles.csNodeGetMeshList(node, out IntPtr meshes);
                VuCesiumTiles.csMeshListGetSize(meshes, out int meshCount);
                Assert.Equal(1, meshCount);
                VuCesiumTiles.csMeshListGetElement(meshes, 0, out IntPtr mesh);
                VuCesiumTiles.csMeshGetVertexCount(mesh, out int vertexCount);
                Assert.Equal(3, vertexCount);

                // Positions: a VEC3 float attribute, copied into a caller buffer.
                VuCesiumTiles.csMeshGetAttributeList(mesh, out IntPtr attributes);
                Assert.Equal(CsResult.OK, VuCesiumTiles.csAttributeListGetElementByName(attributes, CsAttributeName.POSITION, out IntPtr position));
                // Asking for an attribute the mesh lacks returns a non-OK result.
                Assert.NotEqual(CsResult.OK, VuCesiumTiles.csAttributeListGetElementByName(attributes, CsAttributeName.NORMAL, out _));
                VuCesiumTiles.csAttributeGetDataType(position, out CsAttributeDataType dataType);
                VuCesiumTiles.csAttributeGetComponentType(position, out CsAttributeComponentType componentType);
                // A data type of 3 is the number of components per vertex, and it sizes the array:
                // 3 vertices x 3 = 9 floats.
                Assert.Equal(3, (int)dataType);
                Assert.Equal(CsAttributeComponentType.FLOAT, componentType);
                VuCesiumTiles.csAttributeGetAttributeData(position, out IntPtr positionData);
                float[] positions = new float[vertexCount * (int)dataType];
                // The array is pinned so the garbage collector cannot move it while native code
                // writes into it; the size is passed in bytes, 9 x 4 = 36.
                GCHandle pinned = GCHandle.Alloc(positions, GCHandleType.Pinned);
                result = VuCesiumTiles.csAttributeDataCopyData(positionData, pinned.AddrOfPinnedObject(), positions.Length * sizeof(float));
                pinned.Free();
                Assert.Equal(CsResult.OK, result);
                // The raw positions, before any mirroring.
                Assert.Equal(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, positions);

                // Indices: three unsigned shorts.
                VuCesiumTiles.csMeshGetIndexCount(mesh, out int indexCount);
                VuCesiumTiles.csMeshGetIndexType(mesh, out CsAttributeComponentType indexType);
                Assert.Equal(3, indexCount);
                Assert.Equal(CsAttributeComponentType.UNSIGNED_SHORT, indexType);
                ushort[] indices = new ushort[indexCount];
                pinned = GCHandle.Alloc(indices, GCHandleType.Pinned);
                // Three unsigned shorts at 2 bytes each make 6 bytes.
                result = VuCesiumTiles.csMeshCopyIndexData(mesh, pinned.AddrOfPinnedObject(), indices.Length * sizeof(ushort));
                pinned.Free();
                Assert.Equal(CsResult.OK, result);
                Assert.Equal(new ushort[] { 0, 1, 2 }, indices);

                // Material: name and base colour, no texture.
                Assert.Equal(CsBool.TRUE, VuCesiumTiles.csMeshHasMaterial(mesh));
                VuCesiumTiles.csMeshGetMaterial(mesh, out IntPtr material);
                VuCesiumTiles.csMaterialGetName(material, out IntPtr materialName);
                Assert.Equal("Red", Marshal.PtrToStringAnsi(materialName));
                VuCesiumTiles.csMaterialGetBaseColorFactor(material, out IntPtr colorValues);
                float[] color = new float[4];
                Marshal.Copy(colorValues, color, 0, 4);
                Assert.Equal(new float[] { 1, 0, 0, 1 }, color);
                Assert.NotEqual(CsBool.TRUE, VuCesiumTiles.csMaterialHasBaseColorTexture(material));
            }
            finally
            {
                // In finally, so the scene list is released even when an assertion above fails.
                VuCesiumTiles.csScenesDestroy(scenes);
            }
        }
    }
}
