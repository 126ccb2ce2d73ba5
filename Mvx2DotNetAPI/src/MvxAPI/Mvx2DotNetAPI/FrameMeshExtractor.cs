/*
 * Gets a Frame's MeshData by passing the frame's native pointer to native code and wrapping the
 * result. A zero pointer gives null, and a null frame throws NullReferenceException.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public static class FrameMeshExtractor
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_FrameMeshExtractor_GetMeshData(IntPtr frame);

    public static MeshData GetMeshData(Frame frame)
    {
      IntPtr meshData = Mvx2_FrameMeshExtractor_GetMeshData(frame.nativeFrameObject);
      if (meshData == IntPtr.Zero)
      {
        return null;
      }

      return new MeshData(meshData);
    }
  };
}
