using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Camera frame of a state; its images stay valid until the state is disposed.
    /// </summary>
    internal interface IVuCameraFrame
    {
        /// <summary>
        /// One image per registered pixel format.
        /// </summary>
        IList<IVuImage> Images { get; }
    }
}
