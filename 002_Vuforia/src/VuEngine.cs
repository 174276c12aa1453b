using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Native Vuforia Engine handle for C# to use
    /// 
    /// Main interface to Vuforia Engine.
    /// 
    /// This singleton class creates and initializes the main subsystems of Vuforia Engine.
    ///
    /// Appropriate Platform drivers supplying the camera input and processing logic must be initialized before calling Start.
    /// 
    /// <see cref="IVuPlatformController"/>
    /// <see cref="IVuCameraController"/>
    /// <see cref="IVuRenderController"/>
    /// <see cref="IVuObserver"/>
    /// </summary>
    internal class VuEngine : IVuEngine, IDisposable
    {
        /// <summary>
        /// Each controller's static Create has this shape, so GetController can build any
        /// controller type without knowing how it is constructed.
        /// </summary>
        private delegate T CreateControllerDelegate<T>(VuEngine engine) where T : VuController;

        // Name of the native engine library
        private const string VuforiaEngineLibrary = "VuforiaEngine";

        // Native engine handle pointer marshalled between C# and the native C API.
        private IntPtr mNativeHandle;

        // List of tracking states cached on C# side
        private IList<VuState> mStates = new List<VuState>();

        // Manager to figure tracking hierarchy and assign tracking results to targets
        private ObservationManager mObservationManager = new ObservationManager();

        // Controllers for access to various subsystem
        private IDictionary<Type, VuController> mControllers = new Dictionary<Type, VuController>();

        // Dictionary for looking observers back from id
        private IDictionary<int, IVuObserver> mObservers = new Dictionary<int, IVuObserver>();

        /// <summary>
        /// Native engine handle
        /// </summary>
        public IntPtr NativeHandle { get { return mNativeHandle; } }

        /// <summary>
        /// Static Vuforia library version information
        /// </summary>
        public static VuLibraryVersionInfo VersionInfo
        {
            get
            {
                // Static and independent of any engine instance, so it can be read before Create.
                // Each read calls the native library again.
                return VuLibraryVersionInfo.Create(vuEngineGetLibraryVersionInfo());
            }
        }

        /// <summary>
        /// Whether tracking subsystem is running
        /// </summary>
        public bool Running { get { return ConversionUtils.ToBool(vuEngineIsRunning(this.mNativeHandle)); } }

        /// <summary>
        /// Platform controller that reflects properties of Unity's AR support (ref: Unity ARSubsystem)
        /// </summary>
        public IVuPlatformController PlatformController { get { return this.GetController<VuPlatformController>(VuPlatformController.Create); } }

        /// <summary>
        /// Camera controller that reflects hardware specific properties, workflow and common image formats
        /// </summary>
        public IVuCameraController CameraController { get { return this.GetController<VuCameraController>(VuCameraController.Create); } }

        /// <summary>
        /// Render controller that uses different rendering backends
        /// </summary>
        public IVuRenderController RenderController { get { return this.GetController<VuRenderController>(VuRenderController.Create); } }

        /// <summary>
        /// SessionRecorder controller that lets the application record and playback the current (AR) session
        /// </summary>
        public IVuSessionRecorderController SessionRecorderController { get { return this.GetController<VuSessionRecorderController>(VuSessionRecorderController.Create); } }

        /// <summary>
        /// Area target capture controller that lets the application host a scanning workflow of environment to be tracked
        /// Used to create an AreaTargetObserver in "capture" mode
        /// </summary>
        public IVuAreaTargetCaptureController AreaTargetCaptureController { get { return this.GetController<VuAreaTargetCaptureController>(VuAreaTargetCaptureController.Create); } }

        /// <summary>
        /// Validation area capture controller that lets the application host a scanning workflow of environment to be validated
        /// </summary>
        public IVuValidationAreaCaptureController ValidationAreaCaptureController { get { return this.GetController<VuValidationAreaCaptureController>(VuValidationAreaCaptureController.Create); } }

        /// <summary>
        /// Upload controller that lets the application upload and manage area target captures to the development portal
        /// </summary>
        public IVuUploadController UploadController { get { return this.GetController<VuUploadController>(VuUploadController.Create); } }

        /// <summary>
        /// All registered observers
        /// </summary>
        public IList<IVuObserver> Observers { get { return this.mObservers.Values.ToList(); } }

        /// <summary>
        /// Maximum number of tracked image multiplexed to the image tracker.
        /// </summary>
        public int MaximumSimultaneousTrackedImages { get { return ValueAccessUtils.GetPrimitiveValue<int>(mNativeHandle, vuEngineGetMaximumSimultaneousTrackedImages); } }

        /// <summary>
        /// Specifies if detection + tracking support is also enabled for ModelTargets.
        /// If enabled ExtendedTracked ModelTargets and their mesh can be relocated.
        /// </summary>
        public bool ModelTargetRecoWhileExtendedTracked { get { return ValueAccessUtils.GetBoolValue(mNativeHandle, vuEngineGetModelTargetRecoWhileExtendedTracked); } }

        #region Static functions

        /// <summary>
        /// Creates Vuforia Engine instance.
        /// </summary>
        /// <param name="engineConfigSet">Engine configuration set to be initialized.</param>
        /// <param name="errorCode">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Engine handle instance, null when the initialization fails.</returns>
        public static VuEngine Create(VuEngineConfigSet engineConfigSet, out int errorCode)
        {
            // A null config set becomes a zero handle and is passed on. Whether that is accepted
            // is decided by the native create call, not here.
            IntPtr configSetHandle = (engineConfigSet != null) ? engineConfigSet.NativeHandle : IntPtr.Zero;
            // No managed wrapper exists unless the native call returns SUCCESS. On failure the
            // result is null and errorCode holds the code written by the native call.
            return vuEngineCreate(out IntPtr engineHandle, configSetHandle, out errorCode) == VuResult.SUCCESS 
                ? new VuEngine(engineHandle)
                : null;
        }

        // Native functions

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreate(out IntPtr engineHandle, IntPtr engineConfigSetHandle, out int errorCode);

        /// <summary>
        /// All entry points use the Cdecl convention; on x86 a mismatch with the native declaration
        /// unbalances the stack.
        /// </summary>
        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineStart(IntPtr engineHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineStop(IntPtr engineHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineDestroy(IntPtr engineHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuBool vuEngineIsRunning(IntPtr engineHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineAcquireLatestState(IntPtr engineHandle, out IntPtr stateHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineClearAreaTargetObserverCloudCache(IntPtr engineHandle);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineClearModelTargetObserverDetectionCache(IntPtr engineHandle);

        /// <summary>
        /// The version info struct is returned by value and wrapped by VuLibraryVersionInfo.Create.
        /// </summary>
        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuLibraryVersionInfo.Internal vuEngineGetLibraryVersionInfo();

        /// <summary>
        /// The path is marshalled as an ANSI (LPStr) string, so characters outside the system code
        /// page may not survive the conversion.
        /// </summary>
        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetDatabaseTargetInfo(IntPtr engineHandle, [In][MarshalAs(UnmanagedType.LPStr)]string databasePath, IntPtr targetInfosHandle, out VuDatabaseTargetInfoError errorCode);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineSetMaximumSimultaneousTrackedImages(IntPtr engineHandle, int maxNumberOfTargets);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetMaximumSimultaneousTrackedImages(IntPtr engineHandle, out int maxNumberOfTargets);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineSetModelTargetRecoWhileExtendedTracked(IntPtr engineHandle, VuBool enable);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetModelTargetRecoWhileExtendedTracked(IntPtr engineHandle, out VuBool enabled);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineResetWorldTracking(IntPtr engineHandle);

        /// <summary>
        /// Takes no engine handle, which is why GetBuildPreset can be static.
        /// </summary>
        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetBuildPreset(out VuEngineBuildPreset buildPreset);

        [DllImport(VuforiaEngineLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetData(IntPtr engineHandle, int key, out IntPtr data);
        #endregion

        #region Private constructors

        /// <summary>
        /// Constructor should not be invoked by anyone other than VuEngine.Create()
        /// </summary>
        private VuEngine(IntPtr nativeHandle)
        { 
            // Only reached after vuEngineCreate succeeded, so the handle is the engine this
            // instance owns and destroys in Dispose.
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Dispose pattern 

        /// <summary>
        /// Object finalizer that forwards the cleanup to Dispose
        /// </summary>
        ~VuEngine()
        {
            // The finalizer passes false, so the managed fields stay assigned, but states,
            // observers and the native engine are still released.
            Dispose(false);
        }

        /// <summary>
        /// Release all resources associated with the <see cref="Vuforia.VuEngine"/> instance including all known spawned states and native engine handle.
        /// </summary>
        public void Dispose ()
        {
            Dispose(true);
            // After a full dispose there is nothing left for the finalizer to do, so it is
            // skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose all subsystems, states and native engine handle associated to the engine
        /// Sets C# references to null when the Dispose() function is invoked in expectation of full release of the memory containing the references 
        /// (This is by design and is not meant to be modified without redesign of the construct/dispose and lifecycle management for VuEngine)
        /// </summary>
        private void Dispose (bool disposing)
        {
            // The zero-handle guard makes teardown run at most once. A second Dispose, or a
            // finalizer after Dispose, returns here before touching the collections that
            // Dispose(true) has set to null.
            if (mNativeHandle == IntPtr.Zero) { return; }

            IList<VuState> states = mStates;
            // Walking from the end keeps the remaining indices valid if disposing a state removes
            // it from this same list through UnregisterState.
            for (int i = states.Count - 1; i >= 0; --i) { states[i].Dispose(); }
            // Clearing afterwards empties the list even if a state's Dispose does not unregister
            // itself.
            mStates.Clear();

            // Released after the states that were built with it in AcquireLatestState, and before
            // the native engine goes away.
            mObservationManager.Dispose();

            // Iterating a snapshot lets an observer's Dispose call UnregisterObserver without
            // changing the dictionary during enumeration, which would throw.
            List<IVuObserver> observers = this.mObservers.Values.ToList();
            for (int i = observers.Count - 1; i >= 0; --i) { observers[i].Dispose(); }
            // Cleared for the same reason as the state list: any observer left registered is
            // dropped before the engine is destroyed.
            mObservers.Clear();

            // This deletes all subsystems associated to the engine
            vuEngineDestroy(mNativeHandle);

            // Reset the raw pointer to indicate we're done
            mNativeHandle = IntPtr.Zero;

            // Only an explicit Dispose drops the managed references. From then on, controller
            // properties, Observers and the register methods throw because their collections are
            // null.
            if (disposing)
            {
                mStates = null;
                mObservationManager = null;
                mControllers = null;
                mObservers = null;
            }
        }

        #endregion

        #region Command methods
        
        /// <summary>
        /// Start one or all of the supported tracking subsystems.
        /// </summary>
        /// <returns>Boolean value indicating that the tracking subsystem was started successfully.</returns>
        public bool Start()
        {
            // Start all registered subsystems
            return ConversionUtils.ToBool(vuEngineStart(mNativeHandle));
        }

        /// <summary>
        /// Pause all tracking 
        /// </summary>
        /// <returns>Boolean value indicating that the tracking subsystem was stopped successfully.</returns>
        public bool Stop()
        {
            // Stop all tracking
            return ConversionUtils.ToBool(vuEngineStop(mNativeHandle));
        }

        /// <summary>
        /// Acquires a copy of the current tracking state and marshals the data between native and C#.
        /// </summary>
        /// <returns>State handle containing latest tracking state.</returns>
        public IVuState AcquireLatestState()
        {
            // A failed native call returns null instead of throwing, so callers must check the
            // result.
            if (vuEngineAcquireLatestState(mNativeHandle, out IntPtr stateHandle) == VuResult.SUCCESS)
            {
                // The state is handed the shared observation manager, which assigns tracking
                // results to targets.
                return new VuState(this, mObservationManager, stateHandle);
            }

            return null;
        }

        /// <summary>
        /// Registers a state to the engine. Should be called only by the VuState.
        /// </summary>
        /// <param name="state">VuState object constructed with VuEngine.AcquireLatestState function. </param>
        internal void RegisterState(VuState state)
        {
            // A List allows the same state to be added twice; nothing here prevents that.
            mStates.Add(state);
        }

        /// <summary>
        /// Unregisters a state to the engine. Should be called only by the VuState.
        /// </summary>
        /// <param name="state">VuState object that has been registered with VuEngine.RegisterState function. </param>
        internal void UnregisterState(VuState state)
        {
            // Removes only the first matching entry; a state that is not in the list is ignored.
            mStates.Remove(state);
        }

        /// <summary>
        /// Controllers are created lazily on first access and cached per type, so each controller
        /// property returns the same instance for the engine's lifetime.
        /// </summary>
        private T GetController<T>(CreateControllerDelegate<T> createControllerDelegate) where T : VuController
        {
            VuController controller;
            if (!mControllers.TryGetValue(typeof(T), out controller))
            {
                // The delegate receives this engine, so the new controller is bound to this
                // handle.
                controller = createControllerDelegate (this);
                mControllers.Add(typeof(T), controller);
            }

            // The cast holds because the typeof(T) key is only ever filled by the delegate for T.
            return (T) controller;
        }

        #endregion

        #region Observer construction/destruction

        /// <summary>
        /// Create anchor observer that wraps a custom native tracker
        /// </summary>
        /// <param name="config">Configuration for anchor observer</param>
        /// <param name="error">Out parameter to get error code when anchor observer is failed to create.</param>
        /// <returns>Anchor observer object.</returns>
        public IVuAnchorObserver CreateAnchorObserver(VuAnchorObserverConfig config, out VuAnchorCreationError error)
        {
            // Each factory forwards to the observer type's own Create. The overload is chosen by
            // the config type, and each has its own error enum.
            return VuAnchorObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create area target observer that wraps area target tracker
        /// </summary>
        /// <param name="config">Configuration for area target observer converted from scanning area or downloaded from cloud</param>
        /// <param name="error">Out parameter to get error code when area target observer is failed to create.</param>
        /// <returns>Area target observer object that managees tracking the environment characterized by area target file.</returns>
        public IVuAreaTargetObserver CreateAreaTargetObserver(VuAreaTargetConfig config, out VuAreaTargetCreationError error)
        {
            // Overloaded with the cloud variant below; only the config type selects which native
            // creation path runs.
            return VuAreaTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create area target observer that wraps area target tracker
        /// </summary>
        /// <param name="config">Configuration for area target observer in cloud mode</param>
        /// <param name="error">Out parameter to get error code when area target observer is failed to create.</param>
        /// <returns>Area target observer object that managees tracking the environment characterized by area target file.</returns>
        public IVuAreaTargetObserver CreateAreaTargetObserver(VuAreaTargetCloudConfig config, out VuAreaTargetCloudCreationError error)
        {
            return VuAreaTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create barcode observer that wraps the barcode tracking feature
        /// </summary>
        /// <param name="config">Configuration for barcode observer</param>
        /// <param name="error">Out parameter to get error code when barcode observer is failed to create.</param>
        /// <returns>Barcode observer object that manages tracking barcodes of the specified type(s).</returns>
        public IVuBarcodeObserver CreateBarcodeObserver(VuBarcodeConfig config, out VuBarcodeCreationError error)
        {
            return VuBarcodeObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create cloud image target observer that wraps cloud image target tracker
        /// </summary>
        /// <param name="config">Configuration for cloud image target observer</param>
        /// <param name="error">Out parameter to get error code when cloud image target observer is failed to create.</param>
        /// <returns>Cloud image target observer object that manages tracking image with data downloaded from cloud.</returns>
        public IVuCloudImageTargetObserver CreateCloudImageTargetObserver(VuCloudImageTargetConfig config, out VuCloudImageTargetCreationError error)
        {
            // This is the only factory here that also passes the observation manager to the
            // observer.
            return VuCloudImageTargetObserver.Create(this, this.mObservationManager, config, out error);
        }

        /// <summary>
        /// Create cylinder target observer.
        /// </summary>
        /// <param name="config">Configuration for cylinder target observer</param>
        /// <param name="error">Out parameter to get error code when cylinder target observer is failed to create.</param>
        /// <returns>Cylinder target observer object that manages tracking a cylinder object with image.</returns>
        public IVuCylinderTargetObserver CreateCylinderTargetObserver(VuCylinderTargetConfig config, out VuCylinderTargetCreationError error)
        {
            return VuCylinderTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create device pose observer
        /// </summary>
        /// <param name="config">Configuration for device pose observer.</param>
        /// <param name="error">Out parameter to get error code when device pose observer is failed to create.</param>
        /// <returns>Device pose observer to predict device pose.</returns>
        public IVuDevicePoseObserver CreateDevicePoseObserver(VuDevicePoseConfig config, out VuDevicePoseCreationError error)
        {
            return VuDevicePoseObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create illumination observer that wraps Vuforia default's environment lighting estimation
        /// </summary>
        /// <param name="config">Configuration for illumination observer.</param>
        /// <param name="error">Out parameter to get error code when illumination observer is failed to create.</param>
        /// <returns>Illumination observer object that manages tracking lighting estimation.</returns>
        public IVuIlluminationObserver CreateIlluminationObserver(VuIlluminationConfig config, out VuIlluminationCreationError error)
        {
            return VuIlluminationObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create image target observer that wraps Image Target Tracker.
        /// </summary>
        /// <param name="config">Configuration for image target observer</param>
        /// <param name="error">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Image target observer object that managees tracking image target from the data download from the development portal.</returns>
        public IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetConfig config, out VuImageTargetCreationError error)
        {
            // Four overloads share this name; the config type alone decides whether data comes
            // from a database, a file, a memory buffer or cloud observation data.
            return VuImageTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create image target observer from a file.
        /// </summary>
        /// <param name="config">Configuration for image target observer</param>
        /// <param name="error">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Image target observer object that manages tracking image target from the data file for target generation.</returns>
        public IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetFileConfig config, out VuImageTargetFileCreationError error)
        {
            return VuImageTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create ImageTarget Observer from a buffer in RAM.
        /// </summary>
        /// <param name="config">Configuration for image target observer</param>
        /// <param name="error">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Image target observer object that manages tracking image target from the data in the memory for target generation.</returns>
        public IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetBufferConfig config, out VuImageTargetBufferCreationError error)
        {
            return VuImageTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create ImageTarget Observer from cloud.
        /// </summary>
        /// <param name="config">Configuration for image target observer</param>
        /// <param name="error">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Image target observer object that manages tracking image target from cloud observation data.</returns>
        public IVuImageTargetObserver CreateImageTargetObserver(VuImageTargetCloudObservationConfig config, out VuImageTargetCloudObservationCreationError error)
        {
            return VuImageTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create mesh observer that wraps area target capture support observer
        /// </summary>
        /// <param name="config">Configuration for mesh observer</param>
        /// <param name="error">Out parameter to get error code when mesh observer is failed to create.</param>
        /// <returns>Mesh observer object that manages tracking mesh characterized by mesh type.</returns>
        public IVuMeshObserver CreateMeshObserver(VuMeshAreaTargetCaptureConfig config, out VuMeshAreaTargetCaptureCreationError error)
        {
            // The three mesh overloads differ only in the config type, and each reports its own
            // error enum.
            return VuMeshObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create mesh observer that wraps area target support observer
        /// </summary>
        /// <param name="config">Configuration for mesh observer</param>
        /// <param name="error">Out parameter to get error code when mesh observer is failed to create.</param>
        /// <returns>Mesh observer object that manages tracking mesh characterized by mesh type.</returns>
        public IVuMeshObserver CreateMeshObserver(VuMeshAreaTargetConfig config, out VuMeshAreaTargetCreationError error)
        {
            return VuMeshObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create mesh observer that wraps model target extended tracking support observer
        /// </summary>
        /// <param name="config">Configuration for mesh observer</param>
        /// <param name="error">Out parameter to get error code when mesh observer is failed to create.</param>
        /// <returns>Mesh observer object that manages tracking mesh characterized by mesh type.</returns>
        public IVuMeshObserver CreateMeshObserver(VuMeshModelTargetConfig config, out VuMeshModelTargetCreationError error)
        {
            return VuMeshObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create model target observer.
        /// </summary>
        /// <param name="config">Configuration for model target observer</param>
        /// <param name="error">Out parameter to get error code when model target observer is failed to create.</param>
        /// <returns>Model target observer object that manages tracking model targets in the given model target file, which defines a model target's feature set and geometry.</returns>
        public IVuModelTargetObserver CreateModelTargetObserver(VuModelTargetConfig config, out VuModelTargetCreationError error)
        {
            return VuModelTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create ModelTarget Observer from a buffer in RAM.
        /// </summary>
        /// <param name="config">Configuration for model target observer</param>
        /// <param name="error">Out parameter to get error code when initialization is failed.</param>
        /// <returns>Model target observer object that manages tracking model target from the data in the memory.</returns>
        public IVuModelTargetObserver CreateModelTargetObserver(VuModelTargetBufferConfig config, out VuModelTargetCreationError error)
        {
            return VuModelTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create multi target observer.
        /// </summary>
        /// <param name="config">Configuration for multi target observer</param>
        /// <param name="error">Out parameter to get error code when multi target observer is failed to create.</param>
        /// <returns>Multi target observer object that manages tracking a combination of multiple targets that rigidly move together like a cube would.</returns>
        public IVuMultiTargetObserver CreateMultiTargetObserver(VuMultiTargetConfig config, out VuMultiTargetCreationError error)
        {
            return VuMultiTargetObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create validation area observer 
        /// </summary>
        /// <param name="config">Configuration for validation area observer configured by scaning validation area</param>
        /// <param name="error">Out parameter to get error code when validation area observer is failed to create.</param>
        /// <returns>Validation area observer object that wraps area target tracker to validation use case.</returns>
        public IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaConfig config, out VuValidationAreaCreationError error)
        {
            // Database, buffer and file sources are selected by the config type; the returned
            // interface is the same for all three.
            return VuValidationAreaObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create validation area observer 
        /// </summary>
        /// <param name="config">Configuration for validation area observer configured by buffer in RAM holding validation area data</param>
        /// <param name="error">Out parameter to get error code when validation area observer is failed to create.</param>
        /// <returns>Validation area observer object that wraps area target tracker to validation use case.</returns>
        public IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaBufferConfig config, out VuValidationAreaBufferCreationError error)
        {
            return VuValidationAreaObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create validation area observer 
        /// </summary>
        /// <param name="config">Configuration for validation area observer configured by reading validation area data from a file</param>
        /// <param name="error">Out parameter to get error code when validation area observer is failed to create.</param>
        /// <returns>Validation area observer object that wraps area target tracker to validation use case.</returns>
        public IVuValidationAreaObserver CreateValidationAreaObserver(VuValidationAreaFileConfig config, out VuValidationAreaFileCreationError error)
        {
            return VuValidationAreaObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create VuMark observer
        /// </summary>
        /// <param name="config">Configuration for VuMark observer</param>
        /// <param name="error">Out parameter to get error code when VuMark observer is failed to create.</param>
        /// <returns>Vumark observer object that manages VuMark target tracking and data extractions.</returns>
        public IVuMarkObserver CreateVuMarkObserver(VuVuMarkConfig config, out VuVuMarkCreationError error)
        {
            return VuVuMarkObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Create virtual button observer on an area of an image target
        /// </summary>
        /// <param name="config">Configuration for virtual button observer</param>
        /// <param name="error">Out parameter to get error code when virtual button observer is failed to create.</param>
        /// <returns>Virtual button observer object that reports whether the button area is covered.</returns>
        public IVuVirtualButtonObserver CreateVirtualButtonObserver(VuVirtualButtonConfig config, out VuVirtualButtonCreationError error)
        {
            return VuVirtualButtonObserver.Create(this, config, out error);
        }

        /// <summary>
        /// Access observer instance using ID of the observer
        /// </summary>
        /// <param name="id">Observer identification</param>
        /// <returns>Observer object when an observer is registered with the given id, null if not exists.</returns>
        public IVuObserver GetObserverById(int id)
        {
            IVuObserver observer;
            // TryGetValue leaves observer null when no entry exists, which is the documented "not
            // found" result.
            mObservers.TryGetValue(id, out observer);
            return observer;
        }

        /// <summary>
        /// Registers an observer to the engine. Should be called only by the observer.
        /// </summary>
        /// <param name="observer">Observer object that is created by calling a create observer function of this engine.</param>
        internal void RegisterObserver(VuObserver observer)
        {
            // Dictionary.Add throws ArgumentException if an observer with the same Id is already
            // registered, so ids must be unique per engine.
            mObservers.Add(observer.Id, observer);
        }

        /// <summary>
        /// Unregisters an observer from the engine. Should be called only by the observer. 
        /// </summary>
        /// <param name="observer">Observer object that is created by calling a create observer function of this engine.</param>
        internal void UnregisterObserver(VuObserver observer)
        {
            // Removing an unknown id is a no-op, so unregistering twice does not throw.
            mObservers.Remove(observer.Id);
        }

        #endregion

        #region Other methods

        /// <summary>
        /// This function clears the AreaTargetObserver cloud cache, which holds current pose and identified target of the observer.
        /// </summary>
        /// <returns>Boolean value indicating that the cloud cache was cleared successfully.</returns>
        public bool ClearAreaTargetObserverCloudCache()
        {
            // Clears cache
            return ConversionUtils.ToBool(vuEngineClearAreaTargetObserverCloudCache(mNativeHandle));
        }

        /// <summary>
        /// Flushes the internal ModelTargetObserver detection cache, which provides improved start-up tracking performance.
        /// </summary>
        /// <returns>Boolean value indicating that the detection cache was cleared successfully.</returns>
        public bool ClearModelTargetObserverDetectionCache()
        {
            // Clears cache
            return ConversionUtils.ToBool(vuEngineClearModelTargetObserverDetectionCache(mNativeHandle));
        }

        /// <summary>
        /// Queries all the available target infos inside of a database file. This routine will block.
        /// </summary>
        /// <param name="databasePath">String path of the database file to query available target infos </param>
        /// <param name="error">Out parameter to get error code when querying is failed.</param>
        /// <returns>List of VuDatabaseTargetInfo, structure holding information about the target, can be MultiTarget, ModelTarget and ImageTarget</returns>
        public IList<VuDatabaseTargetInfo> GetDatabaseTargetInfo(string databasePath, out VuDatabaseTargetInfoError error)
        {
            // The native list lives only inside this using block, so every entry must be read
            // before it ends.
            using (VuDatabaseTargetInfoList list = new VuDatabaseTargetInfoList())
            {
                // A zero result returns null, leaving error as the native call wrote it.
                if (vuEngineGetDatabaseTargetInfo(mNativeHandle, databasePath, list.NativeHandle, out error) == VuResult.FAILED)
                    return null;

                // An empty database yields an empty list, not null, so callers can tell an empty
                // result from a failure.
                List<VuDatabaseTargetInfo> targets = new List<VuDatabaseTargetInfo>();
                int size = list.Size;
                for (int i = 0; i < size; ++i)
                {
                    targets.Add(list[i]);
                }
                // On success, whatever the native call wrote to error is replaced with NONE.
                error = VuDatabaseTargetInfoError.NONE;
                return targets;
            }
        }

        /// <summary>
        /// Sets the maximum number of targets that can be simultaneously tracked by the engine.
        /// </summary>
        /// <param name="maxNumberOfTargets">Maximum number of image targets. Current maximum number</param>
        /// <returns>Boolean value indicating that the operation was succeed.</returns>
        public bool SetMaximumSimultaneousTrackedImages(int maxNumberOfTargets)
        {
            // No range check on the managed side; the native result alone decides whether this
            // returns true.
            return ConversionUtils.ToBool(vuEngineSetMaximumSimultaneousTrackedImages(mNativeHandle, maxNumberOfTargets));
        }

        /// <summary>
        /// Sets whether the engine has detection/tracking support for ModelTargets.
        /// If enabled, extended tracked ModelTargets and their mesh can be relocalized in the case tracking is lost.
        /// This feature comes with a high resource consumption. 
        /// </summary>
        /// <param name="enable">Enables object tracking recovery while extended tracked when true.</param>
        /// <returns>Boolean value indicating that the operation was succeed.</returns>
        public bool SetModelTargetRecoWhileExtendedTracked(bool enable)
        {
            // The bool is converted to VuBool so the native side receives True or False
            // explicitly.
            return ConversionUtils.ToBool(vuEngineSetModelTargetRecoWhileExtendedTracked(mNativeHandle, ConversionUtils.ToVuBool(enable)));
        }

        /// <summary>
        /// A utility function to reset the world tracking.
        /// </summary>
        /// <returns>Boolean value indicating that the reset was performed successfully.</returns>
        public bool ResetWorldTracking()
        {
            // The native result maps to true only on SUCCESS, as in the other command methods.
            return ConversionUtils.ToBool(vuEngineResetWorldTracking(mNativeHandle));
        }
        
        /// <summary>
        /// Given a type of custom data, return its native pointer.
        /// </summary>
        /// <param name="key">Custom data id passed by application.</param>
        /// <param name="data">Out parameter to get native pointer.</param>
        /// <returns>Boolean value indicating that the data was retrieved successfully.</returns>
        public bool GetData(int key, out IntPtr data)
        {
            // Success here means any non-zero native result. data is whatever the native call
            // wrote, whatever the result.
            return vuEngineGetData(mNativeHandle, key, out data) != VuResult.FAILED;
        }

        /// <summary>
        /// Get current engine's build preset
        /// </summary>
        /// <returns>Engine's build preset</returns>
        public static VuEngineBuildPreset GetBuildPreset()
        {
            // A zero native result throws rather than returning a default preset, so callers
            // always get either a value from the native call or an exception.
            return (vuEngineGetBuildPreset(out VuEngineBuildPreset preset) != VuResult.FAILED) ? preset
                : throw new Exception("Failed to get build preset");
        }

        #endregion
    }
}
