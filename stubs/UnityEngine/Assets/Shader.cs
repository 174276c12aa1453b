// Stand-in for Unity: Shader, found by name among the shaders in the build.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader known by its name. The build holds Unity's built-in shaders that the code names
    /// and the shaders the SDK package ships; nothing is compiled or drawn.
    /// </summary>
    public sealed class Shader : Object
    {
        #region PRIVATE_MEMBER_VARIABLES

        static readonly string[] sShadersInBuild =
        {
            // Unity's built-in shaders
            "Standard", "Unlit/Texture", "Unlit/Transparent", "Particles/Standard Unlit",
            // the SDK package's shaders
            "Custom/VideoBackground", "DepthMask", "Custom/DepthContour", "Custom/BrightTexture",
            "Custom/CameraDiffuse", "Transparent/VertexLit with Z"
        };

        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region CONSTRUCTION

        internal Shader(string name)
        {
            this.name = name;
        }

        #endregion // CONSTRUCTION



        #region PUBLIC_METHODS

        /// <summary>
        /// The shader of that name, the same object each time, or null when the build has none.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (sShaders)
            {
                Shader shader;
                if (!sShaders.TryGetValue(name, out shader) && System.Array.IndexOf(sShadersInBuild, name) >= 0)
                {
                    shader = new Shader(name);
                    sShaders.Add(name, shader);
                }

                return shader;
            }
        }

        /// <summary>
        /// A number for a shader property name, the same for the same name during the run.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (sPropertyIds)
            {
                int id;
                if (!sPropertyIds.TryGetValue(name, out id))
                {
                    id = sPropertyIds.Count + 1;
                    sPropertyIds.Add(name, id);
                }

                return id;
            }
        }

        #endregion // PUBLIC_METHODS
    }
}
