/*
 * Asset holding the materials and prefabs used at runtime, with one shared instance loaded lazily
 * from Resources under a name chosen by render pipeline. Most material getters hand out fresh
 * copies made by Duplicate, so callers can change them without touching the asset's own materials.
 * VideoBackgroundMaterials and the prefab getters return the stored references. Previews read
 * prefabs such as the outline marker from the configured register.
 */
using UnityEngine;
using Vuforia.Internal.Utility;
using Log = Vuforia.Internal.Utility.Log;

namespace Vuforia
{
    public class VuforiaRuntimeResourcesRegister : ScriptableObject
    {
        /// <summary>
        /// Resource names used by LoadSourceRegister; only one of them is loaded, depending on the
        /// render pipeline.
        /// </summary>
        internal const string BUILT_IN_REGISTER = "BuiltInRuntimeResourcesRegister";
        internal const string URP_REGISTER = "URPRuntimeResourcesRegister";

        /// <summary>
        /// Cache behind SourceRegister; it stays null until the first read or an assignment.
        /// </summary>
        private static VuforiaRuntimeResourcesRegister sSourceRegister;

        /// <summary>
        /// Serialized but hidden. Each array has to be assigned in the asset before its getter is
        /// called, because Duplicate passes null on to Enumerable.Select, which throws
        /// ArgumentNullException.
        /// </summary>
        [SerializeField, HideInInspector] private Material[] mBarcodeOutlineMaterials = null;
        [SerializeField, HideInInspector] private Material[] mBrightTextureMaterials = null;
        [SerializeField, HideInInspector] private Material[] mCameraDiffuseMaterials = null;
        [SerializeField, HideInInspector] private Material[] mCloudRecoTargetMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDefaultTargetMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDefaultValidationIconFailMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDefaultValidationIconPassMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDefaultValidationIconUndecidableMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDepthContourMaterials = null;
        [SerializeField, HideInInspector] private Material[] mDepthMaskMaterials = null;
        [SerializeField, HideInInspector] private Material[] mGuideView2DMaterials = null;
        [SerializeField, HideInInspector] private Material[] mMeshVisualizationMaterials = null;
        [SerializeField, HideInInspector] private Material[] mPointCloudHeightClipMaterials = null;
        [SerializeField, HideInInspector] private Material[] mPointSplatMaterials = null;
        [SerializeField, HideInInspector] private Material[] mPointSplatNoGeomMaterials = null;
        [SerializeField, HideInInspector] private Material[] mUnlitTextureMaterials = null;
        [SerializeField, HideInInspector] private Material[] mUnlitTextureHeightClipMaterials = null;
        [SerializeField, HideInInspector] private Material[] mUnlitVertexColorHeightClipMaterials = null;
        [SerializeField, HideInInspector] private Material[] mVideoBackgroundMaterials = null;

        /// <summary>
        /// Prefab references are returned as they are, so a null here reaches callers unchanged, as
        /// ValidationAreaPreview checks for.
        /// </summary>
        [SerializeField, HideInInspector] private GameObject mAreaTargetCapturePrefab = null;
        [SerializeField, HideInInspector] private GameObject mBarcodeReferencePrefab = null;
        [SerializeField, HideInInspector] private GameObject mDefaultMidAirIndicatorPrefab = null;
        [SerializeField, HideInInspector] private GameObject mDefaultPlaneIndicatorPrefab = null;
        [SerializeField, HideInInspector] private GameObject mGroundPlaneReferencePrefab = null;
        [SerializeField, HideInInspector] private GameObject mMidAirReferencePrefab = null;
        [SerializeField, HideInInspector] private GameObject mSessionRecorderPrefab = null;
        [SerializeField, HideInInspector] private GameObject mValidationAreaIconPrefab = null;
        [SerializeField, HideInInspector] private GameObject mValidationAreaOutlineMarkerPrefab = null;

        internal static VuforiaRuntimeResourcesRegister SourceRegister
        {
            get
            {
                // Unity's equality also treats a destroyed asset as null, so the register is
                // reloaded. If loading fails, the field stays null and every later read tries
                // again and logs again.
                if (sSourceRegister == null)
                    sSourceRegister = LoadSourceRegister();

                return sSourceRegister;
            }

            set
            {
                // Assigning null makes the next read load from Resources again.
                sSourceRegister = value;
            }
        }

