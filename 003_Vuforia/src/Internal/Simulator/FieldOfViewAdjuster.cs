/*
 * Copies the AR camera's field of view onto the camera on this GameObject every frame; Awake
 * caches both cameras, so the VuforiaBehaviour instance must already exist by then.
 */
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
    internal class FieldOfViewAdjuster : MonoBehaviour
    {
        private Camera mARCamera;
        private Camera mHelperCamera;

        internal void Awake()
        {
            mARCamera = VuforiaBehaviour.Instance.GetComponent<Camera>();
            mHelperCamera = GetComponent<Camera>();
        }

        void Update()
        {
            mHelperCamera.fieldOfView = mARCamera.fieldOfView;
        }
    }
}
