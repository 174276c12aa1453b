// Stand-in for Unity: Unity.Collections.NativeArray, a buffer in native memory.
namespace Unity.Collections
{
    /// <summary>
    /// How long a native buffer lives; the stand-in's buffers are managed, so it is only a label.
    /// </summary>
    public enum Allocator
    {
        Temp,
        TempJob,
        Persistent
    }

    /// <summary>
    /// A buffer of T that the engine owns in native memory. The stand-in keeps a copy of the
    /// elements it is made from, which the scripts read by index.
    /// </summary>
    public struct NativeArray<T> where T : struct
    {
        readonly T[] mBuffer;

        public NativeArray(T[] array, Allocator allocator)
        {
            mBuffer = (T[])array.Clone();
        }

        public T this[int index]
        {
            get { return mBuffer[index]; }
        }
    }
}
