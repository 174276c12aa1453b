/*
 * Answers environment questions for the SDK from Unity's Application, Screen and GraphicsSettings,
 * and passes platform detection on to a PlatformEvaluator.
 */
using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.Utility.Environment;

namespace Vuforia.Internal.Utility
{
    internal class RuntimeEnvironment : IRuntimeEnvironment, IPlatformEvaluator
    {
        readonly IPlatformEvaluator mPlatformEvaluator = new PlatformEvaluator();

        public bool IsPlayMode()
        {
            return Application.isEditor && Application.isPlaying;
        }

        public bool IsARFoundation()
        {
            // Never true while playing in the Editor, whatever the scene holds.
            return !IsPlayMode() && ARFoundationFacade.Instance.IsARFoundationScene();
        }

        public ScreenOrientation ScreenOrientation()
        {
            // The Editor always reports LandscapeLeft rather than the device's screen orientation.
            return Application.isEditor ? UnityEngine.ScreenOrientation.LandscapeLeft : Screen.orientation;
        }

        public VuforiaPlatform GetRuntimePlatform()
        {
            return mPlatformEvaluator.GetRuntimePlatform();
        }

        /// <summary>
        /// True when no scriptable render pipeline asset is set in the graphics settings.
        /// </summary>
        public bool IsUsingBuiltInRenderPipeline()
        {
            return UnityEngine.Rendering.GraphicsSettings.currentRenderPipeline == null;
        }
    }
}
