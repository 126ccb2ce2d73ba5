/*
 * Wraps a native sequential graph runner that drives playback on its own. The constructor creates
 * the native runner from a Graph's native handle and hands it to the GraphRunner base, and each
 * public method forwards that handle to one native entry point. Play, Stop, Pause and Resume
 * return the native bool result unchanged, and GetPlaybackState returns the native state as
 * RunnerPlaybackState. SeekFrame returns nothing, so no result of a seek reaches the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class AutoSequentialGraphRunner : GraphRunner
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_AutoSequentialGraphRunner_Create(IntPtr graph);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_AutoSequentialGraphRunner_Play(IntPtr nativeObject, RunnerPlaybackMode playbackMode, bool blockUntilStopped);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_AutoSequentialGraphRunner_Stop(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_AutoSequentialGraphRunner_Pause(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_AutoSequentialGraphRunner_Resume(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern RunnerPlaybackState Mvx2_AutoSequentialGraphRunner_GetPlaybackState(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_AutoSequentialGraphRunner_SeekFrame(IntPtr nativeObject, UInt32 frameID);

    /// <summary>
    /// The native runner is created before the base constructor runs, so a null graph throws on
    /// reading nativeGraphObject before any native call is made.
    /// </summary>
    public AutoSequentialGraphRunner(Graph graph)
      : base(Mvx2_AutoSequentialGraphRunner_Create(graph.nativeGraphObject))
    {
    }

    /// <summary>
    /// Both arguments go to native code unchanged; with blockUntilStopped at its default of false,
    /// the native call is not asked to block.
    /// </summary>
    public bool Play(RunnerPlaybackMode playbackMode, bool blockUntilStopped = false)
    {
      return Mvx2_AutoSequentialGraphRunner_Play(base.nativeObject, playbackMode, blockUntilStopped);
    }

    public bool Stop()
    {
      return Mvx2_AutoSequentialGraphRunner_Stop(base.nativeObject);
    }

    public bool Pause()
    {
      return Mvx2_AutoSequentialGraphRunner_Pause(base.nativeObject);
    }

    public bool Resume()
    {
      return Mvx2_AutoSequentialGraphRunner_Resume(base.nativeObject);
    }

    public RunnerPlaybackState GetPlaybackState()
    {
      return Mvx2_AutoSequentialGraphRunner_GetPlaybackState(base.nativeObject);
    }

    public void SeekFrame(UInt32 frameID)
    {
      Mvx2_AutoSequentialGraphRunner_SeekFrame(base.nativeObject, frameID);
    }
  };
}
