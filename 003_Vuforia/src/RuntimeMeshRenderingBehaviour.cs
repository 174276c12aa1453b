using UnityEngine;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using Vuforia;
using UnityEngine.Events;
using System.IO;

namespace Vuforia
{
    using Vuforia.Internal.Core;

    public class RuntimeMeshRenderingBehaviour : VuforiaMonoBehaviour
    {
        [SerializeField, HideInInspector]
        private bool mInitializedInEditor;

        [SerializeField, HideInInspector]
        private bool mHasCollision;

        [SerializeField, HideInInspector]
        private bool mDestroyMeshOnCaptureStop = true;

        [SerializeField, HideInInspector]
        private Material mDisplayMaterial;

        [SerializeField, HideInInspector]
        internal MonoBehaviour mSourceBehaviour;

        private readonly Dictionary<int, MeshBlock> mMeshBlocks = new Dictionary<int, MeshBlock>();

        private IRuntimeMeshBehaviour mMeshBehaviour;

        private GameObject mMeshRoot;

        public GameObject RuntimeMeshRoot => mMeshRoot;

        public Material DisplayMaterial
        {
            get => mDisplayMaterial;
            set => mDisplayMaterial = value;
        }

        #region UNITY_MONOBEHAVIOUR_METHODS

        void Start()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted += OnVuforiaStarted;
        }

