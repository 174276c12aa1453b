// Stand-in for Unity: Vector4, the 4D vector of matrix columns and shader values.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 4D vector of floats with mutable fields.
    /// </summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// The length over all four components, w included.
        /// </summary>
        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z + w * w); }
        }

        /// <summary>
        /// Multiplies this vector component by component with scale.
        /// </summary>
        public void Scale(Vector4 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
            w *= scale.w;
        }

        /// <summary>
        /// Drops w.
        /// </summary>
        public static implicit operator Vector3(Vector4 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        /// <summary>
        /// Sets w to 0.
        /// </summary>
        public static implicit operator Vector4(Vector3 v)
        {
            return new Vector4(v.x, v.y, v.z, 0f);
        }
    }
}
