// Stand-in for Unity: Renderer, MeshRenderer and MeshFilter, which hold what would be drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Holds the materials an object would be drawn with; nothing is drawn. material is the
    /// renderer's own copy of the first material, made when first needed.
    /// </summary>
    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];
        bool mOwnsMaterial;

        #region PROPERTIES

        public bool enabled { get; set; } = true;

        public LightProbeUsage lightProbeUsage { get; set; }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set
            {
                if (mMaterials.Length == 0)
                {
                    mMaterials = new Material[1];
                }
                mMaterials[0] = value;
                mOwnsMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set
            {
                mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                mOwnsMaterial = false;
            }
        }

        /// <summary>
        /// The renderer's own material: reading it first replaces the shared material with a copy
        /// ("name (Instance)"); assigning a material assigns it, as sharedMaterial does. Null
        /// without a material.
        /// </summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null)
                {
                    return null;
                }
                if (!mOwnsMaterial)
                {
                    sharedMaterial = CopyOf(shared);
                    mOwnsMaterial = true;
                }
                return mMaterials[0];
            }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// The world axis-aligned box around the bounds of the object's MeshFilter mesh; an empty
        /// box at the object's position without one.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return Physics.GetWorldBounds(transform, filter.sharedMesh.bounds);
            }
        }

        #endregion // PROPERTIES

        static Material CopyOf(Material source)
        {
            return new Material(source) { name = source.name + " (Instance)" };
        }
    }

    /// <summary>
    /// Draws the mesh of the object's MeshFilter.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Holds the mesh of an object. mesh is the filter's own copy of the shared mesh, made when
    /// first read.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        Mesh mMesh;
        bool mOwnsMesh;

        public Mesh sharedMesh
        {
            get { return mMesh; }
            set
            {
                mMesh = value;
                mOwnsMesh = false;
            }
        }

        /// <summary>
        /// The filter's own mesh: reading it first replaces the shared mesh with a copy ("name
        /// Instance"), or a new empty mesh when there is none; an assigned mesh becomes its own.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (mMesh == null)
                {
                    mMesh = new Mesh();
                    mOwnsMesh = true;
                }
                else if (!mOwnsMesh)
                {
                    var copy = (Mesh)mMesh.CopyAsset();
                    copy.name = mMesh.name + " Instance";
                    mMesh = copy;
                    mOwnsMesh = true;
                }
                return mMesh;
            }
            set
            {
                mMesh = value;
                mOwnsMesh = true;
            }
        }
    }
}
