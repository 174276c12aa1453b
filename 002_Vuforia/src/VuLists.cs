/*
 * Defines sequential-layout value types for an eight-float vector and for 3x3 and 4x4 float
 * matrices, each mirroring a native struct field for field. Each offers construction from a float
 * array, Zero and Identity presets, and exact field-by-field equality. Each also has an FNV-style
 * hash folding in every field in order.
 */
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuVector8F.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVector8F
    {
        /// <summary>
        /// Under sequential layout the field order is the memory order, so it must match the native
        /// struct. Reordering or inserting fields changes what native code reads.
        /// </summary>
        public float m0;
        public float m1;
        public float m2;
        public float m3;
        public float m4;
        public float m5;
        public float m6;
        public float m7;

        public VuVector8F(float m0, float m1, float m2, float m3, float m4, float m5, float m6, float m7)
        {
            this.m0 = m0;
            this.m1 = m1;
            this.m2 = m2;
            this.m3 = m3;
            this.m4 = m4;
            this.m5 = m5;
            this.m6 = m6;
            this.m7 = m7;
        }

        /// <summary>
        /// Reads the first eight entries in order and ignores any extra entries. A shorter array
        /// throws IndexOutOfRangeException, and a null array throws NullReferenceException.
        /// </summary>
        public VuVector8F(float[] data)
        {
            this.m0 = data[0];
            this.m1 = data[1];
            this.m2 = data[2];
            this.m3 = data[3];
            this.m4 = data[4];
            this.m5 = data[5];
            this.m6 = data[6];
            this.m7 = data[7];
        }

        public static VuVector8F Zero
        {
            get { return new VuVector8F(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f); }
        }
        
        /// <summary>
        /// Unlike the matrix Identity presets, this sets every component to one rather than forming
        /// an identity matrix.
        /// </summary>
        public static VuVector8F Identity
        {
            get { return new VuVector8F(1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f); }
        }

        /// <summary>
        /// Compares all eight components as exact floats with no tolerance, so values differing
        /// only by rounding are unequal. Any NaN component makes a vector unequal to itself.
        /// </summary>
        public static bool operator ==(VuVector8F a, VuVector8F b)
        {
            return a.m0 == b.m0 && a.m1 == b.m1 && a.m2 == b.m2 && a.m3 == b.m3 && a.m4 == b.m4 && a.m5 == b.m5 && a.m6 == b.m6 && a.m7 == b.m7;
        }

        /// <summary>
        /// Each term is the exact negation of the matching == term, so the two operators never
        /// disagree, even for NaN, where == is false and != is true.
        /// </summary>
        public static bool operator !=(VuVector8F a, VuVector8F b)
        {
            return a.m0 != b.m0 || a.m1 != b.m1 || a.m2 != b.m2 || a.m3 != b.m3 || a.m4 != b.m4 || a.m5 != b.m5 || a.m6 != b.m6 || a.m7 != b.m7;
        }

        /// <summary>
        /// The type check rejects boxed values of other types before the unboxing cast, which would
        /// otherwise throw InvalidCastException.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return this == (VuVector8F)obj;
        }

        /// <summary>
        /// Uses the FNV-1 offset basis and prime: start from the basis, then for each field
        /// multiply by the prime and XOR in that field's hash. The unchecked block lets the
        /// multiplication wrap around, and the uint constants are reinterpreted as int, so the
        /// basis 2166136261 becomes -2128831035.
        /// </summary>
        public override int GetHashCode()
        {
            const uint offsetBasis = 2166136261;
            const uint fnvPrime = 16777619;
            unchecked
            {
                int hash = (int)offsetBasis;
                hash = (hash * (int)fnvPrime) ^ m0.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m1.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m2.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m3.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m4.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m5.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m6.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m7.GetHashCode();
                return hash;
            }
        }
    }

    /// <summary>
    /// Structure translated from the native equivalent in C/C++ (VuMatrix33F.h)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuMatrix33F
    {
        /// <summary>
        /// Nine floats in native order. The Identity preset puts its ones at m0, m4 and m8, which
        /// form the diagonal when the fields are read three per row.
        /// </summary>
        public float m0;
        public float m1;
        public float m2;
        public float m3;
        public float m4;
        public float m5;
        public float m6;
        public float m7;
        public float m8;

        /// <summary>
        /// Needs at least nine entries: fewer throw IndexOutOfRangeException, and entries past the
        /// ninth are ignored.
        /// </summary>
        public VuMatrix33F(float[] data)
        {
            this.m0 = data[0];
            this.m1 = data[1];
            this.m2 = data[2];
            this.m3 = data[3];
            this.m4 = data[4];
            this.m5 = data[5];
            this.m6 = data[6];
            this.m7 = data[7];
            this.m8 = data[8];
        }

        public static VuMatrix33F Zero
        {
            // A new float array starts zeroed, so all nine fields are 0.
            get { return new VuMatrix33F(new float[9]); }
        }
        
        public static VuMatrix33F Identity
        {
            get { return new VuMatrix33F(new float[9] {1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f}); }
        }
        
        /// <summary>
        /// Same exact, tolerance-free comparison as the vector type, over all nine fields.
        /// </summary>
        public static bool operator ==(VuMatrix33F a, VuMatrix33F b)
        {
            return a.m0 == b.m0 && a.m1 == b.m1 && a.m2 == b.m2 && a.m3 == b.m3 && a.m4 == b.m4 && a.m5 == b.m5 && a.m6 == b.m6 && a.m7 == b.m7 && a.m8 == b.m8;
        }

        public static bool operator !=(VuMatrix33F a, VuMatrix33F b)
        {
            return a.m0 != b.m0 || a.m1 != b.m1 || a.m2 != b.m2 || a.m3 != b.m3 || a.m4 != b.m4 || a.m5 != b.m5 || a.m6 != b.m6 || a.m7 != b.m7 || a.m8 != b.m8;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return this == (VuMatrix33F)obj;
        }

        /// <summary>
        /// Same FNV-1 scheme as the vector hash, folding in the nine fields in order m0 to m8. Two
        /// matrices holding the same entries in different positions usually hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            const uint offsetBasis = 2166136261;
            const uint fnvPrime = 16777619;
            unchecked
            {
                int hash = (int)offsetBasis;
                hash = (hash * (int)fnvPrime) ^ m0.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m1.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m2.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m3.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m4.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m5.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m6.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m7.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m8.GetHashCode();
                return hash;
            }
        }
    }

    /// <summary>
    /// Structure based on equivalent in C/C++ (VuMatrix44F.h)
    /// </summary>
    /// <remarks>
    /// This structure is based on the idea of using column vectors and column-major
    /// ordering of the matrix. This matches both OpenGL and Unity, provided that the
    /// matrix in memory is transposed.
    ///
    /// A Matrix is stored as:
    /// 
    /// | m0 m1 m2 m3 |
    /// | m4 m5 m6 m7 |
    /// | m8 m9 mA mB |
    /// | mC mD mE mF |
    /// 
    /// and data interpretted as the column vectors:
    /// 
    /// | m0 m4 m8 mC |
    /// | m1 m5 m9 mD |
    /// | m2 m6 mA mE |
    /// | m3 m7 mB mF |
    ///
    /// so the first vector is (m0, m1, m2, m3), et-cetera.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuMatrix44F
    {
        /// <summary>
        /// Following the remarks above, each run of four consecutive fields is one column vector,
        /// so m12 to m15 form the last column.
        /// </summary>
        public float m0;
        public float m1;
        public float m2;
        public float m3;
        public float m4;
        public float m5;
        public float m6;
        public float m7;
        public float m8;
        public float m9;
        public float m10;
        public float m11;
        public float m12;
        public float m13;
        public float m14;
        public float m15;

        /// <summary>
        /// Copies data[0] to data[15] straight into m0 to m15 with no transposition, so the array
        /// must already be in stored order. Fewer than sixteen entries throw
        /// IndexOutOfRangeException.
        /// </summary>
        public VuMatrix44F(float[] data)
        {
            this.m0 = data[0];
            this.m1 = data[1];
            this.m2 = data[2];
            this.m3 = data[3];
            this.m4 = data[4];
            this.m5 = data[5];
            this.m6 = data[6];
            this.m7 = data[7];
            this.m8 = data[8];
            this.m9 = data[9];
            this.m10 = data[10];
            this.m11 = data[11];
            this.m12 = data[12];
            this.m13 = data[13];
            this.m14 = data[14];
            this.m15 = data[15];
        }

        public static VuMatrix44F Zero
        {
            get { return new VuMatrix44F(new float[16]); }
        }
        
        public static VuMatrix44F Identity
        {
            // The ones land at array indices 0, 5, 10 and 15, which is m0, m5, m10 and m15. These
            // form the diagonal under both the stored and the column reading, so transposing
            // leaves the matrix unchanged.
            get { return new VuMatrix44F(new float[16]{ 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f}); }
        }
        
        /// <summary>
        /// Compares all sixteen fields exactly, so Identity == Identity holds, while a matrix whose
        /// entries differ from it only by rounding does not.
        /// </summary>
        public static bool operator ==(VuMatrix44F a, VuMatrix44F b)
        {
            return a.m0 == b.m0 && a.m1 == b.m1 && a.m2 == b.m2 && a.m3 == b.m3 && a.m4 == b.m4 && a.m5 == b.m5 && a.m6 == b.m6 && a.m7 == b.m7 && a.m8 == b.m8 && a.m9 == b.m9 && a.m10 == b.m10 && a.m11 == b.m11 && a.m12 == b.m12 && a.m13 == b.m13 && a.m14 == b.m14 && a.m15 == b.m15;
        }

        public static bool operator !=(VuMatrix44F a, VuMatrix44F b)
        {
            return a.m0 != b.m0 || a.m1 != b.m1 || a.m2 != b.m2 || a.m3 != b.m3 || a.m4 != b.m4 || a.m5 != b.m5 || a.m6 != b.m6 || a.m7 != b.m7 || a.m8 != b.m8 || a.m9 != b.m9 || a.m10 != b.m10 || a.m11 != b.m11 || a.m12 != b.m12 || a.m13 != b.m13 || a.m14 != b.m14 || a.m15 != b.m15;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return this == (VuMatrix44F)obj;
        }

        /// <summary>
        /// Same FNV-1 folding as the other types, over m0 to m15 in field order.
        /// </summary>
        public override int GetHashCode()
        {
            const uint offsetBasis = 2166136261;
            const uint fnvPrime = 16777619;
            unchecked
            {
                int hash = (int)offsetBasis;
                hash = (hash * (int)fnvPrime) ^ m0.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m1.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m2.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m3.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m4.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m5.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m6.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m7.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m8.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m9.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m10.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m11.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m12.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m13.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m14.GetHashCode();
                hash = (hash * (int)fnvPrime) ^ m15.GetHashCode();
                return hash;
            }
        }
    }
}
