/*
 * True only inside the editor while not in play mode; false in builds and play mode.
 */
using UnityEngine;

namespace Vuforia
{
    internal static class PCRuntimeUtility
    {
        internal static bool IsEditor()
        {
            if (Application.isEditor)
            {
                return !Application.isPlaying;
            }

            return false;
        }
    }
}
