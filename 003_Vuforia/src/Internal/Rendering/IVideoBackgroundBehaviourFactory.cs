using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal interface IVideoBackgroundBehaviourFactory
    {
        IVideoBackgroundBehaviour CreateVideoBackgroundBehaviour(Material material);

        /// <summary>
        /// An overlay is drawn over the video background of the camera image, in a GameObject of
        /// its own name.
        /// </summary>
        IVideoBackgroundBehaviour CreateVideoBackgroundBehaviour(Material material, bool isOverlay);
    }
}
