/*
 * Declares the shared types of a Unity binding for an AR engine: enums for camera, pixel,
 * tracking, recording and initialization codes, small data structs, and internal interfaces that
 * split engine, camera, platform, editor, capture and recording services from their
 * implementations. Factory interfaces take native-side handles typed IVu... and return managed
 * wrappers, so callers depend only on these contracts. IEngine ties the services together through
 * its properties, its lifecycle events and its Init, Start, Pause, Resume, Stop and Deinit
 * methods. Nothing here executes; the file fixes the names, numeric values and signatures that
 * implementations and callers must agree on.
 */
namespace Vuforia
{
    /// <summary>
    /// UNKNOWN is 0, so a default-initialized AreaTargetType field reads as UNKNOWN.
    /// </summary>
    internal enum AreaTargetType
    {
        UNKNOWN = 0,
        GLB = 1,
        POINT_CLOUD = 2,
        LEGACY_GLB = 3,
    }

    /// <summary>
    /// Every preset is negative, so default(CameraMode) is 0, which matches none of the three
    /// names; compare against the named members, not against zero.
    /// </summary>
    public enum CameraMode
    {
        MODE_DEFAULT = -1,
        MODE_OPTIMIZE_SPEED = -2,
        MODE_OPTIMIZE_QUALITY = -3,
    }

    /// <summary>
    /// Numbering starts at 1, so a zero-initialized DistortionMode carries no named meaning.
    /// </summary>
    public enum DistortionMode
    {
        MODE_LINEAR = 1,
        MODE_3_PARAMS = 2,
        MODE_4_PARAMS = 3,
        MODE_5_PARAMS = 4,
    }

    /// <summary>
    /// These numbers differ from PixelFormat for the same layout: NV12 is 2 here but 7 there, and
    /// RGB888 is 4 here but 3 there, so converting between the two enums must map by name, never by
    /// a plain cast.
    /// </summary>
    public enum DriverPixelFormat
    {
        UNKNOWN = 0,
        YUYV = 1,
        NV12 = 2,
        NV21 = 3,
        RGB888 = 4,
        RGBA8888 = 5,
    }

    /// <summary>
    /// FOCUS_MODE_NORMAL is 0 and therefore the default value; ICameraController.SetFocusMode takes
    /// these values and reports success as a bool.
    /// </summary>
    public enum FocusMode
    {
        FOCUS_MODE_NORMAL = 0,
        FOCUS_MODE_TRIGGERAUTO = 1,
        FOCUS_MODE_CONTINUOUSAUTO = 2,
        FOCUS_MODE_INFINITY = 3,
        FOCUS_MODE_MACRO = 4,
    }

    /// <summary>
    /// Passed to IEngine.Init(FusionProviderOption) and IEngineFactory.CreateEngineConfig; the
    /// default value 0 is PREFER_PLATFORM_FUSION_PROVIDER.
    /// </summary>
    public enum FusionProviderOption
    {
        PREFER_PLATFORM_FUSION_PROVIDER = 0,
        VUFORIA_FUSION_ONLY = 1,
    }

    /// <summary>
    /// Returned by IPlatformController.GetFusionProviderType and IEngine.GetActiveFusionProvider;
    /// numbering starts at 1, so 0 has no name.
    /// </summary>
    public enum FusionProviderType
    {
        UNKNOWN = 1,
        VISION_ONLY = 2,
        SENSOR_FUSION = 3,
        PLATFORM_SENSOR_FUSION = 4,
    }

    public enum HitTestMode
    {
        AUTOMATIC = 0,
        INTERACTIVE = 1,
    }

    /// <summary>
    /// Anchors come either from an explicit position and rotation or from a HitTestResult, the type
    /// IHitTestProvider.HitTest returns; DestroyAllAnchors takes no filter.
    /// </summary>
    internal interface IAnchorProvider
    {
        Vuforia.Internal.Observers.AnchorInstance CreateMidAirAnchor(string name, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation);

        Vuforia.Internal.Observers.AnchorInstance CreateHitTestAnchor(string name, HitTestResult hitTestResult);

        void DestroyAllAnchors();
    }

    /// <summary>
    /// Capture control methods report success as bool, while creation and generation return
    /// dedicated error enums; progress is read through Status, StatusInfo and GenerationProgress
    /// rather than through callbacks.
    /// </summary>
    internal interface IAreaTargetCapture
    {
        AreaTargetCaptureCreationError CreateCapture();

        bool Start();

        bool Stop();

        bool Pause();

        bool Resume();

        /// <summary>
        /// All three output flags default to true, so a call that names only the five strings
        /// requests authoring files, packages and the database; C# bakes these defaults into each
        /// call site, so changing them takes effect only when callers are recompiled.
        /// </summary>
        AreaTargetCaptureGenerationError Generate(string clientId, string clientSecret, string targetName, string outputDirectory, bool generateAuthoringFiles = true, bool generatePackages = true, bool generateDatabase = true);

        bool Destroy();

        AreaTargetCaptureStatus Status
        {
            get;
        }

        AreaTargetCaptureStatusInfo StatusInfo
        {
            get;
        }

        float GenerationProgress
        {
            get;
        }

        /// <summary>
        /// C# requires the out int to be assigned on every return, so it always holds a value;
        /// check the bool result before trusting it.
        /// </summary>
        bool GetGenerationTimeEstimate(out int generationTimeEstimate);

        bool CancelGeneration();
    }

