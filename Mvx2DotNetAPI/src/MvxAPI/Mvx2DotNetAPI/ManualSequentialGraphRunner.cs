/*
 * Wraps a native sequential runner that the caller steps frame by frame. It is built from a
 * Graph's native handle and handed to GraphRunner. RestartWithPlaybackMode picks the mode,
 * ProcessNextFrame advances and returns the native bool, and SeekFrame moves without any result.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class ManualSequentialGraphRunner : GraphRunner
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_ManualSequentialGraphRunner_Create(IntPtr graph);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_ManualSequentialGraphRunner_RestartWithPlaybackMode(IntPtr nativeObject, RunnerPlaybackMode playbackMode);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_ManualSequentialGraphRunner_ProcessNextFrame(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_ManualSequentialGraphRunner_SeekFrame(IntPtr nativeObject, UInt32 frameID);

    public ManualSequentialGraphRunner(Graph graph)
      : base(Mvx2_ManualSequentialGraphRunner_Create(graph.nativeGraphObject))
    {
    }

    /// <summary>
    /// The mode is passed as its enum value, for example RPM_FORWARD_LOOP as 1, and the native bool
    /// is returned unchanged.
    /// </summary>
    public bool RestartWithPlaybackMode(RunnerPlaybackMode playbackMode)
    {
      return Mvx2_ManualSequentialGraphRunner_RestartWithPlaybackMode(base.nativeObject, playbackMode);
    }

    public bool ProcessNextFrame()
    {
      // One native call per invocation; its bool is passed through as is.
      return Mvx2_ManualSequentialGraphRunner_ProcessNextFrame(base.nativeObject);
    }

    public void SeekFrame(UInt32 frameID)
    {
      // void, so the caller cannot tell from this call whether frameID was accepted.
      Mvx2_ManualSequentialGraphRunner_SeekFrame(base.nativeObject, frameID);
    }
  };
}
