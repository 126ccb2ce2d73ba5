/*
 * Wraps a native runner that processes one frame chosen by its ID on each call; it is built from a
 * Graph's native handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class RandomAccessGraphRunner : GraphRunner
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_RandomAccessGraphRunner_Create(IntPtr graph);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_RandomAccessGraphRunner_ProcessFrame(IntPtr nativeObject, UInt32 frameID);

    public RandomAccessGraphRunner(Graph graph)
      : base(Mvx2_RandomAccessGraphRunner_Create(graph.nativeGraphObject))
    {
    }

    public bool ProcessFrame(UInt32 frameID)
    {
      // Returns the native bool unchanged; frameID is not range-checked here.
      return Mvx2_RandomAccessGraphRunner_ProcessFrame(base.nativeObject, frameID);
    }
  };
}
