/*
 * Kinds of VuMark instance id, numbered from 1 as BYTE, STRING and NUMERIC.
 */
namespace Vuforia
{
    enum VuMarkInstanceIdType
    {
        BYTE = 1,

        STRING,

        NUMERIC
    }
}
