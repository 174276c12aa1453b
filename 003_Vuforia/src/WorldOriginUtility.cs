/*
 * Converts poses between native and Unity world space using a world offset pose. NativeToUnity
 * rotates the pose by the offset and then adds its translation, and UnityToNative does the same
 * with the inverted offset. Scale passes through unchanged in both directions.
 */
using Vuforia.Internal.Core;

namespace Vuforia
{
    static class WorldOriginUtility
    {
        public static Pose NativeToUnity(Pose pose, Pose worldOffset)
        {
            return new Pose(
                worldOffset.Position + worldOffset.Rotation * pose.Position,
                worldOffset.Rotation * pose.Rotation,
                pose.Scale);
        }

        public static Pose UnityToNative(Pose pose, Pose worldOffset)
        {
            Pose worldOffsetInverted = Pose.Invert(worldOffset);
            return new Pose(
                worldOffsetInverted.Position + worldOffsetInverted.Rotation * pose.Position,
                worldOffsetInverted.Rotation * pose.Rotation,
                pose.Scale);
        }
    }
}
