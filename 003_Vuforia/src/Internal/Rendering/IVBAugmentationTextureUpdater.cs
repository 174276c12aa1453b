/*
 * Declares a disposable updater given a native data pointer, a material, a projection matrix and a
 * field of view.
 */
using UnityEngine;
using System;

namespace Vuforia.Internal.Rendering
{
    internal interface IVBAugmentationTextureUpdater : System.IDisposable
    {
        void Update(IntPtr data, Material material, Matrix4x4 projectionMatrix, Vector2 fovRads);
    }
}
