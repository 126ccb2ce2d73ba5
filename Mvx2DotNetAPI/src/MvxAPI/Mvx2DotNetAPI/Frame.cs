/*
 * Owns one native frame, which the base holder deletes once, on Dispose or in the finalizer;
 * nativeFrameObject hands the pointer to other wrappers, as FrameMeshExtractor does.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public class Frame : MVCommon.NativeObjectHolder
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_Frame_Delete(IntPtr nativeObject);

    public Frame(IntPtr nativeObject)
      : base(nativeObject)
    {
    }

    internal IntPtr nativeFrameObject
    {
      get { return base.nativeObject; }
    }

    protected override void DestroyNativeObject()
    {
      Mvx2_Frame_Delete(base.nativeObject);
    }
  };
}
