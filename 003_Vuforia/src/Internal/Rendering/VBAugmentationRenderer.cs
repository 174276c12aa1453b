using UnityEngine;
using System;

namespace Vuforia.Internal.Rendering
{
    using System.Runtime.InteropServices;

    class VBAugmentationRenderer : IVBAugmentationRenderer
    {
        const int KEY = 0x5ACAC000;

        readonly IVideoBackgroundBehaviourFactory mVbFactory;
        readonly Material mMaterial;
        IVideoBackgroundBehaviour mVideoBackgroundBehaviour;
        readonly IVuEngine mVuEngine;
        readonly Action mDeinitAction;
        readonly IVBAugmentationTextureUpdater mTextureUpdater;

        public VBAugmentationRenderer(
            IVideoBackgroundBehaviourFactory vbFactory,
            Material material,
            IVuEngine vuEngine,
            IVBAugmentationTextureUpdater textureUpdater,
            Action deinit)
        {
            mMaterial = material;
            mVbFactory = vbFactory;
            mVuEngine = vuEngine;
            mTextureUpdater = textureUpdater;
            mDeinitAction = deinit;
        }

        public void Dispose()
        {
            // Stop runs before the texture is freed, so the background behaviour is gone before
            // the texture it showed.
            Stop();
            mTextureUpdater.Dispose();
        }

        public void Start()
        {
            mVideoBackgroundBehaviour = mVbFactory.CreateVideoBackgroundBehaviour(mMaterial, true);
        }

        void Stop()
        {
            mVideoBackgroundBehaviour?.Dispose();
            mVideoBackgroundBehaviour = null;
        }

        public void Update(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            //get texture
            IntPtr data;
            // When the engine has no data for this key the overlay is torn down, and a later frame
            // with data creates it again.
            var gotData = mVuEngine.GetData(KEY, out data);

            //if no data then stop
            if (!gotData)
            {
                Stop();
                return;
            }

            if (mVideoBackgroundBehaviour == null)
            {
                Start();
            }

            // If the background is disabled or its shader differs from the expected transparent
            // one, the deinit callback runs and nothing is drawn this frame.
            if (!mVideoBackgroundBehaviour.Enabled || mVideoBackgroundBehaviour.Material.shader.name != "Vuforia/Built-In/TransparentAlpha")
            {
                mDeinitAction();
                return;
            }

            // Both axes take the larger FoV, so the square texture is fitted by its wider extent.
            var chosenFov = Mathf.Max(fovRads.x, fovRads.y);
            Vector2 chosenFovRads = new Vector2(chosenFov, chosenFov);
            mTextureUpdater.Update(data, mMaterial, projectionMatrix, chosenFovRads);
            UpdateMesh(projectionMatrix, vbProjectionMatrix, chosenFovRads);
        }

        private void UpdateMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            mVideoBackgroundBehaviour.UpdateVideoBackgroundMesh(projectionMatrix, vbProjectionMatrix, fovRads, false);
        }
    }
}
