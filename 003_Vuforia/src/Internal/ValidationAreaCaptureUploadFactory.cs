/*
 * Builds validation-area capture uploads. Init must supply the engine first. Each call packs the
 * source directory, the user and secret credentials and the start flag into a config. The engine's
 * upload controller creates the upload, and a null result throws with the creation error value.
 */
using System;

namespace Vuforia.Internal
{
    internal class ValidationAreaCaptureUploadFactory : IValidationAreaCaptureUploadFactory
    {
        IVuEngine mEngine;

        public void Init(IVuEngine engine)
        {
            mEngine = engine;
        }

        public IValidationAreaCaptureUpload CreateValidationAreaCaptureUpload(string sourceDirectory, string userAuth, string secretAuth, bool start)
        {
            VuValidationAreaCaptureUploadConfig config = new VuValidationAreaCaptureUploadConfig()
            {
                sourceDirectory = sourceDirectory,
                userAuth = userAuth,
                secretAuth = secretAuth,
                start = ConversionUtils.ToVuBool(start)
            };

            VuValidationAreaCaptureUploadCreationError creationResult;

            IVuValidationAreaCaptureUpload vuUpload = mEngine.UploadController.CreateValidationAreaCaptureUpload(config, out creationResult);
            // The exception text carries the creation error, not the credentials.
            if (vuUpload == null)
            {
                throw new Exception($"Failed to create Validation Area Capture Upload: {creationResult}");
            }
            else
            {
                return new ValidationAreaCaptureUpload(vuUpload);
            }
        }
    }
}
