using UnityEngine;

namespace Vuforia
{

    /// <summary>
    /// This class allows access to default values of a VuforiaConfiguration
    /// </summary>
    internal class ConfigDefaultProvider
    {
        const string UNLIT_SHADER = "Unlit/Texture";
        const string UNLIT_TRANSPARENT_SHADER = "Unlit/Transparent";
        const string VIDEO_BACKGROUND_SHADER = "Custom/VideoBackground";
        const string DEPTH_MASK_SHADER = "DepthMask";
        const string OUTLINE_SHADER = "Custom/DepthContour";
        /// <summary>
        /// Same as the lowest value NumDivisionsProperty accepts, so a value repaired by it passes
        /// on the next run.
        /// </summary>
        const int DEFAULT_NUM_DIVISIONS = 2;

        public int DefaultNumDivisions => DEFAULT_NUM_DIVISIONS;

        public Shader GetDefaultVideoBackgroundShader()
        {
            return Shader.Find(VIDEO_BACKGROUND_SHADER);
        }

        public Shader GetDepthMaskShader()
        {
            return Shader.Find(DEPTH_MASK_SHADER);
        }

        public Shader GetOutlineShader()
        {
            return Shader.Find(OUTLINE_SHADER);
        }

        public Shader GetUnlitTransparentShader()
        {
            return Shader.Find(UNLIT_TRANSPARENT_SHADER);
        }

        /// <summary>
        /// Static, unlike the other getters, because UnlitShaderProperty calls it without going
        /// through the provider instance.
        /// </summary>
        public static Shader GetDefaultUnlitShader()
		{
		    return Shader.Find(UNLIT_SHADER);
		}
    }
}
