/*
 * Wraps a native graph node created with no arguments; everything else comes from the GraphNode
 * base.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class AutoDecompressorGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_AutoDecompressorGraphNode_Create();

    public AutoDecompressorGraphNode()
      : base(Mvx2_AutoDecompressorGraphNode_Create())
    {
    }
  };
}
