using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// The preview data of a dataset's targets, as the preview resource loader reads it from the
    /// dataset's configuration: image target sizes, multi target parts and cylinder textures.
    /// </summary>
    internal class ConfigData
    {
        internal class ImageTargetData
        {
            public Vector2 size;
        }

        internal class MultiTargetPartData
        {
            public string name;
            public Vector3 translation;
            public Quaternion rotation;
        }

        internal class MultiTargetData
        {
            public List<MultiTargetPartData> parts;
        }

        /// <summary>
        /// File names of the preview textures; top and bottom are empty when the cylinder has none.
        /// </summary>
        internal class CylinderTargetData
        {
            public string previewSide;
            public string previewTop;
            public string previewBottom;
        }

        public readonly Dictionary<string, ImageTargetData> ImageTargets = new Dictionary<string, ImageTargetData>();
        public readonly Dictionary<string, MultiTargetData> MultiTargets = new Dictionary<string, MultiTargetData>();
        public readonly Dictionary<string, CylinderTargetData> CylinderTargets = new Dictionary<string, CylinderTargetData>();

        /// <summary>
        /// An unknown name gives empty data: zero size.
        /// </summary>
        public ImageTargetData GetImageTarget(string name)
        {
            return ImageTargets.TryGetValue(name, out var data) ? data : new ImageTargetData();
        }

        /// <summary>
        /// An unknown name gives data without parts (null), which the multi target preview reports.
        /// </summary>
        public MultiTargetData GetMultiTarget(string name)
        {
            return MultiTargets.TryGetValue(name, out var data) ? data : new MultiTargetData();
        }

        /// <summary>
        /// An unknown name gives data without textures.
        /// </summary>
        public CylinderTargetData GetCylinderTarget(string name)
        {
            return CylinderTargets.TryGetValue(name, out var data) ? data : new CylinderTargetData();
        }
    }
}
