/*
 * Maps an area target's authoring and occlusion model files to an AreaTargetType by matching their
 * extension pair against a fixed table, where the first match wins. When either path is null or
 * empty, it decides from the version string alone and treats versions below 2.1 as legacy GLB.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Vuforia
{
    internal static class AreaTargetTypeResolver
    {
        private class AreaTargetDescriptorType
        {
            internal string Authoring;
            internal string Occlusion;
            internal AreaTargetType Type;

            internal bool IsEqual(string auth, string occl)
            {
                return Authoring == auth && Occlusion == occl;
            }
        }

        /// <summary>
        /// Pairs of authoring and occlusion extensions. Extensions include the leading dot and
        /// compare case-sensitively, so ".GLB" matches nothing.
        /// </summary>
        private static readonly List<AreaTargetDescriptorType> sTypeResolverList =
            new List<AreaTargetDescriptorType>
            {
                new AreaTargetDescriptorType {Authoring = ".glb", Occlusion = ".3dt", Type = AreaTargetType.GLB},
                new AreaTargetDescriptorType
                    {Authoring = ".3dt", Occlusion = ".3dt", Type = AreaTargetType.POINT_CLOUD}
            };

        private const float LEGACY_AREA_TARGET_VERSION_BARRIER = 2.1f;

        internal static AreaTargetType ResolveAreaTargetTypeFromPath(string version, string authoringModelPath,
            string occlusionModelPath)
        {
            if (string.IsNullOrEmpty(authoringModelPath) || string.IsNullOrEmpty(occlusionModelPath))
            {
                return IsLegacyAreaTarget(version);
            }

            var authoringModelExtension = Path.GetExtension(authoringModelPath);
            var occlusionModelExtension = Path.GetExtension(occlusionModelPath);

            // Pairs missing from the table, such as ".obj" with ".3dt", stay UNKNOWN.
            var assetType = AreaTargetType.UNKNOWN;
            foreach (var types in sTypeResolverList)
            {
                if (types.IsEqual(authoringModelExtension, occlusionModelExtension))
                {
                    assetType = types.Type;
                    break;
                }
            }

            return assetType;
        }

        private static AreaTargetType IsLegacyAreaTarget(string version)
        {
            // A failed parse leaves v at 0, so a null or unreadable version counts as legacy.
            float.TryParse(version, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var v);
            // For example, "2.0" gives LEGACY_GLB, while "2.1" equals the barrier and gives
            // UNKNOWN.
            return v < LEGACY_AREA_TARGET_VERSION_BARRIER ? AreaTargetType.LEGACY_GLB : AreaTargetType.UNKNOWN;
        }
    }
}
