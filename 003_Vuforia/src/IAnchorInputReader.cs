/*
 * Input contract implemented by AnchorInputReader and LegacyAnchorInputReader, which the factory
 * picks between.
 */
using UnityEngine;

namespace Vuforia
{
    internal interface IAnchorInputReader
    {
        void Enable(bool enable);
        bool TryGetMouseDownPosition(out Vector2 screenPosition);
        bool TryGetScreenTappedPosition(out Vector2 screenPosition);
    }
}
