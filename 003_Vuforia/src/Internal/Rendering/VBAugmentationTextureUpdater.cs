using UnityEngine;
using System;

namespace Vuforia.Internal.Rendering
{
    using System.Runtime.InteropServices;

    class VBAugmentationTextureUpdater : IVBAugmentationTextureUpdater
    {
        const int SIDE_LENGTH = 1920;
        Texture2D mTexture;

        public void Update(IntPtr data, Material material, Matrix4x4 projectionMatrix, Vector2 fovRads)
        {
            if (mTexture == null)
            {
                // The texture is made once and reused on every frame; Dispose is the only place it
                // is freed.
                mTexture = new Texture2D(SIDE_LENGTH, SIDE_LENGTH, TextureFormat.R8, mipChain: false);
            }

            // The buffer must hold at least 1920*1920 bytes: one byte per texel in the R8 format,
            // 3,686,400 in all.
            mTexture.LoadRawTextureData(data, SIDE_LENGTH * SIDE_LENGTH);
            mTexture.Apply();
            material.mainTexture = mTexture;

            material.mainTextureOffset = CalculateTextureOffset(projectionMatrix, fovRads);
        }

        public void Dispose()
        {
            if (mTexture != null)
            {
                UnityEngine.Object.DestroyImmediate(mTexture);
            }
        }

        private static Vector2 CalculateTextureOffset(Matrix4x4 projectionMatrix, Vector2 fovRads)
        {
            // The FoV utilities return degrees, which is why Deg2Rad is applied below, while
            // fovRads already arrives in radians.
            float viewHorizontalRad = CameraConfigurationUtility.ExtractHorizontalCameraFoV(projectionMatrix.inverse);
            float viewVerticalRad = CameraConfigurationUtility.ExtractVerticalCameraFoV(projectionMatrix.inverse);

            // note that the inverse operation will actually give us
            // the fov of the inverted camera so we don't need to
            // flip this
            float fitToSourceX = Mathf.Tan(fovRads.x / 2);
            float fitToSourceY = Mathf.Tan(fovRads.y / 2);

            // calculate the fov of camera in radians
            float fitToViewX = Mathf.Tan(viewHorizontalRad * Mathf.Deg2Rad / 2);
            float fitToViewY = Mathf.Tan(viewVerticalRad * Mathf.Deg2Rad / 2);

            // apply that to the source view in radians
            float xOffset = (fitToSourceX - fitToViewX) / (2 * fitToSourceX);
            float yOffset = (fitToSourceY - fitToViewY) / (2 * fitToSourceY);
            const float screenFlipOffset = -1.0f;
            // Only the horizontal offset is negated; the vertical one keeps its sign.
            return new Vector2(screenFlipOffset * xOffset, yOffset);
        }
    }
}
