namespace Mvx2API
{
  /// <summary>
  /// Represents the playback mode that is to be used.
  /// </summary>
  public enum RunnerPlaybackMode
  {
    /// <summary>
    /// Playback forward without loop
    /// </summary>
    RPM_FORWARD_ONCE = 0,

    /// <summary>
    /// Playback forward with loop
    /// </summary>
    RPM_FORWARD_LOOP = 1,

    /// <summary>
    /// Playback backward without loop
    /// </summary>
    RPM_BACKWARD_ONCE = 2,

    /// <summary>
    /// Playback backward with loop
    /// </summary>
    RPM_BACKWARD_LOOP = 3,

    /// <summary>
    /// Playback forward followed by backward with loop
    /// </summary>
    RPM_PINGPONG = 4,

    /// <summary>
    /// Playback backward followed by forward with loop
    /// </summary>
    RPM_PINGPONG_INVERSE = 5,

    /// <summary>
    /// Playback forward in "real time". The content is played back based on timestamps.
    /// </summary>
    RPM_REALTIME = 255
  }
}
