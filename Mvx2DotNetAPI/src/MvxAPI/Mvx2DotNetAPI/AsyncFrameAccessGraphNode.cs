/*
 * Wraps a native graph node built around a frame listener, which then receives each frame passing
 * the node.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class AsyncFrameAccessGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_AsyncFrameAccessGraphNode_Create(IntPtr frameListener);

    /// <summary>
    /// Keeps the listener reachable for the node's lifetime.
    /// </summary>
    private FrameListener m_frameListener;

    public AsyncFrameAccessGraphNode(FrameListener frameListener)
      : base(Mvx2_AsyncFrameAccessGraphNode_Create(frameListener.nativeFrameListenerObject))
    {
      this.m_frameListener = frameListener;
    }
  };
}
