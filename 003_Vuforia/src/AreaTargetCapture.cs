using System;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// Scans a space and generates an Area Target from it, through the engine's area target capture
    /// controller. One native capture exists at a time: CreateCapture makes it and Destroy releases
    /// it. Before a capture is created the status is INITIALIZED with NORMAL info.
    /// </summary>
    internal class AreaTargetCapture : IAreaTargetCapture
    {
        #region PRIVATE_MEMBERS

        readonly IVuAreaTargetCaptureController mController;
        readonly DeviceObserver mDeviceObserver;
        IVuAreaTargetCapture mVuCapture;

        #endregion // PRIVATE_MEMBERS

        #region PUBLIC_MEMBERS

        /// <summary>
        /// Raised after the capture started, paused, resumed or stopped successfully.
        /// </summary>
        public event Action OnCaptureStarted;
        public event Action OnCaptureStopped;
        public event Action OnCapturePaused;
        public event Action OnCaptureResumed;

        /// <summary>
        /// The native capture; null while none is created.
        /// </summary>
        public IVuAreaTargetCapture VuAreaTargetCapture => mVuCapture;

        public AreaTargetCaptureStatus Status =>
            mVuCapture?.Status.ToAreaTargetCaptureStatus() ?? AreaTargetCaptureStatus.INITIALIZED;

        public AreaTargetCaptureStatusInfo StatusInfo =>
            mVuCapture?.StatusInfo.ToAreaTargetCaptureStatusInfo() ?? AreaTargetCaptureStatusInfo.NORMAL;

        /// <summary>
        /// The generation progress from 0 to 1.
        /// </summary>
        public float GenerationProgress => mVuCapture?.GenerationProgress ?? 0f;

        #endregion // PUBLIC_MEMBERS

        internal AreaTargetCapture(IVuAreaTargetCaptureController controller, DeviceObserver deviceObserver)
        {
            mController = controller;
            mDeviceObserver = deviceObserver;
        }

        #region PUBLIC_METHODS

        /// <summary>
        /// Creates the native capture for the device pose observer, not yet started.
        /// </summary>
        public AreaTargetCaptureCreationError CreateCapture()
        {
            if (mVuCapture != null)
            {
                return AreaTargetCaptureCreationError.MULTIPLE_INSTANCES_NOT_SUPPORTED;
            }

            var config = new VuAreaTargetCaptureConfig
            {
                devicePoseObserver = mDeviceObserver?.VuObserver,
                start = VuBool.FALSE
            };

            mVuCapture = mController.CreateAreaTargetCapture(config, out var error);
            return mVuCapture != null ? AreaTargetCaptureCreationError.NONE : error.ToAreaTargetCaptureCreationError();
        }

        public bool Start()
        {
            return Run(c => c.Start(), OnCaptureStarted);
        }

        public bool Stop()
        {
            return Run(c => c.Stop(), OnCaptureStopped);
        }

        public bool Pause()
        {
            return Run(c => c.Pause(), OnCapturePaused);
        }

        public bool Resume()
        {
            return Run(c => c.Resume(), OnCaptureResumed);
        }

        /// <summary>
        /// Starts generating the target into outputDirectory; the status turns GENERATING and the
        /// progress rises until the status info tells the result.
        /// </summary>
        public AreaTargetCaptureGenerationError Generate(string clientId, string clientSecret, string targetName,
            string outputDirectory, bool generateAuthoringFiles = true, bool generatePackages = true,
            bool generateDatabase = true)
        {
            if (mVuCapture == null)
            {
                return AreaTargetCaptureGenerationError.INVALID_STATUS;
            }

            var config = new VuAreaTargetCaptureGenerationConfig
            {
                userAuth = clientId,
                secretAuth = clientSecret,
                targetName = targetName,
                outputDirectory = outputDirectory,
                generateAuthoringFiles = ConversionUtils.ToVuBool(generateAuthoringFiles),
                generatePackages = ConversionUtils.ToVuBool(generatePackages),
                generateDatabase = ConversionUtils.ToVuBool(generateDatabase)
            };

            return mVuCapture.Generate(config, out var error)
                ? AreaTargetCaptureGenerationError.NONE
                : error.ToAreaTargetCaptureGenerationError();
        }

        /// <summary>
        /// Releases the native capture.
        /// </summary>
        /// <exception cref="InvalidOperationException">when there is no capture</exception>
        public bool Destroy()
        {
            if (mVuCapture == null)
            {
                throw new InvalidOperationException("There is no Area Target capture to destroy.");
            }

            if (!mVuCapture.Destroy())
            {
                return false;
            }

            mVuCapture = null;
            return true;
        }

        /// <summary>
        /// The remaining generation time in seconds, while the engine can estimate it.
        /// </summary>
        public bool GetGenerationTimeEstimate(out int generationTimeEstimate)
        {
            generationTimeEstimate = 0;
            if (mVuCapture == null || mVuCapture.Status != VuAreaTargetCaptureStatus.GENERATING)
            {
                return false;
            }

            try
            {
                generationTimeEstimate = mVuCapture.GenerationTimeEstimate;
                return true;
            }
            catch (Exception)
            {
                // The wrapper throws when the engine has no estimate yet.
                return false;
            }
        }

        /// <summary>
        /// Blocks until the generation has stopped.
        /// </summary>
        public bool CancelGeneration()
        {
            return mVuCapture != null && mVuCapture.CancelGeneration();
        }

        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS

        bool Run(Func<IVuAreaTargetCapture, bool> action, Action onSuccess)
        {
            if (mVuCapture == null || !action(mVuCapture))
            {
                return false;
            }

            onSuccess?.InvokeWithExceptionHandling();
            return true;
        }

        #endregion // PRIVATE_METHODS
    }
}

namespace Vuforia
{
    internal static class AreaTargetCaptureExtensionMethods
    {
        /// <summary>
        /// A mesh observer of the capture's native capture, which must have been created.
        /// </summary>
        public static Internal.Observers.MeshObserver CreateMeshObserver(this Internal.Core.IObserverFactory observerFactory,
            AreaTargetCapture areaTargetCapture)
        {
            return observerFactory.CreateMeshObserver(areaTargetCapture.VuAreaTargetCapture);
        }
    }
}
