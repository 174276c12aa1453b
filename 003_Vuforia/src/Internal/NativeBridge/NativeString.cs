namespace Vuforia.Internal.NativeBridge
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A NUL-terminated UTF-8 copy of a string in native memory, freed on Dispose.
    /// </summary>
    internal class NativeString : IDisposable
    {
        public IntPtr Ptr { get; private set; }

        public NativeString(string value)
        {
            Ptr = Marshal.StringToCoTaskMemUTF8(value);
        }

        public void Dispose()
        {
            Marshal.FreeCoTaskMem(Ptr);
            Ptr = IntPtr.Zero;
        }
    }
}
