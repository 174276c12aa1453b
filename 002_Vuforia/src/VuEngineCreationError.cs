/*
 * Lists the reasons engine creation can fail, from NONE at 0 to INITIALIZATION at 4.
 */
namespace Vuforia
{
    enum VuEngineCreationError
    {
        NONE,

        DEVICE_NOT_SUPPORTED,

        PERMISSION_ERROR,

        LICENSE_ERROR,

        INITIALIZATION
    }
}
