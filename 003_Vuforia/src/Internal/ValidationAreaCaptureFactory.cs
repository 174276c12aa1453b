/*
 * Builds validation-area captures. Init must be called with the engine first, because
 * CreateValidationAreaCapture reads mEngine. Each call packs the observer's native handle, the
 * capture directory and the start flag into a config. It then asks the engine's controller to
 * create the capture and wraps the result.
 */
using System;
using Vuforia.Internal.Observers;

namespace Vuforia.Internal
{
    internal class ValidationAreaCaptureFactory : IValidationAreaCaptureFactory
    {
        IVuEngine mEngine;

        public void Init(IVuEngine engine)
        {
            mEngine = engine;
        }

        public IValidationAreaCapture CreateValidationAreaCapture(ValidationAreaObserver validationAreaObserver, string captureDirectory, bool start)
        {
            // The observer's VuObserver is cast directly, so a different native observer type
            // throws InvalidCastException.
            VuValidationAreaCaptureConfig config = new VuValidationAreaCaptureConfig()
            {
                validationAreaObserver = (IVuValidationAreaObserver)validationAreaObserver.VuObserver,
                captureDirectory = captureDirectory,
                start = ConversionUtils.ToVuBool(start)
            };

            VuValidationAreaCaptureCreationError creationResult;

            IVuValidationAreaCapture vuCapture = mEngine.ValidationAreaCaptureController.CreateValidationAreaCapture(config, out creationResult);
            // A null result throws, and the message includes the creation error value.
            if (vuCapture == null)
            {
                throw new Exception($"Failed to create Validation Area Capture: {creationResult}");
            }
            else
            {
                return new ValidationAreaCapture(vuCapture);
            }
        }
    }
}
