/*
 * Buffered graph node that is created without a frame rate, only a buffer size and a full-buffer
 * behaviour; the caller steps it with PullNextProcessedFrame.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class BlockManualGraphNode : BlockGraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_BlockManualGraphNode_Create(UInt32 bufferSize, BlockGraphNode.FullBehaviour fullBehaviour);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_BlockManualGraphNode_PullNextProcessedFrame(IntPtr nativeObject);

    /// <summary>
    /// Defaults match BlockFPSGraphNode: a buffer of 3 and FB_DROP_FRAMES.
    /// </summary>
    public BlockManualGraphNode(UInt32 bufferSize = 3, BlockGraphNode.FullBehaviour fullBehaviour = FullBehaviour.FB_DROP_FRAMES)
      : base(Mvx2_BlockManualGraphNode_Create(bufferSize, fullBehaviour))
    {
    }

    /// <summary>
    /// Returns nothing, so the caller gets no sign of whether a frame was pulled.
    /// </summary>
    public void PullNextProcessedFrame()
    {
      Mvx2_BlockManualGraphNode_PullNextProcessedFrame(this.nativeObject);
    }
  };
}
