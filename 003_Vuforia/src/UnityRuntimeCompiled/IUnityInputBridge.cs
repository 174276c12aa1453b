/*
 * Declares a single query that reports whether the new input system is enabled.
 */
namespace Vuforia.UnityRuntimeCompiled
{
    public interface IUnityInputBridge
    {
        bool IsNewInputSystemEnabled();
    }
}
