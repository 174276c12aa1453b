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
            // The read and the increment are two separate steps, so two requests built at the same
            // moment can receive the same id.
            UniqueId = sID;
            Interlocked.Increment(ref sID);
        }
    }
}
