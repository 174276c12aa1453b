/*
 * Names the software context kind, NATIVE or UNITY; the default value 0 matches neither.
 */
namespace Vuforia
{
    internal enum VuSoftwareContextType
    {
        NATIVE = 1,
        UNITY = 2
    }
}
