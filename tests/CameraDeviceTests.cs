using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 22: camera device settings (focus, flash, video mode) through VuforiaBehaviour.CameraDevice,
    /// and camera images copied into Texture2Ds.
    /// </summary>
    public class CameraDeviceTests
    {
        [Fact]
        public void CameraDeviceTakesFocusFlashAndVideoMode()
        {
            BehindTheChecks.StartPlayer();
            var behaviour = BehindTheChecks.StartArScene();
            CameraDevice camera = behaviour.CameraDevice;

            Assert.True(camera.SetFocusMode(FocusMode.FOCUS_MODE_MACRO));
            Assert.True(camera.SetFlash(true));
            Assert.True(camera.SetActiveVideoMode(CameraMode.MODE_OPTIMIZE_SPEED));

            Assert.Equal(FocusMode.FOCUS_MODE_MACRO, camera.FocusMode);
            Assert.True(camera.Flash);
            Assert.Equal(CameraMode.MODE_OPTIMIZE_SPEED, camera.CameraMode);
            Assert.Equal(640, camera.ActiveVideoMode.width);
            Assert.Equal(480, camera.ActiveVideoMode.height);
            Assert.Equal(1080, camera.GetVideoMode(CameraMode.MODE_OPTIMIZE_QUALITY).height);
            Assert.True(camera.RegisterImageFormat(PixelFormat.RGB888));
            Player.RunFrame();
            // The stand-in camera delivers no frame: no image, no intrinsics.
            Assert.Null(camera.GetCameraImage(PixelFormat.RGB888));
            Assert.Null(camera.GetCameraIntrinsics());
        }

        [Fact]
        public void PaddedImageCopiesIntoTexture2D()
        {
            BehindTheChecks.StartPlayer();
            // A 2x2 RGB image in a buffer 3 pixels wide (stride 9 bytes), its rows padded by one pixel.
            var buffer = new byte[] { 1, 2, 3, 4, 5, 6, 0, 0, 0, 7, 8, 9, 10, 11, 12, 0, 0, 0 };
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var image = new Image(new ImageDescription(2, 2, 9, 3, 2, PixelFormat.RGB888, buffer.Length),
                    handle.AddrOfPinnedObject());
                var texture = new Texture2D(1, 1, TextureFormat.RGB24, false);

                image.CopyToTexture(texture);

                Assert.Equal(2, texture.width);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, texture.GetRawTextureData());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