    /// <summary>
    /// InitCameraDevice takes a CameraMode plus a callback for video background configuration
    /// changes; both update methods take the Unity projection matrix of the rendering camera.
    /// </summary>
    internal interface ICameraConfiguration
    {
        void InitCameraDevice(CameraMode cameraDeviceMode, System.Action onVideoBackgroundConfigChanged);

        void CheckForSurfaceChanges(UnityEngine.Matrix4x4 projectionMatrix);

        void UpdateProjectionMatrix(UnityEngine.Matrix4x4 projectionMatrix);

        UnityEngine.Rect VideoBackgroundViewportRect
        {
            get;
        }
    }

    /// <summary>
    /// Read-only state (mode, focus, flash, field of view, active video mode) sits beside setters
    /// that return bool; the Android field accessors are keyed by string and split by value type.
    /// </summary>
    internal interface ICameraController
    {
        ICameraConfiguration CameraConfiguration
        {
            get;
        }

        UnityEngine.Camera ARCamera
        {
            get;
        }

        UnityEngine.ScreenOrientation Orientation
        {
            get;
        }

        VideoModeData ActiveVideoMode
        {
            get;
        }

        CameraMode CameraMode
        {
            get;
        }

        FocusMode FocusMode
        {
            get;
        }

        bool Flash
        {
            get;
        }

        UnityEngine.Vector2 FieldOfViewRads
        {
            get;
        }

        void Init();

        void EnableAutomaticFocusPointSelection(bool enable);

        /// <summary>
        /// GetVideoMode looks up the VideoModeData for a CameraMode preset, whereas
        /// SetActiveVideoMode switches to a preset and ActiveVideoMode reads the current one.
        /// </summary>
        VideoModeData GetVideoMode(CameraMode cameraMode);

        /// <summary>
        /// Takes a PixelFormat, the same type that RegisterImageFormat and UnregisterImageFormat
        /// take.
        /// </summary>
        Image GetCameraImage(PixelFormat format);

        Intrinsics GetCameraIntrinsics();

        void SetFocusPoint();

        bool SetActiveVideoMode(CameraMode preset);

        bool SetFocusMode(FocusMode focusMode);

        bool SetFlash(bool flash);

        /// <summary>
        /// Register and Unregister come as a pair keyed by PixelFormat, each returning bool.
        /// </summary>
        bool RegisterImageFormat(PixelFormat pixelFormat);

        bool UnregisterImageFormat(PixelFormat pixelFormat);

        void UpdateFov(UnityEngine.Vector2 fovRadians);

        /// <summary>
        /// Takes a mutable List&lt;Image&gt; rather than a read-only sequence.
        /// </summary>
        void UpdateImages(System.Collections.Generic.List<Image> images);

        void UpdateCamera(UnityEngine.Matrix4x4 projectionMatrix);

        void UpdateProjectionMatrix(UnityEngine.Matrix4x4 projectionMatrix);

        UnityEngine.Rect GetVideoBackgroundRectInViewPort();

        void UpdateIntrinsics(Intrinsics intrinsics);

        System.Collections.Generic.IEnumerable<CameraDevice.AndroidDevice.CameraField> GetCameraFields();

        /// <summary>
        /// Each Get/Set pair uses one value type (string, long, float, bool or Int64Range); a
        /// getter returns bool and, as C# requires of out parameters, always assigns its out value.
        /// </summary>
        bool GetFieldString(string key, out string value);

        bool SetFieldString(string key, string value);

        bool GetFieldLong(string key, out long value);

        bool SetFieldLong(string key, long value);

        bool GetFieldFloat(string key, out float value);

        bool SetFieldFloat(string key, float value);

        bool GetFieldBool(string key, out bool value);

        bool SetFieldBool(string key, bool value);

        bool GetFieldInt64Range(string key, out CameraDevice.AndroidDevice.Int64Range value);

        bool SetFieldInt64Range(string key, CameraDevice.AndroidDevice.Int64Range value);
    }

    internal interface ICameraControllerFactory
    {
        /// <summary>
        /// isUsingARFoundation defaults to false and, like every C# default parameter, is compiled
        /// into the caller; the action argument is the callback for video background changes.
        /// </summary>
        ICameraController Create(IVuCameraController vuCameraController, Vuforia.Internal.Core.IDeviceInfo deviceInfo, System.Action onVideoBackgroundChangedAction, bool isUsingARFoundation = false);
    }

    internal interface IHitTestProvider : System.IDisposable
    {
        /// <summary>
        /// Combines a camera frame, a position in image space, a VuHitTestHint and a fallback
        /// height; the HitTestResult can be passed to IAnchorProvider.CreateHitTestAnchor.
        /// </summary>
        HitTestResult HitTest(IVuCameraFrame cameraFrame, UnityEngine.Vector2 imageSpacePos, VuHitTestHint hint, float defaultHeight);
    }

    /// <summary>
    /// Registration pairs an observer with an ObserverBehaviour; GetAllObserverBehaviours returns a
    /// lazy IEnumerable, so enumerating it while registering or unregistering depends on the
    /// implementation.
    /// </summary>
    internal interface IObserverRegistry : System.IDisposable
    {
        System.Collections.Generic.IEnumerable<ObserverBehaviour> GetAllObserverBehaviours();

        void RegisterWithObserver(Vuforia.Internal.Observers.IObserver observer, ObserverBehaviour behaviour);

        void UnregisterWithObserver(Vuforia.Internal.Observers.IObserver observer, ObserverBehaviour behaviour);
    }

