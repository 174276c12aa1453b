using System;
using System.Text;

namespace Vuforia
{
    static class ConversionUtils
    {
        // Utility to make sure that the VuBool struct values zero and non-zero are translated to the C# bool values true and false
        public static bool ToBool(this VuBool vuBool)
        {
            // Compares against False rather than True, so any non-zero native value reads as true,
            // not only the exact True value.
            return vuBool != VuBool.FALSE;
        }

        // Utility to translate a native call result into a C# bool that is true on success
        public static bool ToBool(this VuResult result)
        {
            return result == VuResult.SUCCESS;
        }

        // Utility to make sure that the C# bool values true and false are translated to the VuBool struct values non-zero and zero
        public static VuBool ToVuBool(bool value)
        {
            return value ? VuBool.TRUE : VuBool.FALSE;
        }

        /// <summary>
        /// Linear scan over the native list; an empty list returns false.
        /// </summary>
        public static bool CharPtrListContainsString(IVuCharPtrList list, string stringToFind)
        {
            int size = list.Size;
            for (int i = 0; i < size; ++i)
            {
                string str = CharPtrUtils.GetString(list[i]);
                // string.Equals here is ordinal and case-sensitive; a null stringToFind never
                // matches.
                if (str.Equals(stringToFind)) { return true; }
            }
            return false;
        }
    }
}
