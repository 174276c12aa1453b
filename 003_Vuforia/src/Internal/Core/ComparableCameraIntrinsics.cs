/*
 * Captures a camera's principal point and field of view as four floats, so two snapshots can be
 * compared by value, hashed consistently with that equality, and printed.
 */
using System;

namespace Vuforia.Internal.Core
{
    readonly struct ComparableCameraIntrinsics : IEquatable<ComparableCameraIntrinsics>
    {
        private readonly float PrincipalX;
        private readonly float PrincipalY;
        private readonly float FovX;
        private readonly float Fovy;

        /// <summary>
        /// The values are read once, so later changes to the source intrinsics do not show in this
        /// snapshot.
        /// </summary>
        public ComparableCameraIntrinsics(IVuCameraIntrinsics cameraIntrinsics)
        {
            PrincipalX = cameraIntrinsics.PrincipalPoint.x;
            PrincipalY = cameraIntrinsics.PrincipalPoint.y;

            var fov = cameraIntrinsics.GetCameraIntrinsicsGetFov();
            FovX = fov.x;
            Fovy = fov.y;
        }

        public override bool Equals(object obj)
        {
            if (obj is ComparableCameraIntrinsics)
            {
                return Equals((ComparableCameraIntrinsics)obj);
            }

            return false;
        }

        /// <summary>
        /// Each field is compared exactly, so values that differ only by rounding count as unequal;
        /// float.Equals treats NaN as equal to NaN.
        /// </summary>
        public bool Equals(ComparableCameraIntrinsics other)
        {
            return
                PrincipalX.Equals(other.PrincipalX)
                && PrincipalY.Equals(other.PrincipalY)
                && FovX.Equals(other.FovX)
                && Fovy.Equals(other.Fovy);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the four field hashes with the multiply-by-397-and-XOR pattern;
                // unchecked lets the multiplications wrap instead of throwing inside a checked
                // context.
                return (((PrincipalX.GetHashCode() * 397) ^ PrincipalY.GetHashCode()) * 397
                        ^ FovX.GetHashCode()) * 397 ^ Fovy.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("PrincipalX {0}, PrincipalY {1}, FovX {2}, FovY {3}",
                PrincipalX, PrincipalY, FovX, Fovy);
        }
    }
}
