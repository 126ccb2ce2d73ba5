/*
 * Owns its own 16-byte copy in CoTaskMem memory, which the base holder frees once. The pointer
 * constructor copies from the given address and never frees the source. Nil fills zeros, and
 * FromHexString stores the hex bytes in string order.
 */
using System;
using System.Runtime.InteropServices;

namespace MVCommon
{
  /// <summary>
  /// A guid kept in unmanaged memory as 16 bytes, its hex digits in written order.
  /// </summary>
  public class Guid : NativeObjectHolder
  {
    private const int SIZE = 16;

    private Guid(byte[] bytes)
      : base(Marshal.AllocCoTaskMem(SIZE))
    {
      Marshal.Copy(bytes, 0, base.nativeObject, SIZE);
    }

    public Guid(IntPtr nativeGuid)
      : this(CopyBytes(nativeGuid))
    {
    }

    public static Guid Nil()
    {
      return new Guid(new byte[SIZE]);
    }

    public static Guid FromHexString(string hexString)
    {
      // Dashes are removed first, so dashed and plain forms give the same bytes. Non-hex text
      // throws, fewer than 16 bytes make the copy throw, and extra bytes are ignored.
      return new Guid(Convert.FromHexString(hexString.Replace("-", "")));
    }

    public IntPtr nativeGuidObject
    {
      get { return base.nativeObject; }
    }

    protected override void DestroyNativeObject()
    {
      Marshal.FreeCoTaskMem(base.nativeObject);
    }

    private static byte[] CopyBytes(IntPtr nativeGuid)
    {
      byte[] bytes = new byte[SIZE];
      Marshal.Copy(nativeGuid, bytes, 0, SIZE);
      return bytes;
    }
  }
}