    /// <summary>
    /// The two holographic setters both take a native pointer as IntPtr, one a coordinate system
    /// and one its IUnknown form, and report success as bool.
    /// </summary>
    internal interface IPlatformController
    {
        bool SetViewOrientation(VuViewOrientation orientation);

        FusionProviderType GetFusionProviderType();

        bool SetHolographicAppCoordinateSystem(System.IntPtr appSpecifiedCS);

        bool SetHolographicAppCoordinateSystemFromIUnknown(System.IntPtr appSpecifiedCSIUnknown);
    }

    internal interface IPlatformControllerFactory
    {
        IPlatformController Create(IVuPlatformController vuPlatformController);
    }

    /// <summary>
    /// Groups editor-only services behind one interface: dialogs, webcam profile loading, play-mode
    /// state and restart, editor preferences, update callbacks, prefab loading, component copying
    /// and layer insertion.
    /// </summary>
    internal interface IPlayModeEditorUtility
    {
        event System.Action<bool> EditorPauseStateChanged;

        void DisplayDialog(string title, string message, string ok);

        WebCamProfile.ProfileCollection LoadAndParseWebcamProfiles();

        void RestartPlayMode();

        void ShowMessageInFocusedEditorWindow(string error);

        bool IsVuforiaEnabledInPlayerSettings();

        bool IsVuforiaActiveAndEULAAccepted();

        string GetEmulatorDatabasePath();

        UnityEngine.GameObject LoadPrefab(string path);

        /// <summary>
        /// Update and play-mode callbacks come in Register/Unregister pairs taking delegates.
        /// </summary>
        void RegisterEditorUpdate(System.Action action);

        void UnregisterEditorUpdate(System.Action action);

        void RegisterSceneViewUpdate(System.Action action);

        void UnregisterSceneViewUpdate(System.Action action);

        void RegisterEnteringPlayModeStatusChanged(System.Action<bool> action);

        void UnregisterEnteringPlayModeStatusChanged(System.Action<bool> action);

        bool IsInPlaymode();

        /// <summary>
        /// The getters return plain values keyed by uniqueName, and IsEditorPrefSet tells a stored
        /// value apart from an absent one.
        /// </summary>
        int GetEditorPrefsInt(string uniqueName);

        float GetEditorPrefsFloat(string uniqueName);

        string GetEditorPrefsString(string uniqueName);

        UnityEngine.KeyCode GetEditorPrefAsKeyCode(string uniqueName);

        double GetTimeSinceEditorStartUp();

        UnityEngine.Camera GetCurrentSceneCamera();

        void SetEditorPrefsString(string uniqueName, string value);

        bool IsEditorPrefSet(string uniqueName);

        void SetEditorPrefAsKeyCode(string uniqueName, UnityEngine.KeyCode keyCode);

        void SetEditorPrefsFloat(string uniqueName, float value);

        void CopyAndPasteComponentToTarget(UnityEngine.Component component, UnityEngine.GameObject gameObject);

        /// <summary>
        /// Reports its result as a LayerAccessError rather than a bool.
        /// </summary>
        Vuforia.Internal.Simulator.LayerAccessError InsertNewLayerAt(int index, string layerName);
    }

    internal interface IPreviewResourceLoader
    {
        /// <summary>
        /// The constraint limits T to UnityEngine.Object types such as assets and prefabs.
        /// </summary>
        T LoadResourceAtPath<T>(string path) where T : UnityEngine.Object;

        string GetGlobalUtilityResource(string value);

        ConfigData LoadConfigData(string datasetName, string targetName);
    }

    /// <summary>
    /// StartRecording reports failure through RecordingStartError, while the obsolete Start returns
    /// a RecordingStatus; calls to members marked Obsolete without the error flag still compile but
    /// raise warnings.
    /// </summary>
    public interface ISessionRecorder
    {
        RecordingStartError StartRecording(bool captureSensors = true, bool captureAudio = false);
        [System.Obsolete("ISessionRecorder.Start is obsolete and will be removed soon. Please use ISessionRecorder.StartRecording instead.")]
        RecordingStatus Start(bool captureSensors = true, bool captureAudio = false);
        void StopRecording();
        [System.Obsolete("ISessionRecorder.Stop is obsolete and will be removed soon. Please use ISessionRecorder.StopRecording instead.")]
        void Stop();
        bool ShareRecording();
        bool Clean();
        /// <summary>
        /// GetRecordingStatus gives the coarse state and GetRecordingStatusInfo the detail, a
        /// RecordingStatusInfo value.
        /// </summary>
        RecordingStatus GetRecordingStatus();
        RecordingStatusInfo GetRecordingStatusInfo();
        /// <summary>
        /// Both return RecordingSource flag sets, which replace the three bools of the obsolete
        /// RecordingSources struct returned by GetDeviceCapabilities.
        /// </summary>
        RecordingSource GetSupportedSources();
        RecordingSource GetDefaultSources();
        [System.Obsolete("ISessionRecorder.GetDeviceCapabilities is obsolete and will be removed soon. Please use ISessionRecorder.GetDefaultSources instead.")]
        RecordingSources GetDeviceCapabilities();
        string GetRecordingPath();
    }

    /// <summary>
    /// Disposable, with ShouldDestroy letting callers ask the preview whether it should be
    /// destroyed.
    /// </summary>
    public interface IShadedPreview : System.IDisposable
    {
        void UpdateShaders();

        void OnSetActive(bool enabled);

        bool ShouldDestroy();
    }

    /// <summary>
    /// Adds start and stop control plus an IsPlaying flag on top of the external camera contract
    /// and IDisposable.
    /// </summary>
    internal interface IWebCam : Vuforia.Internal.ExternalCamera.IExternalCamera, System.IDisposable
    {
        bool IsPlaying
        {
            get;
        }

