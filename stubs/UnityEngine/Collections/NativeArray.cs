// Stand-in for Unity: Unity.Collections.NativeArray, a buffer in native memory.
namespace Unity.Collections
{
    /// <summary>
    /// A buffer of T that the engine owns in native memory. The scripts only store it and pass it
    /// on, so the stand-in holds nothing of its own.
    /// </summary>
    public struct NativeArray<T> where T : struct
    {
    }
}
