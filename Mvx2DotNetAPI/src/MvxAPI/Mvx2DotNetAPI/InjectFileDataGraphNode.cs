/*
 * Graph node created for a data-purpose GUID that is given a file path through SetFile; both reach
 * native code as native handles.
 */
using System;
using System.Runtime.InteropServices;
using MVCommon;

namespace Mvx2API
{
  public class InjectFileDataGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_InjectFileDataGraphNode_Create(IntPtr dataPurposeGuid);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_InjectFileDataGraphNode_SetFile(IntPtr nativeObject, IntPtr filePath);

    public InjectFileDataGraphNode(MVCommon.Guid dataPurposeGuid)
      : base(Mvx2_InjectFileDataGraphNode_Create(dataPurposeGuid.nativeGuidObject))
    {
    }

    public void SetFile(MVCommon.String filePath)
    {
      // filePath's native handle is read directly, so a null filePath throws here, and the void
      // native call reports nothing back.
      Mvx2_InjectFileDataGraphNode_SetFile(this.nativeObject, filePath.nativeStringObject);
    }
  };
}
