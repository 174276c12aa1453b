using System.Collections.Generic;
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

        /// <summary>
        /// The simulator's default key bindings, by the name of their editor preference.
        /// </summary>
        public Dictionary<string, KeyCode> KeyBindingEditorPrefs { get; } = new Dictionary<string, KeyCode>
        {
            ["Vuforia Move Forward Button"] = KeyCode.W,
            ["Vuforia Move Backwards Button"] = KeyCode.S,
            ["Vuforia Move Right Button"] = KeyCode.D,
            ["Vuforia Move Left Button"] = KeyCode.A,
            ["Vuforia Move Upwards Button"] = KeyCode.E,
            ["Vuforia Move Downwards Button"] = KeyCode.Q,
            ["Vuforia Accelerated Moving Button"] = KeyCode.LeftShift
        };

        /// <summary>
        /// The simulator's default detection distance (meters), movement speed (meters per second)
        /// and turn speed (degrees per unit of mouse movement).
        /// </summary>
        public Dictionary<string, float> FloatEditorPrefs { get; } = new Dictionary<string, float>
        {
            ["Vuforia Detection Distance"] = 5f,
            ["Vuforia Simulation Movement Speed"] = 2f,
            ["Vuforia Simulation Turn Speed"] = 3f
        };

        /// <summary>
        /// The register of the render pipeline in use, from Resources.
        /// </summary>
        public VuforiaRuntimeResourcesRegister GetDefaultRuntimeResourcesRegister()
        {
            return VuforiaRuntimeResourcesRegister.SourceRegister;
        }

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