        void StartCamera();

        void StopCamera();
    }

    /// <summary>
    /// Wraps webcam texture access behind a per-frame update flag, a playing flag, the Texture and
    /// Play/Stop/CheckPermissions, so callers need not touch Unity's webcam type directly.
    /// </summary>
    internal interface IWebCamTexAdaptor
    {
        bool DidUpdateThisFrame
        {
            get;
        }

        bool IsPlaying
        {
            get;
        }

        UnityEngine.Texture Texture
        {
            get;
        }

        void Play();

        void Stop();

        void CheckPermissions();
    }

    /// <summary>
    /// Values skip 1, and UNKNOWN is int.MaxValue, 2147483647, the largest value an int-backed enum
    /// can hold, so a zero default reads as PREDEFINED.
    /// </summary>
    public enum ImageTargetType
    {
        PREDEFINED = 0,
        CLOUD_RECO = 2,
        INSTANT = 3,
        UNKNOWN = 2147483647,
    }

    /// <summary>
    /// The type VuMarkInstanceId.DataType reports.
    /// </summary>
    public enum InstanceIdType
    {
        BYTE = 0,
        STRING = 1,
        NUMERIC = 2,
    }

    /// <summary>
    /// Seven values run 0 to 6; DEACTIVATED and NO_CONTENT come after LOADED numerically, so a
    /// range check such as &gt;= LOADED also matches them.
    /// </summary>
    internal enum MeshState
    {
        UNLOADED = 0,
        NATIVE_LOADING = 1,
        NATIVE_LOADED = 2,
        MESH_ASSEMBLING = 3,
        LOADED = 4,
        DEACTIVATED = 5,
        NO_CONTENT = 6,
    }

    public enum ModelTargetMode
    {
        DEFAULT = 0,
        CARS = 1,
    }

    /// <summary>
    /// ATTRIBUTE_UNKNOWN is -1, leaving 0, the default, as ATTRIBUTE_POSITION.
    /// </summary>
    internal enum PCAttributeType
    {
        ATTRIBUTE_UNKNOWN = -1,
        ATTRIBUTE_POSITION = 0,
        ATTRIBUTE_NORMAL = 1,
        ATTRIBUTE_COLOR = 2,
        ATTRIBUTE_TEXCOORD = 3,
        ATTRIBUTE_GENERIC = 4,
    }

    /// <summary>
    /// Numbering starts at 1 and differs from DriverPixelFormat; for example YUYV is 10 here and 1
    /// there.
    /// </summary>
    public enum PixelFormat
    {
        UNKNOWN_FORMAT = 1,
        RGB565 = 2,
        RGB888 = 3,
        GRAYSCALE = 4,
        RGBA8888 = 5,
        NV21 = 6,
        NV12 = 7,
        YV12 = 8,
        YUV420P = 9,
        YUYV = 10,
    }

    public enum PlayModeType
    {
        WEBCAM = 0,
        SIMULATOR = 1,
        RECORDING = 2,
    }

    /// <summary>
    /// Each member is a distinct power of two, so sets combine with bitwise OR: VIDEO | SENSORS is
    /// 1 + 4 = 5, and (5 &amp; AUDIO) == 0 shows audio is absent; no member is 0, so an empty set
    /// has no name.
    /// </summary>
    [System.Flags]
    public enum RecordingSource
    {
        VIDEO = 1,
        CAMERA_METADATA = 2,
        SENSORS = 4,
        DEVICE_POSE = 8,
        AUDIO = 16,
    }

    /// <summary>
    /// Carries three bools, where RecordingSource distinguishes five sources.
    /// </summary>
    [System.Obsolete("SessionRecordingDataTypes.RecordingSources is obsolete and will be removed soon. Please use SessionRecordingDataTypes.RecordingSource instead.")]
    public struct RecordingSources
    {
        public bool Camera;
        public bool Sensors;
        public bool Audio;
    }

    /// <summary>
    /// NONE is 0 and is the only value that is not an error; UNITY_PLAYMODE_NOT_SUPPORTED sits
    /// apart at 100.
    /// </summary>
    public enum RecordingStartError
    {
        NONE = 0,
        INTERNAL = 1,
        ANOTHER_RECORDING_RUNNING = 2,
        ENGINE_NOT_RUNNING = 3,
        INVALID_STATUS = 4,
        FILE_CREATION = 5,
        UNKNOWN_ORIENTATION = 6,
        DATA_SOURCE = 7,
        INSUFFICIENT_FREE_SPACE = 8,
        DATA_FLAGS_NOT_SUPPORTED = 9,
        UNITY_PLAYMODE_NOT_SUPPORTED = 100,
    }