        void OnDestroy()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted -= OnVuforiaStarted;
            ResetInternal(destroyMeshes: true);
        }

        void OnEnable()
        {
            foreach (KeyValuePair<int, MeshBlock> kvp in mMeshBlocks)
            {
                kvp.Value.enabled = true;
            }
        }

        void OnDisable()
        {
            foreach (KeyValuePair<int, MeshBlock> kvp in mMeshBlocks)
            {
                kvp.Value.enabled = false;
            }
        }

        #endregion // UNITY_MONOBEHAVIOUR_METHODS

        void OnVuforiaStarted()
        {
            CreateFromSerializedTarget();
        }

        /// <summary>
        /// Rebuilds the mesh binding on Vuforia start from state serialized in the editor; it skips
        /// the rebuild if a binding already exists, so repeated start events do nothing.
        /// </summary>
        void CreateFromSerializedTarget()
        {
            if (mInitializedInEditor && mMeshBehaviour == null)
            {
                switch (mSourceBehaviour)
                {
                    case ModelTargetBehaviour modelTarget:
                    {
                        Initialize(modelTarget.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    }
                    case AreaTargetBehaviour areaTarget:
                    {
                        Initialize(areaTarget.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        break;
                    }
                    // Only capture sources get the stop listener; ResetInternal removes it again,
                    // so every Initialize is paired with one removal.
                    case AreaTargetCaptureBehaviour areaTargetCapture:
                    {
                        Initialize(areaTargetCapture.RuntimeMeshBehaviour, mDisplayMaterial, mHasCollision);
                        areaTargetCapture.OnCaptureStopped.AddListener(OnAreaTargetCaptureStopped);
                        break;
                    }
                    // A serialized source of any other type is treated as corrupt setup, and the
                    // exception surfaces it on start.
                    default:
                        throw new Exception("Invalid Target type");
                }
            }
        }

        /// <summary>
        /// Clears any earlier source, with its handlers and meshes, before binding, so calling this
        /// twice never leaves duplicate subscriptions or orphaned block objects.
        /// </summary>
        internal void Initialize(IRuntimeMeshBehaviour meshBehaviour, Material displayMaterial, bool withCollision)
        {
            ResetInternal(destroyMeshes: true);

            mMeshBehaviour = meshBehaviour;
            mDisplayMaterial = displayMaterial;
            mHasCollision = withCollision;

            CreateMeshRoot();

            if (mMeshBehaviour != null)
            {
                mMeshBehaviour.OnMeshBlockAdded += OnMeshBlockAdded;
                mMeshBehaviour.OnMeshBlockUpdated += OnMeshBlockUpdated;
                mMeshBehaviour.OnMeshBlockRemoved += OnMeshBlockRemoved;
            }

            // A null meshBehaviour passes the null check above, but GetComponent on the cast
            // result then throws, so callers must pass a MonoBehaviour.
            var behaviour = (MonoBehaviour) meshBehaviour;
            // The source is looked up only when none is set; capture is tried before area and
            // model targets, and the first one found is kept.
            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<AreaTargetCaptureBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<AreaTargetBehaviour>();
            }

            if (!mSourceBehaviour)
            {
                mSourceBehaviour = behaviour.GetComponent<ModelTargetBehaviour>();
            }
        }

        /// <summary>
        /// With destroyMeshes false the scene objects stay, but handlers and the material are still
        /// dropped, so later block events no longer reach this component.
        /// </summary>
        internal void ResetInternal(bool destroyMeshes)
        {
            if (mMeshBehaviour != null)
            {
                mMeshBehaviour.OnMeshBlockAdded -= OnMeshBlockAdded;
                mMeshBehaviour.OnMeshBlockUpdated -= OnMeshBlockUpdated;
                mMeshBehaviour.OnMeshBlockRemoved -= OnMeshBlockRemoved;
            }

            mMeshBehaviour = null;
            mDisplayMaterial = null;

            if (destroyMeshes && mMeshRoot)
            {
                DestroyMeshRoot();
            }

            // Runs even when no mesh behaviour was bound, so a stop listener added earlier is
            // always removed.
            if (mSourceBehaviour is AreaTargetCaptureBehaviour areaTargetCapture)
            {
                areaTargetCapture.OnCaptureStopped.RemoveListener(OnAreaTargetCaptureStopped);
            }
        }

        /// <summary>
        /// Blocks are destroyed while the root stays, so a capture that restarts can keep adding
        /// under the same parent.
        /// </summary>
        void OnAreaTargetCaptureStopped(AreaTargetCaptureStatus status)
        {
            if (status == AreaTargetCaptureStatus.STOPPED && mDestroyMeshOnCaptureStop)
            {
                DestroyMeshBlocks();
            }
        }

        void OnMeshBlockAdded(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            MeshBlock meshBlock = MeshBlock.Create(meshObservationBlock, mMeshRoot.transform, mDisplayMaterial, mHasCollision);
            // New blocks follow the component's current enabled state, so blocks added while it is
            // disabled stay hidden.
            meshBlock.enabled = enabled;

            // Dictionary.Add throws on a repeated Id, so each block Id must be reported as added
            // only once before it is removed.
            mMeshBlocks.Add(meshObservationBlock.Id, meshBlock);
        }

        void OnMeshBlockUpdated(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            var meshId = meshObservationBlock.Id;
            // Updates and removals for unknown Ids are logged and ignored instead of throwing
            // inside the event source.
            if (!mMeshBlocks.TryGetValue(meshId, out var meshBlock))
            {
                Vuforia.Internal.Utility.Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            meshBlock.UpdateTransform(meshObservationBlock.LocalPosition, meshObservationBlock.LocalRotation, meshObservationBlock.LocalScale);
        }

        void OnMeshBlockRemoved(Vuforia.Internal.Observers.MeshObservationBlock meshObservationBlock)
        {
            var meshId = meshObservationBlock.Id;
            if (!mMeshBlocks.TryGetValue(meshId, out var meshBlock))
            {
                Vuforia.Internal.Utility.Log.Error($"Failed to find mesh: <{meshId}>");
                return;
            }

            mMeshBlocks.Remove(meshId);
            // The shared mesh is destroyed explicitly because destroying the GameObject does not
            // free a mesh asset it references.
            Destroy(meshBlock.MeshFilter.sharedMesh);
            Destroy(meshBlock.gameObject);
        }

        void CreateMeshRoot()
        {
            mMeshRoot = new GameObject("RuntimeMeshRoot");
            // The root follows this object, with zero offset and no rotation, so block transforms
            // stay local to the target.
            mMeshRoot.transform.SetParent(transform);
            mMeshRoot.transform.localPosition = Vector3.zero;
            mMeshRoot.transform.localRotation = Quaternion.identity;
        }

        void DestroyMeshRoot()
        {
            DestroyMeshBlocks();
            if (mMeshRoot != null)
                Destroy(mMeshRoot);
        }

        void DestroyMeshBlocks()
        {
            foreach (MeshBlock meshBlock in mMeshBlocks.Values)
            {
                // Unlike OnMeshBlockRemoved, only the GameObjects are destroyed here, not their
                // shared meshes.
                Destroy(meshBlock.gameObject);
            }

            mMeshBlocks.Clear();
        }
    }
}
namespace Vuforia.Internal.Simulator
{
    using Vuforia.Internal.Observers;
    using Vuforia.Utility;
    using Vuforia.Utility.ExtensionMethods;
    using Utility;

