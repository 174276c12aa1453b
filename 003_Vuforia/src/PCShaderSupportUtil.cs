using UnityEngine;

namespace Vuforia
{
    internal static class PCShaderSupportUtil
    {
        /// <summary>
        /// Whether the graphics device runs geometry shaders, which expand each point of a point
        /// cloud into a quad on the GPU.
        /// </summary>
        internal static bool IsGeometryShaderSupported()
        {
            return SystemInfo.supportsGeometryShaders;
        }
    }
}
