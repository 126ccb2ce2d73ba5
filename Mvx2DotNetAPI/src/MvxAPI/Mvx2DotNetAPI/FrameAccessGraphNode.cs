/*
 * Wraps a native node that keeps the latest frame to pass it. GetRecentProcessedFrame wraps the
 * returned pointer in a new owning Frame. It gives null when the native call returns a zero
 * pointer, as it does before any frame has passed.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class FrameAccessGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_FrameAccessGraphNode_Create();

    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_FrameAccessGraphNode_GetRecentProcessedFrame(IntPtr nativeObject);

    public FrameAccessGraphNode()
      : base(Mvx2_FrameAccessGraphNode_Create())
    {
    }

    public Frame GetRecentProcessedFrame()
    {
      IntPtr frame = Mvx2_FrameAccessGraphNode_GetRecentProcessedFrame(this.nativeObject);
      if (frame == IntPtr.Zero)
      {
        return null;
      }

      return new Frame(frame);
    }
  };
}
