/*
 * Adapts a delegate to the abstract ParameterValueChangedListener, so a caller can react to
 * parameter changes without subclassing. The base class routes each native callback to
 * OnParameterValueChanged, which forwards the node, name and value to the stored delegate.
 */
using MVCommon;
using System;

namespace Mvx2API
{
  public class DelegatedParameterValueChangedListener : Mvx2API.ParameterValueChangedListener
  {
    public delegate void OnParameterValueChangedDelegate(GraphNode graphNode, MVCommon.String parameterName, MVCommon.String parameterValueStr);

    private OnParameterValueChangedDelegate m_parameterValueChangedListenerDelegate;

    public DelegatedParameterValueChangedListener(OnParameterValueChangedDelegate parameterValueChangedListenerDelegate)
    {
      // Stored without a check; a null delegate throws when the first change is delivered.
      this.m_parameterValueChangedListenerDelegate = parameterValueChangedListenerDelegate;
    }

    protected override void OnParameterValueChanged(GraphNode graphNode, MVCommon.String parameterName, MVCommon.String parameterValueStr)
    {
      this.m_parameterValueChangedListenerDelegate(graphNode, parameterName, parameterValueStr);
    }
  };
}
