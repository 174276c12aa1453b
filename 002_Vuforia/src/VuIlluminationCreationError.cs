/*
 * Lists the reasons illumination creation can fail, from NONE at 0 to AUTOACTIVATION_FAILED at 2.
 */
namespace Vuforia
{
    enum VuIlluminationCreationError
    {
        NONE,

        INTERNAL,

        AUTOACTIVATION_FAILED
    }
}
