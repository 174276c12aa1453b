using System.Threading;

namespace Vuforia
{
    /// <summary>
    /// Gives each request a number from a static counter shared by all instances.
    /// </summary>
    internal class MeshConstructionRequest
    {
        static int sID;
        internal int UniqueId { get; }

        internal MeshConstructionRequest()
        {
            // The read and the increment are one step, so two requests built at the same moment
            // never receive the same id.
            UniqueId = Interlocked.Increment(ref sID) - 1;
        }
    }
}
