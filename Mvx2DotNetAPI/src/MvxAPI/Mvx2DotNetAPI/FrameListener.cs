using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public abstract class FrameListener : MVCommon.NativeObjectHolder
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_FrameListenerInterop_Create();

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_FrameListenerInterop_SetFrameProcessedListenerFunc(IntPtr nativeObject, IntPtr delegateFunc);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_FrameListenerInterop_Delete(IntPtr nativeObject);

    /// <summary>
    /// Called from native code outside the lock, on the thread that delivers the frame.
    /// </summary>
    protected abstract void OnFrameProcessed(Frame frame);

    private static object s_lockObject;
    private delegate void OnFrameProcessedDelegate_Native(IntPtr nativeFrameListener, IntPtr frame);
    private static GCHandle s_frameProcessedNativeDelegateHandle;
    private static OnFrameProcessedDelegate_Native s_frameProcessedNativeDelegate = null;
    /// <summary>
    /// One static delegate serves all listeners; the GCHandle keeps it alive because native code
    /// stores its function pointer.
    /// </summary>
    static FrameListener()
    {
      s_lockObject = new object();
      s_frameProcessedNativeDelegate = new OnFrameProcessedDelegate_Native(OnFrameProcessed_Native);
      s_frameProcessedNativeDelegateHandle = GCHandle.Alloc(s_frameProcessedNativeDelegate);
    }

    [MonoPInvokeCallback(typeof(OnFrameProcessedDelegate_Native))]
    private static void OnFrameProcessed_Native(IntPtr nativeFrameListener, IntPtr frame)
    {
      Frame processedFrame = new Frame(frame);

      FrameListener listenerInstance = null;
      // The lock guards only the map, so a slow handler does not block other listeners from
      // registering or being destroyed.
      lock (s_lockObject)
      {
        // An unknown pointer means this listener was already destroyed, so the frame goes to no
        // handler.
        if (!s_frameListenerInstances.TryGetValue(nativeFrameListener, out listenerInstance))
          return;
      }

      listenerInstance.OnFrameProcessed(processedFrame);
    }

    private static Dictionary<IntPtr, FrameListener> s_frameListenerInstances = new Dictionary<IntPtr, FrameListener>();

    public FrameListener()
        : base(Mvx2_FrameListenerInterop_Create())
    {
      lock (s_lockObject)
      {
        // Registered before the callback is installed, so any callback can find this instance.
        s_frameListenerInstances.Add(this.nativeObject, this);
      }

      Mvx2_FrameListenerInterop_SetFrameProcessedListenerFunc(base.nativeObject, Marshal.GetFunctionPointerForDelegate(s_frameProcessedNativeDelegate));
    }

    protected override void DestroyNativeObject()
    {
      lock (s_lockObject)
      {
        // Removed before native deletion, so callbacks that arrive in between are ignored instead
        // of reaching a dying listener.
        s_frameListenerInstances.Remove(base.nativeObject);
      }

      Mvx2_FrameListenerInterop_Delete(base.nativeObject);
    }

    public IntPtr nativeFrameListenerObject
    {
      get { return base.nativeObject; }
    }
  };
}
