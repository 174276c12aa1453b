using UnityEngine;
using Vuforia.Internal.Utility.Environment;

namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// What the code asks about the environment it runs in: editor play mode, AR Foundation, the
    /// screen orientation, the platform and the render pipeline.
    /// </summary>
    internal interface IRuntimeEnvironment : IPlatformEvaluator
    {
        bool IsPlayMode();

        bool IsARFoundation();

        ScreenOrientation ScreenOrientation();

        bool IsUsingBuiltInRenderPipeline();
    }
}
