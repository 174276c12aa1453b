// Stand-in for Unity: Vector3, the 3D vector of positions, directions and scales.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 3D vector of floats with mutable fields, in Unity's left-handed frame: +x right, +y up,
    /// +z forward. == is approximate.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        #region CONSTANTS

        /// <summary>
        /// Below this length a vector counts as zero when normalized.
        /// </summary>
        const float NORMALIZE_EPSILON = 1e-5f;

        /// <summary>
        /// Two vectors are == when the squared length of their difference is below this.
        /// </summary>
        const float EQUALITY_SQR_EPSILON = 1e-10f;

        #endregion // CONSTANTS



        #region PUBLIC_FIELDS

        public float x;
        public float y;
        public float z;

        #endregion // PUBLIC_FIELDS



        #region CONSTRUCTION

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// z is 0.
        /// </summary>
        public Vector3(float x, float y)
            : this(x, y, 0f)
        {
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>
        /// This vector with length 1, or zero when it is too short to have a direction.
        /// </summary>
        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                return length > NORMALIZE_EPSILON ? this / length : zero;
            }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        public static float Dot(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y,
                               lhs.z * rhs.x - lhs.x * rhs.z,
                               lhs.x * rhs.y - lhs.y * rhs.x);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>
        /// The angle between two directions in degrees, from 0 to 180; 0 when either is zero.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double lengths = Math.Sqrt((double)Dot(from, from) * Dot(to, to));
            if (lengths < 1e-15)
            {
                return 0f;
            }

            double cos = Math.Max(-1.0, Math.Min(1.0, Dot(from, to) / lengths));
            return (float)(Math.Acos(cos) * 180.0 / Math.PI);
        }

        /// <summary>
        /// Multiplies two vectors component by component.
        /// </summary>
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>
        /// Multiplies this vector component by component with scale.
        /// </summary>
        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }

        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 && Equals((Vector3)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        }

        /// <summary>
        /// "(x, y, z)" with two decimals.
        /// </summary>
        public override string ToString()
        {
            return ToString("F2");
        }

        /// <summary>
        /// "(x, y, z)" with each component in the given numeric format, e.g. "F3".
        /// </summary>
        public string ToString(string format)
        {
            return string.Format("({0}, {1}, {2})",
                                 x.ToString(format, CultureInfo.InvariantCulture),
                                 y.ToString(format, CultureInfo.InvariantCulture),
                                 z.ToString(format, CultureInfo.InvariantCulture));
        }

        #endregion // PUBLIC_METHODS



        #region OPERATORS

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        /// <summary>
        /// Approximate: true when the vectors are closer than 1e-5.
        /// </summary>
        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            Vector3 d = lhs - rhs;
            return Dot(d, d) < EQUALITY_SQR_EPSILON;
        }

        public static bool operator !=(Vector3 lhs, Vector3 rhs)
        {
            return !(lhs == rhs);
        }

        #endregion // OPERATORS
    }
}
