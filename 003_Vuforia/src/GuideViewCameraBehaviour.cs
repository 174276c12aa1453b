using UnityEngine;

namespace Vuforia
{
    [RequireComponent(typeof(Camera))]
    public class GuideViewCameraBehaviour : VuforiaMonoBehaviour
    {
        /// <summary>
        /// Runs every frame, so a camera enabled elsewhere is switched off again on the next
        /// update.
        /// </summary>
        void Update()
        {
            Camera cam = GetComponent<Camera>();
            if (cam.enabled)
            {
                // Nothing should be rendered for it in this implementation.
                cam.enabled = false;
            }
        }
    }
}
