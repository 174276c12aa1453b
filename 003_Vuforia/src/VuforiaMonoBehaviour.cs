using UnityEngine;
using UnityEngine.Rendering;

namespace Vuforia
{
    /// <summary>
    /// Base class for all Vuforia MonoBehaviours.
    /// </summary>
    public class VuforiaMonoBehaviour : MonoBehaviour
    {
    }
}
