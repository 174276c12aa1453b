/*
 * Wraps one native Area Target capture handle and exposes its lifecycle and generation operations
 * to managed code. Each member passes the stored handle to a matching VuforiaEngine export. The
 * action methods reduce the returned VuResult to a bool. The properties go back to the native side
 * through ValueAccessUtils on every read, so no value is cached here. Instances come from
 * VuAreaTargetCaptureController.CreateAreaTargetCapture, which builds one only after native
 * creation succeeds.
 */
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuAreaTargetCapture : IVuAreaTargetCapture
    {
        /// <summary>
        /// Readonly, so the constructor sets it once and every later call, Destroy included, uses
        /// that same value.
        /// </summary>
        readonly System.IntPtr mNativeHandle;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureStart(System.IntPtr capture);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureStop(System.IntPtr capture);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCapturePause(System.IntPtr capture);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureResume(System.IntPtr capture);

        /// <summary>
        /// The config goes across as the Internal struct by read-only reference, and the native
        /// side writes the generation error out.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureGenerate(System.IntPtr capture, in VuAreaTargetCaptureGenerationConfig.Internal config, out VuAreaTargetCaptureGenerationError error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureGetStatus(System.IntPtr capture, out VuAreaTargetCaptureStatus status);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureGetStatusInfo(System.IntPtr capture, out VuAreaTargetCaptureStatusInfo statusInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureCancelGeneration(System.IntPtr capture);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureGetGenerationProgress(System.IntPtr capture, out float progress);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureGetGenerationTimeEstimate(System.IntPtr capture, out int remainingTimeSeconds);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureDestroy(System.IntPtr capture);

        /// <inheritdoc/>
        public System.IntPtr NativeHandle => mNativeHandle;

        /// <inheritdoc/>
        public VuAreaTargetCaptureStatus Status =>
            ValueAccessUtils.GetEnumValue<VuAreaTargetCaptureStatus>(mNativeHandle, vuAreaTargetCaptureGetStatus);

        /// <inheritdoc/>
        public VuAreaTargetCaptureStatusInfo StatusInfo =>
            ValueAccessUtils.GetEnumValue<VuAreaTargetCaptureStatusInfo>(mNativeHandle, vuAreaTargetCaptureGetStatusInfo);

        /// <inheritdoc/>
        public float GenerationProgress =>
            ValueAccessUtils.GetPrimitiveValue<float>(mNativeHandle, vuAreaTargetCaptureGetGenerationProgress);

        /// <inheritdoc/>
        public int GenerationTimeEstimate =>
            ValueAccessUtils.GetPrimitiveValue<int>(mNativeHandle, vuAreaTargetCaptureGetGenerationTimeEstimate);

        /// <summary>
        /// No validation is done, so a zero handle would be stored as-is and passed to each native
        /// call.
        /// </summary>
        internal VuAreaTargetCapture(System.IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        /// <inheritdoc/>
        public bool Start()
        {
            // Start, Stop, Pause and Resume share one pattern: they call the export with the
            // handle and report only success or failure, so the specific VuResult code is lost.
            return ConversionUtils.ToBool(vuAreaTargetCaptureStart(mNativeHandle));
        }

        /// <inheritdoc/>
        public bool Stop()
        {
            return ConversionUtils.ToBool(vuAreaTargetCaptureStop(mNativeHandle));
        }

        /// <inheritdoc/>
        public bool Pause()
        {
            return ConversionUtils.ToBool(vuAreaTargetCapturePause(mNativeHandle));
        }

        /// <inheritdoc/>
        public bool Resume()
        {
            return ConversionUtils.ToBool(vuAreaTargetCaptureResume(mNativeHandle));
        }

        /// <inheritdoc/>
        public bool Generate(VuAreaTargetCaptureGenerationConfig config, out VuAreaTargetCaptureGenerationError error)
        {
            // The managed config is converted to its Internal form afresh on every Generate call.
            var internalConfig = VuAreaTargetCaptureGenerationConfig.Internal.Create(config);

            // Success is tested against VuResult.SUCCESS directly instead of through
            // ConversionUtils.ToBool.
            if (vuAreaTargetCaptureGenerate(mNativeHandle, in internalConfig, out error) == VuResult.SUCCESS)
            {
                // The error is forced to NONE whatever the native call wrote, so a true return
                // always comes with NONE.
                error = VuAreaTargetCaptureGenerationError.NONE;
                return true;
            }

            // On any non-success result, error keeps the value the native call produced, so
            // callers can see why generation failed.
            return false;
        }

        /// <inheritdoc/>
        public bool CancelGeneration()
        {
            return ConversionUtils.ToBool(vuAreaTargetCaptureCancelGeneration(mNativeHandle));
        }

        public bool Destroy()
        {
            // Returns the native destroy result as a bool; mNativeHandle is readonly and keeps its
            // value afterwards.
            return ConversionUtils.ToBool(vuAreaTargetCaptureDestroy(mNativeHandle));
        }
    }
}