    class SimulatedRuntimeMeshBehaviour : MonoBehaviour, IRuntimeMeshBehaviour
    {
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockAdded;
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockUpdated;
        event Action<Vuforia.Internal.Observers.MeshObservationBlock> mOnMeshBlockRemoved;

        readonly Dictionary<int, Vuforia.Internal.Observers.MeshObservationBlock> mMeshBlocks = new Dictionary<int, MeshObservationBlock>();

        MeshSetBehaviour mMeshSetBehaviour;

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockAdded
        {
            // A handler added late still receives every block already known, so a subscriber that
            // attaches after meshes exist builds the same set as one that attached first.
            add
            {
                mOnMeshBlockAdded += value;
                foreach (var meshBlock in mMeshBlocks.Values)
                {
                    // Only the new handler is replayed, not the whole event, so earlier
                    // subscribers never see the same block added twice.
                    value?.InvokeWithExceptionHandling(meshBlock);
                }
            }
            remove => mOnMeshBlockAdded -= value;
        }

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockUpdated
        {
            add => mOnMeshBlockUpdated += value;
            remove => mOnMeshBlockUpdated -= value;
        }

        public event Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockRemoved
        {
            add => mOnMeshBlockRemoved += value; 
            remove => mOnMeshBlockRemoved-= value;
        }

        public void Initialize(AreaTargetBehaviour areaTargetBehaviour)
        {
            MeshSetRenderer meshRenderer;
            var osmObj = MeshSetLoaderUtility.Load(
                areaTargetBehaviour.DataSetName,
                areaTargetBehaviour.OcclusionModelPath,
                areaTargetBehaviour.transform,
                areaTargetBehaviour.RuntimeCollider,
                areaTargetBehaviour.RuntimeOcclusion,
                StorageType.APP_RESOURCE,
                out meshRenderer,
                null);

            mMeshSetBehaviour = osmObj.GetComponent<MeshSetBehaviour>();

            // Keeps only the sign of each scale axis, so mirroring survives while the magnitude is
            // replaced by the scene scale factor; a scale of (-2, 3, 1) with factor 10 becomes
            // (-10, 10, 10).
            Vector3 scale = osmObj.transform.localScale;
            Vector3 signed = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z));
            osmObj.transform.localScale = signed * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;

            // Hidden and never saved, so the loaded mesh set exists only while the simulation runs
            // and is not written into the scene.
            mMeshSetBehaviour.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }
    }
}
namespace Vuforia.Internal.Core
{
    class UnityMainThreadTaskScheduler : IUnityMainThreadTaskScheduler
    {
        readonly IUnityLifeCycleListener mUnityLifeCycleListener;

        public UnityMainThreadTaskScheduler(IUnityLifeCycleListener unityLifeCycleListener)
        {
            mUnityLifeCycleListener = unityLifeCycleListener;
        }

