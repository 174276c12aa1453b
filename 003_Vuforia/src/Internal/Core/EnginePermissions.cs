/*
 * Requests the camera permission through a requester built by a factory and then runs a
 * caller-supplied continuation, whether or not the permission was granted. Request stores the
 * continuation and builds a requester whose completion callback is OnPermissionRequestFinished.
 * The callback logs an error on denial and then invokes the stored continuation.
 */
using Vuforia.Internal.Permissions;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.Environment;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// An object that will perform the necessary steps to request all
    /// permissions required before the Vuforia Engine can be initialized.
    /// </summary>
    internal class EnginePermissions
    {
        public EnginePermissions() :
            this(VuforiaRuntimeUtilities.RuntimeEnvironment, new PermissionRequesterFactory())
        {
        }

        /// <summary>
        /// Takes the platform evaluator and requester factory as parameters; the public constructor
        /// passes the runtime environment and a default factory.
        /// </summary>
        internal EnginePermissions(
            IPlatformEvaluator evaluator,
            IPermissionRequesterFactory requesterFactory)
        {
            mEvaluator = evaluator;
            mRequesterFactory = requesterFactory;
        }

        public void Request(System.Action continueAction)
        {
            // Stored before the request starts because the completion callback reads this field; a
            // later Request call replaces it.
            mContinueAction = continueAction;
            RequestPermissions();
        }

        private System.Action mContinueAction;
        private readonly IPlatformEvaluator mEvaluator;
        private readonly IPermissionRequesterFactory mRequesterFactory;

        void RequestPermissions()
        {
            IPermissionRequester permissionRequester =
                mRequesterFactory.CreateRequester(OnPermissionRequestFinished, mEvaluator);

            permissionRequester.Request(new Permission[]
            {
                Permission.Camera
            });
        }

        private void OnPermissionRequestFinished(bool allPermissionsGranted)
        {
            if (!allPermissionsGranted)
            {
                Log.Error("Some permissions were denied.");
            }

            // Runs even after a denial, so initialization continues without the camera; a null
            // continuation makes this call throw.
            mContinueAction.Invoke();
        }
    }
}