        /// <summary>
        /// Every read allocates new Material instances. An asset array of two gives a new
        /// two-element array of two new copies on each read, so reading inside a loop multiplies
        /// allocations.
        /// </summary>
        public Material[] BarcodeOutlineMaterials => mBarcodeOutlineMaterials.Duplicate();
        public Material[] BrightTextureMaterials => mBrightTextureMaterials.Duplicate();
        public Material[] CameraDiffuseMaterials => mCameraDiffuseMaterials.Duplicate();
        public Material[] CloudRecoTargetMaterials => mCloudRecoTargetMaterials.Duplicate();
        public Material[] DefaultTargetMaterials => mDefaultTargetMaterials.Duplicate();
        public Material[] DefaultValidationIconFailMaterials => mDefaultValidationIconFailMaterials.Duplicate();
        public Material[] DefaultValidationIconPassMaterials => mDefaultValidationIconPassMaterials.Duplicate();
        public Material[] DefaultValidationIconUndecidableMaterials => mDefaultValidationIconUndecidableMaterials.Duplicate();
        public Material[] DepthContourMaterials => mDepthContourMaterials.Duplicate();
        public Material[] DepthMaskMaterials => mDepthMaskMaterials.Duplicate();
        public Material[] GuideView2DMaterials => mGuideView2DMaterials.Duplicate();
        public Material[] MeshVisualizationMaterials => mMeshVisualizationMaterials.Duplicate();
        public Material[] PointCloudHeightClipMaterials => mPointCloudHeightClipMaterials.Duplicate();
        public Material[] PointSplatMaterials => mPointSplatMaterials.Duplicate();
        public Material[] PointSplatNoGeomMaterials => mPointSplatNoGeomMaterials.Duplicate();
        public Material[] UnlitTextureMaterials => mUnlitTextureMaterials.Duplicate();
        public Material[] UnlitTextureHeightClipMaterials => mUnlitTextureHeightClipMaterials.Duplicate();
        public Material[] UnlitVertexColorHeightClipMaterials => mUnlitVertexColorHeightClipMaterials.Duplicate();
        /// <summary>
        /// Unlike the other material getters, this returns the serialized array itself, so changes
        /// to its elements change the asset's materials.
        /// </summary>
        public Material[] VideoBackgroundMaterials => mVideoBackgroundMaterials;

        public GameObject AreaTargetCapturePrefab => mAreaTargetCapturePrefab;
        public GameObject BarcodeReferencePrefab => mBarcodeReferencePrefab;
        public GameObject DefaultMidAirIndicatorPrefab => mDefaultMidAirIndicatorPrefab;
        public GameObject DefaultPlaneIndicatorPrefab => mDefaultPlaneIndicatorPrefab;
        public GameObject GroundPlaneReferencePrefab => mGroundPlaneReferencePrefab;
        public GameObject MidAirReferencePrefab => mMidAirReferencePrefab;
        public GameObject SessionRecorderPrefab => mSessionRecorderPrefab;
        public GameObject ValidationAreaIconPrefab => mValidationAreaIconPrefab;
        public GameObject ValidationAreaOutlineMarkerPrefab => mValidationAreaOutlineMarkerPrefab;

        internal static VuforiaRuntimeResourcesRegister LoadSourceRegister()
        {
            // Resources.Load returns null when no asset of this type exists under the name; that
            // case is logged as an error and null is still returned.
            VuforiaRuntimeResourcesRegister sourceResourceRegister = Resources.Load<VuforiaRuntimeResourcesRegister>(GetResourcesRegisterName());

            if (sourceResourceRegister == null)
                Log.Error("Could not find VuforiaRuntimeResourcesRegister! Please reimport Vuforia in this project.");

            return sourceResourceRegister;
        }

        internal static string GetResourcesRegisterName()
        {
            // The built-in render pipeline selects BUILT_IN_REGISTER, and any other pipeline
            // selects URP_REGISTER.
            return VuforiaRuntimeUtilities.RuntimeEnvironment.IsUsingBuiltInRenderPipeline() ? BUILT_IN_REGISTER : URP_REGISTER;
        }
    }
}
