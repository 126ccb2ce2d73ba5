/*
 * Graph node created for a data-purpose GUID that is given an in-memory ByteArray through SetData;
 * both reach native code as native handles.
 */
using System;
using System.Runtime.InteropServices;
using MVCommon;

namespace Mvx2API
{
  public class InjectMemoryDataGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_InjectMemoryDataGraphNode_Create(IntPtr dataPurposeGuid);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_InjectMemoryDataGraphNode_SetData(IntPtr nativeObject, IntPtr data);

    public InjectMemoryDataGraphNode(MVCommon.Guid dataPurposeGuid)
      : base(Mvx2_InjectMemoryDataGraphNode_Create(dataPurposeGuid.nativeGuidObject))
    {
    }

    public void SetData(ByteArray data)
    {
      // data's native handle is read directly, so a null data throws here, and the void native
      // call reports nothing back.
      Mvx2_InjectMemoryDataGraphNode_SetData(this.nativeObject, data.nativeByteArrayObject);
    }
  };
}
