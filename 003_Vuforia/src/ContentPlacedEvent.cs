/*
 * Serializable UnityEvent carrying the placed content GameObject, so listeners can be wired in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Vuforia
{
    [System.Serializable]
    public class ContentPlacedEvent : UnityEvent<GameObject> { }
}