    /// <summary>
    /// Obsolete aliases share numbers with live members, such as COMPLETED and STOPPED both being
    /// 3, so equality tests treat them as one value, and ToString on 3 may print either name.
    /// </summary>
    public enum RecordingStatus
    {
        INITIALIZED = 1,
        RUNNING = 2,
        STOPPED = 3,
        [System.Obsolete("RecordingStatus.COMPLETED is obsolete and will be removed soon. Please use RecordingStatus.STOPPED instead.")]
        COMPLETED = 3,
        /// <summary>
        /// The remaining obsolete values, 4 to 10, have successors in other enums under different
        /// numbers: INSUFFICIENT_FREE_SPACE is 7 here, 8 in RecordingStartError and 5 in
        /// RecordingStatusInfo, so translate by name.
        /// </summary>
        [System.Obsolete("RecordingStatus.SOURCES_NOT_AVAILABLE is obsolete and will be removed soon. Please use RecordingStartError.DATA_FLAGS_NOT_SUPPORTED instead.")]
        SOURCES_NOT_AVAILABLE = 4,
        [System.Obsolete("RecordingStatus.STORAGE_LOCATION_RETRIEVAL_ERROR is obsolete and will be removed soon. Please use RecordingStartError.FILE_CREATION instead.")]
        STORAGE_LOCATION_RETRIEVAL_ERROR = 5,
        [System.Obsolete("RecordingStatus.SOURCE_OPERATION_ERROR is obsolete and will be removed soon. Please use RecordingStartError.DATA_SOURCE or RecordingStatusInfo.ERROR_DATA_SOURCE instead.")]
        SOURCE_OPERATION_ERROR = 6,
        [System.Obsolete("RecordingStatus.INSUFFICIENT_FREE_SPACE is obsolete and will be removed soon. Please use RecordingStartError.INSUFFICIENT_FREE_SPACE or RecordingStatusInfo.ERROR_INSUFFICIENT_FREE_SPACE instead.")]
        INSUFFICIENT_FREE_SPACE = 7,
        [System.Obsolete("RecordingStatus.ORIENTATION_NOT_SUPPORTED is obsolete and will be removed soon. Please use RecordingStartError.UNKNOWN_ORIENTATION or RecordingStatusInfo.ORIENTATION_CHANGED instead.")]
        ORIENTATION_NOT_SUPPORTED = 8,
        [System.Obsolete("RecordingStatus.ANOTHER_RECORDING_RUNNING is obsolete and will be removed soon. Please use RecordingStartError.ANOTHER_RECORDING_RUNNING instead.")]
        ANOTHER_RECORDING_RUNNING = 9,
        [System.Obsolete("RecordingStatus.UNITY_PLAYMODE_NOT_SUPPORTED is obsolete and will be removed soon. Please use RecordingStartError.UNITY_PLAYMODE_NOT_SUPPORTED instead.")]
        UNITY_PLAYMODE_NOT_SUPPORTED = 10,
    }

    /// <summary>
    /// NORMAL (0) and SUCCESS (1) are the non-error values; the other three are failures.
    /// </summary>
    public enum RecordingStatusInfo
    {
        NORMAL = 0,
        SUCCESS = 1,
        ERROR_INTERNAL = 2,
        ERROR_ORIENTATION_CHANGED = 3,
        ERROR_DATA_SOURCE = 4,
        ERROR_INSUFFICIENT_FREE_SPACE = 5,
    }

    /// <summary>
    /// A value type with public fields, so assigning or passing it copies both corners, and
    /// changing a copy leaves the source alone.
    /// </summary>
    public struct RectangleData
    {
        public UnityEngine.Vector2 TopLeft;
        public UnityEngine.Vector2 BottomRight;
    }

    /// <summary>
    /// Same names and numbers as VirtualButtonSensitivity, but the two types are distinct and need
    /// an explicit cast between them.
    /// </summary>
    public enum Sensitivity
    {
        HIGH = 0,
        MEDIUM = 1,
        LOW = 2,
    }

    /// <summary>
    /// Being const, these strings are compiled into every call site that uses them.
    /// </summary>
    internal static class SessionRecorderStrings
    {
        public const string MULTIPLE_RECORDERS = "A Scene can contain only one instance of SessionRecoderBehaviour. Destroying this Component.";
        public const string CAPABILITIES_WARNING = "The device does not support recording sensors data. Only camera data will be recorded.";
        /// <summary>
        /// The two suffix constants below fit the {0} slot: string.Format(STARTED_FORMAT,
        /// WITH_SENSORS) gives "Started recording with sensor data.".
        /// </summary>
        public const string STARTED_FORMAT = "Started recording {0}";
        public const string WITH_SENSORS = "with sensor data.";
        public const string WITHOUT_SENSORS = "without sensor data.";
        public const string CLEANED = "Storage cleaned.";
        public const string CLEAN_ERROR = "Error while cleaning storage. Check the log for more info.";
        public const string CLEAN_WHILE_RECORDING = "Storage cannot be cleaned while recording. Please stop recording, then try again.";
        /// <summary>
        /// {0} takes the saved recording path.
        /// </summary>
        public const string STOPPED_FORMAT = "Recording stopped. Recording saved at path: {0}";
        public const string NOT_STOPPED = "Did not stop recording. Please check the log for more info.";
        public const string SHARE_ERROR = "Error while sharing the recording. Check the log for more info.";
        public const string SHARE_WITHOUT_RECORDING = "Sharing is only possible after a recording has been saved successfully";
        public const string INVALID_ARGUMENT = "Invalid argument: status is not an error state.";
        public const string SOURCES_NOT_AVAILABLE = "Session Recorder error: Sources unavailable.";
        public const string FILE_CREATION_ERROR = "Session Recorder error: Cannot start the recording because the output file could not be created.";
        public const string DATA_SOURCE_ERROR = "Session Recorder error: Could not record some requested sources.";
        public const string INSUFFICIENT_FREE_SPACE = "Session Recorder error: Insufficient free disk space.";
        public const string ORIENTATION_UNKNOWN = "Session Recorder error: Unknown orientation.";
        public const string ORIENTATION_CHANGED_WHILE_RECORDING = "Session Recorder error: Cannot change orientation while recording.";
        public const string ANOTHER_RECORDING_RUNNING = "Session Recorder error: Another recording is already running.";
        public const string UNITY_PLAYMODE_NOT_SUPPORTED = "Session Recorder error: Recording is not supported from Unity Editor Play Mode.";
        /// <summary>
        /// These last three messages embed a newline, so they display on two lines.
        /// </summary>
        public const string UNKNOWN_ERROR = "Session Recorder unknown error:\nPlease check the logs for more info.";
        public const string ENGINE_NOT_RUNNING = "Session Recorder error:\nCannot start recording while the engine is not running.";
        public const string INVALID_STATUS = "Session Recorder error:\nThe recording is in an invalid status.";
    }

