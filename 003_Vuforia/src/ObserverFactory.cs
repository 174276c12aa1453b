using System;
using System.Collections.Generic;
using UnityEngine;
using Exception = System.Exception;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// The ObserverFactory is the main tool that the application developer will
    /// interact with to create <see cref="ObserverBehaviour"/> and
    /// <see cref="ImageTargetBehaviour"/>. It can do so either:
    /// 
    /// - In the editor by specifying the source data (such as an image) or through a dataset (such as an XML configuration file);
    /// - At runtime by supplying a source image (such as a Texture2D or a native texture) or the configuration of a dataset;.
    /// </summary>
    public class ObserverFactory
    {
        /// <summary>
        /// Operates on the <see cref="VuforiaBehaviour"/> used to create <see cref="ObserverBehaviour"/>.
        /// </summary>
        readonly VuforiaBehaviour mVuforiaBehaviour;

        /// <summary>
        /// The Vuforia engine interface.
        /// </summary>
        readonly IEngine mEngine;

        /// <summary>
        /// The factory for creating <see cref="IObserver"/> instances.
        /// </summary>
        readonly IObserverFactory mFactory;

        /// <summary>
        /// A delegate for creating an <see cref="ObserverBehaviour">ObserverBehaviour</see> for the particular type
        /// of <see cref="IObserver">IObserver</see>
        /// </summary>
        /// <param name="observer">The observer from which to create a behaviour</param>
        delegate ObserverBehaviour BehaviourFromObserverDelegate(IObserverWithName observer);

        /// <summary>
        /// Holds the behaviour and engine for the factory's lifetime; the observer factory is read
        /// once here, so later changes to the engine's ObserverFactory are not picked up.
        /// </summary>
        internal ObserverFactory(VuforiaBehaviour vuforiaBehaviour, IEngine engine)
        {
            mVuforiaBehaviour = vuforiaBehaviour;
            mEngine = engine;
            mFactory = mEngine.ObserverFactory;
        }


        internal IObserverFactory Factory { get { return mFactory; } }

        /// <summary>
        /// Creates an <see cref="AnchorBehaviour"/> representing a mid-air anchor at a
        /// particular position with the given rotation.
        /// </summary>
        public AnchorBehaviour CreateAnchorBehaviour(string name, Vector3 position, Quaternion rotation)
        {
            // Mid-air anchors need an anchor provider from the world; when none is available the
            // call fails before any GameObject is created, so nothing is left behind in the scene.
            var anchorProvider = mVuforiaBehaviour.World.AnchorProvider;
            if (anchorProvider == null)
            {
                throw new Exception(VuforiaRuntimeUtilities.GlobalVars.GROUND_PLANE_SMART_TERRAIN_ERROR);
            }

            // The native anchor is created before the GameObject so that a failure here leaves no
            // empty object in the hierarchy.
            var anchorInstance = anchorProvider.CreateMidAirAnchor(name, position, rotation);
            var anchor = new GameObject(name).AddComponent<AnchorBehaviour>();
            // The behaviour is inert until an observer is registered; registering last means the
            // component sees a fully created anchor.
            anchor.RegisterObserver(anchorInstance);
            return anchor;
        }

        /// <summary>
        /// Creates an <see cref="AnchorBehaviour"/> representing an anchor from a <see cref="HitTestResult"/>.
        /// </summary>
        public AnchorBehaviour CreateAnchorBehaviour(string name, HitTestResult hitTestResult)
        {
            // Same precondition as the mid-air overload: without an anchor provider no hit-test
            // anchor can be made.
            var anchorProvider = mVuforiaBehaviour.World.AnchorProvider;
            if (anchorProvider == null)
            {
                throw new Exception(VuforiaRuntimeUtilities.GlobalVars.GROUND_PLANE_SMART_TERRAIN_ERROR);
            }

            var anchorInstance = anchorProvider.CreateHitTestAnchor(name, hitTestResult);
            var anchor = new GameObject(name).AddComponent<AnchorBehaviour>();
            anchor.RegisterObserver(anchorInstance);
            return anchor;
        }

        /// <summary>
        /// Creates an <see cref="AreaTargetBehaviour"/> from a target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <param name="requiresExternalPositions">Whether this target requires external positions when using
        /// remote positioning</param>
        /// <returns>An <see cref="AreaTargetBehaviour"/> instance corresponding to the target in the database.</returns>
        public AreaTargetBehaviour CreateAreaTarget(string databasePath, string targetName, bool requiresExternalPositions = false)
        {
            var deviceInstance = mEngine.DeviceObserver;
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            // The device observer is passed in so the area target can be tracked relative to the
            // device pose.
            var observer = mFactory.CreateAreaTargetObserver(
                deviceInstance, 
                storagePath, 
                targetName, 
                requiresExternalPositions);
            // The original databasePath, not the resolved storage path, is stored on the behaviour
            // as its data set path.
            var behaviour = CreateBehaviour<AreaTargetBehaviour>(observer, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates an <see cref="AreaTargetBehaviour"/> from a target database 
        /// including occlusion and collision data.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <param name="hasOcclusion">Whether the <see cref="AreaTargetBehaviour"/> includes occlusion data.</param>
        /// <param name="hasCollision">Whether the <see cref="AreaTargetBehaviour"/> includes collision data.</param>
        /// <param name="occlusionModelPath">The optional path to the occlusion model on disk.</param>
        /// <param name="requiresExternalPositions">Whether this target requires external positions when using
        /// remote positioning.</param>
        /// <returns>An <see cref="AreaTargetBehaviour"/> instance corresponding to the target in the database.</returns>
        public AreaTargetBehaviour CreateAreaTarget(string databasePath, 
                                                               string targetName, 
                                                               bool hasOcclusion, 
                                                               bool hasCollision, 
                                                               string occlusionModelPath = null,
                                                               bool requiresExternalPositions = false)
        {
            var deviceInstance = mEngine.DeviceObserver;
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.CreateAreaTargetObserver(
                deviceInstance, 
                storagePath, 
                targetName, 
                requiresExternalPositions);

            var behaviour = CreateBehaviour<AreaTargetBehaviour>(observer, databasePath);
            // Occlusion and collision settings are applied before RegisterObserver so the
            // behaviour already has them when the observer is attached.
            behaviour.OcclusionModelPath = occlusionModelPath;
            // The occlusion model path is always treated as absolute, so callers must pass a full
            // path rather than one relative to a storage location.
            behaviour.OcclusionModelStorageType = StorageType.ABSOLUTE;
            behaviour.RuntimeOcclusion = hasOcclusion;
            behaviour.RuntimeCollider = hasCollision;

            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates a <see cref="CloudRecoBehaviour"/> for interacting with cloud recognition and <see cref="TargetFinder">Target Finder</see> features.
        /// </summary>
        public CloudRecoBehaviour CreateCloudRecoBehaviour(string accessKey, string secretKey)
        {
            // The keys are stored on the behaviour and also passed directly to InitializeReco, so
            // initialization does not depend on the property setters.
            var cloudReco = new GameObject("Cloud Recognition").AddComponent<CloudRecoBehaviour>();
            cloudReco.AccessKey = accessKey;
            cloudReco.SecretKey = secretKey;
            cloudReco.InitializeReco(accessKey, secretKey);
            return cloudReco;
        }

        /// <summary>
        /// Creates a <see cref="CylinderTargetBehaviour"/> from the target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <returns> A <see cref="CylinderTargetBehaviour"/>. </returns>
        public CylinderTargetBehaviour CreateCylinderTarget(string databasePath, string targetName)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.CreateCylinderTargetObserver(storagePath, targetName);
            var behaviour = CreateBehaviour<CylinderTargetBehaviour>(observer, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates a <see cref="DevicePoseBehaviour"/> (new 3DOF API) for the supplied root
        /// <see cref="GameObject" />.
        ///
        /// NOTE: This method is intended for internal use only and should not be
        ///       called by regular clients.
        /// </summary>
        internal DevicePoseBehaviour CreateDevicePoseBehaviour(GameObject rootObject, bool enabled)
        {
            // The component is added to the supplied root rather than to a new GameObject, so the
            // caller owns its placement in the hierarchy.
            var devicePose = rootObject.AddComponent<DevicePoseBehaviour>();
            devicePose.enabled = enabled;
            return devicePose;
        }

        /// <summary>
        /// Creates an <see cref="ImageTargetBehaviour"/> from a target database. The <see cref="ImageTargetType"/> will be <see cref="ImageTargetType.PREDEFINED"/>.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <returns> An <see cref="ImageTargetBehaviour"/> .</returns>
        public ImageTargetBehaviour CreateImageTarget(string databasePath, string targetName)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.CreateImageTargetObserver(storagePath, targetName);
            // Database targets are PREDEFINED and keep their data set path; the file, texture and
            // pointer overloads below create INSTANT targets with no data set path.
            var behaviour = CreateImageTargetBehaviour(observer, ImageTargetType.PREDEFINED, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates an <see cref="ImageTargetBehaviour"/> by loading the supplied file.
        /// The <see cref="ImageTargetType"/> will be <see cref="ImageTargetType.INSTANT"/>.
        /// </summary>
        public ImageTargetBehaviour CreateImageTarget(string filePath, float widthInMeters, string targetName)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(filePath);
            // The width in meters sets the physical scale of the target, since a plain image file
            // carries no size of its own.
            var observer = mFactory.CreateImageTargetObserver(storagePath, widthInMeters, targetName);
            var behaviour = CreateImageTargetBehaviour(observer, ImageTargetType.INSTANT);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates an <see cref="ImageTargetBehaviour"/> from a Unity <see cref="Texture2D"/>.
        /// The <see cref="ImageTargetType"/> will be <see cref="ImageTargetType.INSTANT"/>.
        /// </summary>
        /// <remarks>
        /// It is necessary to supply the correctly sized window of the image you want to be recognized as a target. This is
        /// typically achieved through the <c>Texture2D</c> <c>SetPixels</c>, <c>SetPixels32</c> and <c>Resize</c> methods.
        /// </remarks> 
        public ImageTargetBehaviour CreateImageTarget(Texture2D texture, float widthInMeters, string targetName)
        {
            var observer = mFactory.CreateImageTargetObserver(texture, widthInMeters, targetName);
            var behaviour = CreateImageTargetBehaviour(observer, ImageTargetType.INSTANT);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates an <see cref="ImageTargetBehaviour"/> from a native texture.
        /// The <see cref="ImageTargetType"/> will be <see cref="ImageTargetType.INSTANT"/>.
        /// </summary>
        /// <remarks>
        /// It is necessary to supply the correctly sized window of the image you want to be recognized as a target.
        /// </remarks>
        public ImageTargetBehaviour CreateImageTarget(IntPtr texturePointer,
            int textureWidth, int textureHeight, TextureFormat format, float widthInMeters, string targetName)
        {
            var observer = mFactory.CreateImageTargetObserver(
                texturePointer,
                textureWidth, textureHeight,
                format,
                widthInMeters, targetName);
            var behaviour = CreateImageTargetBehaviour(observer, ImageTargetType.INSTANT);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Sets the target type after creation so that every image-target path shares the same
        /// construction step.
        /// </summary>
        ImageTargetBehaviour CreateImageTargetBehaviour(
            ImageTargetObserver observer,
            ImageTargetType type, string dataSetPath = null)
        {
            var behaviour = CreateBehaviour<ImageTargetBehaviour>(observer, dataSetPath);
            behaviour.ImageTargetType = type;
            return behaviour;
        }

        /// <summary>
        /// Creates a <see cref="ModelTargetBehaviour"/> from a target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <param name="trackingOptimization">An optional indication of whether to optimize for stationary or mobile scenarios .</param>
        /// <returns> A <see cref="ModelTargetBehaviour"/> .</returns>
        public ModelTargetBehaviour CreateModelTarget(string databasePath, string targetName, TrackingOptimization? trackingOptimization = null)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.CreateModelTargetObserver(storagePath, targetName, trackingOptimization);
            var behaviour = CreateBehaviour<ModelTargetBehaviour>(observer, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates a <see cref="MultiTargetBehaviour"/> from a target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <returns> A <see cref="MultiTargetBehaviour"/>. </returns>
        public MultiTargetBehaviour CreateMultiTarget(string databasePath, string targetName)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.CreateMultiTargetObserver(storagePath, targetName);
            var behaviour = CreateBehaviour<MultiTargetBehaviour>(observer, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates a <see cref="VuMarkBehaviour"/> from a target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <param name="targetName">The name of the target being created.</param>
        /// <returns> A <see cref="VuMarkBehaviour"/> .</returns>
        public VuMarkBehaviour CreateVuMarkBehaviour(string databasePath, string targetName)
        {
            var storagePath = VuforiaRuntimeUtilities.GetStoragePath(databasePath);
            var observer = mFactory.GetOrCreateVuMarkObserver(storagePath, targetName);
            var behaviour = CreateBehaviour<VuMarkBehaviour>(observer, databasePath);
            behaviour.RegisterObserver(observer);
            return behaviour;
        }

        /// <summary>
        /// Creates the mesh observer of a cloud area target off the main thread and registers it
        /// with the given behaviour once it exists. The mesh is streamed from the cloud, so no
        /// occlusion model path is given.
        /// </summary>
        internal void CreateRuntimeMeshObserverAsync(AreaTargetObserver areaTargetObserver,
            RuntimeMeshBehaviour runtimeMeshBehaviour)
        {
            runtimeMeshBehaviour.RegisterObserverAsync(
                mFactory.CreateMeshObserverAsync((IVuAreaTargetObserver)areaTargetObserver.VuObserver, null));
        }

        /// <summary>
        /// The GameObject is named after the observer; a non-null dataSetPath requires T to derive
        /// from DataSetTrackableBehaviour, otherwise the cast yields null and the assignment
        /// throws.
        /// </summary>
        internal T CreateBehaviour<T>(IObserverWithName observer, string dataSetPath = null) where T : ObserverBehaviour
        {
            var behaviour = new GameObject(observer.Name).AddComponent<T>();
            if (dataSetPath != null)
            {
                (behaviour as DataSetTrackableBehaviour).DataSetPath = dataSetPath;
            }
            return behaviour;
        }

        /// <summary>
        /// Creates all relevant behaviours from a target database.
        /// </summary>
        /// <param name="databasePath">The path to the database configuration on disk.</param>
        /// <returns> A collection of all the observers, including <see cref="AreaTargetBehaviour"/>, <see cref="CylinderTargetBehaviour"/>, <see cref="ImageTargetBehaviour"/>, <see cref="ModelTargetBehaviour"/>, <see cref="MultiTargetBehaviour"/>, and <see cref="VuMarkBehaviour"/> in the Unity hierarchy.</returns>
        public IEnumerable<ObserverBehaviour> CreateBehavioursFromDatabase(string databasePath)
        {
            // Every observer in the database is created here; behaviours are then built for each
            // one by its exact runtime type.
            IEnumerable<IObserverWithName> observers =
                mFactory.CreateObserversFromDatabase(VuforiaRuntimeUtilities.GetStoragePath(databasePath));

            // The lookup is by exact type, so an observer whose type is a subclass or is not
            // listed makes the indexer throw a KeyNotFoundException partway through the loop.
            Dictionary<Type, BehaviourFromObserverDelegate> builders
                = new Dictionary<Type, BehaviourFromObserverDelegate>
                  {
                      {
                          typeof(AreaTargetObserver),
                          (observer) => CreateBehaviour<AreaTargetBehaviour>(observer, databasePath)
                      },
                      {
                          typeof(CylinderTargetObserver),
                          (observer) => CreateBehaviour<CylinderTargetBehaviour>(observer, databasePath)
                      },
                      {
                          typeof(ImageTargetObserver),
                          (observer) => CreateImageTargetBehaviour(
                              (ImageTargetObserver)observer, ImageTargetType.PREDEFINED, databasePath)
                      },
                      {
                          typeof(ModelTargetObserver),
                          (observer) => CreateBehaviour<ModelTargetBehaviour>(observer, databasePath)
                      },
                      {
                          typeof(MultiTargetObserver),
                          (observer) => CreateBehaviour<MultiTargetBehaviour>(observer, databasePath)
                      },
                      {
                          typeof(VuMarkObserver),
                          (observer) => CreateBehaviour<VuMarkBehaviour>(observer, databasePath)
                      }
                  };

            var behaviours = new List<ObserverBehaviour>();

            foreach (var observer in observers)
            {
                // Behaviours created before a failure stay in the scene because the list is only
                // returned once the whole loop finishes.
                ObserverBehaviour behaviour = builders[observer.GetType()](observer);
                behaviour.RegisterObserver(observer);
                behaviours.Add(behaviour);
            }

            return behaviours;
        }
    }
}
