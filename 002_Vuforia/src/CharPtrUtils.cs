using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Reads the null-terminated strings that native code hands back as char pointers.
    /// </summary>
    internal static class CharPtrUtils
    {
        #region Public methods

        /// <summary>
        /// Copies the text into a managed string; the native memory stays owned by native code and
        /// is not released here. A zero pointer gives null.
        /// </summary>
        public static string GetString(IntPtr charPtr)
        {
            return Marshal.PtrToStringAnsi(charPtr);
        }

        #endregion
    }
}
