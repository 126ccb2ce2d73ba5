/*
 * Owns a NUL-terminated UTF-8 copy in CoTaskMem memory, which the base holder frees once. The
 * pointer constructor decodes the native string and re-encodes it into a fresh buffer, so the
 * source is not freed here. ToString decodes the buffer again on each call.
 */
using System;
using System.Runtime.InteropServices;

namespace MVCommon
{
  /// <summary>
  /// A string kept in unmanaged memory as NUL-terminated UTF-8.
  /// </summary>
  public class String : NativeObjectHolder
  {
    public String(string value)
      : base(Marshal.StringToCoTaskMemUTF8(value))
    {
    }

    public String(IntPtr nativeString)
      : this(Marshal.PtrToStringUTF8(nativeString))
    {
    }

    public IntPtr nativeStringObject
    {
      get { return base.nativeObject; }
    }

    public override string ToString()
    {
      return Marshal.PtrToStringUTF8(base.nativeObject);
    }

    protected override void DestroyNativeObject()
    {
      Marshal.FreeCoTaskMem(base.nativeObject);
    }
  }
}
