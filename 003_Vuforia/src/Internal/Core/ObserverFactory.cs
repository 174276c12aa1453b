/*
 * Builds each kind of tracking observer in two layers. First, a native configuration struct is
 * filled in and handed to the IVuEngine set by Init. Second, a non-null native result is wrapped
 * in a managed observer built with the IEngine given to the constructor. A null native result
 * becomes an ObserverNotCreatedException carrying the engine's error code, except for cloud image
 * targets, which report through an out parameter, and dataset validation areas, which throw a
 * plain Exception. Where a tracking optimization or cylinder size is applied after creation, a
 * failed setter is reported as MEMORY_ALLOCATION_ERROR and the native observer is disposed before
 * throwing. VuMark observers are cached per dataset and template, and database loading routes
 * every target type through one dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Except CreatePlayModeAnchorObserver, every creation path calls into mVuEngine, so Init has
    /// to run after construction and before any of them.
    /// </summary>
    internal class ObserverFactory : IObserverFactory
    {
        /// <summary>
        /// Cache of VuMark wrappers keyed by dataset path and template name. Tuple compares its
        /// items by value, so two calls with equal strings hit the same entry. An entry is removed
        /// when its wrapper raises OnObserverDestroyed.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, VuMarkObserver> mVuMarkObservers =
            new Dictionary<Tuple<string, string>, VuMarkObserver>();

        /// <summary>
        /// Engine handed to every managed observer wrapper this factory returns; fixed in the
        /// constructor.
        /// </summary>
        private readonly IEngine mEngine;

        /// <summary>
        /// Native engine that performs the actual creation. It is assigned by Init rather than the
        /// constructor, so it stays null until Init is called.
        /// </summary>
        private IVuEngine mVuEngine;

        /// <summary>
        /// Used only by CreateMeshObserverAsync, to construct the managed MeshObserver on the main
        /// thread rather than on the creation thread.
        /// </summary>
        private readonly IUnityMainThreadTaskScheduler mMainThreadTaskScheduler;

        /// <summary>
        /// The thread that asynchronous creations run on, given by the engine for its lifetime.
        /// </summary>
        internal TaskScheduler ObserverCreationTaskScheduler { get; set; }
        
        /// <summary>
        /// Only replaces the native engine reference. Cached VuMark wrappers stay in the dictionary
        /// and are not re-created when Init is called again.
        /// </summary>
        public void Init(IVuEngine engine)
        {
            mVuEngine = engine;
        }

        /// <summary>
        /// Constructor for an observer factory.
        /// </summary>
        /// <param name="engine"></param>
        public ObserverFactory(IEngine engine, IUnityMainThreadTaskScheduler mainThreadTaskScheduler)
        {
            mEngine = engine;
            mMainThreadTaskScheduler = mainThreadTaskScheduler;
        }

        /// <summary>
        /// Generates a new anchor observer.
        /// </summary>
        /// <param name="deviceObserver"></param>
        /// <returns></returns>
        public AnchorObserver CreateAnchorObserver(DeviceObserver deviceObserver)
        {
            // The anchor observer takes its poses from the device observer and is created already
            // active. deviceObserver is dereferenced without a null check, so it must be non-null.
            var config = new VuAnchorObserverConfig
            {
                devicePoseObserver = deviceObserver.DevicePoseObserver,
                activate = VuBool.TRUE
            };

            // The engine returns null on failure and fills error with the reason, which the thrown
            // exception carries.
            var anchorObserver = mVuEngine.CreateAnchorObserver(config, out var error);

            if (anchorObserver == null)
            {
                throw new ObserverNotCreatedException<VuAnchorCreationError>(error, "AnchorObserver");
            }

            return new AnchorObserver(mEngine, anchorObserver);
        }

        /// <summary>
        /// Wraps a PlayModeVuAnchorObserver instead of asking the native engine, so this path needs
        /// neither Init nor a device observer and raises no ObserverNotCreatedException itself.
        /// </summary>
        public AnchorObserver CreatePlayModeAnchorObserver()
        {
            return new AnchorObserver(mEngine, new PlayModeVuAnchorObserver(mEngine));
        }

        /// <summary>
        /// Generates a new area target observer.
        /// </summary>
        /// <param name="deviceObserver"></param>
        /// <param name="dataSetPath"></param>
        /// <param name="targetName"></param>
        /// <param name="requiresExternalPositions">Indicates whether the target observer needs external
        /// position definition.</param>
        /// <returns></returns>
        public AreaTargetObserver CreateAreaTargetObserver(
            DeviceObserver deviceObserver,
            string dataSetPath,
            string targetName,
            bool requiresExternalPositions = false)
        {
            // deviceObserver may be null; the ?. operator then passes a null pose observer to the
            // engine. The observer starts inactive, and requiresExternalPositions is converted to
            // the native boolean.
            var config = new VuAreaTargetConfig
            {
                devicePoseObserver = deviceObserver?.DevicePoseObserver,
                databasePath = dataSetPath,
                targetName = targetName,
                requiresExternalPositions = requiresExternalPositions.ToVuBool(),
                activate = VuBool.FALSE
            };

            var areaTargetObserver = mVuEngine.CreateAreaTargetObserver(config, out var error);

            if (areaTargetObserver == null)
            {
                throw new ObserverNotCreatedException<VuAreaTargetCreationError>(error, "AreaTargetObserver");
            }

            return new AreaTargetObserver(mEngine, areaTargetObserver);
        }

        /// <summary>
        /// Generates a new area target observer whose data the cloud service streams, from the
        /// client credentials and the target id.
        /// </summary>
        public AreaTargetObserver CreateAreaTargetObserver(
            DeviceObserver deviceObserver,
            string clientId,
            string clientSecret,
            string targetId,
            bool requiresExternalPositions)
        {
            // Same flow as the dataset overload, but the target is identified by client
            // credentials and a target id instead of a database path. The error type reported on
            // failure is the cloud-specific one.
            var config = new VuAreaTargetCloudConfig
            {
                devicePoseObserver = deviceObserver?.DevicePoseObserver,
                userAuth = clientId,
                secretAuth = clientSecret,
                targetId = targetId,
                requiresExternalPositions = requiresExternalPositions.ToVuBool(),
                activate = VuBool.FALSE
            };

            var areaTargetObserver = mVuEngine.CreateAreaTargetObserver(config, out VuAreaTargetCloudCreationError error);

            if (areaTargetObserver == null)
            {
                throw new ObserverNotCreatedException<VuAreaTargetCloudCreationError>(error, "AreaTargetObserver");
            }

            return new AreaTargetObserver(mEngine, areaTargetObserver);
        }

        /// <summary>
        /// Generates a new cylinder target observer.
        /// </summary>
        /// <param name="dataSetPath"></param>
        /// <param name="targetName"></param>
        /// <param name="sideLength"></param>
        /// <param name="topDiameter"></param>
        /// <param name="bottomDiameter"></param>
        /// <param name="trackingOptimization">the desired tracking optimization to be set</param>
        /// <returns></returns>
        public CylinderTargetObserver CreateCylinderTargetObserver(
            string dataSetPath,
            string targetName,
            float? sideLength = null,
            float? topDiameter = null,
            float? bottomDiameter = null,
            TrackingOptimization? trackingOptimization = null)
        {
            // Only the dataset path and name go into the creation config. The optional sizes and
            // the optimization are applied to the created observer afterwards, each only when the
            // caller supplied a value.
            var cylinderTargetConfig = new VuCylinderTargetConfig
            {
                databasePath = dataSetPath,
                targetName = targetName,
                activate = VuBool.FALSE
            };

            (IVuCylinderTargetObserver observer, VuCylinderTargetCreationError? error)
                CreateAndConfigureObserver()
            {
                // The local function returns the observer together with an error instead of
                // throwing. This lets the caller dispose an observer that was created but could
                // not be configured.
                var cylinderTargetObserver = mVuEngine.CreateCylinderTargetObserver(
                    cylinderTargetConfig,
                    out var creationError);

                if (cylinderTargetObserver == null)
                {
                    return (null, creationError);
                }

                // Setters run in a fixed order: side length, top diameter, bottom diameter, then
                // optimization. The first one returning false stops configuration. For example,
                // sideLength 0.2 with every other value null calls only SetTargetSideLength.
                if (sideLength != null && !cylinderTargetObserver.SetTargetSideLength((float)sideLength))
                {
                    // The setters return only a bool, so any setter failure is reported as
                    // MEMORY_ALLOCATION_ERROR whatever its cause.
                    return (cylinderTargetObserver,
                        VuCylinderTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                if (topDiameter != null && !cylinderTargetObserver.SetTargetTopDiameter((float)topDiameter))
                {
                    return (cylinderTargetObserver,
                        VuCylinderTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                if (bottomDiameter != null && !cylinderTargetObserver.SetTargetBottomDiameter((float)bottomDiameter))
                {
                    return (cylinderTargetObserver,
                        VuCylinderTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                if (trackingOptimization != null &&
                    !cylinderTargetObserver.SetTrackingOptimization(((TrackingOptimization)trackingOptimization)
                        .ToVuTrackingOptimization()))
                {
                    return (cylinderTargetObserver,
                        VuCylinderTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                return (cylinderTargetObserver, null);
            }


            // creationError is non-null in both failure cases. observer is null only when native
            // creation itself failed, which is why Dispose is reached through ?.
            var (observer, creationError) = CreateAndConfigureObserver();
            if (creationError != null)
            {
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuCylinderTargetCreationError>(
                    creationError.Value,
                    "CylinderTargetObserver"
                );
            }

            // Reached only with a fully configured observer, which the managed wrapper now holds.
            return new CylinderTargetObserver(mEngine, observer);
        }

        /// <summary>
        /// Generates a new image target observer.
        /// </summary>
        /// <param name="observation"></param>
        /// <returns></returns>
        public ImageTargetObserver CreateImageTargetObserver(IVuCloudImageTargetObservation observation)
        {
            // The cloud observation passed in becomes the source of the new image target observer,
            // which starts inactive.
            var config = new VuImageTargetCloudObservationConfig
            {
                observation = observation,
                activate = VuBool.FALSE
            };

            var imageTargetObserver = mVuEngine.CreateImageTargetObserver(config, out var error);

            if (imageTargetObserver == null)
            {
                throw new ObserverNotCreatedException<VuImageTargetCloudObservationCreationError>(
                    error, "ImageTargetObserver");
            }

            return new ImageTargetObserver(mEngine, imageTargetObserver);
        }

        /// <summary>
        /// Generates a new mesh observer.
        /// </summary>
        /// <param name="areaTargetCapture"></param>
        /// <returns></returns>
        public MeshObserver CreateMeshObserver(IVuAreaTargetCapture areaTargetCapture)
        {
            // Builds the mesh from an area target capture. The config type and the typed out
            // parameter select the capture-specific creation call and error type.
            var config = new VuMeshAreaTargetCaptureConfig
            {
                capture = areaTargetCapture,
                activate = VuBool.FALSE
            };

            var meshObserver = mVuEngine.CreateMeshObserver(config, out VuMeshAreaTargetCaptureCreationError error);

            if (meshObserver == null)
            {
                throw new ObserverNotCreatedException<VuMeshAreaTargetCaptureCreationError>(
                    error, "MeshObserver");
            }

            return new MeshObserver(mEngine, meshObserver);
        }

        public MeshObserver CreateMeshObserver(ModelTargetObserver modelTargetObserver)
        {
            // The wrapper's VuObserver is cast to the native model target interface. A wrapper
            // holding any other observer type makes this cast throw InvalidCastException.
            var config = new VuMeshModelTargetConfig
            {
                modelTargetObserver = (IVuModelTargetObserver)modelTargetObserver.VuObserver,
                activate = VuBool.FALSE
            };

            var meshObserver = mVuEngine.CreateMeshObserver(config, out VuMeshModelTargetCreationError error);

            if (meshObserver == null)
            {
                throw new ObserverNotCreatedException<VuMeshModelTargetCreationError>(
                    error, "MeshObserver");
            }

            return new MeshObserver(mEngine, meshObserver);
        }

        /// <summary>
        /// Generates a new mesh observer.
        /// </summary>
        /// <param name="areaTarget"></param>
        /// <param name="occlusionMeshPath"></param>
        /// <returns></returns>
        public MeshObserver CreateMeshObserver(IVuAreaTargetObserver areaTarget, string occlusionMeshPath)
        {
            // Shares CreateVuMeshObserver with the async overload, so both produce the same active
            // mesh observer configuration.
            return new MeshObserver(mEngine, CreateVuMeshObserver(areaTarget, occlusionMeshPath));
        }

        /// <summary>
        /// Generates a new mesh observer as a task: the engine creates it on the observer creation
        /// thread, and its managed observer, which registers with the engine, is made on the main
        /// thread. A refused creation faults the task.
        /// </summary>
        public Task<IObserver> CreateMeshObserverAsync(IVuAreaTargetObserver areaTarget, string occlusionMeshPath)
        {
            // Runs on ObserverCreationTaskScheduler, which must be set first because StartNew
            // throws ArgumentNullException for a null scheduler. No cancellation is possible. An
            // ObserverNotCreatedException raised inside becomes the task's fault rather than being
            // thrown to this caller.
            return Task.Factory.StartNew<IObserver>(() =>
            {
                var meshObserver = CreateVuMeshObserver(areaTarget, occlusionMeshPath);
                // Only construction of the managed wrapper moves to the main thread. Whatever
                // RunOnMainThread returns becomes the task result.
                return mMainThreadTaskScheduler.RunOnMainThread(() => new MeshObserver(mEngine, meshObserver));
            }, CancellationToken.None, TaskCreationOptions.None, ObserverCreationTaskScheduler);
        }

        /// <summary>
        /// Unlike most creators here, this configures the mesh observer to be active from creation.
        /// It throws with the engine's error code when the engine returns null.
        /// </summary>
        private IVuMeshObserver CreateVuMeshObserver(IVuAreaTargetObserver areaTarget, string occlusionMeshPath)
        {
            var config = new VuMeshAreaTargetConfig
            {
                areaTargetObserver = areaTarget,
                occlusionMeshPath = occlusionMeshPath,
                activate = VuBool.TRUE
            };

            var meshObserver = mVuEngine.CreateMeshObserver(config, out VuMeshAreaTargetCreationError error);

            if (meshObserver == null)
            {
                throw new ObserverNotCreatedException<VuMeshAreaTargetCreationError>(
                    error, "MeshObserver");
            }

            return meshObserver;
        }

        /// <summary>
        /// Generates a new device observer.
        /// </summary>
        /// <param name="disableUpdates"></param>
        /// <returns></returns>
        public DeviceObserver CreateDeviceObserver(bool disableUpdates)
        {
            // The pose observer starts inactive. disableUpdates is not part of the native config;
            // it goes only to the managed DeviceObserver.
            var config = new VuDevicePoseConfig
            {
                activate = VuBool.FALSE
            };

            var devicePoseObserver = mVuEngine.CreateDevicePoseObserver(
                config,
                out VuDevicePoseCreationError error);

            if (devicePoseObserver == null)
            {
                throw new ObserverNotCreatedException<VuDevicePoseCreationError>(
                    error, "DeviceObserver");
            }

            return new DeviceObserver(mEngine, devicePoseObserver, disableUpdates);
        }

        /// <summary>
        /// Generates a new illumination observer.
        /// </summary>
        /// <returns></returns>
        public IlluminationObserver CreateIlluminationObserver()
        {
            // The illumination observer needs no input and is created active.
            var config = new VuIlluminationConfig
            {
                activate = VuBool.TRUE
            };

            var illuminationObserver = mVuEngine.CreateIlluminationObserver(
                config,
                out VuIlluminationCreationError error);

            if (illuminationObserver == null)
            {
                throw new ObserverNotCreatedException<VuIlluminationCreationError>(
                    error, "IlluminationObserver");
            }

            return new IlluminationObserver(mEngine, illuminationObserver);
        }

        public ImageTargetObserver CreateImageTargetObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization = null)
        {
            // Follows the cylinder flow, except that native creation failure throws from inside
            // the local function, since nothing exists to dispose. Only a rejected tracking
            // optimization goes through the dispose-and-throw path below.
            var imageTargetConfig = new VuImageTargetConfig
            {
                databasePath = datasetPath,
                targetName = targetName,
                activate = VuBool.FALSE
            };

            (IVuImageTargetObserver observer, VuImageTargetCreationError? error)
                CreateAndConfigureObserver()
            {
                var imageTargetObserver = mVuEngine.CreateImageTargetObserver(
                    imageTargetConfig,
                    out var creationError);

                if (imageTargetObserver == null)
                {
                    throw new ObserverNotCreatedException<VuImageTargetCreationError>(
                        creationError,
                        "ImageTargetObserver"
                    );
                }

                // The optimization is applied only when given; null leaves the observer as
                // created.
                if (trackingOptimization != null &&
                    !imageTargetObserver.SetTrackingOptimization(
                        ((TrackingOptimization)trackingOptimization).ToVuTrackingOptimization()))
                {
                    return (imageTargetObserver, VuImageTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                return (imageTargetObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();
            if (creationError != null)
            {
                // Disposes the native observer that exists but could not take the tracking
                // optimization.
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuImageTargetCreationError>(
                    creationError.Value,
                    "ImageTargetObserver"
                );
            }

            return new ImageTargetObserver(mEngine, observer);
        }

        /// <summary>
        /// Generates a new image target observer from a file path.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="widthInMeters"></param>
        /// <param name="targetName"></param>
        /// <returns></returns>
        public ImageTargetObserver CreateImageTargetObserver(string filePath, float widthInMeters, string targetName)
        {
            var config = new VuImageTargetFileConfig
            {
                path = filePath,
                targetWidth = widthInMeters,
                targetName = targetName,
                activate = VuBool.FALSE
            };

            var imageTargetObserver = mVuEngine.CreateImageTargetObserver(config, out var error);

            if (imageTargetObserver == null)
            {
                throw new ObserverNotCreatedException<VuImageTargetFileCreationError>(error, "ImageTargetObserver");
            }

            return new ImageTargetObserver(mEngine, imageTargetObserver);
        }

        /// <summary>
        /// Generates a new image target observer from a texture.
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="widthInMeters"></param>
        /// <param name="targetName"></param>
        public ImageTargetObserver CreateImageTargetObserver(
            Texture2D texture,
            float widthInMeters,
            string targetName,
            TrackingOptimization? trackingOptimization)
        {
            // The source is redrawn into a new RGB24 texture without mipmaps, so the buffer given
            // to the engine has one known layout whatever the input format. Unity's GetPixels
            // requires the source texture to be readable.
            var convertedTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
            {
                convertedTexture.SetPixels(texture.GetPixels());
                convertedTexture.Apply();

                // Starts at Zero so the finally block frees only memory that was actually
                // allocated. A throw during conversion leaves nothing to free.
                var ptr = IntPtr.Zero;
                try
                {
                    var pixelBuffer = NativeToUnityConversionUtil.ConvertTextureToNativePixelBuffer(convertedTexture);
                    if (pixelBuffer == null)
                    {
                        throw new ArgumentException("Failed to convert Texture2D into pixel buffer.");
                    }

                    // The managed byte array is copied into unmanaged memory, which the garbage
                    // collector does not move, so the engine receives a fixed address of exactly
                    // pixelBuffer.Length bytes.
                    ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pixelBuffer.Length);
                    System.Runtime.InteropServices.Marshal.Copy(pixelBuffer, 0, ptr, pixelBuffer.Length);

                    // Delegates to the pointer overload with the converted texture's size and
                    // format. The buffer is freed as soon as that call returns, so it is only
                    // guaranteed valid during it.
                    return CreateImageTargetObserver(
                        ptr, convertedTexture.width, convertedTexture.height, convertedTexture.format,
                        widthInMeters,
                        targetName,
                        trackingOptimization);
                }
                finally
                {
                    // Runs on success and failure alike, so both the unmanaged buffer and the
                    // temporary texture are released either way.
                    if (ptr != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    }

                    if (convertedTexture != null)
                    {
                        // DestroyImmediate releases the temporary texture at once rather than
                        // later in the frame.
                        UnityEngine.Object.DestroyImmediate(convertedTexture);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a new image target observer from a pixel buffer.
        /// </summary>
        /// <param name="texturePointer"></param>
        /// <param name="textureWidth"></param>
        /// <param name="textureHeight"></param>
        /// <param name="format"></param>
        /// <param name="widthInMeters"></param>
        /// <param name="targetName"></param>
        public ImageTargetObserver CreateImageTargetObserver(IntPtr texturePointer, int textureWidth, int textureHeight,
            TextureFormat format, float widthInMeters, string targetName, TrackingOptimization? trackingOptimization = null)
        {
            // Describes a raw pixel buffer: format is mapped to the native pixel format, and width
            // and height form bufferSize. The memory at texturePointer must match both.
            var imageTargetConfig = new VuImageTargetBufferConfig
            {
                bufferFormat = format.ToVuImagePixelFormat(),
                bufferSize = new VuVector2I(textureWidth, textureHeight),
                pixelBuffer = texturePointer,
                targetWidth = widthInMeters,
                targetName = targetName,
                activate = VuBool.FALSE
            };

            (IVuImageTargetObserver observer, VuImageTargetCreationError? error)
                CreateAndConfigureObserver()
            {
                var imageTargetObserver = mVuEngine.CreateImageTargetObserver(
                    imageTargetConfig,
                    out var creationError);

                if (imageTargetObserver == null)
                {
                    // Creation failure throws with the buffer-specific error type, while a later
                    // optimization failure uses the general image target error type.
                    throw new ObserverNotCreatedException<VuImageTargetBufferCreationError>(
                        creationError,
                        "ImageTargetObserver"
                    );
                }

                if (trackingOptimization != null &&
                    !imageTargetObserver.SetTrackingOptimization(
                        ((TrackingOptimization)trackingOptimization).ToVuTrackingOptimization()))
                {
                    return (imageTargetObserver, VuImageTargetCreationError.MEMORY_ALLOCATION_ERROR);
                }

                return (imageTargetObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();
            if (creationError != null)
            {
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuImageTargetCreationError>(
                    creationError.Value,
                    "ImageTargetObserver"
                );
            }

            return new ImageTargetObserver(mEngine, observer);
        }

        public ModelTargetObserver CreateModelTargetObserver(string dataSetPath, string targetName,
            TrackingOptimization? trackingOptimization)
        {
            // Follows the cylinder pattern: a native creation failure returns a null observer with
            // the error, and the exception is thrown after the null-safe dispose.
            var modelTargetConfig = new VuModelTargetConfig
            {
                databasePath = dataSetPath,
                targetName = targetName,
                activate = VuBool.FALSE
            };

            (IVuModelTargetObserver observer, VuModelTargetCreationError? error)
                CreateAndConfigureObserver()
            {
                var modelTargetObserver = mVuEngine.CreateModelTargetObserver(modelTargetConfig,
                    out var creationError);

                if (modelTargetObserver == null)
                {
                    return (null, creationError);
                }

                if (trackingOptimization != null)
                {
                    // A failing optimization setter leaves a live observer, which is returned so
                    // the caller can dispose it.
                    if (!modelTargetObserver.SetTrackingOptimization(
                            ((TrackingOptimization)trackingOptimization).ToVuTrackingOptimization()))
                    {
                        return (modelTargetObserver,
                            VuModelTargetCreationError.MEMORY_ALLOCATION_ERROR);
                    }
                }

                return (modelTargetObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();

            if (creationError != null)
            {
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuModelTargetCreationError>(
                    creationError.Value,
                    "ModelTargetObserver"
                );
            }

            return new ModelTargetObserver(mEngine, observer);
        }

        public MultiTargetObserver CreateMultiTargetObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization)
        {
            // Native creation failure throws inside the local function, so only a rejected
            // tracking optimization reaches the dispose path.
            var multiTargetConfig = new VuMultiTargetConfig
            {
                databasePath = datasetPath,
                targetName = targetName,
                activate = VuBool.FALSE
            };
            
            (IVuMultiTargetObserver observer, VuMultiTargetCreationError? error)
                CreateAndConfigureObserver()
            {
                var multiTargetObserver = mVuEngine.CreateMultiTargetObserver(
                    multiTargetConfig,
                    out var creationError);

                if (multiTargetObserver == null)
                {
                    throw new ObserverNotCreatedException<VuMultiTargetCreationError>(
                        creationError,
                        "MultiTargetObserver"
                    );
                }

                if (trackingOptimization != null)
                {
                    if (!multiTargetObserver.SetTrackingOptimization(
                        ((TrackingOptimization)trackingOptimization).ToVuTrackingOptimization())) 
                    {
                        return (multiTargetObserver, VuMultiTargetCreationError.MEMORY_ALLOCATION_ERROR);
                    }
                }

                return (multiTargetObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();
            if (creationError != null)
            {
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuMultiTargetCreationError>(
                    creationError.Value,
                    "MultiTargetObserver"
                );
            }

            return new MultiTargetObserver(mEngine, observer);
        }

        public ValidationAreaObserver CreateValidationAreaObserver(string dataSetPath, string targetName)
        {
            var validationAreaConfig = new VuValidationAreaConfig
            {
                databasePath = dataSetPath,
                validationAreaName = targetName
            };

            (IVuValidationAreaObserver observer, VuValidationAreaCreationError? error)
                CreateAndConfigureObserver()
            {
                var validationAreaObserver = mVuEngine.CreateValidationAreaObserver(
                    validationAreaConfig,
                    out var creationError);

                if (validationAreaObserver == null)
                {
                    return (null, creationError);
                }

                return (validationAreaObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();
            // Failure here raises a plain Exception whose message holds the engine error value,
            // not an ObserverNotCreatedException.
            if (creationError != null)
            {
                observer?.Dispose();
                throw new Exception(
                    $"Failed to create ValidationAreaObserver: {creationError.Value}"
                );
            }

            return new ValidationAreaObserver(mEngine, observer);
        }

        /// <summary>
        /// Generates a new validation area observer from a template image. The image is copied into
        /// an RGB24 pixel buffer that is freed once the observer is created.
        /// </summary>
        public ValidationAreaObserver CreateValidationAreaObserver(DeviceObserver deviceObserver, Texture2D image,
            string label, string name)
        {
            // Uses the same RGB24 copy as the texture image target path, so the native buffer has
            // a single known layout. The device observer is optional and becomes a null pose
            // observer when absent.
            var convertedTexture = new Texture2D(image.width, image.height, TextureFormat.RGB24, false);
            convertedTexture.SetPixels(image.GetPixels());
            convertedTexture.Apply();

            var ptr = IntPtr.Zero;
            try
            {
                var pixelBuffer = NativeToUnityConversionUtil.ConvertTextureToNativePixelBuffer(convertedTexture);
                ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pixelBuffer.Length);
                System.Runtime.InteropServices.Marshal.Copy(pixelBuffer, 0, ptr, pixelBuffer.Length);

                var config = new VuValidationAreaBufferConfig
                {
                    devicePoseObserver = deviceObserver?.DevicePoseObserver,
                    pixelBuffer = ptr,
                    bufferSize = new VuVector2I(convertedTexture.width, convertedTexture.height),
                    label = label,
                    validationAreaName = name,
                    activate = VuBool.FALSE
                };

                var observer = mVuEngine.CreateValidationAreaObserver(config, out VuValidationAreaBufferCreationError error);
                if (observer == null)
                {
                    throw new ObserverNotCreatedException<VuValidationAreaBufferCreationError>(error, "ValidationAreaObserver");
                }

                return new ValidationAreaObserver(mEngine, observer);
            }
            finally
            {
                // The pointer in the config stays valid only until this frees it, after creation
                // has returned or thrown.
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }

                // The temporary texture is destroyed whether creation succeeded or threw.
                UnityEngine.Object.DestroyImmediate(convertedTexture);
            }
        }

        /// <summary>
        /// Generates a new virtual button observer.
        /// </summary>
        /// <param name="imageTargetObserver"></param>
        /// <param name="area"></param>
        /// <param name="sensitivity"></param>
        /// <returns></returns>
        public VirtualButtonObserver CreateVirtualButtonObserver(
            ImageTargetObserver imageTargetObserver,
            RectangleData area,
            Sensitivity sensitivity)
        {
            // The button is attached to the native observer behind the given image target wrapper,
            // which must be non-null. Area and sensitivity are converted to native types, and the
            // button starts inactive.
            var config = new VuVirtualButtonConfig
            {
                observer = imageTargetObserver.VuObserver,
                area = area.ToVuRectangle(),
                activate = VuBool.FALSE,
                sensitivity = sensitivity.ToVuVirtualButtonSensitivity()
            };

            var virtualButtonObserver = mVuEngine.CreateVirtualButtonObserver(config, out var error);

            if (virtualButtonObserver == null)
            {
                throw new ObserverNotCreatedException<VuVirtualButtonCreationError>(
                    error, "VirtualButtonObserver");
            }

            return new VirtualButtonObserver(mEngine, virtualButtonObserver);
        }

        public VuMarkObserver GetOrCreateVuMarkObserver(string datasetPath, string targetName,
            TrackingOptimization? trackingOptimization)
        {
            // A repeated call with the same dataset and template returns the existing wrapper and
            // ignores the trackingOptimization passed this time. For example, two calls with
            // ("Marks.xml", "Tag") give one instance.
            var key = new Tuple<string, string>(datasetPath, targetName);
            if (mVuMarkObservers.ContainsKey(key))
            {
                return mVuMarkObservers[key];
            }

            var vuMarkConfig = new VuVuMarkConfig
            {
                databasePath = datasetPath,
                templateName = targetName,
                activate = VuBool.FALSE
            };

            (IVuMarkObserver observer, VuVuMarkCreationError? error) CreateAndConfigureObserver()
            {
                var vuMarkObserver = mVuEngine.CreateVuMarkObserver(vuMarkConfig, out var creationError);
                if (vuMarkObserver == null)
                {
                    throw new ObserverNotCreatedException<VuVuMarkCreationError>(
                        creationError,
                        "VuVuMarkObserver"
                    );
                }

                if (trackingOptimization != null &&
                    !vuMarkObserver.SetTrackingOptimization(
                        ((TrackingOptimization)trackingOptimization).ToVuTrackingOptimization()))
                {
                    return (vuMarkObserver, VuVuMarkCreationError.MEMORY_ALLOCATION_ERROR);
                }

                return (vuMarkObserver, null);
            }

            var (observer, creationError) = CreateAndConfigureObserver();
            if (creationError != null)
            {
                observer?.Dispose();
                throw new ObserverNotCreatedException<VuVuMarkCreationError>(
                    creationError.Value,
                    "VuVuMarkObserver"
                );
            }

            // Only a fully configured observer is cached. A failed attempt leaves no entry, so a
            // later call tries creation again.
            var vuMarkObserver = new VuMarkObserver(mEngine, observer);
            mVuMarkObservers[key] = vuMarkObserver;
            // The handler captures key, so destroying the wrapper removes its entry and lets the
            // next call for that pair create a fresh observer.
            vuMarkObserver.OnObserverDestroyed += (observable) => { mVuMarkObservers.Remove(key); };
            return vuMarkObserver;
        }

        public CloudImageTargetObserver CreateCloudImageTargetObserver(string userAuth, string secretAuth,
            out CloudRecoBehaviour.InitError initError)
        {
            var config = new VuCloudImageTargetConfig
            {
                userAuth = userAuth,
                secretAuth = secretAuth,
                activate = VuBool.FALSE
            };

            // Unlike the other creators this does not throw. A null native result gives a null
            // return, and initError is set from the engine's error code on success as well.
            var cloudImageTargetObserver = mVuEngine.CreateCloudImageTargetObserver(config, out var error);

            CloudImageTargetObserver observer =
                cloudImageTargetObserver == null
                    ? null
                    : new CloudImageTargetObserver(mEngine, cloudImageTargetObserver);

            initError = error.ToInitError();
            return observer;
        }

        /// <summary>
        /// Dispatches one database entry to the matching creator with default options. Area targets
        /// use the engine's DeviceObserver and no external positions; the other types get no
        /// tracking optimization or sizes.
        /// </summary>
        private IObserverWithName CreateObserver(
            string dataSetPath,
            VuObserverType type,
            string targetName)
        {
            switch (type)
            {
                case VuObserverType.AREA_TARGET:
                {
                    return CreateAreaTargetObserver(
                        mEngine.DeviceObserver,
                        dataSetPath,
                        targetName,
                        false);
                }

                case VuObserverType.CYLINDER_TARGET:
                {
                    return CreateCylinderTargetObserver(dataSetPath, targetName);
                }

                case VuObserverType.IMAGE_TARGET:
                {
                    return CreateImageTargetObserver(dataSetPath, targetName);
                }

                case VuObserverType.MODEL_TARGET:
                {
                    return CreateModelTargetObserver(dataSetPath, targetName, null);
                }

                case VuObserverType.MULTI_TARGET:
                {
                    return CreateMultiTargetObserver(dataSetPath, targetName, null);
                }

                case VuObserverType.VUMARK:
                {
                    // VuMark entries go through the cache, so a template already loaded from this
                    // dataset is returned rather than created again.
                    return GetOrCreateVuMarkObserver(dataSetPath, targetName, null);
                }

                default:
                    // Null tells CreateObserversFromDatabase to skip this entry.
                    return null;
            }
        }

        /// <summary>
        /// Creates one observer per supported target in the database; unsupported types are left
        /// out. A creation failure propagates after the observers already created are disposed.
        /// </summary>
        public IEnumerable<IObserverWithName> CreateObserversFromDatabase(string dataSetPath)
        {
            // The error out value is not used; a null result is reported with a generic Exception.
            var infos = mVuEngine.GetDatabaseTargetInfo(dataSetPath, out var error);
            if (infos == null)
            {
                throw new Exception("Failed to extract target info from database");
            }

            // Collects the created observers so they can be disposed if a later entry fails.
            var result = new List<IObserverWithName>();
            try
            {
                foreach (var info in infos)
                {
                    var observer = CreateObserver(dataSetPath, info.observerType, info.name);
                    if (observer != null)
                    {
                        result.Add(observer);
                    }
                }
            }
            catch
            {
                // Disposes everything created so far, and the bare throw keeps the original
                // exception and stack trace. For example, with three entries where the second
                // throws, only the first is disposed.
                result.ForEach(observer => observer.Dispose());
                throw;
            }

            return result;
        }
    }
}
