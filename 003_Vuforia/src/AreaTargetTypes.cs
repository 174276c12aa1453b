/*
 * Enumerations for area target file formats and model kinds, with zero meaning unknown or
 * unsupported.
 */
namespace Vuforia
{
    internal enum AreaTargetFileType
    {
        UNKNOWN = 0,
        LEGACY_GLB = 1,
        GLB = 2,
        TILE_SET = 3
    }

    internal enum AreaTargetModelType
    {
        UNSUPPORTED = 0,
        MESH = 1,
        POINT_CLOUD = 2
    }
}
