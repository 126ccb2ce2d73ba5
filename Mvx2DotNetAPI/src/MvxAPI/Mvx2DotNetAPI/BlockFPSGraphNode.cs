/*
 * Creates a buffered graph node whose native side is built with a buffer size, a frame rate and a
 * full-buffer behaviour, and lets the rate be changed later through SetFPS; the buffer behaviour
 * setter and the dropped-frame counter come from BlockGraphNode.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class BlockFPSGraphNode : BlockGraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_BlockFPSGraphNode_Create(UInt32 bufferSize, float fps, BlockGraphNode.FullBehaviour fullBehaviour);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_BlockFPSGraphNode_SetFPS(IntPtr nativeObject, float fps);

    /// <summary>
    /// Zero and the negative values are named markers passed to native code through the same fps
    /// argument as a real rate.
    /// </summary>
    public const float FPS_MAX = 0;
    public const float FPS_FROM_SOURCE = -1;
    public const float FPS_FPS_HALF_FROM_SOURCE = -2;
    public const float FPS_DOUBLE_FROM_SOURCE = -3;

    /// <summary>
    /// Defaults are a buffer of 3, FPS_FROM_SOURCE (-1) and FB_DROP_FRAMES.
    /// </summary>
    public BlockFPSGraphNode(UInt32 bufferSize = 3, float fps = FPS_FROM_SOURCE, FullBehaviour fullBehaviour = FullBehaviour.FB_DROP_FRAMES)
      : base(Mvx2_BlockFPSGraphNode_Create(bufferSize, fps, fullBehaviour))
    {
    }

    public void SetFPS(float fps)
    {
      Mvx2_BlockFPSGraphNode_SetFPS(this.nativeObject, fps);
    }
  };
}