        /// <summary>
        /// Runs func on the Unity main thread and returns its result, blocking the calling thread
        /// until that result exists.
        /// </summary>
        public T RunOnMainThread<T>(Func<T> func)
        {
            // Already on the main thread, so func runs inline; posting and then waiting here would
            // block the main thread against its own queued callback and never return.
            if (mUnityLifeCycleListener.UnitySynchronizationContext == SynchronizationContext.Current)
                return func();

            var syncObject = new object();
            T res = default;
            var done = false;
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            // The callback is posted to the Unity context and this thread then blocks until it
            // signals, so a caller that is not on the main thread waits for the result instead of
            // getting the default value.
            mUnityLifeCycleListener.UnitySynchronizationContext.Post((state) =>
            {
                // An exception thrown by func is handed to the waiting thread, which is woken
                // either way.
                try
                {
                    res = func();
                }
                catch (Exception e)
                {
                    error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
                }

                lock (syncObject)
                {
                    done = true;
                    Monitor.Pulse(syncObject);
                }
            }, null);

            // The flag is checked under the same lock, so a callback that pulses before this
            // thread reaches Wait is not missed.
            lock (syncObject)
            {
                while (!done)
                {
                    Monitor.Wait(syncObject);
                }
            }

            error?.Throw();
            return res;
        }
    }
}
namespace Vuforia
{
    using Utility;

    public interface BarcodeInstanceData
    {
        int Id { get; }
        string Text { get; }
        BarcodeBehaviour.BarcodeType BarcodeType { get;  }
        Vector3[]  OutlineVertices { get; }
    }
}

namespace Vuforia.Internal.Observers
{
    using Utility;
    using System.Collections.Generic;
    using Vuforia.Utility.ExtensionMethods;

    readonly struct BarcodeInstanceDataImpl : BarcodeInstanceData
    {
        readonly int mId;
        readonly string mText;
        readonly Vector3[] mVertices;
        readonly BarcodeBehaviour.BarcodeType mType;

        public BarcodeInstanceDataImpl(int id, BarcodeBehaviour.BarcodeType type, string text, Vector3[] vertices)
        {
            mId = id;
            mType = type;
            mText = text;
            mVertices = vertices;
        }

        public int Id => mId;
        public BarcodeBehaviour.BarcodeType BarcodeType => mType;
        public string Text => mText;
        public Vector3[] OutlineVertices => mVertices;
    }

    class BarcodeInstance : AObserver
    {
        bool mActivated;

        /// Provides the Instance of the Barcode this belongs to
        public BarcodeObserver BarcodeObserver { get; }
        /// Provides the Instance ID associated with this barcode instance
        public int InstanceId { get; }
        /// Provides the Activation state of the instance
        public override bool Activated => mActivated;

        /// Constructor
        internal BarcodeInstance(BarcodeObserver observer, int instanceId)
            : base(observer.Engine, instanceId)
        {
            this.BarcodeObserver = observer;
            this.InstanceId = instanceId;
        }

        /// Called to toggle the Activation to true
        protected override bool DoActivate()
        {
            mActivated = true;
            return true;
        }

        /// Called to toggle the Activation to false
        protected override bool DoDeactivate()
        {
            mActivated = false;
            return true;
        }
    }

    class BarcodeObserver : ANativeObserver
    {
        readonly IVuBarcodeObserver mBarcodeObserver;
        HashSet<BarcodeBehaviour.BarcodeType> mObservedTypes;

        public event Action<BarcodeInstanceData> OnBarcodeObserved;

        /// Provides the Barcode Types this Barcode Observer has observed
        public HashSet<BarcodeBehaviour.BarcodeType> ObservedTypes
        {
            get
            {
                // The observed types are read from the native observer once and cached; later
                // changes there are not reflected.
                if (mObservedTypes == null)
                {
                    mObservedTypes = new HashSet<BarcodeBehaviour.BarcodeType>(
                        mBarcodeObserver.ObservedTypes.Select(type => type.ToBarcodeType()));
                }
                return mObservedTypes;
            }
        }
        /// Provides the DetectionMode of the Barcode observer this observer follows
        public bool DetectMultipleBarcodes => mBarcodeObserver.DetectionMode == VuBarcodeDetectionMode.MULTIPLE;

