// Stand-in for Unity: Quaternion, the rotation of poses and transforms.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation as a unit quaternion (x, y, z, w). * is the Hamilton product (the right-hand
    /// rotation is applied first); == is approximate.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        #region CONSTANTS

        /// <summary>
        /// Two rotations are == when the dot product of their quaternions is above 1 minus this.
        /// </summary>
        const float EQUALITY_EPSILON = 1e-6f;

        #endregion // CONSTANTS



        #region PUBLIC_FIELDS

        public float x;
        public float y;
        public float z;
        public float w;

        #endregion // PUBLIC_FIELDS



        #region CONSTRUCTION

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// The rotation as Euler angles in degrees, each in [0, 360): a rotation about z, then
        /// about x, then about y (the rotation equals Ry * Rx * Rz).
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double sinPitch = Math.Max(-1.0, Math.Min(1.0, -m12));
                double pitch = Math.Asin(sinPitch);
                double yaw, roll;
                if (Math.Abs(sinPitch) < 0.99999)
                {
                    yaw = Math.Atan2(2.0 * ((double)x * z + (double)w * y), 1.0 - 2.0 * ((double)x * x + (double)y * y));
                    roll = Math.Atan2(2.0 * ((double)x * y + (double)w * z), 1.0 - 2.0 * ((double)x * x + (double)z * z));
                }
                else
                {
                    // Looking straight up or down: roll and yaw turn about the same axis, so all
                    // of it is put on yaw.
                    yaw = Math.Atan2(-2.0 * ((double)x * z - (double)w * y), 1.0 - 2.0 * ((double)y * y + (double)z * z));
                    roll = 0.0;
                }

                return new Vector3(ToDegrees360(pitch), ToDegrees360(yaw), ToDegrees360(roll));
            }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        /// <summary>
        /// A rotation of angle degrees about axis; the identity for a zero axis.
        /// </summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n == Vector3.zero)
            {
                return identity;
            }

            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// The rotation whose forward (+z) is forward and whose up (+y) is upwards made
        /// perpendicular to it. Both are normalized first, so their lengths do not matter. A zero
        /// forward gives the identity; an upwards along forward is replaced by any perpendicular.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero)
            {
                return identity;
            }

            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r == Vector3.zero)
            {
                r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f).normalized;
            }

            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        /// <summary>
        /// The opposite rotation.
        /// </summary>
        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqrLength = Dot(rotation, rotation);
            if (sqrLength <= 0f)
            {
                return rotation;
            }

            return new Quaternion(-rotation.x / sqrLength, -rotation.y / sqrLength, -rotation.z / sqrLength, rotation.w / sqrLength);
        }

        /// <summary>
        /// Scales this quaternion to length 1; one too short to normalize becomes the identity.
        /// </summary>
        public void Normalize()
        {
            float length = (float)Math.Sqrt(Dot(this, this));
            if (length < float.Epsilon)
            {
                this = identity;
                return;
            }

            x /= length;
            y /= length;
            z /= length;
            w /= length;
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        /// <summary>
        /// "(x, y, z, w)" with two decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})",
                                 x.ToString("F2", CultureInfo.InvariantCulture),
                                 y.ToString("F2", CultureInfo.InvariantCulture),
                                 z.ToString("F2", CultureInfo.InvariantCulture),
                                 w.ToString("F2", CultureInfo.InvariantCulture));
        }

        #endregion // PUBLIC_METHODS



        #region OPERATORS

        /// <summary>
        /// The Hamilton product: rotates by rhs, then by lhs.
        /// </summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>
        /// Rotates point by rotation.
        /// </summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(q, point);
            return point + rotation.w * t + Vector3.Cross(q, t);
        }

        /// <summary>
        /// Approximate: true when the quaternions are nearly the same (q and -q are not).
        /// </summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - EQUALITY_EPSILON;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        #endregion // OPERATORS



        #region INTERNAL_METHODS

        /// <summary>
        /// The rotation whose matrix has the orthonormal columns right, up and forward.
        /// </summary>
        internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z;
            double m01 = u.x, m11 = u.y, m21 = u.z;
            double m02 = f.x, m12 = f.y, m22 = f.z;
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }

            var q = new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
            q.Normalize();
            return q;
        }

        #endregion // INTERNAL_METHODS



        #region PRIVATE_METHODS

        static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        static float ToDegrees360(double radians)
        {
            double degrees = radians * 180.0 / Math.PI % 360.0;
            if (degrees < 0.0)
            {
                degrees += 360.0;
            }

            float result = (float)degrees;
            return result >= 360f ? 0f : result;
        }

        #endregion // PRIVATE_METHODS
    }
}
