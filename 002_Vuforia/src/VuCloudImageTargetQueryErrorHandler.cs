/*
 * Callback shape for query errors; clientData is an opaque object passed along with the error.
 */
namespace Vuforia
{
    delegate void VuCloudImageTargetQueryErrorHandler(VuCloudImageTargetQueryError queryError, object clientData);
}
