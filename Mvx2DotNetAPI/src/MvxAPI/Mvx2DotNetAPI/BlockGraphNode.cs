/*
 * Abstract base for buffered graph nodes. A subclass creates the native node and passes its handle
 * to the protected constructor. After that, the shared methods set the full-buffer behaviour and
 * read or reset the dropped-frame counter through that handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public abstract class BlockGraphNode : GraphNode
  {
    /// <summary>
    /// The values are passed to native code as their integers, 0 and 1, so they must stay in step
    /// with the native side.
    /// </summary>
    public enum FullBehaviour
    {
      FB_DROP_FRAMES = 0,
      FB_BLOCK_FRAMES = 1,
    };

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_BlockGraphNode_SetFullBehaviour(IntPtr nativeObject, FullBehaviour fullBehaviour);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern UInt64 Mvx2_BlockGraphNode_GetDroppedFramesCount(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_BlockGraphNode_ResetDroppedFramesCounter(IntPtr nativeObject);

    protected BlockGraphNode(IntPtr nativeObject)
        : base(nativeObject)
    {
    }

    public void SetFullBehaviour(FullBehaviour fullBehaviour)
    {
      Mvx2_BlockGraphNode_SetFullBehaviour(this.nativeObject, fullBehaviour);
    }

    /// <summary>
    /// Returns the native 64-bit counter as is; ResetDroppedFramesCounter is the only way offered
    /// here to restart it.
    /// </summary>
    public UInt64 GetDroppedFramesCount()
    {
      return Mvx2_BlockGraphNode_GetDroppedFramesCount(nativeObject);
    }

    public void ResetDroppedFramesCounter()
    {
      Mvx2_BlockGraphNode_ResetDroppedFramesCounter(nativeObject);
    }

  }

}
