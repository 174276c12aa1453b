using System;

namespace Vuforia
{
    /// <summary>
    /// Observer of the mesh of an area target, an area target capture or a model target; it has no
    /// settings of its own.
    /// </summary>
    internal interface IVuMeshObserver : IVuObserver, IDisposable
    {
    }
}
