/*
 * An int-backed boolean with FALSE as 0 and TRUE as 1, so default(VuBool) is FALSE.
 */
namespace Vuforia
{
    internal enum VuBool
    {
        FALSE = 0,
        TRUE = 1
    }
}
