/*
 * Lists the reasons cloud image target creation can fail; NONE is the zero value.
 */
namespace Vuforia
{
    enum VuCloudImageTargetCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        FEATURE_NOT_SUPPORTED,

        SERVICE_MISSING_AUTHENTICATION,

        NO_NETWORK_CONNECTION,

        SERVICE_NOT_AVAILABLE
    }
}
