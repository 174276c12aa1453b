/*
 * Builds a named video background GameObject, attaches VideoBackgroundBehaviour, assigns the
 * material and parents the object under the Vuforia behaviour; the one-argument overload creates a
 * non-overlay.
 */
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal class VideoBackgroundBehaviourFactory : IVideoBackgroundBehaviourFactory
    {
        public IVideoBackgroundBehaviour CreateVideoBackgroundBehaviour(Material material)
        {
            return CreateVideoBackgroundBehaviour(material, false);
        }

        public IVideoBackgroundBehaviour CreateVideoBackgroundBehaviour(Material material, bool isOverlay)
        {
            var go = new GameObject(isOverlay ? "VideoBackgroundOverlay" : "VideoBackground");
            var videoBackgroundBehaviour = go.AddComponent<VideoBackgroundBehaviour>();

            // The behaviour's Awake has already built the mesh here, because AddComponent runs it
            // on an active object.
            go.GetComponent<MeshRenderer>().material = material;

            go.transform.SetParent(VuforiaBehaviour.Instance.transform);
            return videoBackgroundBehaviour;
        }
    }
}