    internal enum StageType
    {
        PLANE = 0,
        MID_AIR = 1,
    }

    /// <summary>
    /// The numbers skip 2, going from LIMITED (1) straight to TRACKED (3).
    /// </summary>
    public enum Status
    {
        NO_POSE = 0,
        LIMITED = 1,
        TRACKED = 3,
        EXTENDED_TRACKED = 4,
    }

    public enum StatusInfo
    {
        NORMAL = 0,
        NOT_OBSERVED = 1,
        UNKNOWN = 2,
        INITIALIZING = 3,
        RELOCALIZING = 4,
        EXCESSIVE_MOTION = 5,
        INSUFFICIENT_FEATURES = 6,
        INSUFFICIENT_LIGHT = 7,
        RECOMMENDING_GUIDANCE = 8,
        WRONG_SCALE = 9,
    }

    /// <summary>
    /// Numbering starts at 1, so 0 has no name.
    /// </summary>
    public enum StorageType
    {
        APP = 1,
        APP_RESOURCE = 2,
        ABSOLUTE = 3,
    }

    public enum TrackingOptimization
    {
        DEFAULT = 0,
        LOW_FEATURE_OBJECTS = 1,
        AR_CONTROLLER = 2,
    }

    /// <summary>
    /// Mutable value type filled in for camera video modes; format is a plain int, not one of the
    /// pixel format enums.
    /// </summary>
    public struct VideoModeData
    {
        public int width;
        public int height;
        public float frameRate;
        public int format;
    }

    /// <summary>
    /// Numbers match Sensitivity member for member.
    /// </summary>
    public enum VirtualButtonSensitivity
    {
        HIGH = 0,
        MEDIUM = 1,
        LOW = 2,
    }

    /// <summary>
    /// All read-only; DataType reports the InstanceIdType, and NumericValue is an unsigned 64-bit
    /// number.
    /// </summary>
    public interface VuMarkInstanceId
    {
        InstanceIdType DataType
        {
            get;
        }

        byte[] Buffer
        {
            get;
        }

        string HexStringValue
        {
            get;
        }

        string StringValue
        {
            get;
        }

        ulong NumericValue
        {
            get;
        }
    }

    /// <summary>
    /// Codes fall into groups: 0 to 4 general, 256 to 258 driver configuration, 512 to 519 license
    /// configuration, 1296 to 1298 Android configuration; each obsolete alias shares its number
    /// with its replacement, so casting an int yields a value equal to both names.
    /// </summary>
    public enum VuforiaInitError
    {
        NONE = 0,
        [System.Obsolete("VuforiaInitError.INIT_SUCCESS is obsolete and will be removed soon. Please use VuforiaInitError.NONE instead.")]
        INIT_SUCCESS = 0,
        DEVICE_NOT_SUPPORTED = 1,
        [System.Obsolete("VuforiaInitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED is obsolete and will be removed soon. Please use VuforiaInitError.DEVICE_NOT_SUPPORTED instead.")]
        INIT_EXTERNAL_DEVICE_NOT_DETECTED = 1,
        PERMISSION_ERROR = 2,
        [System.Obsolete("VuforiaInitError.INIT_NO_CAMERA_ACCESS is obsolete and will be removed soon. Please use VuforiaInitError.PERMISSION_ERROR instead.")]
        INIT_NO_CAMERA_ACCESS = 2,
        LICENSE_ERROR = 3,
        INITIALIZATION = 4,
        [System.Obsolete("VuforiaInitError.INIT_ERROR is obsolete and will be removed soon. Please use VuforiaInitError.INITIALIZATION instead.")]
        INIT_ERROR = 4,
        DRIVER_CONFIG_LIBRARY_NOT_FOUND = 256,
        DRIVER_CONFIG_LOAD_ERROR = 257,
        [System.Obsolete("VuforiaInitError.INIT_VUFORIA_DRIVER_FAILED is obsolete and will be removed soon. Please use VuforiaInitError.DRIVER_CONFIG_LOAD_ERROR instead.")]
        INIT_VUFORIA_DRIVER_FAILED = 257,
        DRIVER_CONFIG_FEATURE_NOT_SUPPORTED = 258,
        LICENSE_CONFIG_MISSING_KEY = 512,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_MISSING_KEY is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_MISSING_KEY instead.")]
        INIT_LICENSE_ERROR_MISSING_KEY = 512,
        LICENSE_CONFIG_INVALID_KEY = 513,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_INVALID_KEY is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_INVALID_KEY instead.")]
        INIT_LICENSE_ERROR_INVALID_KEY = 513,
        LICENSE_CONFIG_NO_NETWORK_PERMANENT = 514,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_PERMANENT instead.")]
        INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT = 514,
        LICENSE_CONFIG_NO_NETWORK_TRANSIENT = 515,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_TRANSIENT instead.")]
        INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT = 515,
        LICENSE_CONFIG_BAD_REQUEST = 516,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_BAD_REQUEST is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_BAD_REQUEST instead.")]
        INIT_LICENSE_ERROR_BAD_REQUEST = 516,
        LICENSE_CONFIG_KEY_CANCELED = 517,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_CANCELED_KEY is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_KEY_CANCELED instead.")]
        INIT_LICENSE_ERROR_CANCELED_KEY = 517,
        LICENSE_CONFIG_PRODUCT_TYPE_MISMATCH = 518,
        [System.Obsolete("VuforiaInitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH is obsolete and will be removed soon. Please use VuforiaInitError.LICENSE_CONFIG_PRODUCT_TYPE_MISMATCH instead.")]
        INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH = 518,
        LICENSE_CONFIG_UNKNOWN = 519,
        PLATFORM_ANDROID_CONFIG_INITIALIZATION_ERROR = 1296,
        PLATFORM_ANDROID_CONFIG_INVALID_ACTIVITY = 1297,
        PLATFORM_ANDROID_CONFIG_INVALID_JAVA_VM = 1298,
    }

