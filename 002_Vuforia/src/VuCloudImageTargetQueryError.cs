/*
 * Lists the reasons a cloud image target query can fail, numbered from NONE at 0 through
 * REQUEST_TIMEOUT at 8.
 */
namespace Vuforia
{
    enum VuCloudImageTargetQueryError
    {
        NONE,

        AUTHORIZATION_FAILED,

        PROJECT_SUSPENDED,

        NO_NETWORK_CONNECTION,

        SERVICE_NOT_AVAILABLE,

        BAD_FRAME_QUALITY,

        UPDATE_SDK,

        TIMESTAMP_OUT_OF_RANGE,

        REQUEST_TIMEOUT
    }
}
