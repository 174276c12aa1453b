/*
 * Lists distortion models whose numbers do not follow parameter count. For example, MODE_1PARAM is
 * 5 while MODE_3PARAMS is 2, so never derive one from the other.
 */
namespace Vuforia
{
    internal enum VuCameraDistortionMode
    {
        MODE_LINEAR = 1,
        MODE_1PARAM = 5,
        MODE_2PARAMS = 6,
        MODE_3PARAMS = 2,
        MODE_4PARAMS = 3,
        MODE_5PARAMS = 4,
        MODE_6PARAMS = 7,
        MODE_8PARAMS = 8
    }
}
