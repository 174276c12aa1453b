/*
 * Keeps driver user data structs in native memory for the engine's driver config. The generic base
 * holds one struct in a NativeStruct and exposes its pointer. FileDriverUserData adds a native
 * string for the recording directory and stores that string's pointer inside the struct. It keeps
 * the string alive until it is disposed.
 */
namespace Vuforia.Internal.NativeBridge
{
    using System;

    internal class NativeEngineDriverUserData<T> : INativeEngineDriverUserData where T : struct
    {
        private NativeStruct<T> mDriverUserData;

        /// <summary>
        /// Reading this after Dispose throws, because the backing NativeStruct has been set to
        /// null.
        /// </summary>
        public IntPtr UserDataPtr => mDriverUserData.Ptr;

        protected NativeEngineDriverUserData(T value)
        {
            mDriverUserData = new NativeStruct<T>(value);
        }

        ~NativeEngineDriverUserData()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            mDriverUserData?.Dispose();
            mDriverUserData = null;
        }
    }

    internal class FileDriverUserData : NativeEngineDriverUserData<VuDriverConfig.FileDriverUserData>
    {
        private NativeString mSequencePath;

        /// <summary>
        /// The string is allocated first because the struct must carry its pointer; the returned
        /// object owns both afterwards.
        /// </summary>
        public static FileDriverUserData Create(string sequencePath)
        {
            var pSequencePath = new NativeString(sequencePath);

            var userData = new VuDriverConfig.FileDriverUserData
            {
                sequenceDirectoryAbsolutePath = pSequencePath.Ptr
            };

            return new FileDriverUserData(userData, pSequencePath);
        }

        private FileDriverUserData(
            VuDriverConfig.FileDriverUserData userData,
            NativeString sequencePath
        ) : base(userData)
        {
            mSequencePath = sequencePath;
        }

        /// <summary>
        /// Releases the struct before the string it points to; nulling the field makes a repeat
        /// call do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            mSequencePath?.Dispose();
            mSequencePath = null;
        }
    }
}
