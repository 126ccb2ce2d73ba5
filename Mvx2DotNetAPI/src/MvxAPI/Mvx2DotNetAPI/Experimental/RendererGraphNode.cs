/*
 * Graph node wrapping a native renderer chosen by GUID, through which the caller renders into a
 * target of a given size, forwards input events and destroys the renderer. Each of the three
 * operations turns a false native result into InvalidOperationException, so failures surface as
 * exceptions rather than return values.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API.Experimental
{
  public class RendererGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_RendererGraphNode_Create(IntPtr rendererGuid);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_RendererGraphNode_Render(IntPtr nativeObject, Int32 width, Int32 height, bool reinit, Int32 fbo);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_RendererGraphNode_DestroyRenderer(IntPtr nativeObject);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_RendererGraphNode_HandleInputEvent(IntPtr nativeObject, IntPtr evt);

    public RendererGraphNode(MVCommon.Guid rendererGuid)
      : base(Mvx2_RendererGraphNode_Create(rendererGuid.nativeGuidObject))
    {
    }

    /// <summary>
    /// fbo defaults to 0; width, height and reinit go to native code unchanged.
    /// </summary>
    public void Render(Int32 width, Int32 height, bool reinit, Int32 fbo = 0)
    {
      if (!Mvx2_RendererGraphNode_Render(base.nativeObject, width, height, reinit, fbo))
      {
        throw new InvalidOperationException("Renderer filter does not exist or it is not a renderer");
      }
    }

    public void DestroyRenderer()
    {
      // Throws under the same condition as Render, when the native call reports false.
      if (!Mvx2_RendererGraphNode_DestroyRenderer(base.nativeObject))
      {
        throw new InvalidOperationException("Renderer filter does not exist or it is not a renderer");
      }
    }

    public void HandleInputEvent(InputEvent evt)
    {
      // Passes the event's native handle, so a null evt throws before the native call.
      if (!Mvx2_RendererGraphNode_HandleInputEvent(base.nativeObject, evt.nativeEventObject))
      {
        throw new InvalidOperationException("Renderer filter does not exist or it is not a renderer");
      }
    }
  };
}
