using System;
using System.Threading;

namespace MVCommon
{
  /// <summary>
  /// A counted reference to a shared disposable object: the object is disposed when its last reference is.
  /// </summary>
  public class SharedRef<T> : IDisposable where T : IDisposable
  {
    private class Shared
    {
      public T obj;
      public int refCount;
    }

    private Shared m_shared;
    private bool m_disposed = false;

    private SharedRef(Shared shared)
    {
      m_shared = shared;
    }

    public static SharedRef<T> Create(T obj)
    {
      return new SharedRef<T>(new Shared { obj = obj, refCount = 1 });
    }

    public T sharedObj
    {
      get { return m_shared.obj; }
    }

    public SharedRef<T> CloneRef()
    {
      // Atomic, since references may be cloned and disposed on different threads.
      Interlocked.Increment(ref m_shared.refCount);
      return new SharedRef<T>(m_shared);
    }

    public void Dispose()
    {
      // A reference counts once, so a repeated Dispose never decrements twice.
      if (m_disposed)
        return;

      m_disposed = true;
      // Only the reference that brings the count to zero disposes the object.
      if (Interlocked.Decrement(ref m_shared.refCount) == 0)
        m_shared.obj.Dispose();
    }
  }
}
