/*
 * Builds the native engine configuration set that the engine is created from. The private
 * constructor always adds device calibration, internal, license and software context configs. Each
 * internal constructor chains to it and then adds either a driver config or a fusion provider
 * config. The driver is chosen from the play mode or passed in directly. When a driver needs user
 * data, the object holding that native memory is kept in mDriverUserData, so it lives as long as
 * this instance, and Dispose releases both it and the config set.
 */
namespace Vuforia.Internal.NativeBridge
{
    using System;
    using System.IO;
    using UnityEngine;
    using Core;
    using VuforiaDriver;

    internal class NativeEngineConfigSet : IEngineConfigSet
    {
        /// <summary>
        /// Gives the native set that the engine consumes; it becomes null once Dispose has run.
        /// </summary>
        public IVuEngineConfigSet EngineConfigSet => mConfigSet;

        private VuEngineConfigSet mConfigSet;
        /// <summary>
        /// Native driver user data whose pointer goes into the driver config; this object owns it
        /// and frees it in Dispose. It stays null when no driver user data is created, including
        /// with the constructor that takes a caller's pointer.
        /// </summary>
        private INativeEngineDriverUserData mDriverUserData;

        /// <summary>
        /// Marks a directory as a file driver recording; SanitizeRecordingPath looks for it both
        /// inside a directory and as the given file name.
        /// </summary>
        private const string FILE_DRIVER_XML_FILENAME = "FileDriverRecording.xml";

        /// <summary>
        /// Ensures that <param name="recordingPath"/> is a valid path to a file driver recording.
        /// </summary>
        /// <exception cref="PosixPath.InvalidPathException"> if a valid file driver recording is not found.</exception>
        /// <returns>A valid absolute path the file driver recording</returns>
        internal static string SanitizeRecordingPath(string recordingPath)
        {
            if (string.IsNullOrEmpty(recordingPath))
            {
                throw new PosixPath.InvalidPathException("Recording playback is selected but no recording path is specified.");
            }

            // The file driver takes an absolute path; a path set in the editor may be relative.
            recordingPath = Path.GetFullPath(recordingPath);

            // Three forms are accepted after the path is made absolute. A directory holding
            // FileDriverRecording.xml is returned as is. The path of that XML file itself is
            // turned into its directory. Any other existing file must have the .mp4 extension and
            // is returned unchanged. Example: relative "Recordings/Seq1" becomes absolute and is
            // returned if it contains the XML, while ".../Seq1/FileDriverRecording.xml" returns
            // ".../Seq1".
            if (Directory.Exists(recordingPath))
            {
                if (!File.Exists(Path.Combine(recordingPath, FILE_DRIVER_XML_FILENAME)))
                {
                    throw new PosixPath.InvalidPathException("No valid recording found in directory " + recordingPath);
                }

                return recordingPath;
            }
            else if (!File.Exists(recordingPath))
            {
                throw new PosixPath.InvalidPathException("Recording path: '" + recordingPath + "' does not exist");
            }

            if (Path.GetFileName(recordingPath) == FILE_DRIVER_XML_FILENAME)
            {
                return Path.GetDirectoryName(recordingPath);
            }
            else if (Path.GetExtension(recordingPath) != ".mp4")
            {
                throw new PosixPath.InvalidPathException("No valid recording found in " + recordingPath + ", specified file must be FileDriverRecording.xml or be an .mp4 file.");
            }

            return recordingPath;
        }

        /// <summary>
        /// The play-mode checks run in order, so recording playback wins over webcam or simulator
        /// mode, and those win over an AR Foundation scene. In any other mode the constructor
        /// returns early, and the set gets no driver config.
        /// </summary>
        internal NativeEngineConfigSet(VuforiaConfiguration vuforiaConfiguration, string recordingPath) : this(vuforiaConfiguration)
        {
            string driverName;
            var darUserData = IntPtr.Zero;

            if (VuforiaRuntimeUtilities.IsRecordingPlayMode())
            {
                // Throws PosixPath.InvalidPathException before any native memory is allocated if
                // the recording path is unusable.
                recordingPath = SanitizeRecordingPath(recordingPath);

                driverName = VuforiaRuntimeUtilities.GetDriverLibraryPath(VuforiaRuntimeUtilities.DriverType.FILE_DRIVER);
                // The file driver receives the sanitized absolute path through native user data,
                // which this object then owns.
                mDriverUserData = FileDriverUserData.Create(recordingPath);
                darUserData = mDriverUserData.UserDataPtr;
            }
            else if (VuforiaRuntimeUtilities.IsWebCamPlayMode() || VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                driverName = VuforiaRuntimeUtilities.GetDriverLibraryPath(VuforiaRuntimeUtilities.DriverType.UNITY_DRIVER);
                // Replaces the shared UnityDriver.Instance, then creates the driver data from that
                // new instance.
                UnityDriver.Instance = new NativeUnityDriver();
                mDriverUserData = UnityDriver.Instance.CreateDriverData();
                darUserData = mDriverUserData.UserDataPtr;
            }
            else if (VuforiaRuntimeUtilities.IsARFoundationScene())
            {
                UnityDriver.Instance = new NativeUnityDriver();
                // In an AR Foundation scene, the driver name comes from the driver instance rather
                // than from the library-path lookup used above.
                driverName = UnityDriver.Instance.GetDriverNameForARFoundation();
                mDriverUserData = UnityDriver.Instance.CreateDriverData();
                darUserData = mDriverUserData.UserDataPtr;
            }
            else
            {
                return;
            }

            AddDriverConfig(mConfigSet, driverName, darUserData);
        }