    /// <summary>
    /// A factory delegate that builds an IWebCamTexAdaptor from a device name and its webcam
    /// profile data.
    /// </summary>
    internal delegate IWebCamTexAdaptor WebCamTexAdaptorProvider(string deviceName, WebCamProfile.ProfileData profileData);

    public enum WorldCenterMode
    {
        SPECIFIC_TARGET = 0,
        FIRST_TARGET = 1,
        DEVICE = 2,
    }
}

namespace Vuforia.ARFoundation
{
    /// <summary>
    /// The event signatures carry the data payloads, with the pose event also passing a long, and
    /// the anchor event passing two lists of (string, Transform) tuples; CheckAvailability and
    /// WaitForCameraReady return IEnumerator so they can run as Unity coroutines.
    /// </summary>
    public interface IARFoundationFacade
    {
        event System.Action<ARFoundationImage> ARFoundationImageEvent;

        event System.Action<UnityEngine.Transform, long> ARFoundationPoseEvent;

        event System.Action<System.Collections.Generic.List<System.Tuple<string, UnityEngine.Transform>>, System.Collections.Generic.List<System.Tuple<string, UnityEngine.Transform>>> AnchorsChangedEvent;

        bool IsAnchorSupported
        {
            get;
        }

        bool IsARFoundationScene();

        System.Collections.IEnumerator CheckAvailability();

        void Init();

        void Deinit();

        System.Collections.IEnumerator WaitForCameraReady();

        bool IsARFoundationReady();

        UnityEngine.Transform GetCameraTransform();

        System.Collections.Generic.List<DriverCameraMode> GetProfiles();

        bool SelectProfile(DriverCameraMode profile);

        /// <summary>
        /// AddAnchor returns a string id, and RemoveAnchor takes an id named uuid.
        /// </summary>
        string AddAnchor(UnityEngine.Pose pose);

        bool RemoveAnchor(string uuid);

        void ClearAnchors();

        /// <summary>
        /// Returns bool and fills an out list of hit poses.
        /// </summary>
        bool HitTest(UnityEngine.Vector2 screenPoint, out System.Collections.Generic.List<UnityEngine.Pose> hitPoses);
    }
}

namespace Vuforia.Internal
{
    /// <summary>
    /// Status, StatusInfo and ProgressInfo are polled; DeleteDataOnDispose is the only settable
    /// member, and Stop takes a label name.
    /// </summary>
    internal interface IValidationAreaCapture : System.IDisposable
    {
        VuValidationAreaCaptureStatus Status
        {
            get;
        }

        VuValidationAreaCaptureStatusInfo StatusInfo
        {
            get;
        }

        VuValidationAreaCaptureProgressInfo ProgressInfo
        {
            get;
        }

        string CaptureDirectory
        {
            get;
        }

        bool DeleteDataOnDispose
        {
            get;
            set;
        }

        bool Start();

        bool Stop(string labelName);

        bool Pause();

        bool Resume();
    }

    internal interface IValidationAreaCaptureFactory
    {
        void Init(IVuEngine engine);

        /// <summary>
        /// The start flag chooses whether the capture begins at creation; otherwise Start is called
        /// later.
        /// </summary>
        IValidationAreaCapture CreateValidationAreaCapture(Vuforia.Internal.Observers.ValidationAreaObserver validationAreaObserver, string captureDirectory, bool start);
    }

    internal interface IValidationAreaCaptureUpload : System.IDisposable
    {
        VuValidationAreaCaptureUploadStatus Status
        {
            get;
        }

        VuValidationAreaCaptureUploadStatusInfo StatusInfo
        {
            get;
        }

        VuValidationAreaCaptureUploadProgressInfo ProgressInfo
        {
            get;
        }

        bool Start();

        bool Cancel();
    }

    internal interface IValidationAreaCaptureUploadFactory
    {
        void Init(IVuEngine engine);

        /// <summary>
        /// Takes a source directory and two authentication strings, plus the same start flag as the
        /// capture factory.
        /// </summary>
        IValidationAreaCaptureUpload CreateValidationAreaCaptureUpload(string sourceDirectory, string userAuth, string secretAuth, bool start);
    }
}

namespace Vuforia.Internal.AreaTargetCapture
{
    internal interface IAreaTargetCaptureFactory
    {
        /// <summary>
        /// Combines the native controller handle with the device and anchor observers.
        /// </summary>
        Vuforia.AreaTargetCapture CreateAreaTargetCapture(IVuAreaTargetCaptureController vuAreaTargetCaptureController, Vuforia.Internal.Observers.DeviceObserver deviceObserver, Vuforia.Internal.Observers.AnchorObserver anchorObserver);
    }
}

