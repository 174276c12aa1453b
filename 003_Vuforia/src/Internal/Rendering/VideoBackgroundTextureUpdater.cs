/*
 * Turns camera frames into a render texture for the video background. Init reads the active video
 * mode and uses RGB565 when the command buffer can't take that format. It allocates one texture
 * per plane and binds each to the material. It enables the matching shader keyword and registers
 * the image format with the camera controller. Last, it attaches a command buffer that blits the
 * material into a render texture before opaque rendering. Update then copies each frame's pixel
 * buffer into those textures through an action built in Init. Deinit drops that action, destroys
 * the textures and detaches the command buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Rendering
{
    internal class VideoBackgroundTextureUpdater : IVideoBackgroundTextureUpdater
    {
        readonly IVuCameraController mCameraController;

        /// <summary>
        /// Keywords that tell the background shader how to decode its input textures;
        /// EnableShaderKeyword turns one on and the others off.
        /// </summary>
        const string RGB_KEYWORD = "VUFORIA_RGB";
        const string YUVN21_KEYWORD = "VUFORIA_YUVNV21";
        const string YUVN12_KEYWORD = "VUFORIA_YUVNV12";
        const string YUVN420P_KEYWORD = "VUFORIA_YUV420P";
        const string YUVYV12_KEYWORD = "VUFORIA_YUVYV12";

        CommandBuffer mCommandBuffer;
        Camera mARCamera;

        Action mCleanupTextures;
        RenderTexture mVBRenderTexture;

        /// <summary>
        /// Used when the command buffer path can't handle the camera's native format.
        /// </summary>
        const PixelFormat DEFAULT_NATIVE_PIXEL_FORMAT = PixelFormat.RGB565;

        Material mVideoBackgroundMaterial;

        static readonly string[] sShaderKeywords =
        {
            RGB_KEYWORD, YUVN21_KEYWORD, YUVN12_KEYWORD, YUVN420P_KEYWORD,
            YUVYV12_KEYWORD
        };

        /// <summary>
        /// Picks the shader keyword from the native format; all three RGB layouts share one
        /// keyword.
        /// </summary>
        static readonly Dictionary<PixelFormat, string> sShaderWordLookup = new Dictionary<PixelFormat, string>
        {
            // Shaders
            {PixelFormat.RGBA8888, RGB_KEYWORD},
            {PixelFormat.RGB888, RGB_KEYWORD},
            {PixelFormat.RGB565, RGB_KEYWORD},
            {PixelFormat.NV21, YUVN21_KEYWORD},
            {PixelFormat.NV12, YUVN12_KEYWORD},
            {PixelFormat.YUV420P, YUVN420P_KEYWORD},
            {PixelFormat.YV12, YUVYV12_KEYWORD}
        };

        /// <summary>
        /// Picks the copy routine by plane count. RGB and grayscale use one texture. NV12 and NV21
        /// use two, Y and interleaved UV. YUV420P and YV12 use three.
        /// </summary>
        static readonly IDictionary<PixelFormat, Action<IList<TextureData>, Image>> mTextureUpdateActionMap =
            new Dictionary<PixelFormat, Action<IList<TextureData>, Image>>
        {
            {PixelFormat.RGB565, UpdateTextureRGB},
            {PixelFormat.RGB888, UpdateTextureRGB},
            {PixelFormat.RGBA8888, UpdateTextureRGB},
            {PixelFormat.GRAYSCALE, UpdateTextureRGB},
            {PixelFormat.NV12, UpdateTextureYUV2Tex},
            {PixelFormat.NV21, UpdateTextureYUV2Tex},
            {PixelFormat.YUV420P, UpdateTextureYUV3Tex},
            {PixelFormat.YV12, UpdateTextureYUV3Tex}
        };

        /// <summary>
        /// Does nothing at first, so Update before a successful Init has no effect.
        /// SetupTextureUpdating replaces it and Deinit resets it.
        /// </summary>
        Action<IList<Image>> mUpdateTextureAction = images => {};

        public VideoBackgroundTextureUpdater(IVuCameraController cameraController)
        {
            mCameraController = cameraController;
        }

        public Texture VideoBackgroundTexture => mVBRenderTexture;

        public void Update(IList<Image> images)
        {
            mUpdateTextureAction(images);
        }

        public void Init(Material vbMaterial, Camera arCamera)
        {
            mVideoBackgroundMaterial = vbMaterial;
            mARCamera = arCamera;

            // With no material, Init returns before reading the video mode, and Update stays a
            // no-op.
            if (mVideoBackgroundMaterial == null)
            {
                return;
            }

            // Init needs an active video mode to read resolution and format from.
            var cameraConfig = mCameraController.GetActiveVideoMode().Value;
            var width = cameraConfig.resolution.x;
            var height = cameraConfig.resolution.y;
            var nativePixelFormat = cameraConfig.format.ToPixelFormat();

            // Example: if the camera delivers a format the command buffer can't sample, the
            // textures are built for RGB565, and Update then looks for RGB565 images in each
            // frame.
            if (!RenderingConfiguration.IsTextureFormatSupportedByCommandBuffer(nativePixelFormat))
            {
                nativePixelFormat = DEFAULT_NATIVE_PIXEL_FORMAT;
            }

            // A zero width or height leaves the no-op update action in place, so no zero-sized
            // textures are allocated.
            if (width == 0 || height == 0)
            {
                Log.Error("VideoBackgroundTextureUpdater not initialized due to invalid image size: {0}x{1}",
                          width, height);
                return;
            }

            SetupTextureUpdating(width, height, nativePixelFormat, mVideoBackgroundMaterial);
        }

        public void Deinit()
        {
            // Reset first, so no frame update can reach the textures destroyed below.
            mUpdateTextureAction = textures => { };

            // Null until the first successful setup, hence the null-conditional call.
            mCleanupTextures?.InvokeWithExceptionHandling();

            mVideoBackgroundMaterial = null;

            // A command buffer exists only after a full setup, so a Deinit that follows an early
            // return in Init skips the camera and render-texture cleanup.
            if (mCommandBuffer != null)
            {
                // Uses the same camera event as InitializeCommandBuffer, so the buffer added there
                // is the one removed.
                mARCamera.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, mCommandBuffer);
                mCommandBuffer.Release();
                mCommandBuffer = null;
                // The render texture is destroyed here, together with the command buffer that
                // draws into it.
                UnityEngine.Object.DestroyImmediate(mVBRenderTexture);
            }
        }

        static void ApplyTexture(Texture2D texture, IntPtr pixelBufferPtr, int bufferLength)
        {
            // Copies bufferLength bytes from the native pointer into the texture's raw storage,
            // and Apply uploads them to the GPU.
            texture.LoadRawTextureData(pixelBufferPtr, bufferLength);
            texture.Apply();
        }

        readonly struct TextureData
        {
            public readonly Texture2D Texture;
            /// <summary>
            /// Byte size of the texture's raw data, taken once at setup, so each frame copies
            /// exactly that many bytes.
            /// </summary>
            public readonly int BufferLength;

            public TextureData(Texture2D texture, int bufferLength)
            {
                Texture = texture;
                BufferLength = bufferLength;
            }
        }

        static void UpdateTextureRGB(IList<TextureData> textures, Image cameraImage)
        {
            // Single-plane formats copy from the start of the buffer into the first texture.
            var yTextureData = textures[0];
            ApplyTexture(yTextureData.Texture, cameraImage.PixelBufferPtr, yTextureData.BufferLength);
        }

        /// <summary>
        /// NV12/NV21: the interleaved UV plane starts right after the Y plane of the buffer, padding
        /// included, so its offset is the buffer's width times its height.
        /// </summary>
        static void UpdateTextureYUV2Tex(IList<TextureData> textures, Image cameraImage)
        {
            var yTextureData = textures[0];
            ApplyTexture(yTextureData.Texture, cameraImage.PixelBufferPtr, yTextureData.BufferLength);

            // Example: in a 640 by 480 buffer the UV plane starts at byte 307200.
            var uvPixelPtr = cameraImage.BufferWidth * cameraImage.BufferHeight;
            var uvTextureData = textures[1];
            ApplyTexture(uvTextureData.Texture, cameraImage.PixelBufferPtr + uvPixelPtr, uvTextureData.BufferLength);
        }

        static void UpdateTextureYUV3Tex(IList<TextureData> textures, Image cameraImage)
        {
            var yTextureData = textures[0];
            ApplyTexture(yTextureData.Texture, cameraImage.PixelBufferPtr, yTextureData.BufferLength);

            // The U plane follows the Y plane, which takes BufferWidth times BufferHeight bytes:
            // 307200 for 640 by 480.
            var uPixelPtr = cameraImage.BufferWidth * cameraImage.BufferHeight;
            var uTextureData = textures[1];
            ApplyTexture(uTextureData.Texture, cameraImage.PixelBufferPtr + uPixelPtr, uTextureData.BufferLength);

            // Each chroma plane is a quarter of the Y plane, so the third plane starts at 1.25
            // times the Y size: 307200 times 1.25 gives 384000.
            var vPixelPtr = (int) (cameraImage.BufferWidth * cameraImage.BufferHeight * 1.25f);
            var vTextureData = textures[2];
            ApplyTexture(vTextureData.Texture, cameraImage.PixelBufferPtr + vPixelPtr, vTextureData.BufferLength);
        }

        void UpdateTextures(IList<Image> cameraImages, IList<TextureData> textures,
                            int width, int height, PixelFormat format)
        {
            //if the requested size is not available, fall back to any image of the requested format
            //otherwise the background will just be black
            var image = cameraImages.SingleOrDefault(c => c.Width == width && c.Height == height && c.PixelFormat == format);
            // SingleOrDefault above throws if two images match the exact size and format. Only
            // when none matches is the first image of that format used, whatever its size.
            if (image == null)
                image = cameraImages.FirstOrDefault(c => c.PixelFormat == format);

            if (image == null)
            {
                Log.Error("No matching camera Image in state");
                return;
            }

            // With a zero pointer the frame is skipped, and the textures keep the previous frame's
            // content.
            if (image.PixelBufferPtr == IntPtr.Zero)
            {
                Log.Error("Image pointer null");
                return;
            }

            // The format is the one chosen in Init, so its texture list has the plane count this
            // action expects.
            mTextureUpdateActionMap[format](textures, image);
        }

        void SetupTextureUpdating(int imageWidth, int imageHeight,
                                  PixelFormat nativePixelFormat, Material backgroundMaterial)
        {
            Log.Debug("VB: SetupTexture Updating, allocates texture");

            // The definitions set the number, size and texture format of the planes, and the
            // shader property each one is bound to.
            var textureDefinitions = TextureDefinitionsProvider.GetTextureDefinitions(imageWidth, imageHeight,
                                                                                      nativePixelFormat);

            var textures = new List<TextureData>();
            foreach (var textureDefinition in textureDefinitions)
            {
                var texture = CreateTexture(textureDefinition.Width, textureDefinition.Height,
                                            textureDefinition.TextureFormat);
                backgroundMaterial.SetTexture(textureDefinition.ShaderTextureName, texture);
                // The length comes from the allocated texture, so each frame copies the texture's
                // size whatever the image's padding.
                textures.Add(new TextureData(texture, texture.GetRawTextureData().Length));
            }

            // The closure holds this setup's textures and size, so the next Init builds a new
            // closure instead of changing this one.
            mUpdateTextureAction = images =>
            {
                UpdateTextures(images, textures, imageWidth, imageHeight, nativePixelFormat);
            };

            // Cleanup uses the same texture list, so Deinit destroys exactly what this setup
            // created.
            mCleanupTextures = () => { textures.ForEach(t => UnityEngine.Object.DestroyImmediate(t.Texture)); };

            EnableShaderKeyword(backgroundMaterial, sShaderWordLookup[nativePixelFormat]);

            SetVideoBackgroundRenderingData(nativePixelFormat);

            // The render texture takes the size of the first texture.
            InitializeCommandBuffer(backgroundMaterial, textures[0].Texture.width, textures[0].Texture.height);
        }

        void InitializeCommandBuffer(Material backgroundMaterial, int width, int height)
        {
            // Zero depth bits: this target only receives the full-screen blit.
            mVBRenderTexture = new RenderTexture(width, height, 0);

            mCommandBuffer = new CommandBuffer();
            mCommandBuffer.SetRenderTarget(mVBRenderTexture);
            // With no source texture, the shader reads the plane textures already bound to the
            // material and writes the converted image into the render texture.
            mCommandBuffer.Blit(null, mVBRenderTexture, backgroundMaterial);

            // Runs before opaque geometry, so the background texture is refreshed before the scene
            // draws.
            mARCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, mCommandBuffer);
        }

        void SetVideoBackgroundRenderingData(PixelFormat format)
        {
            var colorMode = format.ToVuImagePixelFormat();
            // Checked first, so an Init after a configuration change doesn't register the same
            // format again.
            if (!mCameraController.RegisteredImageFormats.Contains(colorMode))
            {
                Log.Debug("VB: Register Image Format");
                mCameraController.RegisterImageFormat(colorMode);
            }
        }

        static void EnableShaderKeyword(Material mat, string keyword)
        {
            // A keyword outside the known list throws, since the disable step below only clears
            // keywords from that list.
            if (sShaderKeywords.All(k => k != keyword))
            {
                throw new Exception(string.Format("Invalid Shader Keyword {0}", keyword));
            }

            mat.EnableKeyword(keyword);
            // Disables the others on the material, where an earlier Init may have enabled one.
            sShaderKeywords.Where(k => k != keyword).ForEach(mat.DisableKeyword);
        }

        static Texture2D CreateTexture(int width, int height, TextureFormat textureFormat)
        {
            // The last constructor argument marks the texture as linear in linear color-space
            // projects, so sampling it skips sRGB conversion there.
            var linear = QualitySettings.activeColorSpace == ColorSpace.Linear;
            var texture = new Texture2D(width, height, textureFormat, false, linear);
            texture.filterMode = FilterMode.Bilinear;
            // Clamp keeps bilinear samples at the frame edges from wrapping to the opposite side;
            // the texture has no mipmaps.
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.anisoLevel = 0;
            return texture;
        }
    }
}
