/*
 * Two keys for texture path resources, one for cylinder targets.
 */
namespace Vuforia
{
    internal enum GlobalUtilityResource
    {
        TARGET_TEXTURES_PATH,
        CYLINDER_TARGET_TEXTURES_PATH
    }
}