        /// Constructor
        public BarcodeObserver(
            Core.IEngine engine,
            IVuBarcodeObserver vuObserver) : base(engine, vuObserver)
        {
            mBarcodeObserver = vuObserver;
            var publisher = AddComponent<ObservationPublisherComponent>(
                new ObservationPublisherComponent(this));
            publisher.OnObservation += OnObservation;
        }

        /// Called when this barcode observed is being disposed/destroyed
        protected override void OnDispose()
        {
            var publisher = GetComponent<ObservationPublisherComponent>();
            publisher.OnObservation -= OnObservation;
            base.OnDispose();
        }

        /// Event driven function that is called when this barcode observer has
        /// generated an observation
        void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            var vuBarcodeObservation = (IVuBarcodeObservation)observation;
            VuBarcodeObservationInfo info = vuBarcodeObservation.Info;
            VuBarcodeObservationInstanceInfo instanceInfo = vuBarcodeObservation.InstanceInfo;
            var barcodeInstanceData = new BarcodeInstanceDataImpl(info.id, instanceInfo.type.ToBarcodeType(), instanceInfo.buffer,
                instanceInfo.vertices.Select(v => new Vector3(v.x, v.y, 0)).ToArray());
            OnBarcodeObserved?.InvokeWithExceptionHandling(barcodeInstanceData);
        }
    }
}
namespace Vuforia.Internal.Rendering
{
    using System.Runtime.InteropServices;

    class NullVBAugmentationRenderer : IVBAugmentationRenderer
    {
        public void Dispose()
        {
        }

        public void Start()
        {
        }

