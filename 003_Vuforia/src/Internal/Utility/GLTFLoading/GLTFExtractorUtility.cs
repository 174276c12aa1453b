/*
 * Builds a Unity GameObject hierarchy from a glTF model loaded through the native tiles library,
 * either from a raw file or from a path inside a dataset file. Initialize resets all state and
 * loads the native scene list into mScenes; if the load fails, mScenes is left null. CreateMeshes
 * then walks scenes, nodes and primitives, making one GameObject per scene and per node, plus one
 * per primitive holding its Mesh, MeshRenderer and material. The material, texture and renderer
 * lists filled during that walk feed GetTextures, GetMaterials and the two Replace methods, so
 * those calls must come before the next CleanUpVariables. Extract chains these steps and clears
 * the state at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;
using Vuforia.CesiumAPI;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    class GLTFExtractorUtility
    {
        private readonly int ARRAY_BUFFER = 34962;
        private readonly int ELEMENT_ARRAY_BUFFER = 34963;

        private string mModelName;
        private int mPrimitiveCount;
        private List<Texture2D> mTextures = new List<Texture2D>();
        private List<Material> mMaterials = new List<Material>();
        private List<MeshRenderer> mMeshRenderers = new List<MeshRenderer>();
        /// <summary>
        /// Template that every material made by AddGameObject and CreateMeshObject is copied from;
        /// it is set by Initialize.
        /// </summary>
        private Material mSourceMaterial;
        /// <summary>
        /// Both caches last for one load only and are emptied by CleanUpVariables.
        /// </summary>
        private Dictionary<GLTFMaterial, Material> mGlTFToUnityMaterials = new Dictionary<GLTFMaterial, Material>();
        private Dictionary<GLTFTexture, Texture2D> mGlTFToUnityTextures = new Dictionary<GLTFTexture, Texture2D>();
        private GLTFSceneList mScenes;
        /// <summary>
        /// Mirrors the X axis; GlTFToUnityMatrix applies it on both sides of a glTF matrix to
        /// switch handedness.
        /// </summary>
        private readonly Vector3 HANDNESS_CONVERSION_SCALE = new Vector3(-1, 1, 1);

        // Create material that outlines model to mimic Model Target before tracking
        //
        // Color: default to solid surface to hide the dataset model unless desired otherwise
        // Contour Color: default to solid lines outline the model
        // Surface Color: default to not show the surface, leaving only the outline
        // Depth threshold: line thickness of the outline
        // 
        // The thickness of the lines are scaled relative to the overall extents of the given model object according to the factor below.
        // Using the bounds of the given model, if the factor below is 1%, then a cube created that is 10x10x10 meters will have lines that start
        // 10 centimeters from the origin centered and stretch for 1 meter (1%).
        // The value should NOT go below anything lower than 0.00001f or lines will be invisible or aliased.
        internal Material GetOutlineMaterial(GameObject referenceObject)
        {
            Shader outlineShader = Shader.Find("Custom/DepthContour");
            if (!outlineShader)
            {
                Log.Debug("Could not find outline shader for model extraction. Using standard material");
                // Shader.Find gives null when the shader is not in the build, so this fallback
                // still lets a material be returned.
                outlineShader = Shader.Find("Standard");
            }

            Material localMaterial = new Material(outlineShader);
            localMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f));
            localMaterial.SetColor("_ContourColor", new Color(1.0f, 1.0f, 1.0f, 1.0f));
            localMaterial.SetColor("_SurfaceColor", new Color(0.0f, 0.0f, 0.0f, 0.0f));

            // The threshold is 1% of the length of the bounds diagonal: bounds of 10 x 10 x 10
            // have a size magnitude of about 17.32, which gives 0.1732. With no renderers under
            // the object, the bounds have zero size and the threshold is 0.
            Bounds refBounds = GetMaxBounds(referenceObject);
            var size = refBounds.size.magnitude;
            float contourFactor = size * 0.01f;
            localMaterial.SetFloat("_DepthThreshold", contourFactor);
            return localMaterial;
        }

        // Iterate through all child renderers to get the max extents of the bounds
        // This is useful for properly defining outline thickness when extracting datasets without materials
        // in visualization for the user.
        private Bounds GetMaxBounds(GameObject gameObject)
        {
            // Because the bounds start at the object's own position with zero size, that point is
            // always inside the result, even when every renderer lies elsewhere.
            var bounds = new Bounds(gameObject.transform.position, Vector3.zero);
            foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
            {
                bounds.Encapsulate(r.bounds);
            }

            return bounds;
        }

        /// <summary>
        /// Recurses depth first, so every MeshRenderer on the object and on all its descendants
        /// gets the same material; objects without a MeshRenderer are only walked through.
        /// </summary>
        internal void ApplyMaterial(GameObject modelTargetGameObject, Material material)
        {
            // add to mesh renderer
            var meshRenderer = modelTargetGameObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.material = material;
            }

            for (int i = 0; i < modelTargetGameObject.transform.childCount; i++)
            {
                ApplyMaterial(modelTargetGameObject.transform.GetChild(i).gameObject, material);
            }
        }

        internal void Initialize(string path, Material sourceMaterial, bool ignoreMaterials = false)
        {
            // Drops the caches and the previous scene list first, so if the load below fails,
            // mScenes is null and CreateMeshes returns null.
            CleanUpVariables();

            mSourceMaterial = sourceMaterial;
            // A .gltf file is named after its parent folder and anything else after its file name:
            // "models/chair/scene.gltf" and "models/chair.glb" both give "chair". The comparison
            // is case-sensitive, so ".GLTF" takes the second branch.
            mModelName = Path.GetExtension(path) == ".gltf" ? Directory.GetParent(path).Name : Path.GetFileNameWithoutExtension(path);

            CsErrorCode error;
            IntPtr scenes = IntPtr.Zero;
            IntPtr pathString = IntPtr.Zero;
            StorageType storageType = StorageType.ABSOLUTE;
            CsResult result = CsResult.ERROR_FAILURE;
            try
            {
                // The native call takes an ANSI C string in unmanaged memory; the finally frees it
                // whether the load succeeds, fails or throws.
                pathString = Marshal.StringToHGlobalAnsi(path);
                if (ignoreMaterials)
                {
                    result = VuCesiumTiles.csScenesLoadWithoutMaterialsFromRawFile(out scenes, pathString, storageType.ToCsStorageType(), out error);
                }
                else
                {
                    result = VuCesiumTiles.csScenesLoadFromRawFile(out scenes, pathString, storageType.ToCsStorageType(), out error);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pathString);
            }

            // On failure mScenes stays null from CleanUpVariables, and that null is how
            // CreateMeshes and Extract detect it.
            if (result != CsResult.OK)
            {
                Log.Error("Unable to load target '{0}' ", path);
                return;
            }

            // Wraps the native handle; nodes, meshes and materials are read from it lazily while
            // CreateMeshes walks it.
            mScenes = new GLTFSceneList(scenes);
        }

        /// <summary>
        /// Loads the model at path from inside the dataset given by datFilePath. The dataset is
        /// opened first, the scene list is loaded from it, and the dataset handle is destroyed in
        /// the finally before mScenes is set. If either step fails, the method logs and returns
        /// with mScenes still null.
        /// </summary>
        internal void Initialize(string path, string datFilePath, Material sourceMaterial, bool ignoreMaterials = false)
        {
            CleanUpVariables();

            mSourceMaterial = sourceMaterial;
            mModelName = Path.GetExtension(path) == ".gltf" ? Directory.GetParent(path).Name : Path.GetFileNameWithoutExtension(path);

            IntPtr tileset = IntPtr.Zero;
            CsErrorCode error;
            StorageType storageType = StorageType.ABSOLUTE;

            IntPtr pathString = IntPtr.Zero;
            CsResult result = CsResult.ERROR_FAILURE;

            try
            {
                pathString = Marshal.StringToHGlobalAnsi(datFilePath);
                result = VuCesiumTiles.cs3DTilesCreate(out tileset, pathString, storageType.ToCsStorageType(), out error);
            }
            finally
            {
                Marshal.FreeHGlobal(pathString);
            }

            if (result != CsResult.OK)
            {
                Log.Error("Loading of target '{0}' has failed.", datFilePath);
                return;
            }

            IntPtr scenes = IntPtr.Zero;
            try
            {
                // pathString is reused for the second string; the first one was already freed in
                // the finally above.
                pathString = Marshal.StringToHGlobalAnsi(path);
                if (ignoreMaterials)
                {
                    result = VuCesiumTiles.csScenesLoadWithoutMaterials(out scenes, tileset, pathString, out error);
                }
                else
                {
                    result = VuCesiumTiles.csScenesLoad(out scenes, tileset, pathString, out error);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pathString);
                VuCesiumTiles.cs3DTilesDestroy(tileset);
            }

            if (result != CsResult.OK)
            {
                Log.Error("Unable to load target '{0}' from dataset '{1}'", path, datFilePath);
                return;
            }

            mScenes = new GLTFSceneList(scenes);
        }

        internal IEnumerable<Texture2D> GetTextures()
        {
            return mTextures;
        }

        internal IEnumerable<Material> GetMaterials()
        {
            return mMaterials;
        }

        /// <summary>
        /// Matches each material by the name of its _MainTex: a texture named "wood" is swapped for
        /// oldToNewTextures["wood"]. Materials without _MainTex, names not in the map, and entries
        /// already holding the same texture are left alone. Only materials in mMaterials are
        /// covered, so after CleanUpVariables this does nothing.
        /// </summary>
        internal void ReplaceTextures(Dictionary<string, Texture2D> oldToNewTextures)
        {
            foreach (Material mat in mMaterials)
            {
                Texture texture = mat.GetTexture("_MainTex");
                Texture2D newTexture;
                if (texture != null &&
                    oldToNewTextures.TryGetValue(texture.name, out newTexture) &&
                    texture != newTexture)
                {
                    mat.SetTexture("_MainTex", newTexture);
                }
            }
        }

        /// <summary>
        /// Uses the same scheme for the renderers recorded by CreateMeshObject, matching on the
        /// sharedMaterial name. Reading sharedMaterial rather than material does not make a
        /// per-renderer copy.
        /// </summary>
        internal void ReplaceMaterials(Dictionary<string, Material> oldToNewMaterials)
        {
            foreach (MeshRenderer meshRenderer in mMeshRenderers)
            {
                Material material = meshRenderer.sharedMaterial;
                Material newMaterial;
                if (material != null &&
                    oldToNewMaterials.TryGetValue(material.name, out newMaterial) &&
                    material != newMaterial)
                {
                    meshRenderer.sharedMaterial = newMaterial;
                }
            }
        }

        internal GameObject CreateMeshes()
        {
            // Nothing has been loaded, or the last load failed.
            if (mScenes == null)
            {
                return null;
            }
            GameObject parentObject = new GameObject { name = this.mModelName };

            int i = 0;
            foreach (GLTFScene scene in mScenes.Scenes)
            {
                // Unnamed scenes are numbered by their position among all scenes: in a three-scene
                // file, unnamed first and third scenes become "Scene_0" and "Scene_2".
                GameObject sceneObject = new GameObject { name = string.IsNullOrEmpty(scene.Name) ? "Scene_" + i.ToString() : scene.Name };
                sceneObject.transform.parent = parentObject.transform;

                foreach (GLTFNode node in scene.Nodes)
                {
                    // Each root node builds its whole subtree recursively through AddGameObject.
                    AddGameObject(node, sceneObject.transform, true);
                }
                i++;
            }

            // Keep Approach Target Pivot Center Point
            parentObject.transform.localPosition = Vector3.zero;
            parentObject.transform.localRotation = Quaternion.identity;
            parentObject.transform.localScale = Vector3.one;

            return parentObject;
        }

        /// <summary>
        /// Always uses the raw-file Initialize and returns null when loading failed. Unused assets
        /// are unloaded before loading, and all extractor state is cleared afterwards, so
        /// GetTextures, GetMaterials and the Replace methods see empty lists once this returns.
        /// </summary>
        internal GameObject Extract(string path, Material sourceMaterial, bool ignoreMaterials = false)
        {
            Resources.UnloadUnusedAssets();
            Initialize(path, sourceMaterial, ignoreMaterials);
            GameObject result = CreateMeshes();
            CleanUpVariables();
            return result;
        }

        private void AddGameObject(GLTFNode node, Transform parentTransform, bool isRoot = false)
        {
            // A node without a name becomes "GameObject", and a node named "/" becomes "root".
            GameObject gameObject = new GameObject { name = string.IsNullOrEmpty(node.Name) ? "GameObject" : node.Name };
            if (gameObject.name == "/")
            {
                gameObject.name = "root";
            }

            gameObject.transform.parent = parentTransform;

            // The node's 16 column-major floats are mirrored on X and then split into local
            // position, rotation and scale.
            Matrix4x4 transform = GlTFToUnityMatrix(node.Matrix);
            Vector3 position;
            Quaternion rotation;
            Vector3 scale;
            ExtractUnityTRS(transform, out position, out rotation, out scale);

            gameObject.transform.localPosition = position;
            gameObject.transform.localRotation = rotation;

            gameObject.transform.localScale = scale;

            // Child nodes are created before this node's primitives, so they come first among the
            // siblings.
            foreach (GLTFNode child in node.Children)
            {
                AddGameObject(child, gameObject.transform);
            }

            foreach (GLTFPrimitive mesh in node.Meshes)
            {
                Mesh newMesh = new Mesh();
                // 32-bit indices let a mesh hold more than 65535 vertices; they are set before
                // the vertices, which a 16-bit mesh would refuse.
                newMesh.indexFormat = IndexFormat.UInt32;
                newMesh.vertices = mesh.Vertices;
                newMesh.triangles = mesh.Indices;
                newMesh.normals = mesh.Normals;
                newMesh.uv = mesh.TexCoords;
                newMesh.colors = mesh.Colors;
                newMesh.RecalculateBounds();
                // The counter runs across the whole load and is reset by CleanUpVariables, so
                // names are unique within one load: node "Wheel" holding the eighth primitive seen
                // gets "Wheel_primitive_7".
                string meshId = node.Name + "_primitive_" + mPrimitiveCount++.ToString();

                GLTFMaterial gltfMaterial = mesh.Material;
                Material material = null;
                // Materials are cached by their native handle, so primitives that share a glTF
                // material share one Unity material. A primitive without one (or loaded without
                // materials) gets a copy of the source material in CreateMeshObject.
                if (gltfMaterial != null && !mGlTFToUnityMaterials.TryGetValue(gltfMaterial, out material))
                {
                    material = new Material(mSourceMaterial);
                    // The suffix is the number of materials made so far: with two already made,
                    // glTF material "Metal" becomes "Metal2", so equal glTF names still give
                    // distinct Unity names.
                    material.name = gltfMaterial.name + mMaterials.Count.ToString();
                    material.SetColor("_Color", gltfMaterial.PbrMetallicRoughness.BaseColorFactor);

                    if (gltfMaterial.PbrMetallicRoughness.BaseColorTexture != null)
                    {
                        // The texture goes into mTextures only the first time the dictionary sees
                        // it as a key, even when several materials share it.
                        if (!mGlTFToUnityTextures.ContainsKey(gltfMaterial.PbrMetallicRoughness.BaseColorTexture))
                        {
                            mGlTFToUnityTextures.Add(gltfMaterial.PbrMetallicRoughness.BaseColorTexture, gltfMaterial.PbrMetallicRoughness.BaseColorTexture.Texture);
                            mTextures.Add(gltfMaterial.PbrMetallicRoughness.BaseColorTexture.Texture);
                        }
                        material.SetTexture("_MainTex", gltfMaterial.PbrMetallicRoughness.BaseColorTexture.Texture);
                    }

                    mMaterials.Add(material);

                    mGlTFToUnityMaterials.Add(gltfMaterial, material);
                }

                GameObject meshGameObject = CreateMeshObject(newMesh, meshId, material);
                meshGameObject.transform.parent = gameObject.transform;

                // An identity local transform means the mesh takes its placement from the node
                // object alone.
                meshGameObject.transform.localPosition = Vector3.zero;
                meshGameObject.transform.localRotation = Quaternion.identity;
                meshGameObject.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Returns a new object holding the mesh with a MeshRenderer and a MeshFilter, and records
        /// the renderer for ReplaceMaterials.
        /// </summary>
        private GameObject CreateMeshObject(Mesh mesh, string meshId, Material material)
        {
            GameObject gameObject = new GameObject { name = meshId };
            MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
            if (material != null)
            {
                // Reading .material makes a per-renderer copy, so the shader change applies only
                // to this mesh, not to the cached material.
                meshRenderer.material = material;
                // A mesh with a null or empty color array keeps the shader of the cached material.
                if (mesh.colors != null && mesh.colors.Length > 0)
                {
                    meshRenderer.material.shader = Shader.Find("Particles/Standard Unlit");
                }
            }
            else
            {
                // When there is no glTF material, each such primitive gets its own copy of the
                // source material; that copy is neither cached nor listed in mMaterials.
                meshRenderer.material = new Material(mSourceMaterial);
            }

            mMeshRenderers.Add(meshRenderer);

            var meshFilter = gameObject.AddComponent<MeshFilter>();
            meshFilter.mesh = mesh;

            return gameObject;
        }

        /// <summary>
        /// Forgets, but does not destroy, the textures, materials and renderers from the last
        /// CreateMeshes. It also clears the scene list, resets the primitive counter and forces a
        /// garbage collection. It is called at the start of each Initialize and at the end of
        /// Extract.
        /// </summary>
        internal void CleanUpVariables()
        {
            mGlTFToUnityMaterials.Clear();
            mGlTFToUnityTextures.Clear();
            mTextures.Clear();
            mMaterials.Clear();
            mMeshRenderers.Clear();
            if (mScenes != null)
            {
                mScenes.Clear();
                mScenes = null;
            }

            mPrimitiveCount = 0;
            System.GC.Collect();
        }

        private Matrix4x4 GlTFToUnityMatrix(float[] matrixValues)
        {
            // Applying Scale(-1,1,1) on both sides mirrors along X: a glTF translation of (2, 3,
            // 4) becomes (-2, 3, 4). The off-diagonal terms that pair X with Y or Z change sign,
            // while the diagonal stays the same.
            Matrix4x4 handnessConversionMatrix = Matrix4x4.Scale(HANDNESS_CONVERSION_SCALE);

            // glTF uses column vectors OpenGL style.
            // Unity uses row vectors OpenGL style.
            Matrix4x4 sourceMatrix = MatrixUtil.MatrixFromArray(matrixValues.ToArray());

            return handnessConversionMatrix * sourceMatrix * handnessConversionMatrix;
        }

        /// <summary>
        /// Any mirroring left in the matrix ends up as a negative X scale; see MatrixUtil.GetScale.
        /// </summary>
        private void ExtractUnityTRS(Matrix4x4 mat44, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            position = MatrixUtil.GetPosition(mat44);
            scale = MatrixUtil.GetScale(mat44);
            rotation = MatrixUtil.GetRotation(mat44);
        }
    }
}
