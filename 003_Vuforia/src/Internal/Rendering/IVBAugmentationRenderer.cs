/*
 * Declares a disposable renderer with Start and an Update taking two projection matrices and a
 * field of view in radians.
 */
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal interface IVBAugmentationRenderer : System.IDisposable
    {
        void Start();

        void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads);
    }
}
