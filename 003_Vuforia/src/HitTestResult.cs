/*
 * Immutable result of a hit test, holding the hit position, a preferred orientation and the native
 * hit-test object for internal use. Equality and hashing both use all three fields, so two results
 * match only when the native hit and the pose are equal.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Describes the position ray intersections within the real world discovered through a HitTest operation.
    /// </summary>
    public class HitTestResult
    {
        readonly IVuHitTest mVuHitTest;
        readonly Vector3 mPosition;
        readonly Quaternion mOrientation;

        /// <summary>
        /// Position of the hit point.
        /// </summary>
        public Vector3 Position
        {
            get { return mPosition; }
        }

        /// <summary>
        /// Preferred rotation of objects placed at this hit point.
        /// </summary>
        public Quaternion Rotation
        {
            get { return mOrientation; }
        }

        internal IVuHitTest VuHitTest
        {
            get { return mVuHitTest; }
        }

        internal HitTestResult(Vector3 position, Quaternion orientation, IVuHitTest vuHitTest)
        {
            mPosition = position;
            mOrientation = orientation;
            mVuHitTest = vuHitTest;
        }

        public override string ToString()
        {
            return string.Format("Position: {0}, Orientation: {1}", mPosition, mOrientation);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check instead of "is" keeps equality symmetric when a derived type is
            // involved.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((HitTestResult)obj);
        }

        /// <summary>
        /// Assumes mVuHitTest on this instance is not null, since Equals is called on it directly.
        /// </summary>
        bool Equals(HitTestResult other)
        {
            return mVuHitTest.Equals(other.mVuHitTest) &&
                   mPosition.Equals(other.mPosition) &&
                   mOrientation.Equals(other.mOrientation);
        }

        /// <summary>
        /// Combines the three field hashes by multiplying by 397 and XOR-ing; unchecked lets the
        /// multiplication wrap on overflow instead of throwing. Because Equals compares the same
        /// fields, equal results hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = mVuHitTest.GetHashCode();
                hashCode = (hashCode * 397) ^ mPosition.GetHashCode();
                hashCode = (hashCode * 397) ^ mOrientation.GetHashCode();
                return hashCode;
            }
        }
    }
}
