/*
 * Declares a factory that creates a validation area capture from its config and reports failure
 * through an out error.
 */
namespace Vuforia
{
    internal interface IVuValidationAreaCaptureController
    {
        IVuValidationAreaCapture CreateValidationAreaCapture(VuValidationAreaCaptureConfig config, out VuValidationAreaCaptureCreationError error);
    }
}
