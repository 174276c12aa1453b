// Stand-in for Unity: the enums of UnityEngine.Rendering that the scripts use.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Where in a camera's rendering a command buffer runs.
    /// </summary>
    public enum CameraEvent
    {
        BeforeForwardOpaque = 10
    }

    /// <summary>
    /// The size of a mesh's indices.
    /// </summary>
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }

    /// <summary>
    /// Whether a renderer is lit by light probes.
    /// </summary>
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}
