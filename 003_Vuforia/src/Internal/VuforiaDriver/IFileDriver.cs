namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// Playback control of the file driver, which replays a recorded session. Times are the
    /// timestamps of the recording.
    /// </summary>
    internal interface IFileDriver
    {
        ulong GetPlaybackPosition();

        ulong GetSequenceDuration();

        void SetPlaybackStartTime(ulong startTime);

        void SetPlaybackEndTime(ulong endTime);

        /// <summary>
        /// How many times the sequence is played again after its end.
        /// </summary>
        void SetPlaybackLoop(uint loopCount);

        void SetPlaybackMode(FileDriverPlaybackMode mode);
    }

    /// <summary>
    /// The playback modes of the native file driver. Its values are the driver's own and are
    /// passed to it as they are.
    /// </summary>
    internal enum FileDriverPlaybackMode
    {
    }
}
