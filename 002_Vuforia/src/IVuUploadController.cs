/*
 * Declares a factory that creates a validation area capture upload from its config and reports
 * failure through an out error.
 */
namespace Vuforia
{
    internal interface IVuUploadController
    {
        IVuValidationAreaCaptureUpload CreateValidationAreaCaptureUpload(VuValidationAreaCaptureUploadConfig config, out VuValidationAreaCaptureUploadCreationError error);
    }
}
