/*
 * Implements IVBAugmentationRenderer with empty Start, Update and Dispose, so it draws nothing and
 * holds nothing to release.
 */
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    using System.Runtime.InteropServices;

    class NullVBAugmentationRenderer : IVBAugmentationRenderer
    {
        public void Dispose()
        {
        }

        public void Start()
        {
        }

        public void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
        }
    }
}
