/*
 * Hit test hints are numbered from 1 with NONE, so 0 is not a declared value.
 */
namespace Vuforia
{
    enum VuHitTestHint
    {
        NONE = 1,

        HORIZONTAL_PLANE,

        VERTICAL_PLANE
    }
}
