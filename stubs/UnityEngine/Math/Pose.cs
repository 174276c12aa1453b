// Stand-in for Unity: Pose, a position and a rotation (AR hit results).
namespace UnityEngine
{
    /// <summary>
    /// A position with a rotation.
    /// </summary>
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }
}
