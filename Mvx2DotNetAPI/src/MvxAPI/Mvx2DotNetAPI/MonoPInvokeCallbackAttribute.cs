using System;

namespace Mvx2API
{
  /// <summary>
  /// Marks a static method that native code calls back through a delegate of the given type.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class MonoPInvokeCallbackAttribute : Attribute
  {
    /// <summary>
    /// This is only a marker; the delegate type argument is not stored.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type delegateType)
    {
    }
  }
}
