/*
 * Plain data holder pairing a material with a level and point size.
 */
using UnityEngine;

namespace Vuforia
{
    internal class PointCloudMaterial
    {
        internal int Level;
        internal Material CloudMaterial;
        internal float OriginalPointSize;
    }
}
