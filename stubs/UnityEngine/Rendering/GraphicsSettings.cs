// Stand-in for Unity: GraphicsSettings, which render pipeline the project uses.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// An asset that selects a scriptable render pipeline.
    /// </summary>
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    /// <summary>
    /// The project's graphics settings.
    /// </summary>
    public sealed class GraphicsSettings : Object
    {
        GraphicsSettings()
        {
        }

        /// <summary>
        /// The render pipeline asset of the project; null selects the built-in pipeline.
        /// </summary>
        public static RenderPipelineAsset defaultRenderPipeline { get; set; }

        /// <summary>
        /// The render pipeline in use: the project's default one (there is no per-quality-level
        /// override here).
        /// </summary>
        public static RenderPipelineAsset currentRenderPipeline
        {
            get { return defaultRenderPipeline; }
        }
    }
}
