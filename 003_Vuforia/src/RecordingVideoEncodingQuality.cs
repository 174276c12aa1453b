/*
 * HIGH is 1 and MEDIUM follows as 2, so the default value 0 names no member.
 */
namespace Vuforia
{
    using Vuforia.Internal;

    public enum RecordingVideoEncodingQuality
    {
        HIGH = 1,
        MEDIUM,
    }
}
