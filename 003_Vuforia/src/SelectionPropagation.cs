#if WINDOWS_10
using UnityEngine;

namespace Vuforia
{
    internal class SelectionPropagation : MonoBehaviour
    {
    }
}
#endif
