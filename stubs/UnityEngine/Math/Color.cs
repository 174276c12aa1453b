// Stand-in for Unity: Color and Color32, RGBA colours as floats and as bytes.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An RGBA colour with float components, normally from 0 to 1.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Opaque: alpha is 1.
        /// </summary>
        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        /// <summary>
        /// The component r, g, b or a at index 0 to 3.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return r;
                    case 1: return g;
                    case 2: return b;
                    case 3: return a;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: r = value; break;
                    case 1: g = value; break;
                    case 2: b = value; break;
                    case 3: a = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
        }
    }

    /// <summary>
    /// An RGBA colour with byte components from 0 to 255.
    /// </summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Each byte divided by 255.
        /// </summary>
        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        /// <summary>
        /// Each component clamped to 0..1 and rounded to the nearest of 256 steps.
        /// </summary>
        internal static Color32 FromColor(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f);
        }
    }
}
