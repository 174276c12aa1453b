/*
 * Engine build presets, numbered from 1: PRIVATE is 1 and PUBLIC is 2.
 */
namespace Vuforia
{
    enum VuEngineBuildPreset
    {
        PRIVATE = 1,

        PUBLIC
    }
}
