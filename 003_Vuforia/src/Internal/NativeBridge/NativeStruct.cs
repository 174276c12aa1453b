namespace Vuforia.Internal.NativeBridge
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A copy of a struct in native memory, freed on Dispose. The managed value is kept as well, so
    /// delegates it holds stay alive while native code may call them.
    /// </summary>
    internal class NativeStruct<T> : IDisposable where T : struct
    {
        private T mValue;

        public IntPtr Ptr { get; private set; }

        public NativeStruct(T value)
        {
            mValue = value;
            Ptr = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
            Marshal.StructureToPtr(mValue, Ptr, false);
        }

        /// <summary>
        /// Repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Ptr == IntPtr.Zero)
            {
                return;
            }

            Marshal.DestroyStructure<T>(Ptr);
            Marshal.FreeHGlobal(Ptr);
            Ptr = IntPtr.Zero;
            mValue = default(T);
        }
    }
}
