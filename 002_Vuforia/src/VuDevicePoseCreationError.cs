/*
 * Lists the reasons device pose creation can fail, from NONE at 0 to FEATURE_NOT_SUPPORTED at 3.
 */
namespace Vuforia
{
    enum VuDevicePoseCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED,

        FEATURE_NOT_SUPPORTED
    }
}
