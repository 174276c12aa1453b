/*
 * Two-valued outcome code where FAILED is zero, so a default-initialized VuResult reads as
 * failure.
 */
namespace Vuforia
{
    internal enum VuResult
    {
        FAILED = 0,
        SUCCESS
    }
}