        /// <summary>
        /// The caller supplies both the driver name and the user data pointer; mDriverUserData
        /// stays null, so Dispose never frees that pointer.
        /// </summary>
        internal NativeEngineConfigSet(VuforiaConfiguration vuforiaConfiguration, string driverName, IntPtr userData) : this(vuforiaConfiguration)
        {
            AddDriverConfig(mConfigSet, driverName, userData);
        }

        internal NativeEngineConfigSet(VuforiaConfiguration vuforiaConfiguration, FusionProviderOption fusionProviderOption) : this(vuforiaConfiguration)
        {
            // Only PREFER_PLATFORM_FUSION_PROVIDER turns the platform provider on; every other
            // option yields false.
            var usePlatformFusionProvider = fusionProviderOption == FusionProviderOption.PREFER_PLATFORM_FUSION_PROVIDER;
            var config = new VuFusionProviderConfig
            {
                usePlatformFusionProvider = ConversionUtils.ToVuBool(usePlatformFusionProvider)
            };
            mConfigSet.AddFusionProviderConfig(config);
        }

        private NativeEngineConfigSet(VuforiaConfiguration vuforiaConfiguration)
        {
            // The set must exist before any of the Add calls below; every constructor relies on it
            // being filled here.
            mConfigSet = VuEngineConfigSet.Create();

            var calibrationConfig = new VuDeviceCalibrationConfig
            {
                asyncFetchLatestCalibration = VuBool.FALSE
            };
            mConfigSet.AddDeviceCalibrationConfig(calibrationConfig);

            var internalConfig = new VuInternalConfig
            {
                enableSideLoadedDeviceCalibration = VuBool.TRUE,
                noObservationsWhileNotTracking = VuBool.FALSE
            };

            // This flag is set only during recording playback; in all other modes it keeps the
            // struct's default.
            if (VuforiaRuntimeUtilities.IsRecordingPlayMode())
            {
                internalConfig.enableAreaTargetWithVISLAM = VuBool.TRUE;
            }

            mConfigSet.AddInternalConfig(internalConfig);

            var licenseConfig = new VuLicenseConfig
            {
                key = !string.IsNullOrEmpty(vuforiaConfiguration.Vuforia.LicenseKey) ? vuforiaConfiguration.Vuforia.LicenseKey : 
                    VuforiaRuntimeUtilities.DecodeUfoLicenseKey(vuforiaConfiguration.Vuforia.UfoLicenseKey)
            };
            mConfigSet.AddLicenseConfig(licenseConfig);

            var softwareContextConfig = new VuSoftwareContextConfig
            {
                softwareContextType = VuSoftwareContextType.UNITY
                , softwareVersion = Application.unityVersion
            };
            mConfigSet.AddSoftwareContextConfig(softwareContextConfig);
        }

        /// <summary>
        /// Shared by both driver constructors; the pointer is stored as given, and this method
        /// takes no ownership of it.
        /// </summary>
        private static void AddDriverConfig(VuEngineConfigSet configSet, string driverName, IntPtr userDataPtr)
        {
            var driverConfig = new VuDriverConfig
            {
                driverName = driverName,
                userData = userDataPtr
            };
            configSet.AddDriverConfig(driverConfig);
        }

        /// <summary>
        /// The finalizer path only runs if Dispose was never called, because Dispose suppresses
        /// finalization.
        /// </summary>
        ~NativeEngineConfigSet()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both fields are nulled after release, so a repeated Dispose, or a finalizer after
        /// Dispose, does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            mConfigSet?.Dispose();
            mDriverUserData?.Dispose();
            mConfigSet = null;
            mDriverUserData = null;
        }
    }
}
