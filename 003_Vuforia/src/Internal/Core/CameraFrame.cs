/*
 * Wraps the list of images for one camera frame, storing the given list reference without copying
 * it.
 */
using System.Collections.Generic;

namespace Vuforia.Internal.Core
{
    class CameraFrame
    {
        public IList<Image> Images { get; }

        public CameraFrame(IList<Image> images)
        {
            Images = images;
        }
    }
}
