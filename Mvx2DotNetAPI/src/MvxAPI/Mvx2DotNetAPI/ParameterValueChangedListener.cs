/*
 * Bridges native parameter-change notifications to managed listener objects. The static
 * constructor creates one native-callable delegate and pins it with a GCHandle. Each listener's
 * constructor records its native handle in a static dictionary, then gives that delegate's
 * function pointer to native code. On a callback, OnParameterValueChanged_Native looks up the
 * listener by handle and the graph node by pointer, and calls the abstract handler only when both
 * are found. DestroyNativeObject removes the dictionary entry before deleting the native object,
 * and one lock guards the dictionary throughout.
 */
using MVCommon;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public abstract class ParameterValueChangedListener : NativeObjectHolder
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_ParameterValueChangedListenerInterop_Create();

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_ParameterValueChangedListenerInterop_SetParameterValueChangedListenerFunc(IntPtr nativeObject, IntPtr delegateFunc);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_ParameterValueChangedListenerInterop_Delete(IntPtr nativeObject);

    protected abstract void OnParameterValueChanged(GraphNode graphNode, MVCommon.String parameterName, MVCommon.String parameterValueStr);

    /// <summary>
    /// Guards s_parameterValueChangedListenerInstances across construction, destruction and
    /// callbacks arriving from native code.
    /// </summary>
    private static object s_lockObject;
    private delegate void OnParameterValueChangedDelegate_Native(IntPtr nativeParameterValueChangedListener, IntPtr graphNode, IntPtr parameterName, IntPtr parameterValueStr);
    /// <summary>
    /// Keeps the delegate from being collected, since native code holds only a raw function pointer
    /// to it.
    /// </summary>
    private static GCHandle s_paramValueChangedNativeDelegateHandle;
    private static OnParameterValueChangedDelegate_Native s_paramValueChangedNativeDelegate = null;
    static ParameterValueChangedListener()
    {
      s_lockObject = new object();
      s_paramValueChangedNativeDelegate = new OnParameterValueChangedDelegate_Native(OnParameterValueChanged_Native);
      s_paramValueChangedNativeDelegateHandle = GCHandle.Alloc(s_paramValueChangedNativeDelegate);
    }

    /// <summary>
    /// Marks this static method as a native callback target, which Mono ahead-of-time builds
    /// require.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnParameterValueChangedDelegate_Native))]
    private static void OnParameterValueChanged_Native(IntPtr nativeParameterValueChangedListener, IntPtr graphNode, IntPtr parameterName, IntPtr parameterValueStr)
    {
      lock (s_lockObject)
      {
        // Both strings are wrapped before the lookup, so they are built even when no listener
        // matches.
        MVCommon.String cParamName = new MVCommon.String(parameterName);
        MVCommon.String cParamValue = new MVCommon.String(parameterValueStr);

        ParameterValueChangedListener listenerInstance = null;
        // A callback whose native listener handle is not in the dictionary, because it was removed
        // or never added, is dropped without notice.
        if (!s_parameterValueChangedListenerInstances.TryGetValue(nativeParameterValueChangedListener, out listenerInstance))
          return;

        GraphNode gn = GraphNode.NativeObjectToGraphNode(graphNode);
        // Also dropped when the native node pointer maps to no managed GraphNode.
        if (gn == null)
          return;

        // The handler runs while the lock is held, so other threads that construct or destroy
        // listeners wait for it; the same thread can re-enter because lock is re-entrant.
        listenerInstance.OnParameterValueChanged(gn, cParamName, cParamValue);
      }
    }

    /// <summary>
    /// Maps each live listener's native handle to its managed object; Add throws if the handle is
    /// already present.
    /// </summary>
    private static Dictionary<IntPtr, ParameterValueChangedListener> s_parameterValueChangedListenerInstances = new Dictionary<IntPtr, ParameterValueChangedListener>();

    public ParameterValueChangedListener()
        : base(Mvx2_ParameterValueChangedListenerInterop_Create())
    {
      lock (s_lockObject)
      {
        // Recorded before the callback pointer is set, so any callback that follows can find this
        // instance.
        s_parameterValueChangedListenerInstances.Add(this.nativeObject, this);
      }

      Mvx2_ParameterValueChangedListenerInterop_SetParameterValueChangedListenerFunc(base.nativeObject, Marshal.GetFunctionPointerForDelegate(s_paramValueChangedNativeDelegate));
    }

    protected override void DestroyNativeObject()
    {
      lock (s_lockObject)
      {
        // Removed first, so callbacks arriving while the native object is deleted find nothing and
        // return.
        s_parameterValueChangedListenerInstances.Remove(base.nativeObject);
      }

      Mvx2_ParameterValueChangedListenerInterop_Delete(base.nativeObject);
    }

    public IntPtr nativeParameterValueChangedListenerObject
    {
      get { return base.nativeObject; }
    }
  };
}
