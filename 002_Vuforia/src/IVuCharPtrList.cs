using System;

namespace Vuforia
{
    /// <summary>
    /// Indexed list of native char pointers; valid indices run from 0 to Size minus 1.
    /// </summary>
    internal interface IVuCharPtrList
    {
        int Size { get; }

        /// <summary>
        /// The pointer is owned by the list; read it with CharPtrUtils.GetString.
        /// </summary>
        IntPtr this[int index] { get; }
    }
}