        public void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
        }
    }

    class VBAugmentationTextureUpdater : IVBAugmentationTextureUpdater
    {
        const int SIDE_LENGTH = 1920;
        Texture2D mTexture;

        public void Update(IntPtr data, Material material, Matrix4x4 projectionMatrix, Vector2 fovRads)
        {
            if (mTexture == null)
            {
                // The texture is made once and reused on every frame; Dispose is the only place it
                // is freed.
                mTexture = new Texture2D(SIDE_LENGTH, SIDE_LENGTH, TextureFormat.R8, mipChain: false);
            }

            // The buffer must hold at least 1920*1920 bytes: one byte per texel in the R8 format,
            // 3,686,400 in all.
            mTexture.LoadRawTextureData(data, SIDE_LENGTH * SIDE_LENGTH);
            mTexture.Apply();
            material.mainTexture = mTexture;

            Vector2 offset = CalculateTextureOffset(projectionMatrix, fovRads);
            material.mainTextureOffset = offset;
        }

        public void Dispose()
        {
            if (mTexture != null)
            {
                UnityEngine.Object.DestroyImmediate(mTexture);
            }
        }

        private static Vector2 CalculateTextureOffset(Matrix4x4 projectionMatrix, Vector2 fovRads)
        {
            // The FoV utilities return degrees, which is why Deg2Rad is applied below, while
            // fovRads already arrives in radians.
            float viewHorizontalRad = CameraConfigurationUtility.ExtractHorizontalCameraFoV(projectionMatrix.inverse);
            float viewVerticalRad = CameraConfigurationUtility.ExtractVerticalCameraFoV(projectionMatrix.inverse);

            // note that the inverse operation will actually give us
            // the fov of the inverted camera so we don't need to
            // flip this
            float fitToSourceX = Mathf.Tan(fovRads.x / 2);
            float fitToSourceY = Mathf.Tan(fovRads.y / 2);

            // calculate the fov of camera in radians
            float fitToViewX = Mathf.Tan(viewHorizontalRad * Mathf.Deg2Rad / 2);
            float fitToViewY = Mathf.Tan(viewVerticalRad * Mathf.Deg2Rad / 2);

            // apply that to the source view in radians
            float xOffset = (fitToSourceX - fitToViewX) / (2 * fitToSourceX);
            float yOffset = (fitToSourceY - fitToViewY) / (2 * fitToSourceY);
            const float screenFlipOffset = -1.0f;
            // Only the horizontal offset is negated; the vertical one keeps its sign.
            return new Vector2(screenFlipOffset * xOffset, yOffset);
        }
    }

    class VBAugmentationFactory : IVBAugmentationFactory
    {
        /// <summary>
        /// Any failure, including a missing shader, gives null instead of an exception, so callers
        /// must treat null as no overlay.
        /// </summary>
        public IVBAugmentationRenderer CreateVBAugmentationRenderer(IVuEngine vuEngine, Action deinit)
        {
            try
            {
                Material material = CreateMaterial();
                if (material == null)
                {
                    return null;
                }

                return new VBAugmentationRenderer(
                    new VideoBackgroundBehaviourFactory(),
                    material,
                    vuEngine,
                    new VBAugmentationTextureUpdater(),
                    deinit);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static UnityEngine.Material CreateMaterial()
        {
            // Loads a shader named "alpha" from Resources; without it no material can be made.
            Shader resourceShader = Resources.Load<Shader>("alpha");
            if (resourceShader != null)
            {
                return new Material(resourceShader);
            }

            Vuforia.Internal.Utility.Log.Error($"Failed to create Material");
            return null;
        }
    }

    class VBAugmentationRenderer : IVBAugmentationRenderer
    {
        const int KEY = 0x5ACAC000;

        readonly IVideoBackgroundBehaviourFactory mVbFactory;
        readonly Material mMaterial;
        IVideoBackgroundBehaviour mVideoBackgroundBehaviour;
        readonly IVuEngine mVuEngine;
        readonly Action mDeinitAction;
        readonly IVBAugmentationTextureUpdater mTextureUpdater;

        public VBAugmentationRenderer(
            IVideoBackgroundBehaviourFactory vbFactory,
            Material material,
            IVuEngine vuEngine,
            IVBAugmentationTextureUpdater textureUpdater,
            Action deinit)
        {
            mMaterial = material;
            mVbFactory = vbFactory;
            mVuEngine = vuEngine;
            mTextureUpdater = textureUpdater;
            mDeinitAction = deinit;
        }

        public void Dispose()
        {
            // Stop runs before the texture is freed, so the background behaviour is gone before
            // the texture it showed.
            Stop();
            mTextureUpdater.Dispose();
        }

        public void Start()
        {
            mVideoBackgroundBehaviour = mVbFactory.CreateVideoBackgroundBehaviour(mMaterial, true);
        }

        void Stop()
        {
            mVideoBackgroundBehaviour?.Dispose();
            mVideoBackgroundBehaviour = null;
        }

        public void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            //get texture
            IntPtr data;
            // When the engine has no data for this key the overlay is torn down, and a later frame
            // with data creates it again.
            var gotData = mVuEngine.GetData(KEY, out data);

            //if no data then stop
            if (!gotData)
            {
                Stop();
                return;
            }

            if (mVideoBackgroundBehaviour == null)
            {
                Start();
            }

            // If the background is disabled or its shader differs from the expected transparent
            // one, the deinit callback runs and nothing is drawn this frame.
            if (!mVideoBackgroundBehaviour.Enabled || mVideoBackgroundBehaviour.Material.shader.name != "Vuforia/Built-In/TransparentAlpha")
            {
                mDeinitAction();
                return;
            }

            // Both axes take the larger FoV, so the square texture is fitted by its wider extent.
            var chosenFov = Mathf.Max(fovRads.x, fovRads.y);
            Vector2 chosenFovRads = new Vector2(chosenFov, chosenFov);
            mTextureUpdater.Update(data, mMaterial, projectionMatrix, chosenFovRads);
            UpdateMesh(projectionMatrix, vbProjectionMatrix, chosenFovRads);
        }

        private void UpdateMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            mVideoBackgroundBehaviour.UpdateVideoBackgroundMesh(projectionMatrix, vbProjectionMatrix, fovRads, false);
        }
    }
}
namespace Vuforia
{
    public enum VuforiaEngineError
    {
        INVALID_LICENSE = 0x600,
        /// <summary>
        /// Follows INVALID_LICENSE, so its value is 0x601, which ToVuforiaEngineError depends on.
        /// </summary>
        CAMERA_DEVICE_LOST,
    }
} // namespace Vuforia

