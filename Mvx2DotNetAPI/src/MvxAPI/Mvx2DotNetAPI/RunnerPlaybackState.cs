namespace Mvx2API
{
    /// <summary>
    /// Represents the state of the graph runner
    /// </summary>
    public enum RunnerPlaybackState
    {
        /// <summary>
        /// The playback is stopped. Meaning $stopped has been called
        /// </summary>
        RPS_Stopped,

        /// <summary>
        /// The playback is (probably) looping but currently paused. Meaning $paused has been called
        /// </summary>
        RPS_Paused,

        /// <summary>
        /// The playback is currently in progress (or was started without paused mode)
        /// </summary>
        RPS_Playing
    }
}
