namespace Vuforia
{
    /// <summary>
    /// Marks the mesh of an older image, multi or VuMark target preview on the target itself.
    /// Current previews find it to recognise that preview and remove it together with its mesh.
    /// </summary>
    internal class TurnOffBehaviour : VuforiaMonoBehaviour
    {
    }
}
