/*
 * Wraps a native validation-area capture handle. The status, progress and directory properties
 * read straight from it, and Start, Stop, Pause and Resume forward to it and return its success
 * flag. Dispose destroys the handle with DeleteDataOnDispose and then nulls it, so a second
 * Dispose does nothing.
 */
using System;

namespace Vuforia.Internal
{
    internal class ValidationAreaCapture : IValidationAreaCapture, IDisposable
    {
        // VuValidationAreaCapture object held by this object
        IVuValidationAreaCapture mVuCapture;

        public VuValidationAreaCaptureStatus Status { get => mVuCapture.Status; }

        public VuValidationAreaCaptureStatusInfo StatusInfo { get => mVuCapture.StatusInfo; }

        public VuValidationAreaCaptureProgressInfo ProgressInfo { get => mVuCapture.ProgressInfo; }

        public string CaptureDirectory { get => mVuCapture.CaptureDirectory; }

        /// <summary>
        /// Read only inside Dispose, so it must be set before disposing to take effect.
        /// </summary>
        public bool DeleteDataOnDispose { get; set; }

        internal ValidationAreaCapture(IVuValidationAreaCapture vuCapture)
        {
            mVuCapture = vuCapture;
        }

        public bool Start()
        {
            return mVuCapture.Start();
        }

        public bool Stop(string labelName)
        {
            // labelName is forwarded unchanged to the native Stop.
            return mVuCapture.Stop(labelName);
        }

        public bool Pause()
        {
            return mVuCapture.Pause();
        }

        public bool Resume()
        {
            return mVuCapture.Resume();
        }

        public void Dispose()
        {
            if (mVuCapture == null)
            {
                return;
            }

            mVuCapture.Destroy(DeleteDataOnDispose);
            mVuCapture = null;
        }
    }
}
