/*
 * Wraps a native validation-area capture upload handle. Status and progress are read straight from
 * it, and Start and Cancel forward to it. Dispose destroys the handle and nulls it, so a second
 * call returns immediately.
 */
using System;

namespace Vuforia.Internal
{
    internal class ValidationAreaCaptureUpload : IValidationAreaCaptureUpload, IDisposable
    {
        // VuValidationAreaCaptureUpload object held by this object
        IVuValidationAreaCaptureUpload mVuUpload;

        public VuValidationAreaCaptureUploadStatus Status { get => mVuUpload.Status; }

        public VuValidationAreaCaptureUploadStatusInfo StatusInfo { get => mVuUpload.StatusInfo; }

        public VuValidationAreaCaptureUploadProgressInfo ProgressInfo { get => mVuUpload.ProgressInfo; }

        internal ValidationAreaCaptureUpload(IVuValidationAreaCaptureUpload vuUpload)
        {
            mVuUpload = vuUpload;
        }

        public bool Start()
        {
            return mVuUpload.Start();
        }

        public bool Cancel()
        {
            return mVuUpload.Cancel();
        }

        public void Dispose()
        {
            if (mVuUpload == null)
            {
                return;
            }

            mVuUpload.Destroy();
            mVuUpload = null;
        }
    }
}