namespace Vuforia.Internal.Core
{
    internal interface IDeviceInfo
    {
        bool IsSeethruEyewearDevice();
    }

    /// <summary>
    /// Lifecycle events come in two sets, one with a Public suffix, and state-update events bracket
    /// each state refresh; the lifecycle methods report success as bool.
    /// </summary>
    internal interface IEngine
    {
        event System.Action OnBeforeVuforiaInitialized;

        event System.Action<VuforiaInitError> OnVuforiaInitialized;

        event System.Action OnVuforiaStarted;

        event System.Action<bool> OnVuforiaPaused;

        event System.Action OnVuforiaStopped;

        event System.Action OnVuforiaDeInitialized;

        event System.Action<VuforiaInitError> OnVuforiaInitializedPublic;

        event System.Action<VuforiaInitError> OnAfterVuforiaInitializedPublic;

        event System.Action OnVuforiaStartedPublic;

        event System.Action<bool> OnVuforiaPausedPublic;

        event System.Action OnVuforiaStoppedPublic;

        event System.Action OnVuforiaDeInitializedPublic;

        event System.Action OnAfterVuforiaDeInitializedPublic;

        event System.Action OnApplicationQuit;

        event System.Action OnBeforeStateUpdated;

        event System.Action OnStateUpdated;

        bool IsInitialized
        {
            get;
        }

        bool IsRunning
        {
            get;
        }

        bool IsPaused
        {
            get;
        }

        Vuforia.Internal.ExternalCamera.IExternalCamera ExternalCamera
        {
            get;
        }

        ICameraController CameraController
        {
            get;
        }

        IWorldOriginProvider WorldOriginProvider
        {
            get;
        }

        IDeviceInfo DeviceInfo
        {
            get;
        }

        IUniqueIDProvider UniqueIDProvider
        {
            get;
        }

        IObserverFactory ObserverFactory
        {
            get;
        }

        System.Collections.Generic.IList<Vuforia.Internal.Observations.IObservationProvider> ObservationProviders
        {
            get;
        }

        Vuforia.Internal.Observers.IObserverOffsetCalculator ObserverOffsetCalculator
        {
            get;
        }

        Vuforia.Internal.Observers.DeviceObserver DeviceObserver
        {
            get;
        }

        Vuforia.Internal.Observers.AnchorObserver AnchorObserver
        {
            get;
        }

        Vuforia.Internal.Observers.IlluminationObserver IlluminationObserver
        {
            get;
        }

        Vuforia.Internal.Rendering.IVideoBackgroundRenderer VideoBackgroundRenderer
        {
            get;
        }

        IVuState CurrentState
        {
            get;
        }

        ISessionRecorder SessionRecorder
        {
            get;
        }

        Vuforia.AreaTargetCapture AreaTargetCapture
        {
            get;
        }

        IValidationAreaCaptureFactory ValidationAreaCaptureFactory
        {
            get;
        }

        IValidationAreaCaptureUploadFactory ValidationAreaCaptureUploadFactory
        {
            get;
        }

        /// <summary>
        /// Calling Init() with no arguments binds to this overload with a null recordingPath;
        /// Init(null) also lands here, because null cannot convert to FusionProviderOption.
        /// </summary>
        bool Init(string recordingPath = null);

        bool Init(FusionProviderOption fusionProviderOption);

        /// <summary>
        /// The three Init overloads mirror the three IEngineFactory.CreateEngineConfig overloads:
        /// recording path, fusion option, or driver name with a native user-data pointer.
        /// </summary>
        bool Init(string driverName, System.IntPtr userData);

        bool Start();

        bool Stop();

        bool Pause();

        bool Resume();

        bool Deinit();

        void RegisterObserver(Vuforia.Internal.Observers.IObserver observer);

        void UnregisterObserver(Vuforia.Internal.Observers.IObserver observer);

        /// <summary>
        /// Looks an observer up by its integer id.
        /// </summary>
        Vuforia.Internal.Observers.IObserver GetObserver(int id);

        void RegisterObservationProvider(Vuforia.Internal.Observations.IObservationProvider observationProvider);

        void UnregisterObservationProvider(Vuforia.Internal.Observations.IObservationProvider observationProvider);

        bool SetMaximumSimultaneousTrackedImages(int maxNumberOfTargets);

        bool SetModelTargetRecoWhileExtendedTracked(bool enable);

        bool ResetWorldTracking();

        FusionProviderType GetActiveFusionProvider();

        /// <summary>
        /// The hint is a raw int, not an enum.
        /// </summary>
        void SetHint(int hint, bool value);
    }

    /// <summary>
    /// A disposable wrapper that exposes the native IVuEngineConfigSet.
    /// </summary>
    internal interface IEngineConfigSet : System.IDisposable
    {
        IVuEngineConfigSet EngineConfigSet
        {
            get;
        }
    }

    internal interface IEngineFactory
    {
        IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration, FusionProviderOption fusionProviderOption);

        IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration, string recordingPath);

        IEngineConfigSet CreateEngineConfig(VuforiaConfiguration vuforiaConfiguration, string driverName, System.IntPtr userData);

        /// <summary>
        /// Returns the engine and reports a native error code through the out int, which C#
        /// requires to be assigned on every return.
        /// </summary>
        IVuEngine CreateEngine(IEngineConfigSet configSet, out int errorCode);
    }
}
