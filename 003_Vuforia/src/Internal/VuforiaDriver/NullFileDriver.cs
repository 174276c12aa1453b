/*
 * An IFileDriver with no behaviour: position and duration queries return 0, and every setter
 * ignores its argument. FileDriver hands this out by default.
 */
namespace Vuforia.Internal.VuforiaDriver
{
    class NullFileDriver : IFileDriver
    {
        public ulong GetPlaybackPosition()
        {
            return 0;
        }

        public ulong GetSequenceDuration()
        {
            return 0;
        }

        public void SetPlaybackStartTime(ulong startTime) { }

        public void SetPlaybackEndTime(ulong endTime) { }

        public void SetPlaybackLoop(uint loopCount) { }

        public void SetPlaybackMode(FileDriverPlaybackMode mode) { }
    }
}
