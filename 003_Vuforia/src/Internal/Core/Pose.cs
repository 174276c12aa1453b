using UnityEngine;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Describes the pose of an object.
    /// </summary>
    internal struct Pose
    {
        /// <summary>
        /// Identity pose with zero position, identity rotation and unit size.
        /// </summary>
        public static Pose Identity
        {
            get
            {
                return new Pose(Vector3.zero, Quaternion.identity, Vector3.one);
            }
        }

        /// <summary>
        /// The position of the pose.
        /// </summary>
        public Vector3 Position { get; private set; }

        /// <summary>
        /// The rotation of the pose.
        /// </summary>
        public Quaternion Rotation { get; private set; }

        /// <summary>
        /// The size of the pose.
        /// </summary>
        /// <remarks>
        /// Size can be 0 for transformations where scaling is not desired.
        /// </remarks>
        public Vector3 Scale { get; private set; }

        /// <summary>
        /// Initializes a new pose.
        /// </summary>
        /// <param name="position">The position of the pose.</param>
        /// <param name="rotation">The rotation of the pose.</param>
        /// <param name="scale">The scale of the pose.</param>
        public Pose(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        /// <summary>
        /// Initializes a new pose using the position, rotation and scale of a transform.
        /// </summary>
        /// <param name="transform">The transform used to initialize the pose.</param>
        public Pose(Transform transform)
            : this(transform.position, transform.rotation, transform.localScale)
        {
        }

        /// <summary>
        /// Rotates the pose by angle around axis.
        /// </summary>
        /// <param name="angle">The angle in degrees.</param>
        /// <param name="axis">The axis about which to rotate.</param>
        public void Rotate(float angle, Vector3 axis)
        {
            // Multiplies on the right, so the rotation happens about the axis in the pose's local
            // frame rather than in world space.
            Rotation *= Quaternion.AngleAxis(angle, axis);
        }

        public override string ToString()
        {
            return string.Format("Position: {0}\nRotation: {1}\nScale: {2}",
                                  Position.ToString("F3"),
                                  Rotation.eulerAngles.ToString("F3"),
                                  Scale.ToString("F3"));
        }

        /// <summary>
        /// Vector3 and Quaternion == in Unity compare approximately, so poses that differ slightly
        /// after a native round trip still count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Pose))
            {
                return false;
            }

            var other = (Pose)obj;

            // Due to the conversion to and from native code we should be quite lenient here
            return other.Position == Position && other.Rotation == Rotation && other.Scale == Scale;
        }

        /// <summary>
        /// The hash combines exact component hashes while Equals is approximate, so two poses that
        /// compare equal can still hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = Position.GetHashCode();
                result = (result * 397) ^ Rotation.GetHashCode();
                result = (result * 397) ^ Scale.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Inverts the position and rotation using the full TRS matrix, but the original scale is
        /// kept rather than inverted. With scale (2,2,2) and position (2,0,0) and no rotation, the
        /// result has position (-1,0,0) and scale (2,2,2).
        /// </summary>
        public static Pose Invert(Pose pose)
        {
            Matrix4x4 inverted = Matrix4x4.TRS(pose.Position, pose.Rotation, pose.Scale).inverse;
            return new Pose(inverted.GetColumn(3), inverted.rotation, pose.Scale);
        }
    }
}
