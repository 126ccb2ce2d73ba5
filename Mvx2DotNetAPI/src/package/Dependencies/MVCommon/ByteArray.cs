using System;
using System.Runtime.InteropServices;

namespace MVCommon
{
  /// <summary>
  /// A byte array kept in unmanaged memory as a little-endian 64-bit length followed by the bytes.
  /// </summary>
  public class ByteArray : NativeObjectHolder
  {
    /// <summary>
    /// Allocates eight bytes for the length plus the data; an empty array still gets the eight
    /// length bytes, holding zero.
    /// </summary>
    public ByteArray(byte[] data)
      : base(Marshal.AllocCoTaskMem(sizeof(long) + data.Length))
    {
      Marshal.WriteInt64(base.nativeObject, data.Length);
      Marshal.Copy(data, 0, base.nativeObject + sizeof(long), data.Length);
    }

    public IntPtr nativeByteArrayObject
    {
      get { return base.nativeObject; }
    }

    protected override void DestroyNativeObject()
    {
      Marshal.FreeCoTaskMem(base.nativeObject);
    }
  }
}
