using System;

namespace MVCommon
{
  /// <summary>
  /// Base of every managed wrapper of a native object: destroys the native object once, on Dispose or by the finalizer.
  /// </summary>
  public abstract class NativeObjectHolder : IDisposable
  {
    private bool m_disposed = false;

    protected NativeObjectHolder(IntPtr nativeObject)
    {
      this.nativeObject = nativeObject;
    }

    ~NativeObjectHolder()
    {
      DestroyOnce();
    }

    protected IntPtr nativeObject { get; private set; }

    protected abstract void DestroyNativeObject();

    public void Dispose()
    {
      DestroyOnce();
      // The object is already destroyed, so the finalizer has nothing left to do.
      GC.SuppressFinalize(this);
    }

    private void DestroyOnce()
    {
      // Makes a second Dispose, or the finalizer after Dispose, a no-op.
      if (m_disposed)
        return;

      m_disposed = true;
      DestroyNativeObject();
    }
  }
}
