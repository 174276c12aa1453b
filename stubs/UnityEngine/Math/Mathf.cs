// Stand-in for Unity: Mathf, the float math helpers the scripts call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float versions of the common math functions, with Unity's semantics where they differ from
    /// System.Math (Sign(0) is +1, Approximately compares relatively).
    /// </summary>
    public struct Mathf
    {
        #region CONSTANTS

        public const float PI = (float)Math.PI;

        /// <summary>
        /// Degrees to radians: multiply an angle in degrees by this.
        /// </summary>
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        /// <summary>
        /// Radians to degrees: multiply an angle in radians by this.
        /// </summary>
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        #endregion // CONSTANTS



        #region PUBLIC_METHODS

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Tan(float f)
        {
            return (float)Math.Tan(f);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        /// <summary>
        /// Returns 1 for zero and positive values, -1 for negative ones.
        /// </summary>
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }

            return value > max ? max : value;
        }

        /// <summary>
        /// True when a and b differ by less than a millionth of the larger one (or by a few
        /// float epsilons near zero).
        /// </summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }

        #endregion // PUBLIC_METHODS
    }
}
