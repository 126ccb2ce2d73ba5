using System;

namespace MVCommon
{
  /// <summary>
  /// A native logger; the native side keeps it.
  /// </summary>
  public class Logger : NativeObjectHolder
  {
    public Logger(IntPtr nativeLogger)
      : base(nativeLogger)
    {
    }

    public IntPtr nativeLoggerObject
    {
      get { return base.nativeObject; }
    }

    /// <summary>
    /// Empty, so disposing this wrapper never frees the native logger.
    /// </summary>
    protected override void DestroyNativeObject()
    {
    }
  }
}
