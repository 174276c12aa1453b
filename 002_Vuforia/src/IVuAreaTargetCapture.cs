namespace Vuforia
{
    /// <summary>
    /// Capture of an environment that can be turned into an area target.
    /// </summary>
    internal interface IVuAreaTargetCapture
    {
        /// <summary>
        /// Native capture handle.
        /// </summary>
        System.IntPtr NativeHandle { get; }

        VuAreaTargetCaptureStatus Status { get; }
        VuAreaTargetCaptureStatusInfo StatusInfo { get; }

        /// <summary>
        /// Progress of a running generation, from 0 to 1.
        /// </summary>
        float GenerationProgress { get; }

        /// <summary>
        /// Remaining generation time in whole seconds.
        /// </summary>
        int GenerationTimeEstimate { get; }

        bool Start();
        bool Stop();
        bool Pause();
        bool Resume();

        /// <summary>
        /// Starts generating the target from the stopped capture; error tells why it did not start.
        /// </summary>
        bool Generate(VuAreaTargetCaptureGenerationConfig config, out VuAreaTargetCaptureGenerationError error);
        bool CancelGeneration();

        /// <summary>
        /// No other member may be used once this returns.
        /// </summary>
        bool Destroy();
    }
}
