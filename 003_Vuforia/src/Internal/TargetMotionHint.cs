/*
 * Declares TargetMotionHint with explicit values: STATIC 0, ADAPTIVE 1, DYNAMIC 2.
 */
namespace Vuforia.Internal
{
    internal enum TargetMotionHint
    {
        STATIC = 0,
        ADAPTIVE = 1,
        DYNAMIC = 2
    }
} // namespace Vuforia.Internal