namespace Vuforia.Internal.Core
{
    using System.Runtime.InteropServices;

    static class VuforiaEngineErrorUtil
    {
        /// <summary>
        /// Only 0x600 and 0x601 map to values; any other code throws, so new native codes need a
        /// case here.
        /// </summary>
        public static VuforiaEngineError ToVuforiaEngineError(int vuErrorCode)
        {
            switch (vuErrorCode)
            {
                case 0x600: return VuforiaEngineError.INVALID_LICENSE;
                case 0x601: return VuforiaEngineError.CAMERA_DEVICE_LOST;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
} // namespace Vuforia.Internal.Core
namespace Vuforia
{
    using Vuforia.Internal;

    public enum DatabaseTargetInfoError
    {
        NONE,
        DATABASE_LOAD_ERROR,
        NO_TARGETS,
        DATABASE_XML_REQUIRED,
    }

    public enum ExposureMode
    {
        EXPOSURE_MODE_TRIGGERAUTO = 1,
        EXPOSURE_MODE_CONTINUOUSAUTO = 2,
        EXPOSURE_MODE_FIXED = 3,
    }

    public enum LogLevel
    {
        /// <summary>
        /// Shows all logs
        /// </summary>
        ALL,
        /// <summary>
        /// Show logs of level warning or greater
        /// </summary>
        ERROR_AND_WARNING,
        /// <summary>
        /// Show only error logs
        /// </summary>
        ERROR,
        /// <summary>
        /// Show no logs
        /// </summary>
        NONE
    }

    public enum ObserverType
    {
        IMAGE_TARGET = 1,
        CYLINDER_TARGET,
        MULTI_TARGET,
        VUMARK,
        /// <summary>
        /// Explicit values leave gaps at 5 and 12; members after each explicit one count on from
        /// it, so MESH is 15 and BARCODE is 16.
        /// </summary>
        MODEL_TARGET = 6,
        AREA_TARGET,
        DEVICE_POSE,
        ANCHOR,
        CLOUD_IMAGE_TARGET,
        ILLUMINATION,
        VIRTUAL_BUTTON = 13,
        VALIDATION_AREA,
        MESH,
        BARCODE,
    }

    public enum RecordingVideoEncodingQuality
    {
        HIGH = 1,
        MEDIUM,
    }
}
namespace Vuforia.Internal
{
    internal enum ModelTargetTrackingMode
    {
        DEFAULT,
        CAR,
        SCAN
    }

    internal enum TargetMotionHint
    {
        STATIC = 0,
        ADAPTIVE = 1,
        DYNAMIC = 2
    }
} // namespace Vuforia.Internal
namespace Vuforia
{
    interface IRuntimeMeshBehaviour
    {
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockAdded;
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockUpdated;
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockRemoved;
    }
}
namespace Vuforia.Internal.Core
{
    interface IUnityMainThreadTaskScheduler
    {
        T RunOnMainThread<T>(Func<T> func);
    }
}
namespace Vuforia.Internal.Rendering
{
    internal interface IVBAugmentationFactory
    {
        IVBAugmentationRenderer CreateVBAugmentationRenderer(IVuEngine vuEngine, Action deinit);
    }

    internal interface IVBAugmentationRenderer : System.IDisposable
    {
        void Start();

        void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads);
    }

    internal interface IVBAugmentationTextureUpdater : System.IDisposable
    {
        void Update(IntPtr data, Material material, Matrix4x4 projectionMatrix, Vector2 fovRads);
    }
}
