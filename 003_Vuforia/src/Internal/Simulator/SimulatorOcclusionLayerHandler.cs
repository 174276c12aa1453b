using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// Provides utility methods to set the appropriate layer for Simulator Mode's occlusion.
    /// The function is hidden to prevent unexpected failures to setup occlusion and hide physical objects.
    /// </summary>
    internal static class SimulatorOcclusionLayerHandler
    {
        /// <summary>
        /// Checks whether we have a Unity layer free to use for the occlusion layer. If not, tries to create a new Unity layer.
        /// </summary>
        /// <returns>An enum indicating any error that occured.</returns>
        internal static LayerAccessError IsVuforiaLayerMaskAvailable()
        {
            // NameToLayer returns -1 when no layer has this name, so any other result means the
            // occlusion layer already exists and nothing needs creating.
            if (LayerMask.NameToLayer("PhysicalWorld") != -1)
            {
                return LayerAccessError.NOTHING;
            }

            // A second check against the named user layers only, collected from indices 8 to 31.
            List<string> unityLayers = GetLayersWithNames();

            if (unityLayers.Contains("PhysicalWorld"))
            {
                return LayerAccessError.NOTHING;
            }

            // There are always 8 default Unity layers with fixed indices from 0 to 7. Further, there are 24 user layers in Unity.
            if (unityLayers.Count == 24)
            {
                return LayerAccessError.LAYER_LIMIT_REACHED;
            }

            return IsCreatingVuforiaLayerSuccessful(unityLayers);
        }

        private static LayerAccessError IsCreatingVuforiaLayerSuccessful(List<string> existingLayers)
        {
            // Add the occlusion layer at the first user layer without a name; named layers may
            // leave gaps.
            var firstFreeUnityLayerIndex = 8;
            while (existingLayers.Contains(LayerMask.LayerToName(firstFreeUnityLayerIndex)))
            {
                ++firstFreeUnityLayerIndex;
            }
            return PlayModeEditorUtility.Instance.InsertNewLayerAt(firstFreeUnityLayerIndex, "PhysicalWorld");
        }

        private static List<string> GetLayersWithNames()
        {
            var userLayerNames = new List<string>();
            // Indices 8 to 31 are the 24 user layers; the built-in layers 0 to 7 are never
            // scanned.
            for (var index = 8; index < 32; ++index)
            {
                var layerName = LayerMask.LayerToName(index);
                // Empty names are unused slots and are skipped, so the count is the number of
                // named user layers.
                if (layerName.Length > 0)
                {
                    userLayerNames.Add(layerName);
                }
            }

            return userLayerNames;
        }
    }
}
