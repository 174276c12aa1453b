/*
 * Drives the camera video background by sending frame textures and mesh updates to a texture
 * updater and a background behaviour. Callers only ever reach the current pair, which is either
 * the real objects or null objects that do nothing. Start creates the behaviour and initialises
 * the updater. Pause swaps in null objects, Resume restores the real ones, and Stop tears
 * everything down. A configuration change re-initialises the current updater; if it happens while
 * null objects are current, Resume replays it. Listeners hear through OnVideoBackgroundChanged
 * after Start and after each configuration change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia.Internal.Permissions;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.Environment;
using Vuforia.UnityRuntimeCompiled;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Rendering
{
    internal class VideoBackgroundRenderer : IVideoBackgroundRenderer
    {
        /// <summary>
        /// The real updater, fixed for the renderer's lifetime; Pause and Stop only change which
        /// updater is current.
        /// </summary>
        readonly IVideoBackgroundTextureUpdater mTextureUpdater;

        IVideoBackgroundBehaviour mVideoBackgroundBehaviour;

        readonly IVideoBackgroundBehaviourFactory mVbFactory;

        Material mMaterial;

        readonly Func<Camera> mCameraProvider;

        /// <summary>
        /// Starting with null objects makes frame updates, mesh updates and material changes before
        /// Start do nothing.
        /// </summary>
        IVideoBackgroundTextureUpdater mCurrentTextureUpdater = new NullTextureUpdater();

        IVideoBackgroundBehaviour mCurrentVbBehaviour = new NullBackgroundBehaviour();

        /// <summary>
        /// Set when the camera configuration changed while only the null objects were current.
        /// </summary>
        bool mConfigurationChangedWhilePaused;

        internal VideoBackgroundRenderer(IVideoBackgroundTextureUpdater textureUpdater,
                                         IVideoBackgroundBehaviourFactory vbFactory,
                                         Material material,
                                         Func<Camera> cameraProvider)
        {
            mTextureUpdater = textureUpdater;
            mVbFactory = vbFactory;
            mMaterial = material;
            mCameraProvider = cameraProvider;
        }

        public event Action OnVideoBackgroundChanged;

        public Material Material
        {
            get => mMaterial;
            set
            {
                mMaterial = value;
                // Only the behaviour that is current right now gets the material, and the
                // renderer's field keeps it for the next Start.
                mCurrentVbBehaviour.Material = mMaterial;
            }
        }

        /// <summary>
        /// Read from the real updater, not the current one, so a texture is still returned while
        /// paused.
        /// </summary>
        public Texture VideoBackgroundTexture => mTextureUpdater.VideoBackgroundTexture;

        public void UpdateVideoBackgroundTextures(IList<Image> cameraFrameImages)
        {
            mCurrentTextureUpdater.Update(cameraFrameImages);
        }

        public void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads)
        {
            mCurrentVbBehaviour.UpdateVideoBackgroundMesh(projectionMatrix, vbProjectionMatrix, fovRads);
        }

        public void OnConfigurationChanged()
        {
            // True while the null behaviour is current, so Resume knows to replay this change on
            // the real objects. A change while running sets it back to false.
            mConfigurationChangedWhilePaused = mCurrentVbBehaviour is NullBackgroundBehaviour;
            mCurrentVbBehaviour.SetDirty();
            // Deinit runs before Init so the old textures and command buffer are released before
            // the updater rebuilds them for the new video mode.
            mCurrentTextureUpdater.Deinit();
            // The material comes from the current behaviour, so the updater binds its textures to
            // the material that behaviour draws with.
            mCurrentTextureUpdater.Init(mCurrentVbBehaviour.Material, mCameraProvider.Invoke());

            OnVideoBackgroundChanged?.InvokeWithExceptionHandling();
        }

        public void Start()
        {
            // Each Start creates a new behaviour from the renderer's stored material.
            mVideoBackgroundBehaviour = mVbFactory.CreateVideoBackgroundBehaviour(mMaterial);
            mCurrentVbBehaviour = mVideoBackgroundBehaviour;

            mTextureUpdater.Init(mMaterial, mCameraProvider.Invoke());
            mCurrentTextureUpdater = mTextureUpdater;
            // Start initialises everything directly, which already covers any change recorded
            // while paused.
            mConfigurationChangedWhilePaused = false;

            OnVideoBackgroundChanged?.InvokeWithExceptionHandling();
        }

        /// <summary>
        /// Pause keeps the real updater and behaviour alive and only routes calls to null objects;
        /// Resume swaps them back, re-initialising only for a configuration change made meanwhile.
        /// </summary>
        public void Pause()
        {
            mCurrentTextureUpdater = new NullTextureUpdater();
            mCurrentVbBehaviour = new NullBackgroundBehaviour();
        }

        public void Resume()
        {
            mCurrentTextureUpdater = mTextureUpdater;
            mCurrentVbBehaviour = mVideoBackgroundBehaviour;
            // Example: Pause, then a configuration change, then Resume runs OnConfigurationChanged
            // on the real objects. That sets the flag back to false and raises
            // OnVideoBackgroundChanged again.
            if (mConfigurationChangedWhilePaused)
            {
                OnConfigurationChanged();
            }
        }

        public void Stop()
        {
            // Deinit and Dispose run on the real updater and behaviour, so Stop after Pause releases
            // them too; a null object then takes the behaviour's place for a later Stop or Resume.
            mTextureUpdater.Deinit();
            mCurrentTextureUpdater = new NullTextureUpdater();

            // Null-conditional because Stop can run without a Start before it, for example through
            // Dispose.
            mVideoBackgroundBehaviour?.Dispose();
            // Putting a null object here means a second Stop or a Resume finds nothing left to
            // dispose or draw.
            mVideoBackgroundBehaviour = new NullBackgroundBehaviour();
            mCurrentVbBehaviour = new NullBackgroundBehaviour();
        }

        public void Dispose()
        {
            // Disposal does exactly the Stop teardown.
            Stop();
        }

        /// <summary>
        ///     Null-object pattern for BackgroundBehaviour
        /// </summary>
        class NullBackgroundBehaviour : IVideoBackgroundBehaviour
        {
            /// <summary>
            /// Reports disabled and ignores every call; it only stores the Material.
            /// </summary>
            public bool Enabled => false;

            public void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix,
                                                  Vector2 fovRads, bool rotateToScreenOrientation)
            {
            }

            public void SetDirty()
            {
            }

            public void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix,
                                                  Vector2 fovRads)
            {
            }

            public Material Material { get; set; }

            public void Dispose()
            {
            }
        }

        /// <summary>
        ///     Null-object pattern for TextureUpdater
        /// </summary>
        class NullTextureUpdater : IVideoBackgroundTextureUpdater
        {
            /// <summary>
            /// Always null, because this updater owns no texture.
            /// </summary>
            public Texture VideoBackgroundTexture { get; }

            public void Update(IList<Image> images)
            {
            }

            public void Init(Material vbMaterial, Camera arCamera)
            {
            }

            public void Deinit()
            {
            }
        }
    }
}
