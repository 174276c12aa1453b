// Stand-in for Unity: LayerMask, the table of the 32 layer names.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Layer names by index: the built-in ones, plus the user layers (8 to 31) that the host's
    /// project defines.
    /// </summary>
    public struct LayerMask
    {
        #region PRIVATE_MEMBER_VARIABLES

        static readonly string[] sLayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", ""
        };

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region PUBLIC_METHODS

        /// <summary>
        /// The index of the layer with this name, or -1 when no layer has it.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sLayerNames, layerName);
        }

        /// <summary>
        /// The name of the layer at index, or "" for an unnamed or invalid one.
        /// </summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < sLayerNames.Length ? sLayerNames[layer] : "";
        }

        /// <summary>
        /// The host's part (the project's layer settings): names the user layer at index 8 to 31.
        /// </summary>
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 8 || layer >= sLayerNames.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(layer), "Only the user layers 8 to 31 can be named.");
            }

            sLayerNames[layer] = layerName ?? "";
        }

        #endregion // PUBLIC_METHODS
    }
}
