using System;
using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Observer that creates anchors at given poses or hit-test results and reports their poses.
    /// </summary>
    internal interface IVuAnchorObserver : IVuObserver, IDisposable
    {
        /// <summary>
        /// Ids of the anchors that exist now.
        /// </summary>
        IList<int> AnchorIds { get; }

        /// <summary>
        /// Each create returns the new anchor's id, or null when no anchor was created.
        /// </summary>
        int? CreateAnchor(VuAnchorCreationConfig config);
        int? CreateAnchorWithHitTest(VuAnchorCreationHitTestConfig config);
        bool DestroyAnchor(int anchorId);
        bool DestroyAnchors();

        /// <summary>
        /// Null when nothing was hit; the results must be disposed by the caller.
        /// </summary>
        IVuHitTestResults HitTest(VuHitTestConfig config);
    }
}
