using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    /// <summary>
    /// The scene object that shows the video background: a mesh placed in front of the AR camera
    /// from the projection and field of view of each frame.
    /// </summary>
    internal interface IVideoBackgroundBehaviour
    {
        /// <summary>
        /// False while the behaviour or its GameObject is disabled.
        /// </summary>
        bool Enabled { get; }

        Material Material { get; set; }

        /// <summary>
        /// Hides the mesh until the next update rebuilds it.
        /// </summary>
        void SetDirty();

        void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads);

        /// <summary>
        /// As the three-argument update; with rotateToScreenOrientation false the mesh keeps its
        /// default rotation, for content that is already laid out in screen orientation.
        /// </summary>
        void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads,
            bool rotateToScreenOrientation);

        void Dispose();
    }
}
