/*
 * Graph node wrapping one native filter chosen by GUID, with string access to its parameters and
 * per-parameter change listeners. Each native call yields two results: its return value says
 * whether the call itself worked, and false becomes InvalidOperationException. The out success
 * flag is what the public method returns. Registered listeners are also kept in a HashSet, which
 * holds a managed reference to each while it is registered; unregistering removes them from the
 * set before the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MVCommon;

namespace Mvx2API
{
  public class SingleFilterGraphNode : GraphNode
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_SingleFilterGraphNode_Create(IntPtr filterGuid, bool singleFilterInstance, IntPtr filterName);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_SingleFilterGraphNode_SetFilterParameterValue(IntPtr nativeObject, IntPtr paramName, IntPtr value, out bool success);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_SingleFilterGraphNode_TryGetFilterParameterValue(IntPtr nativeObject, IntPtr paramName, out IntPtr value, out bool success);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern bool Mvx2_SingleFilterGraphNode_RegisterParameterValueChangedListener(IntPtr nativeObject, IntPtr paramName, IntPtr parameterValueChangedListener, out bool success);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_SingleFilterGraphNode_UnregisterParameterValueChangedListener(IntPtr nativeObject, IntPtr paramName, IntPtr parameterValueChangedListener);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_SingleFilterGraphNode_UnregisterAllParameterValueChangedListeners(IntPtr nativeObject);

    /// <summary>
    /// Passes IntPtr.Zero as the name, so native code gets no filter name; singleFilterInstance
    /// defaults to false.
    /// </summary>
    public SingleFilterGraphNode(MVCommon.Guid filterGuid, bool singleFilterInstance = false)
        : base(Mvx2_SingleFilterGraphNode_Create(filterGuid.nativeGuidObject, singleFilterInstance, IntPtr.Zero))
    {
    }

    /// <summary>
    /// filterName's native handle is read before the call, so it must not be null.
    /// </summary>
    public SingleFilterGraphNode(MVCommon.Guid filterGuid, bool singleFilterInstance, MVCommon.String filterName)
        : base(Mvx2_SingleFilterGraphNode_Create(filterGuid.nativeGuidObject, singleFilterInstance, filterName.nativeStringObject))
    {
    }

    public bool SetFilterParameterValue(MVCommon.String paramName, MVCommon.String value)
    {
      // Starts false so a native call that leaves it unset returns false.
      bool success = false;

      // A false return throws; a true return with success false means the call ran but reported no
      // success, and false is returned.
      if (!Mvx2_SingleFilterGraphNode_SetFilterParameterValue(this.nativeObject, paramName.nativeStringObject, value.nativeStringObject, out success))
      {
        throw new InvalidOperationException("Failed to set filter parameter value. See logs for details");
      }

      return success;
    }

    public bool TryGetFilterParameterValue(MVCommon.String paramName, out MVCommon.String value)
    {
      // Preset so the out parameter holds a string even when success is false.
      value = new MVCommon.String("");
      IntPtr cString = new IntPtr();

      bool success = false;

      if (!Mvx2_SingleFilterGraphNode_TryGetFilterParameterValue(this.nativeObject, paramName.nativeStringObject, out cString, out success))
      {
        throw new InvalidOperationException("Failed to get filter parameter value. See logs for details");
      }

      // The native string pointer is wrapped only on success; otherwise cString is ignored.
      if (success)
      {
        value = new MVCommon.String(cString);
      }

      return success;
    }

    public bool RegisterParameterValueChangedListener(MVCommon.String paramName, ParameterValueChangedListener parameterValueChangedListener)
    {
      bool success = false;

      if (!Mvx2_SingleFilterGraphNode_RegisterParameterValueChangedListener(this.nativeObject, paramName.nativeStringObject, parameterValueChangedListener.nativeParameterValueChangedListenerObject, out success))
      {
        throw new InvalidOperationException("Failed to register parameter value changed listener. See logs for details");
      }

      // Only listeners that native code accepted are kept in the set.
      if (success)
      {
        this.m_parameterValueChangedListeners.Add(parameterValueChangedListener);
      }

      return success;
    }

    public void UnregisterParameterValueChangedListener(MVCommon.String paramName, ParameterValueChangedListener parameterValueChangedListener)
    {
      // The set holds each listener once, whatever the parameter, so unregistering it from any one
      // parameter removes it from the set; HashSet.Remove on an absent item does nothing.
      this.m_parameterValueChangedListeners.Remove(parameterValueChangedListener);
      Mvx2_SingleFilterGraphNode_UnregisterParameterValueChangedListener(this.nativeObject, paramName.nativeStringObject, parameterValueChangedListener.nativeParameterValueChangedListenerObject);
    }

    public void UnregisterAllParameterValueChangedListeners()
    {
      // The managed set is emptied before the native call, so both sides end with no listeners.
      this.m_parameterValueChangedListeners.Clear();
      Mvx2_SingleFilterGraphNode_UnregisterAllParameterValueChangedListeners(this.nativeObject);
    }

    /// <summary>
    /// A set, so a listener registered under several parameter names is stored once.
    /// </summary>
    HashSet<ParameterValueChangedListener> m_parameterValueChangedListeners = new HashSet<ParameterValueChangedListener>();
  };
}
